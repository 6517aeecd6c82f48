/*
 * RAILTYPE numbers its values from 0 in order. RAILFLAG values are distinct powers of two, so they
 * combine bitwise.
 */
using System.Xml.Serialization;
using Lorvaren;

namespace XmlRail
{
	internal enum RAILTYPE
	{
		RAILTYPE_NORMAL = 0,
		RAILTYPE_START,
		RAILTYPE_GOAL,
		RAILTYPE_CHECKPOINT,
		RAILTYPE_HOME_STRAIGHT,
	}

	internal enum RAILFLAG
	{
		RAILFLAG_EXCLUSIVE_COURSE_SIDE = 1,
		RAILFLAG_EXCLUSIVE_SLOPE = 2,
		RAILFLAG_EXCLUSIVE_COURSE_OUT = 4,
		RAILFLAG_HAS_ROAD = 8,
	};
}

/*
 * Pairs a rail group attribute with begin and end values.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace Lorvaren
{
	public struct GroupInfo
	{
		public RAILGROUP_ATTR   group;
		public double           vBegin;
		public double           vEnd;
	}
}

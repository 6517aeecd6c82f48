/*
 * Three arc states, none, first and second, valued 0 to 2.
 */
namespace Lorvaren
{
	public enum ArcType
	{
		NOT_ARC = 0,
		ARC_1ST = 1,
		ARC_2ND = 2,
	};
}

/*
 * Road info kinds: begin, right corner, left corner or straight.
 */
namespace Lorvaren
{
	public enum RoadInfoType
	{
		BEGIN = 0,
		CORNER_RIGHT = 1,
		CORNER_LEFT = 2,
		STRAIGHT = 3,
	}
}

/*
 * Two sides, left and right, valued 0 and 1.
 */
namespace Lorvaren
{
	public enum Side
	{
		LEFT = 0,
		RIGHT = 1,
	};
}

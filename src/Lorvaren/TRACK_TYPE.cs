/*
 * Per-side track choices A, B or both, plus curbs; TRACK_LIMIT counts them.
 */
namespace Lorvaren
{
	public enum TRACK_TYPE
	{
		TRACK_LEFT_A = 0,
		TRACK_LEFT_B = 1,
		TRACK_LEFT_AB = 2,
		TRACK_RIGHT_A = 3,
		TRACK_RIGHT_B = 4,
		TRACK_RIGHT_AB = 5,
		TRACK_LEFT_CURB = 6,
		TRACK_RIGHT_CURB = 7,
		TRACK_LIMIT = 8
	};
}

namespace Lorvaren
{
	public enum Track
	{
		/// <summary>
		/// An enum member equal to 0, not a null reference. It is also the default value.
		/// </summary>
		NULL = 0,
		CURB = 1,
		A = 2,
		B = 3,
		AB = 4,
		// The centre line of the road (no side offset); used to draw gates.
		kCenter = 5,
	};
}

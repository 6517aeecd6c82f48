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
	};
}

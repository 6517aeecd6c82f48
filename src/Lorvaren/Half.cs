using System;

namespace Lorvaren
{
	/// <summary>
	/// Converts a 16-bit IEEE half float, as stored in the height map, to float.
	/// </summary>
	public class Half
	{
		public float ToFloat(ushort value)
		{
			return (float)BitConverter.UInt16BitsToHalf(value);
		}
	}
}

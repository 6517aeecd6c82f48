using System;

/// <summary>
/// A date and time packed in 32 bits, to the minute:
/// year (12 bits) | month (4) | day (5) | hour (5) | minute (6), year in the top bits.
/// </summary>
public class PDIDATETIME32
{
	private uint m_raw;

	public void SetDateTime(DateTime dt)
	{
		m_raw = ((uint)(dt.Year & 0xFFF) << 20)
			| ((uint)dt.Month << 16)
			| ((uint)dt.Day << 11)
			| ((uint)dt.Hour << 6)
			| (uint)dt.Minute;
	}

	public uint GetRawData()
	{
		return m_raw;
	}
}

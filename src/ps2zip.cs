using Ionic.Zlib;

/// <summary>
/// Compresses the .ted data before it is saved or uploaded (zlib format).
/// </summary>
public static class ps2zip
{
	public static byte[] deflate(byte[] data)
	{
		return ZlibStream.CompressBuffer(data);
	}
}

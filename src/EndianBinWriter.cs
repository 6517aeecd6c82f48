/*
 * Writes ushort, int, uint, ulong, float and double big-endian, the order EndianBinReader expects.
 * Each override packs the value into a stack buffer with BinaryPrimitives and passes the bytes to
 * BinaryWriter's span Write. Overloads not overridden here, such as short and long, are still
 * written little-endian.
 */
using System;
using System.IO;
using System.Buffers.Binary;

/// <summary>
/// BinaryWriter that stores multi-byte values big-endian, the byte order of the course files
/// (.Meta, .Bin, .ted). EndianBinReader reads them back.
/// </summary>
public class EndianBinWriter : BinaryWriter
{
	public EndianBinWriter(Stream output) : base(output)
	{
	}

	public override void Write(ushort value)
	{
		Span<byte> b = stackalloc byte[2];
		BinaryPrimitives.WriteUInt16BigEndian(b, value);
		// The span overload writes the bytes as given, so the order set above is kept; for
		// example, the int 1 goes out as 00 00 00 01.
		base.Write(b);
	}

	public override void Write(int value)
	{
		Span<byte> b = stackalloc byte[4];
		BinaryPrimitives.WriteInt32BigEndian(b, value);
		base.Write(b);
	}

	public override void Write(uint value)
	{
		Span<byte> b = stackalloc byte[4];
		BinaryPrimitives.WriteUInt32BigEndian(b, value);
		base.Write(b);
	}

	public override void Write(ulong value)
	{
		Span<byte> b = stackalloc byte[8];
		BinaryPrimitives.WriteUInt64BigEndian(b, value);
		base.Write(b);
	}

	public override void Write(float value)
	{
		Span<byte> b = stackalloc byte[4];
		BinaryPrimitives.WriteSingleBigEndian(b, value);
		base.Write(b);
	}

	public override void Write(double value)
	{
		Span<byte> b = stackalloc byte[8];
		BinaryPrimitives.WriteDoubleBigEndian(b, value);
		base.Write(b);
	}
}

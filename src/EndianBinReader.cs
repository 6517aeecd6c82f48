/*
 * Reads multi-byte numbers in big-endian order, so a file written by EndianBinWriter reads back
 * value for value. Each override takes exactly the bytes its type needs through ReadBig and
 * decodes them with BinaryPrimitives. Overloads not overridden here, such as ReadInt16 and
 * ReadInt64, keep BinaryReader's little-endian reading.
 */
using System.IO;
using System.Buffers.Binary;

/// <summary>
/// BinaryReader for the big-endian course files written by EndianBinWriter.
/// </summary>
public class EndianBinReader : BinaryReader
{
	public EndianBinReader(Stream input) : base(input)
	{
	}

	private byte[] ReadBig(int count)
	{
		byte[] b = ReadBytes(count);
		// ReadBytes hands back fewer bytes at the end of the stream instead of throwing, so a
		// short read becomes EndOfStreamException here.
		if (b.Length < count)
		{
			throw new EndOfStreamException();
		}
		return b;
	}

	public override ushort ReadUInt16()
	{
		return BinaryPrimitives.ReadUInt16BigEndian(ReadBig(2));
	}

	public override int ReadInt32()
	{
		return BinaryPrimitives.ReadInt32BigEndian(ReadBig(4));
	}

	public override uint ReadUInt32()
	{
		return BinaryPrimitives.ReadUInt32BigEndian(ReadBig(4));
	}

	public override ulong ReadUInt64()
	{
		return BinaryPrimitives.ReadUInt64BigEndian(ReadBig(8));
	}

	public override float ReadSingle()
	{
		return BinaryPrimitives.ReadSingleBigEndian(ReadBig(4));
	}

	public override double ReadDouble()
	{
		return BinaryPrimitives.ReadDoubleBigEndian(ReadBig(8));
	}
}

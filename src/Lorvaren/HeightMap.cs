/*
 * Parses a height-map block from a binary stream. It checks a leading marker, reads a header of
 * sizes and an elevation range, then reads one 16-bit sample per grid cell and stores it as a
 * float.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Lorvaren
{
	// ハイトマップ
	public class HeightMap
	{
		public int size;
		public int version;
		public int width;
		public int height;
		public float minElevation;
		public float maxElevation;

		public float[] actualElevations;
		public float[] heights;

		public bool Read(BinaryReader a_reader)
		{
			int magic = a_reader.ReadInt32();
			// Any other leading value stops parsing and returns false, with the fields left
			// unchanged.
			if (magic != 1195984200)
			{
				return false;
			}
			// Chunk size
			a_reader.ReadInt32();

			size = a_reader.ReadInt32();
			version = a_reader.ReadInt32();
			width = a_reader.ReadInt32();
			height = a_reader.ReadInt32();
			minElevation = a_reader.ReadSingle();
			maxElevation = a_reader.ReadSingle();

			actualElevations = new float[2];
			actualElevations[0] = a_reader.ReadSingle();
			actualElevations[1] = a_reader.ReadSingle();

			heights = new float[width * height];

			// heightsはfloatだが、値はuint16なので、それ用に実装する
			Half halfConv = new Half();
			// Example: width 4 and height 3 read 12 samples, which is 24 bytes, each converted
			// through Half.ToFloat.
			for (int i = 0; i < (width * height); ++i)
			{
				ushort uint16 = a_reader.ReadUInt16();
				heights[i] = halfConv.ToFloat(uint16);
			}
			return true;
		}
	}
}

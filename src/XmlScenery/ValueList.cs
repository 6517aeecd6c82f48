using System.Xml.Serialization;

namespace XmlScenery
{
	/// <summary>
	/// One element of float values (x, y, z …): XmlSerializer reads a list of arrays only through
	/// an element type of its own. Converts to and from float[] where the code uses the array.
	/// </summary>
	public class FloatList
	{
		[XmlElementAttribute("float")]
		public float[] values;

		public float this[int i] { get { return values[i]; } }
		public int Length { get { return values.Length; } }
		public static implicit operator float[](FloatList l) { return l == null ? null : l.values; }
		public static implicit operator FloatList(float[] a) { return a == null ? null : new FloatList { values = a }; }
	}

	/// <summary>
	/// One element of int values (the three vertex indices of a triangle).
	/// </summary>
	public class IntList
	{
		[XmlElementAttribute("int")]
		public int[] values;

		public int this[int i] { get { return values[i]; } }
		public int Length { get { return values.Length; } }
		public static implicit operator int[](IntList l) { return l == null ? null : l.values; }
		public static implicit operator IntList(int[] a) { return a == null ? null : new IntList { values = a }; }
	}
}

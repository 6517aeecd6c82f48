/*
 * Numeric settings of one rail unit; the constructor preallocates the fixed-size arrays.
 */
namespace XmlRail
{
	public class RailUnit
	{
		public float[] width;
		public float[] modelWidth;
		public float unitLength;
		public int type;
		public int flag;
		public float checkpoint;
		public float floorHeight;
		public ulong uuid;
		public float[] dispositionA; 
		public float[] dispositionB; 
		public int decoratedRailType;
		public int[] dispositionType;
		public int[] decoratedRailRot;
		public int crowdCount;
		
		public RailUnit()
		{
			// Fixed lengths: width, dispositionA and dispositionB hold 4 values each, and
			// modelWidth, dispositionType and decoratedRailRot hold 2 each.
			width = new float[4];
			modelWidth = new float[ 2 ];
			dispositionA = new float[4];
			dispositionB = new float[4];
			dispositionType = new int[2];
			decoratedRailRot = new int[ 2 ];
		}
	}
}

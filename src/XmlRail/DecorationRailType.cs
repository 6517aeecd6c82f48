/*
 * Holds decoration rail type names and usage values as two public arrays.
 */
namespace XmlRail
{
	public class DecorationRailType
	{
		public string[] railTypeNames;
		public int[] usage; 
		
		public DecorationRailType()
		{
			
		}
	}
}

/*
 * Two public arrays, uuid and slot; a plain data holder.
 */
namespace XmlRail
{
	public class RailDictionary
	{
		public ulong[] uuid;
		public int[] slot;
		public RailDictionary()
		{
	
		}
	}
}

/*
 * One group entry holding name, uuid, appearance and flag values; a plain data holder.
 */
namespace XmlRail
{
	public class RailGroupItem
	{
		public string name;
		public ulong uuid;
		public float appearance;
		public int flag;
		
		public RailGroupItem()
		{
	
		}
	}
}

/*
 * A named rail group with an attr value and six RailGroupItem arrays, one for each kind named by
 * its field.
 */
namespace XmlRail
{
	public class RailGroup
	{
		public string name;
		public int attr;
		public RailGroupItem[] itemTransition;
		public RailGroupItem[] itemLoop;
		public RailGroupItem[] itemRandom;
		public RailGroupItem[] itemRight;
		public RailGroupItem[] itemLeft;
		public RailGroupItem[] itemTransitionDeco;
		
		
		public RailGroup()
		{
			
		}
	}
}

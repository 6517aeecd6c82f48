/*
 * Top-level rail data: units, dictionary, groups, detail and decoration types.
 */
namespace XmlRail
{
	public class Rail
	{
		public RailUnit[] railUnits;
		public RailDictionary railDictionary;
		public RailGroup[] railGroups;
		public RailDetail railDetail;
		public DecorationRailType decorationRailType;
		
		public Rail()
		{
		}
	}
}

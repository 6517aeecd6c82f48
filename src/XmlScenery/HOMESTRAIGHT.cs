/*
 * XmlSerializer mapping for a "HomeStraight" element. Its repeated position, rotation, width and
 * length children are read into lists.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace XmlScenery
{
	[XmlRootAttribute("HomeStraight")]
	public class HOMESTRAIGHT
	{
		
		[XmlElementAttribute("position")]
		public	List<FloatList> Positions;
		
		[XmlElementAttribute("rotation")]
		public	List<float>	Rotation;
		
		[XmlElementAttribute("width")]
		public	List<float>	Width;
		
		[XmlElementAttribute("length")]
		public	List<float>	Length;

		public HOMESTRAIGHT()
		{
			// The lists start empty, so an element missing from the XML leaves an empty list
			// rather than null.
			this.Positions = new List<FloatList>();
			this.Rotation = new List<float>();
			this.Width = new List<float>();
			this.Length = new List<float>();
		}
	}
}

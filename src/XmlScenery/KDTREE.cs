/*
 * XmlSerializer mapping for a "KDTree" element: the node lists plus bounding-box arrays.
 */
using System.Xml.Serialization;

namespace XmlScenery
{	
	[XmlRootAttribute("KDTree")]
	public class KDTREE
	{
		[XmlElementAttribute("nodes")]
		public	KDTreeNodes nodes;
		public	float[] aabb_min;
		public	float[] aabb_max;
	}
}

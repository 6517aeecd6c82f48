/*
 * Stores k-d tree nodes in column form, with one XmlSerializer list per field, all indexed by node
 * number. getKDTreeNode combines entry index from each list into one KDTreeNode.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace XmlScenery
{	
	[XmlRootAttribute("nodes")]
	public class KDTreeNodes
	{
		[XmlElementAttribute("position")]
		public	List<FloatList> position;
		
		[XmlElementAttribute("axis")]
		public	List<int> axis;
		
		[XmlElementAttribute("left")]
		public	List<int> left;
		
		[XmlElementAttribute("right")]
		public	List<int> right;
			
		[XmlElementAttribute("triangleIndex")]
		public	List<int> triangleIndex;
		
		public KDTreeNodes()
		{
			position = new List<FloatList>();
			axis = new List<int>();
			left = new List<int>();
			right = new List<int>();
			triangleIndex = new List<int>();
		}
		
		public KDTreeNode getKDTreeNode( int index)
		{	
			// The range is checked against position only, so the other lists need at least as many
			// entries. An out-of-range index, such as 5 with 3 positions, returns the default node
			// with -1 links.
			if (index >= 0 && position != null &&  position.Count > index ) 
			{
				return new KDTreeNode() { position = this.position[index], axis = this.axis[index], left = this.left[index], right = this.right[index], triangleIndex = this.triangleIndex[index] };
			}
			return new KDTreeNode();
		}
	}
}

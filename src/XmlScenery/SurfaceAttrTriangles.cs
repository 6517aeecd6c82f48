/*
 * XmlSerializer mapping for "SurfaceAttrTriangle": per-triangle vertex index lists and attribute
 * values, kept in two lists that share one index. getTriangle combines them into a Triangle.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace XmlScenery
{
	[XmlRootAttribute("SurfaceAttrTriangle")]
	public class SurfaceAttrTriangles
	{
		
		
		[XmlElementAttribute("vertexIndices")]
		public List<IntList> vertexIndices;
		
		[XmlElementAttribute("attributes")]
		public List<int> attributes;

		public SurfaceAttrTriangles()
		{
			vertexIndices = new List<IntList>();
			attributes = new List<int>();
		}
		
		public Triangle getTriangle( int index)
		{	
			// Both lists must reach the index. Otherwise a default Triangle comes back, with
			// attributes -1 and indices 0,0,0.
			if (index >= 0 && vertexIndices != null &&  vertexIndices.Count > index &&  attributes != null && attributes.Count > index )
			{
				return new Triangle() { attributes = this.attributes[index], vertexIndices = this.vertexIndices[index] };
			}
			return new Triangle();
		}		
	}
	
}

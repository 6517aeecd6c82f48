/*
 * XmlSerializer list of vertex coordinate arrays; getVertex wraps one of them.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace XmlScenery
{
	[XmlRootAttribute("Vertex")]
	public class Vertices
	{
		[XmlElementAttribute("data")]
		public List<FloatList> data;    

		public Vertices()
		{
			data = new List<FloatList>();
		}
		public Vertex getVertex( int index)
		{
			// An out-of-range index returns a zero vertex, which looks the same as a real point at
			// the origin.
			if ( index >= 0 && data != null && data.Count > index )
			{
				return new Vertex() { data = this.data[index] };
			}
			return new Vertex() ;
		}
	}
}

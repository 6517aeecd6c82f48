/*
 * Three vertex indices, all 0 by default, plus an attributes value that is -1 when unset.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace XmlScenery
{
	public class Triangle
	{
		
		public	int[] vertexIndices;
		public  int attributes;
		
		public Triangle()
		{
			vertexIndices = new int[3];
			attributes = -1;
		}
	}
}

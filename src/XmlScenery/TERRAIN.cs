/*
 * Terrain bounding-box corners and division values, stored as plain arrays.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace XmlScenery
{	
	public class TERRAIN
	{
		public	float[] aabb_min;
		public	float[] aabb_max;
		public	int[] division;
	}
}

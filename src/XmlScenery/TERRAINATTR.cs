/*
 * Groups terrain vertices, attributed triangles and their k-d tree.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace XmlScenery
{
	public class TERRAINATTR
	{
		public Vertices Vertex;
		public SurfaceAttrTriangles SurfaceAttrTriangle;
		public KDTREE KDTree;
	}
}

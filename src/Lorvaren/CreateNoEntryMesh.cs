/*
 * Builds a flat mesh from the terrain triangles listed in StaticObj.m_noEntryIndex. GetVertices
 * copies the three corners of each triangle without sharing any, GetColors gives them all one
 * color, and GetTriangles numbers them in order. All three read the same list, so it must not
 * change between the calls.
 */
using UnityEngine;
using Lorvaren;
namespace Lorvaren
{
	public class CreateNoEntryMesh
	{
		public 	CreateNoEntryMesh()
		{}
		
		/// <summary>
		/// 進入不可メッシュの頂点情報を作成する
		/// </summary>
		/// <param name="vertices">Vertices.</param>
		public 	void GetVertices(out Vector3[] vertices)
		{
			// Each listed triangle gets three vertices of its own.
			int _vertexCount = StaticObj.m_noEntryIndex.Count * 3;
			
			if(_vertexCount <= 0)
			{
				vertices = null;
				return;
			}
			
			if(_vertexCount >= 65000)
			{
				Debug.Log("vertexCount:" +  _vertexCount + " is too large. A mesh may not have more than 65000 vertices.");
				vertices = null;
				return;
			}
			
			vertices = new Vector3[ _vertexCount];
			
			int pos = 0;
			foreach (int index in StaticObj.m_noEntryIndex) 
			{
				for(int i = 0; i < 3; i ++)
				{
					int index2 = StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.vertexIndices[index][i];
					// Terrain x and z become mesh x and y, which flattens the triangle onto the z
					// = 0 plane.
					vertices[ pos + i].Set(  StaticObj.m_scenery.TerrainAttr.Vertex.data[index2][0], StaticObj.m_scenery.TerrainAttr.Vertex.data[index2][2],0f );
				}
				
				Vector3 p1 = vertices[ pos + 1] - vertices[pos];
				Vector3 p2 = vertices[ pos + 2] - vertices[pos];

				Vector3 cross = Vector3.Cross( p1,p2);
			
				// Swapping the last two corners makes every triangle's cross-product z
				// non-negative, so all share one winding whatever order the source used.
				if ( cross.z < 0 )
				{
					Vector3 v = vertices [pos + 1];
					vertices [pos + 1] = vertices [pos + 2];
					vertices [pos + 2] = v;
				}
				
				pos += 3;
			}
		}
		
		/// <summary>
		/// 進入不可メッシュの色情報を反映する
		/// </summary>
		/// <param name="colors">Colors.</param>
		/// <param name="noEntry">No entry.</param>
		public 	void GetColors(out Color[] colors,Color noEntry)
		{
			int _vertexCount = StaticObj.m_noEntryIndex.Count * 3;
			
			if(_vertexCount <= 0)
			{
				colors = null;
				return;
			}
			
			if(_vertexCount >= 65000)
			{
				Debug.Log("vertexCount:" +  _vertexCount + " is too large. A mesh may not have more than 65000 vertices.");
				colors = null;
				return;
			}
			
			colors = new Color[ _vertexCount];
			
			int c = 0;
			
			for ( int i=0;i < _vertexCount;i++ )
			{
				colors[c++] = noEntry;
			}
		}
		
		/// <summary>
		/// 進入不可メッシュのインデックスを作成する
		/// </summary>
		/// <param name="triangles">Triangles.</param>
		public 	void GetTriangles(out int[] triangles  )
		{
			int _triangleCount = StaticObj.m_noEntryIndex.Count;
			
			if(_triangleCount <= 0)
			{
				triangles = null;
				return;
			}
			triangles = new int[ _triangleCount * 3];
			
			// Vertices are not shared and are stored in order, so triangle k is just 3k, 3k+1,
			// 3k+2.
			for ( int i=0;i < _triangleCount * 3;i++ )
			{
				triangles[i] = i;
			}
		}
		
	}
}

/*
 * Builds the vertex, colour and triangle arrays of a touch mesh for one side of the shared input
 * path. SetDrawType must be called first. It records the side and the inner-rail flag, and it
 * caches the vertex and triangle counts from StaticObj.m_inputPath. The three getters then size
 * their arrays from those cached counts. Positions and indices are filled by the same path object,
 * while every colour is the value set by SetColor. Each getter returns null when the cached vertex
 * count is zero or below, or is 65000 or more.
 */
using UnityEngine;

namespace Lorvaren {
	public class CreateDecoTouchMesh {
		 public CreateDecoTouchMesh() {
		 }

		 public void SetDrawType(Side eSide, bool bRailInnner) {
		    m_side = eSide;
		    m_bRailInnner = bRailInnner;
		    // The counts are read once here, so if the path changes afterwards the getters keep
		    // using the old sizes until SetDrawType is called again.
		    m_nVertexCount = StaticObj.m_inputPath.GetTouchVertexCount(eSide);
		    m_nTouchTriangleCount = StaticObj.m_inputPath.GetTouchTriangleCount(eSide);
		 }

		 public void SetColor(UnityEngine.Color color) {
		    m_vertexColor = color;
		 }

		 public void GetVertices(out Vector3[] vertices) {
		    if (m_nVertexCount <= 0) {
		       vertices = null;
		       return;
		    }
		    // Only this getter logs the oversize case; GetColors and GetTriangles return null
		    // without a message.
		    if (m_nVertexCount >= 65000) {
		       Debug.Log("vertexCount:" + m_nVertexCount + " is too large. A mesh may not have more than 65000 vertices.");
		       vertices = null;
		       return;
		    }
		    vertices = new Vector3[m_nVertexCount];
		    StaticObj.m_inputPath.GetTouchVertices(ref vertices, m_side, m_bRailInnner);
		 }

		 public void GetColors(out Color[] color) {
		    if (m_nVertexCount <= 0) {
		       color = null;
		       return;
		    }
		    if (m_nVertexCount >= 65000) {
		       color = null;
		       return;
		    }
		    color = new Color[m_nVertexCount];
		    for (int i = 0; i < m_nVertexCount; i++){
		       color[i] = m_vertexColor;
		    }
		 }

		 public void GetTriangles(out int[] triangles) {
		    if (m_nVertexCount <= 0) {
		       triangles = null;
		       return;
		    }
		    if (m_nVertexCount >= 65000) {
		       triangles = null;
		       return;
		    }
		    // The array holds three indices per triangle, so 10 triangles give an array of 30
		    // ints. Its size comes from the triangle count, while the guards above test the vertex
		    // count.
		    triangles = new int[m_nTouchTriangleCount * 3];
		    StaticObj.m_inputPath.GetTouchTriangles(ref triangles, m_side);
		 }

		 private Side m_side;
		 private bool m_bRailInnner = false;
		 private int m_nVertexCount;		//!<　頂点数
		 private int m_nTouchTriangleCount;
	     private UnityEngine.Color m_vertexColor = UnityEngine.Color.white;
	}
}

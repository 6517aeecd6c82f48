/*
 * Finds the terrain triangle under a map point by walking a kd-tree stored in an
 * XmlScenery.Scenery, and reports the hit position and a surface attribute. The Point overload
 * places x and y into the x and z slots. The array overload rejects points outside the tree's
 * bounding box, runs the recursive node search, then turns the triangle's attribute bitmask into a
 * bit index and remaps it. The node search tests each node's own triangle, then searches the child
 * on the point's side before the other child. Nodes holding float.MaxValue positions end a branch.
 */
using UnityEngine;
using System;

namespace Lorvaren
{
    internal class KDTreeSearch
    {
        /// <summary>
        /// A three-component float vector that supplies the dot products used in baryCentric.
        /// </summary>
        class Vec3 {
            public float[] pos = new float[3];
            public Vec3()
            {
                pos[0] = pos[1] = pos[2] = 0.0f;
            }
            public Vec3(float x, float y, float z)
            {
                pos[0] = x; pos[1] = y; pos[2] = z;
            }
            public Vec3 cross(Vec3 v)
            {
                return new Vec3( pos[1]*v.pos[2] - pos[2]*v.pos[1],
                                     pos[2]*v.pos[0] - pos[0]*v.pos[2],
                                     pos[0]*v.pos[1] - pos[1]*v.pos[0]);
            }
            public float dot(Vec3 v)
            {
                return pos[0]*v.pos[0] + pos[1]*v.pos[1] + pos[2]*v.pos[2];
            }
        };


        int mMapSampleSize_2 = 0;

        public bool search(XmlScenery.Scenery mScenery, Point pos, ref XmlScenery.SearchResult pResult)
        {
            float[] tmp = new float[3];
            tmp[0] = (float)pos.x;
            tmp[1] = 0;
            tmp[2] = (float)pos.y;
            return search(mScenery, tmp, ref pResult);
        }

        public bool search(XmlScenery.Scenery mScenery, float[] prPos, ref XmlScenery.SearchResult pResult)
        {
            // Only x and z of the input are used. y is ignored, so the search works in the
            // horizontal plane.
            float[] pos = new float[2];
            pos[0] = prPos[0];
            pos[1] = prPos[2];
            
			// Points outside the box on either axis return false with a fresh SearchResult and
			// never reach the tree. Points exactly on the bounds are accepted.
			if(pos[0] < mScenery.TerrainAttr.KDTree.aabb_min[0]
                || mScenery.TerrainAttr.KDTree.aabb_max[0] < pos[0])
            {
                Debug.Log("#DegugLog search error 1 x:" + prPos[0] + " y:" + prPos[2]);
                pResult = new XmlScenery.SearchResult();
                return false;
            }

            if (pos[1] < mScenery.TerrainAttr.KDTree.aabb_min[1]
                || mScenery.TerrainAttr.KDTree.aabb_max[1] < pos[1])
            {
				Debug.Log("#DegugLog search error 2 x:" + prPos[0] + " y:" + prPos[2]);
				pResult = new XmlScenery.SearchResult();
                return false;
            }

            XmlScenery.Result result = kdTreeSearch(mScenery, pos);

            // These lines write into pResult's existing hitPos, so it must already hold three
            // elements.
            pResult.triangleIndex = result.triangleIndex;
            pResult.hitPos[0] = result.hitPos[0];
            pResult.hitPos[1] = result.hitPos[1];
            pResult.hitPos[2] = result.hitPos[2];

			if ( result.triangleIndex != -1 )
			{
            	// convAttrShift takes log2 and truncates, so 8 gives 3 and 1024 gives 10. A value
            	// with several bits set yields its highest bit, for example 12 gives 3.
            	pResult.attr = convAttrShift(mScenery.TerrainAttr.SurfaceAttrTriangle.getTriangle((int)result.triangleIndex).attributes);
               
				// Bit 15 becomes -1 and is treated as blocked. Every other index of 10 or more is
				// folded into 9.
				if (pResult.attr >= 10)
				{
					if (pResult.attr == 15)			// 立入禁止エリア上のとき
					{
						Debug.Log("#!# ATTR ERROR 進入禁止エリア attr :" + pResult.attr + " triangleIndex:" + pResult.triangleIndex + " hitPos[0]:" + pResult.hitPos[0] + " hitPos[0]:" + pResult.hitPos[1] + " hitPos[0]:" + pResult.hitPos[2]);
						pResult.attr = -1;	// 進入不可として扱う
					}
					else
					{
						pResult.attr = 9;	// 下り坂扱い
					}
				}
				return true;
            }
            else
            {
                // With no triangle found, attr is -1 and hitPos holds whatever the empty result
                // carried.
                pResult.attr = -1;
                return false;
            }
        }

        private int convAttrShift(int a)
        {
            // カリングなのでシフトにしておいたけど、bitにしたいのでここでシフトに変更
            return (int)System.Math.Log(a, 2);
        }

        public XmlScenery.Result kdTreeSearch(XmlScenery.Scenery mScenery, float[] pos)
        {
            return kdTreeNodeSearch( mScenery, pos,
                mScenery.TerrainAttr.KDTree.nodes.getKDTreeNode(0));
        }

        public XmlScenery.Result kdTreeNodeSearch(XmlScenery.Scenery mScenery, float[] pos, XmlScenery.KDTreeNode node)
        {
            // A node with float.MaxValue in position[0] or position[1] is an empty marker. It
            // returns the empty Result, which ends the recursion on that branch.
            if(node.position[0] != float.MaxValue
                && node.position[1] != float.MaxValue)
            {
                XmlScenery.Triangle tTriangle = mScenery.TerrainAttr.SurfaceAttrTriangle.getTriangle(node.triangleIndex);

                XmlScenery.Vertex tVertexTriangle1 = mScenery.TerrainAttr.Vertex.getVertex(tTriangle.vertexIndices[0]);
                XmlScenery.Vertex tVertexTriangle2 = mScenery.TerrainAttr.Vertex.getVertex(tTriangle.vertexIndices[1]);
                XmlScenery.Vertex tVertexTriangle3 = mScenery.TerrainAttr.Vertex.getVertex(tTriangle.vertexIndices[2]);

                // 2次元に落とし込む（yはSurface_attrにもたせているっぽいから）
                float[] tVertex = new float[3];
                tVertex[0] = pos[0];
                tVertex[1] = 0;
                tVertex[2] = pos[1];
                
                float[] hitPos = new float[3];

                if (pointInTriangle(tVertex,
                                       tVertexTriangle1.data,
                                       tVertexTriangle2.data,
                                       tVertexTriangle3.data,
                                       hitPos))
                {
					// A hit on this node's triangle returns at once, without visiting its
					// children.
					return new XmlScenery.Result(node.triangleIndex, hitPos);
                }

                int firstSearchIndex;
                int secondSearchIndex;

                // node.axis indexes the 2D pos, 0 for x and 1 for z. The other side is searched as
                // well, so a miss visits every node reachable from the root.
                if (pos[node.axis] < node.position[node.axis])
                {
                    firstSearchIndex = node.left;
                    secondSearchIndex = node.right;
                }
                else
                {
                    firstSearchIndex = node.right;
                    secondSearchIndex = node.left;
                }

                XmlScenery.Result tmpResult
                    = kdTreeNodeSearch(mScenery, pos, mScenery.TerrainAttr.KDTree.nodes.getKDTreeNode(firstSearchIndex));

                if (tmpResult.triangleIndex != -1)
                {
					return tmpResult;
                }

                // 上と同じ処理
                tmpResult
                    = kdTreeNodeSearch(mScenery, pos, mScenery.TerrainAttr.KDTree.nodes.getKDTreeNode(secondSearchIndex));
                
                if (tmpResult.triangleIndex != -1)
				{
					return tmpResult;
                }
				
            }
            // それでもない場合は選択しない
            return new XmlScenery.Result();
        }

        private bool pointInTriangle(float[] pPt, float[] pTriangle1, float[] pTriangle2, float[] pTriangle3, float[] pHit)
        {
            float s = 0;
            float t = 0;
            float u = 0;

            baryCentric(pPt, pTriangle1, pTriangle2, pTriangle3, ref s, ref t, ref u);
            // The point is accepted when t and u are non-negative and their sum is at most 1, so
            // edge points count as inside. The hit blends the vertices with weights s, t and u,
            // for example t = u = 0 gives s = 1 and the hit equals pTriangle1.
            if (t >= 0.0f && u >= 0.0f && t + u <= 1.0f)
            {
                pHit[0] = s * pTriangle1[0] + t *pTriangle2[0] + u * pTriangle3[0];
                pHit[1] = s * pTriangle1[1] + t *pTriangle2[1] + u * pTriangle3[1];
                pHit[2] = s * pTriangle1[2] + t *pTriangle2[2] + u * pTriangle3[2];

                return true;
            }
            return false;
        }

        /// <summary>
        /// This works relative to B, with v0 = C - B, v1 = P - B and v2 = A - B. It solves the 2x2
        /// system of dot products by Cramer's rule, and u = 1 - v - w makes the three weights sum
        /// to 1. If denom is 0 the weights become infinite or NaN, and pointInTriangle's range test
        /// then fails.
        /// </summary>
        private void baryCentric(float[] A, float[] B, float[] C, float[] P, ref float u, ref float v, ref float w)
        {
            Vec3 v0 = new Vec3(C[0] - B[0], C[1] - B[1], C[2] - B[2]);
            Vec3 v1 = new Vec3(P[0] - B[0], P[1] - B[1], P[2] - B[2]);
            Vec3 v2 = new Vec3(A[0] - B[0], A[1] - B[1], A[2] - B[2]);
            float d00 = v0.dot(v0);
            float d01 = v0.dot(v1);
            float d11 = v1.dot(v1);
            float d20 = v2.dot(v0);
            float d21 = v2.dot(v1);
            float denom = d00 * d11 - d01 * d01;
            float tmp = 1.0f / denom;
            v = (d11 * d20 - d01 * d21) * tmp;
            w = (d00 * d21 - d01 * d20) * tmp;
            u = 1.0f - v - w;
        }
    }
}

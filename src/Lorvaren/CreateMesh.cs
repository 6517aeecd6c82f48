/*
 * Builds vertex, color and triangle arrays for a track mesh drawn as two parallel strips, right
 * and left, from a PathData's straight and curved pieces. PathData supplies the vertex positions;
 * this class fixes the layout in rows of four points, two for the right strip and two for the
 * left, paints the colors and joins the rows into triangles. Each public Get method runs CalcCount
 * first, so the three arrays match as long as SetDrawType and the PathData stay the same between
 * calls. Call SetColor before GetColors, or every vertex keeps the default all-zero color.
 */
using UnityEngine;
using Lorvaren;
namespace Lorvaren
{
	public class CreateMesh 
	{
		
		Color m_StraightRight;
		Color m_StraightLeft;
		
		Color m_CurveRight;
		Color m_CurveLeft;
		
		int m_StraightCnt;
		int m_CurveCnt;
		
		int m_StraightPoints;
		int m_StraightIndices;
		
		int m_CurvePoints;
		int m_CurveIndices;
		
		/// <summary>
		/// Each curve piece is cut into m_CurveDiv*2 segments, which gives m_CurveDiv*2+1 rows of
		/// four vertices.
		/// </summary>
		int m_CurveDiv = 16;
		
		/// <summary>
		/// This is the value passed to PathData. SetDrawType overwrites it with half of its width
		/// argument, so 30 becomes 15.
		/// </summary>
		double m_Width = 15.0d;
		
		public CreateMesh()
		{
			
		}
		public void SetDrawType( int div, double width)
		{
			m_CurveDiv = div;
			m_Width = width * 0.5d;
		}
		public void SetColor(Color str_right, Color str_left, Color curve_right, Color curve_left)
		{
			m_StraightRight = str_right;
			m_StraightLeft = str_left;
			
			m_CurveRight = curve_right;
			m_CurveLeft = curve_left;
		}
		
		/// <summary>
		/// A straight piece takes 8 vertices (two rows of four) and 4 triangles. A curve takes
		/// (2·div+1)·4 vertices and 2·div·4 triangles, so div 16 with one curve gives 132 vertices
		/// and 128 triangles. The Indices fields count triangles, not ints.
		/// </summary>
		private void CalcCount( ref PathData pathdata)
		{
			m_StraightCnt = pathdata.GetStraightCount();
			m_CurveCnt = pathdata.GetCurveCount();
			
			m_StraightPoints = m_StraightCnt * 8;
			m_StraightIndices = m_StraightCnt * 4;
			
			m_CurvePoints = ( m_CurveDiv*2+1) * 4 * m_CurveCnt;
			m_CurveIndices = ( m_CurveDiv*2 ) * 4 * m_CurveCnt;
		}
		
		public void GetVertices(out Vector3[] vertices, ref PathData pathdata , bool trimType = false)
		{
			CalcCount( ref pathdata);
			int totalPoints = m_StraightPoints + m_CurvePoints;
			
			// An empty path leaves the out array null, and callers must handle that.
			if(totalPoints <= 0)
			{
				vertices = null;
				return;
			}
			
			// Stays under the mesh vertex limit named in the log; in that case nothing is filled.
			if(totalPoints >= 65000)
			{
				Debug.Log("vertexCount:" +  totalPoints + " is too large. A mesh may not have more than 65000 vertices.");
				vertices = null;
				return;
			}
			
			vertices = new Vector3[ totalPoints];
			
			// Straights are written first and curves after them, which is the order GetColors and
			// GetTriangles expect.
			pathdata.GetStraightVertices( ref vertices, m_Width , trimType);
			pathdata.GetCurveVertices( ref vertices, m_Width , m_CurveDiv);
			
		}
		
		public void GetColors(out Color[] colors, ref PathData pathdata, bool isMap, bool isIconCrush = false)
		{
			CalcCount(ref pathdata);
			
			int totalPoints = m_StraightPoints + m_CurvePoints;
			
			if(totalPoints <= 0)
			{
				colors = null;
				return;
			}
			
			if(totalPoints >= 65000)
			{
				Debug.Log("vertexCount:" + totalPoints + " is too large. A mesh may not have more than 65000 vertices.");
				colors = null;
				return;
			}
			
			colors = new Color[ totalPoints];
			
			Color transparent = new Color(0,0,0,0);
			
			// True only for a path with two or more straights and no curves. Such a path keeps its
			// first segment opaque.
			bool is_first_or_second = ((m_StraightCnt >= 2) && (m_CurveCnt == 0)) ? true : false;
			
			int i = 0;
			
			// Each straight piece has two rows of four. In each row, slots 0-1 belong to the right
			// strip and slots 2-3 to the left.
			for (int count = 0;count < m_StraightCnt * 2; ++ count)
			{
				colors[ i  ] = m_StraightRight;
				colors[ ( i + 1 )] = m_StraightRight;
				
				// For map drawing, the left strip is hidden by making it fully transparent.
				colors[ ( i + 2 )] = isMap ? transparent : m_StraightLeft;
				colors[ ( i + 3 )] = isMap ? transparent : m_StraightLeft;
				
				// Rows 0 and 1 form the first straight piece. Their right-strip alpha is set to
				// zero unless isIconCrush or is_first_or_second is true.
				if ( isIconCrush == false && is_first_or_second == false && count <= 1)
				{
					colors[ i].a = 0f;
					colors[ ( i + 1 )].a = 0f;
				}
				i+=4;
			}
			
			// Counts rows across all curves; for example, div 16 with 2 curves gives 66 rows.
			int _dataCnt = ( m_CurveDiv*2+1) * m_CurveCnt;
			
			for (int count = 0;count < _dataCnt; ++ count)
			{
				colors[ i  ] = m_CurveRight;
				colors[ ( i + 1 )] = m_CurveRight;
				
				colors[  ( i + 2 )] = isMap ? transparent : m_CurveLeft;
				colors[ ( i + 3 )] = isMap ? transparent : m_CurveLeft;
				
				i+=4;
			}
		}
		
		/// <summary>
		/// 線路のトライアングルメッシュを作成する
		/// </summary>
		/// <param name="indices">Indices.</param>
		/// <param name="pathdata">Pathdata.</param>
		public void GetTriangles(out int[] indices, ref PathData pathdata)
		{
			CalcCount( ref pathdata);
			
			int totalindices = m_StraightIndices + m_CurveIndices;
			
			if(totalindices <= 0)
			{
				indices = null;
				return;
			}
			
			// Three ints per triangle.
			indices = new int[totalindices * 3];
			
			int index = 0;
			int t = 0;
			for(int i=0;i < m_StraightCnt;i++)
			{
				// Joins the row at index..index+3 to the row at index+4..index+7. Triangles 2,6,3
				// and 6,7,3 make the left quad; 0,4,1 and 4,5,1 make the right quad.
				indices[ t      ] = index + 2;
				indices[ t  + 1 ] = index + 6;
				indices[ t  + 2 ] = index + 3;
				
				indices[ t  + 3 ] = index + 6;
				indices[ t  + 4 ] = index + 7;
				indices[ t  + 5 ] = index + 3;
				
				
				indices[ t  + 6 ] = index + 0;
				indices[ t  + 7 ] = index + 4;
				indices[ t  + 8 ] = index + 1;
				
				indices[ t  + 9 ] = index + 4;
				indices[t  + 10 ] = index + 5;
				indices[t  + 11 ] = index + 1;
				
				t += 12;
				// Straight pieces share no rows, so the next piece starts 8 vertices later.
				index += 8;
			}
			
			
			for ( int i = 0; i < m_CurveCnt; i++ )
			{
				for ( int j = 0; j < m_CurveDiv*2; j ++ )
				{ 
					indices[  t      ] = index + 2;
					indices[  t  + 1 ] = index + 6;
					indices[  t  + 2 ] = index + 3;
					
					indices[  t  + 3 ] = index + 6;
					indices[  t  + 4 ] = index + 7;
					indices[  t  + 5 ] = index + 3;


					indices[  t  + 6 ] = index + 0;
					indices[ t   + 7 ] = index + 4;
					indices[ t   + 8 ] = index + 1;
					
					indices[ t   + 9 ] = index + 4;
					indices[ t  + 10 ] = index + 5;
					indices[ t  + 11 ] = index + 1;
					
					t += 12;
					// Neighbouring curve rows share vertices, so each segment moves ahead by only
					// one row of 4.
					index += 4;
				}
				
				// Steps past the curve's last row so the next curve starts on its own rows. Each
				// curve then uses 2·div·4+4 = (2·div+1)·4 vertices, matching CalcCount.
				index += 4;
			}
		}
	}
}

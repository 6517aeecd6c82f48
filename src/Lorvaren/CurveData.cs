/*
 * Fits the path between a segment's start and end points, given their headings, as either a
 * straight line or a pair of arcs that meet at a joint, and writes the resulting lengths back into
 * the segment. The constructor runs Calc once and keeps its success flag. In the arc cases Calc
 * fills m_arc_1st and m_arc_2nd, and SetCurveLength stores their centre-line lengths. The length
 * and radius getters read those two arcs, so they depend on Calc having taken an arc path, which
 * the straight case does not do.
 */
using System;
using UnityEngine;

namespace Lorvaren {

/// <summary>
/// 曲線データのクラス
/// </summary>
public class CurveData {
    private const double PI = Math.PI;
    private const double PI2 = Math.PI * 2.0;

    //--------------------------------------
    // インスタンス変数
    /// <summary>
    /// セグメントの番号
    /// </summary>
    private int mSegmentIndex;

    /// <summary>
    /// 始点側の円弧
    /// </summary>
    public ArcPath m_arc_1st;
    /// <summary>
    /// 終点側の円弧
    /// </summary>
    public ArcPath m_arc_2nd;

    /// <summary>
    /// 直線ならtrue
    /// </summary>
    private bool mIsStraight;

    /// <summary>
    /// 補間曲線は正しく作られたならTrue
    /// </summary>
    private bool mResult;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CurveData(int aSegmentIndex, ref Segment segment) {
        mSegmentIndex = aSegmentIndex;
        // Calc also rewrites segment.length1, and length2 when arcs are built, which is why the
        // segment is passed by ref.
        mResult = Calc (ref segment);
    }


    /// <summary>
    /// 直線ならtrueを返す
    /// </summary>
    public bool isStraight {
        get {
            return mIsStraight;
        }
    }

    /// <summary>
    /// 補間曲線が正しく作られたならtrueを返す
    /// </summary>
    public bool result {
        get {
            return mResult;
        }
    }

    /// <summary>
    /// セグメント番号を返す
    /// </summary>
    public int GetSegmentIndex() {
        return mSegmentIndex;
    }

    /// <summary>
    /// セグメント番号加算
    /// </summary>
    public void AddSegmentIndex() {
        mSegmentIndex++;
    }

    /// <summary>
    /// セグメント番号減算
    /// </summary>
    public void SubSegmentIndex() {
        mSegmentIndex--;
    }

    /// <summary>
    /// 左右「以外」のZ方向オフセットは、呼び出し側が事前に行っておくこと。
    /// but, length1 and length2 will be replaced.
    /// </summary>
	public bool Calc(ref Segment seg)
	{
		mIsStraight = false;
		
		Point pnt1 = seg.beginPos; //始点
		Point pnt2 = seg.endPos;   //終点
		
	    //方向ベクトルに変換
		Point v1 = Point.fromPolar(1.0, seg.beginAngle);
	    // fromPolar with length -1 makes v2 point opposite the end heading; the second arc is
	    // built from the end point with this reversed direction.
	    Point v2 = Point.fromPolar(-1.0, seg.endAngle); //最終セグメントの終点方向ベクトルは反転させる
		
	    double pnt1_pnt2_angle = Math.Atan2(seg.endPos.y - seg.beginPos.y, seg.endPos.x - seg.beginPos.x );
		
	    // 始点と終点の角度が等しいなら、直線近似する。
		pnt1_pnt2_angle %= PI2;
		// % on a double keeps the dividend's sign, so negative angles are shifted up, e.g. -π/2
		// becomes 3π/2, putting all three angles in [0, 2π).
		if( pnt1_pnt2_angle<0 )
			pnt1_pnt2_angle += PI2;
		
		double begin_ang=seg.beginAngle;
		begin_ang %= PI2;
		if( begin_ang<0 )
			begin_ang+=PI2;
		
		double end_ang=seg.endAngle;
		end_ang %= PI2;
		if( end_ang<0 )
			end_ang+=PI2;
		
		// EPS is 0.01 degree in radians, about 1.75e-4, and serves as the tolerance both for the
		// straight test and for the joint angle check further down.
		double EPS=0.01*PI/180;
		
	    // 2種類の角度の関係を包含する
		double d;
		d=pnt1_pnt2_angle-begin_ang;
		if(d<0) d=-d;
		// d folds the absolute difference into [0, π]; e.g. chord 0.0001 and heading 2π-0.0001
		// give 2π-0.0002, folded to 0.0002.
		if(d>PI) d=PI2-d;
		// Straight only when both end headings lie along the chord; angles near 0 and 2π are
		// treated as equal.
		if( d<EPS )
		{
			d=pnt1_pnt2_angle-end_ang;
			if(d<0) d=-d;
			if(d>PI) d=PI2-d;
			if( d<EPS )
			{
				mIsStraight=true;
				
				// Only length1 is set here; length2 keeps whatever value the segment already had.
				seg.length1 = seg.beginPos.distance(seg.endPos);
				return true;
			}
		}

		// 離れる２直線の共有点(Pとする)を算出。
		Point ss=pnt2.subtract(pnt1);
		// s1 runs from 100 units ahead of the start along its heading to 100 units past the end
		// along its heading, and P1 ends up at its midpoint.
		Point s1=pnt2.add(v2.scale(-100));
		s1=s1.subtract(pnt1.add(v1.scale(100)));
		
		// 出合（線分の中点）
		Point sp=pnt1.add(ss.scale(0.50));
		// ２直線の交点が「出合」点。
		Point P1=pnt1.add(v1.scale(100));
		P1=P1.add(s1.scale(0.50));
	
		
		// 交点が求まらない場合は、始点と終点の中点で円弧を繋ぐ。
		Point? P = Point.intersectLines(sp, sp.add(ss.rotateLeft()), P1, P1.add(s1.rotateLeft()));
		
		// When the two construction lines give no intersection, both arcs meet at the chord
		// midpoint instead; zero curvature on either arc counts as failure.
		if ( P==null) {
		    Point Pnt = new Point((seg.beginPos.x+seg.endPos.x)*0.5,(seg.beginPos.y+seg.endPos.y)*0.5);
			
			//利用側でsegmentのzに値を入れておく。
			
			m_arc_1st = new ArcPath(seg.beginPos, v1, Pnt, true);
			
			if ( m_arc_1st.GetCurvature()==0.0 ) {
				return false;
			}
			
			m_arc_2nd = new ArcPath(seg.endPos, v2, Pnt, false);
			
			if( m_arc_2nd.GetCurvature()==0.0 ) {
				return false;
			}
			
			SetCurveLength(ref seg);
			return true;
		}
		
	    //「出合」点。
		Point JP = P.GetValueOrDefault();
		
		double radi = seg.beginPos.subtract(JP).length();
	    // An infinite distance to the intersection is handled like the straight test above,
	    // setting only length1.
	    if (radi==double.PositiveInfinity) {
			//無限大の時は直線として扱う。
	        mIsStraight = true;
			seg.length1 = seg.beginPos.distance(seg.endPos);
		    return true;
	    }
		
		if( radi>8000000000000000.0 ) {
	    // 線分同士が交差しない時は２本の線にする。
			Point Pnt = new Point((seg.beginPos.x+seg.endPos.x)*0.5,(seg.beginPos.y+seg.endPos.y)*0.5);
			
			//利用側でsegmentのzに値を入れておく。
			
			m_arc_1st = new ArcPath(seg.beginPos, v1, Pnt, true);
			
			if ( m_arc_1st.GetCurvature()==0.0 ) {
				return false;
			}
			
			m_arc_2nd = new ArcPath(seg.endPos, v2, Pnt, false);
			
			if( m_arc_2nd.GetCurvature()==0.0 ) {
				return false;
			}
			
			SetCurveLength(ref seg);
			return true;
		}
			
	    // 線分同士が交差するなら、円弧２本組みをでっち上げる。
	    if(radi>0) {
			Point vec1 = seg.beginPos.subtract(JP);
			Point vec2 = seg.endPos.subtract(JP);
			double jp_seg1 = Math.Atan2(vec1.y, vec1.x);
			double jp_seg2 = Math.Atan2(vec2.y, vec2.x);
			
			if (jp_seg1!=Double.NaN && jp_seg2!=Double.NaN ) {
				// 接続点を中央に持て。。
				double init_ang= (jp_seg1 + jp_seg2) * 0.50;
				double min_dist = Double.PositiveInfinity;
				int N = 36;
				// With N = 36 the step is 5 degrees, so j covers a half-turn and i = 1 adds π to
				// reach the opposite side, giving 72 candidates around the whole circle.
				double d_ang= Math.PI/N;
				ArcPath first_arc = null;
				ArcPath second_arc = null;
				for(int j=0; j<N; ++j) {
		            for (int i = 0; i < 2; i++) {
						//始点と終点に対して３６方向、２系統の候補を作る。
		                double rad = radi;
		                double ang;
		                if (i == 0) ang = init_ang;
		                else ang = init_ang + PI;
						Point J = JP.add(Point.fromPolar(rad, ang));
						
						var tmp_first_arc = new ArcPath(seg.beginPos, v1, J, true);
						var tmp_second_arc = new ArcPath(seg.endPos, v2, J, false);
						
						if(tmp_first_arc.GetCurvature()==0.0 ||
							   tmp_second_arc.GetCurvature()==0.0 ){
							continue;
						}

						double jA = tmp_first_arc.GetJointAngle();
						double jB = tmp_second_arc.GetJointAngle();

						//半回転を超えた場合には採用しない。
						double sumAng = jA-jB;
						
						// % keeps the sign, so sumAng lands in (-2π, 2π) and the branches below
						// move it into (-π, π]; e.g. 5π/3 becomes -π/3.
						sumAng = sumAng % PI2;
						
						if( sumAng>-PI && sumAng<=PI ) {
							//なにもしない。
						}else
						if( sumAng>PI ){
							sumAng = sumAng - PI2;
						}else//<=-Pi
						{
							sumAng = sumAng + PI2;
						}
						
						sumAng = Math.Abs(sumAng);
						
						// 半回転を超えたらアウト
						sumAng = sumAng - PI;
						sumAng = Math.Abs(sumAng);
						// After the folds sumAng is how far the two joint angles are from being
						// exactly π apart; beyond EPS the search stops at once and falls back to
						// the chord midpoint, even if later candidates would have passed.
						if( sumAng>EPS ) {
							
							Point MM = new Point((seg.beginPos.x+seg.endPos.x)*0.5,(seg.beginPos.y+seg.endPos.y)*0.5);
							
							m_arc_1st = new ArcPath(seg.beginPos, v1, MM, true);
							
							if( m_arc_1st.GetCurvature()==0.0 ) {
								return false;
							}

							m_arc_2nd = new ArcPath(seg.endPos, v2, MM, false);
							
							if( m_arc_2nd.GetCurvature()==0.0 ) {
								return false;
							}
							
							SetCurveLength(ref seg);
							return true;
						}
						
						double M = tmp_first_arc.length() + tmp_second_arc.length();
						// Keeps the shortest total in which each arc is at least 30% of it, and
						// the 1e-9 margin keeps the earlier candidate on a near tie; e.g. arcs of
						// 20 and 80 give 0.2 for the first and are skipped.
						if(M + 0.000000001 < min_dist
						   && tmp_first_arc.length()/M>=0.3
						   && tmp_second_arc.length()/M>=0.3 ) {
							min_dist = M;
							first_arc = tmp_first_arc;
							second_arc = tmp_second_arc;
			
							//利用側でsegmentのzに値を入れておく。
						}
		            }
		            init_ang += d_ang;
		        }//for j<N
				// min_dist is still infinite only when no candidate passed; the method then logs
				// and returns false without assigning the arcs.
				if( min_dist<Double.PositiveInfinity ) {
					m_arc_1st = first_arc;
					m_arc_2nd = second_arc;
						
					SetCurveLength(ref seg);
					return true;
				}else{
					Debug.Log("条件を満たすジョイントが無い");
				}
				
			}else{
				Debug.Log("始点 or 終点の角度算出に失敗");	
			}
		}else{//if(radi>0)
			Debug.Log("半径がゼロ");
		}
        
	    return false;

	}

	/// <summary>
	/// コースデータの情報が正しく作成された場合は、左右軌道の長さに曲線補正を入れる。
	/// </summary>
	private void SetCurveLength(ref Segment seg) {
		// A deviation of 0 gives the centre-line length, radius times the absolute swept angle.
		seg.length1 = GetRightLength1st(0f);   // 始点側円弧の長さ計算
    	seg.length2 = GetRightLength2nd(0f);    // 終点側円弧の長さ計算
	}

	/// <summary>
	/// 始点側円弧を左にずらした軌道の計算
	/// </summary>
	/// <returns>左通過軌道の長さ</returns>
	public double GetLeftLength1st(double deviation)
	{		
		double rad = m_arc_1st.GetRadius();
		// Offsetting left grows a clockwise arc's radius and shrinks a counter-clockwise one, and
		// the right-hand getters use the opposite signs; e.g. radius 10, swept 0.5 rad, clockwise,
		// deviation 2: left gives 12 × 0.5 = 6, right 8 × 0.5 = 4.
		rad += m_arc_1st.IsClockwise() ? deviation : -deviation;
		// An offset reaching the centre makes the radius non-positive, and the length is reported
		// as 0.
		if (rad <= 0.0) return 0.0;

		double diff = Math.Abs(m_arc_1st.diffAngle());

		// 半径×角度のラジアン値で円周に対する線分の長さが求まる
		return rad * diff;    
	}

	/// <summary>
	/// 始点側円弧を右にずらした軌道の計算
	/// </summary>
	/// <returns>右通過軌道の長さ</returns>
	public double GetRightLength1st(double deviation)
	{		
		double rad = m_arc_1st.GetRadius();
		rad += m_arc_1st.IsClockwise() ? -deviation : deviation;
		if (rad <= 0.0) return 0.0;

		double diff = Math.Abs(m_arc_1st.diffAngle());

		// 半径×角度のラジアン値で円周に対する線分の長さが求まる
		return rad * diff;    
	}

	/// <summary>
	/// 終点側円弧を左にずらした軌道の計算
	/// </summary>
	/// <returns>左通過軌道の長さ</returns>
	public double GetLeftLength2nd(double deviation)
	{
		double rad = m_arc_2nd.GetRadius();
		rad += m_arc_2nd.IsClockwise() ? deviation : -deviation;
		if (rad <= 0.0) return 0.0;

		double diff = Math.Abs(m_arc_2nd.diffAngle());

		// 半径×角度のラジアン値で円周に対する線分の長さが求まる
		return rad * diff;    
	}

	/// <summary>
	/// 終点側円弧を右にずらした軌道の計算
	/// </summary>
	/// <returns>右通過軌道の長さ</returns>
	public double GetRightLength2nd(double deviation)
	{
		double rad = m_arc_2nd.GetRadius();
		rad += m_arc_2nd.IsClockwise() ? -deviation : deviation;
		if (rad <= 0.0) return 0.0;

		double diff = Math.Abs(m_arc_2nd.diffAngle());

		// 半径×角度のラジアン値で円周に対する線分の長さが求まる
		return rad * diff;    
	}
	
	public double GetRadius1st() {
		return m_arc_1st.GetRadius();
	}
	
	public double GetRadius2nd() {
		return m_arc_2nd.GetRadius();
	}
	
	public double GetDiffAngle1st() {
		return m_arc_1st.diffAngle();
	}
	
	public double GetDiffAngle2nd() {
		return m_arc_2nd.diffAngle();
	}
	
}

}

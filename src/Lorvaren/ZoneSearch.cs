/*
 * Splits the course's rail groups into zones by scenery attribute. full_search steps through each
 * long Normal group at a fixed interval and looks up scenery at each sampled point with a k-d tree
 * search. Runs of the same attribute then become separate groups. Other groups, and Normal groups
 * no longer than the interval, are copied through unchanged. search runs full_search and keeps the
 * result in StaticObj.m_before_groupList.
 */
using UnityEngine ;
using System.Collections.Generic ;


//
// XmlSceneryからannotationを参照して、シーナリーを探すクラス
//

namespace Lorvaren
{
	class ZoneSearch
	{
		// PRIVATE変数
		const	int						NumOfUnitToSearchSceneryAttr	= 3 ;	// 種類を切り替えるときの最小ユニット数
		private	LinkedList<GroupInfo>		m_pureGroupList			= null ;
		private Segment[]					m_segments				= null ;
		private	KDTreeSearch				m_kdTreeSearcher		= null ;
		private	double						m_startV				= 0.0 ;		// 検索範囲の上限座標
		private	int							m_segments_length		= 0 ;
		private	double						m_startUnitV			= 0.0 ;		// ゾーン切り替えの切れ目となる座標
		private	double						m_endUnitV				= 0.0 ;		// 始点を基準とした終点座標
		private	double						m_sceneryCallInterval	= 50.0 ;	// シーナリ呼出し時の間隔(デフォルト50m)
		// コンストラクタ
		public ZoneSearch( LinkedList<GroupInfo> groupList, Segment[] segments, double startV, int segments_length )
		{
			m_pureGroupList			= groupList ;
			m_kdTreeSearcher		= new KDTreeSearch() ;
			m_segments				= segments ;
			m_startV				= startV ;
			m_segments_length		= segments_length ;
		}
		// PUBLIC関数
		//
		/// <summary>
		/// search
		/// </summary>
		public LinkedList<GroupInfo> search()
		{
			LinkedList<GroupInfo>			m_vResGroupList ;
			m_vResGroupList = full_search() ;

			// バックアップ
			StaticObj.m_before_groupList = m_vResGroupList ;
			return m_vResGroupList ;
		}

		// PRIVATE関数
		//
		/// <summary>
		/// searchSegmentStartEnd
		/// -コース編集専用(NGMC-2178)
		/// セグメントリスト及びIDリストから、開始点と終了点を算出する
		/// </summary>
		//
		private bool searchSegmentStartEnd()
		{
			if( StaticObj.m_idList == null ){
				// m_idList が無い場合は何もしない
				return false;
			}

			double vItr = 0.0;

			// Adds up length1 and length2 of each segment to get the position where the next
			// segment starts. The start is the first position whose segment index Find reports as
			// present. Find returns 0 when nothing matches, so index 0 counts as absent, and 0.0
			// also serves as unset, so a start at 0.0 counts as not found.
			for ( int ite_id=0; ite_id<m_segments_length; ++ite_id ) {
				int res = StaticObj.m_idList.Find(id => id == ite_id);	/// 見つからなかったら0

				// 開始点探索
				if( m_startUnitV==0.0 && res!=0 ) {
					m_startUnitV = vItr;
				}

				// 終了点探索
				if( m_endUnitV==0.0 && res==0 ) {
					m_endUnitV = vItr;
				}

				// 検索終了
				if( m_startUnitV!=0.0 && m_endUnitV!=0.0 ) {
					break;	/// 抜ける
				}

				vItr+= m_segments[ite_id].length1;
				vItr+= m_segments[ite_id].length2;
			}
			// The end is the position reached when the loop stops, whether through the break or by
			// running out of segments.
			m_endUnitV = vItr;
			if( m_startUnitV==0.0 || m_endUnitV==0.0 ) {
				return false;
			}
			return true;
		}

		//
		/// <summary>
		/// Full_search
		/// </summary>
		//
		public	LinkedList<GroupInfo> full_search()
		{
			XmlScenery.SearchResult	SResult = new XmlScenery.SearchResult ();
			LinkedList<GroupInfo>	vResGroupList = new LinkedList<GroupInfo> () ;
			double					vAcc = 0.0 ;
			double					vIttr = 0.0 ;
			int						cnt = 0 ;
			int						val = 0 ;

			// コース長が3kmを超える場合は、コース長に応じて呼出し間隔を広げる
			if ( StaticObj.m_inputPath.CourseTotalLength>3000.0 ) {
				// Example: a 4500 m course gives 4500/60 = 75 m between samples; the length is cut
				// to an int before the integer division.
				int vAccCalc = (int)(StaticObj.m_inputPath.CourseTotalLength)/60;
				m_sceneryCallInterval = vAccCalc;
			}

			// 【コース探索法及び区画整理法】
			// Normal区間について、m_sceneryCallIntervalの間隔でシーナリを探索し、
			// 近傍で見つかったシーナリの属性ごとに区間を分割して返す。
			for( LinkedListNode<GroupInfo> rail_group_node = m_pureGroupList.First ; rail_group_node != null ; rail_group_node = rail_group_node.Next )
			{
				if( rail_group_node.Value.group == RAILGROUP_ATTR.Normal ) {
					//------------------------------------------------------- If_1
					double vRange = rail_group_node.Value.vEnd-rail_group_node.Value.vBegin;

					// Only Normal groups longer than the interval are sampled.
					if ( vRange <= m_sceneryCallInterval ) {
						//この区間はすぐ終わるので探索しない
						vResGroupList.AddLast( rail_group_node.Value );
					} else {
						GroupInfo new_info = new GroupInfo ();
						vAcc = rail_group_node.Value.vBegin;
						vIttr = rail_group_node.Value.vBegin ;
						val = (int)rail_group_node.Value.group ;
						double max_len = rail_group_node.Value.vEnd;
						// Sampling, and the last zone, stop at m_startV when it lies below the
						// group's end.
						if ( max_len > m_startV ) max_len = m_startV ;
						while( max_len > vAcc )
						{
							Point point = new Point () ;
							double yaw2 = 0.0 ;
							// A point that cannot be placed is skipped, but the position still
							// moves on.
							if ( StaticObj.m_inputPath.GetDecoPosition( vAcc, false, ref yaw2, ref point ) )
							{
								SResult = new XmlScenery.SearchResult() ;
								if( ! this.m_kdTreeSearcher.search( StaticObj.m_scenery, point, ref SResult ) )
								{
									// A failed search counts as attribute 9.
									SResult.attr = 9;
								}
								// Attribute -1 or above 10 closes the zone so far as Normal and
								// restarts with val 9 and a count of zero.
								if( SResult.attr == -1 ||
									SResult.attr > 10 ){
									// 取得情報が所望の属性外
									new_info = new GroupInfo();
									new_info.group = RAILGROUP_ATTR.Normal ;
									new_info.vBegin = vIttr ;
									new_info.vEnd = vAcc ;
									vResGroupList.AddLast( new_info ) ;
									cnt = 0;
									vIttr = vAcc;
									val = 9;
								} else if( rail_group_node.Value.vBegin == vAcc )
								{
														// If_1_分岐_0
									// 性質範囲の開始点
									cnt = 0 ;
									vIttr = vAcc ;
									// The first sample sets the run's attribute. Values of -1 or
									// above 10 already took the branch above, so only 10 itself
									// turns into 9 here.
									val = (int)(SResult.attr==-1?9:SResult.attr>=10?9:SResult.attr);
								} else if( SResult.attr != val &&
											cnt >= NumOfUnitToSearchSceneryAttr )
								{
														// If_1_分岐_1
									// 同じシーナリが一定回数以上続いた後に異なる属性があった場合
									new_info = new GroupInfo() ;
									// cnt counts repeats after a run's first sample, so a run
									// needs four samples before a change closes it. Example with
									// interval 50 starting at 0: samples at 0, 50, 100 and 150
									// give 3 and the one at 200 gives 5, so cnt is 3 at 200. A
									// zone with attribute 3 spans 0 to 200, and a run of 5 starts
									// there.
									new_info.group = (RAILGROUP_ATTR)val ;
									new_info.vBegin = vIttr ;
									new_info.vEnd = vAcc ;
									vResGroupList.AddLast( new_info ) ;
									cnt = 0 ;
									vIttr = vAcc ;
									val = SResult.attr ;
								} else if( SResult.attr == val ){
														// If_1_分岐_2
									cnt++ ;
								} else
								{
														// If_1_分岐_3
									if( vResGroupList.Count == 0 || vResGroupList.Last == null ){
										// This branch handles a change before the run is long
										// enough. With no zone emitted yet, the input group is
										// emitted from vIttr to vAcc and keeps the group's own
										// attribute.
										new_info = rail_group_node.Value ;
										new_info.vBegin = vIttr ;
										new_info.vEnd = vAcc ;
										vResGroupList.AddLast( new_info ) ;
										vIttr = vAcc ;
									} else {
										// 直近のgroupがコーナー系でなければ、その終点を延ばす
										new_info = vResGroupList.Last.Value;
										// Otherwise the previous zone is stretched to this point.
										// A HomeStraight or corner zone keeps its end instead, and
										// the next zone starts from that end.
										if ( vResGroupList.Last.Value.group != RAILGROUP_ATTR.HomeStraight &&
											vResGroupList.Last.Value.group != RAILGROUP_ATTR.CornerRight &&
											vResGroupList.Last.Value.group != RAILGROUP_ATTR.CornerLeft &&
											vResGroupList.Last.Value.group != RAILGROUP_ATTR.TightCorner){
											new_info.vEnd = vAcc;
											vResGroupList.Last.Value = new_info;
											vIttr = vAcc ;
										} else {
											vIttr = new_info.vEnd;
										}
									}

									cnt = 0 ;
									val = SResult.attr ;
								}
							}
							vAcc += m_sceneryCallInterval;
						}
						new_info = new GroupInfo () ;
						// The last zone keeps the run's attribute only if the run reached the
						// count, and becomes 9 otherwise; it always ends at max_len.
						new_info.group = (RAILGROUP_ATTR)((cnt>=NumOfUnitToSearchSceneryAttr)?val:9) ;
						new_info.vBegin = vIttr ;
						new_info.vEnd = max_len ;
						vResGroupList.AddLast( new_info ) ;
					}
				}
				else
				{
					//------------------------------------------------------ If_2
					vResGroupList.AddLast( rail_group_node.Value );
				} //--------------------------------------------------------
			}
			return vResGroupList ;
		}

	}
}

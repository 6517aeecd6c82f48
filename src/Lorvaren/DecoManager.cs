/*
 * Keeps the course's rail layout and its decoration items, and writes both out in binary form.
 * SetRail lays rail units from the rail data onto the course, stretches the middle ones to fit
 * between the fixed start and goal units, and records where each side's tracks are occupied;
 * SaveRoad then writes those rails. Decorations are created, moved, deactivated and reactivated by
 * ID, and each active one is also filed in a set for its side and track; CreateItemArray builds
 * sorted area arrays from those sets for the getters. SetCliffArea must run before SaveDecoration,
 * which lays automatic cliffs in the kept cliff ranges, picks a rail unit for each active item
 * through the function given to SetItemRandFunc, and writes everything ordered by position.
 * GetRelocatedItems and GetOverlapItems record each shift or deactivation as a RelocatedItem,
 * which UndoItems and RedoItems replay.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Lorvaren
{
	/// <summary>
	/// デコ配置マネージャー
	/// </summary>
	public class DecoManager
	{
		/// <summary>
		/// Chooses a rail unit index for an item from its side, its decoRailType and its track.
		/// SaveDecoration stores the result in m_railUnitIndex and writes only items whose index
		/// falls inside railUnits.
		/// </summary>
		public delegate int ItemRandFunc( bool isLeft, int decoRailType, Track track );

		private const int kLineInfoByte = 6;		// ライン情報のバイト数（左右情報+コーションフラグ+デコ配置区間数）

		/// <summary>
		/// GetDecoObjRemains counts only active items against this limit.
		/// </summary>
		private const int kMax = 1000;			// 配置できるデコの最大数

		/// <summary>
		/// SetCliffArea widens every cliff range by this much at both ends, both when testing it
		/// for hits and when storing it.
		/// </summary>
		public static double CliffTransitionLength = 50.0;	// 崖の最大長

		//==============
		// メンバ
		//==============

		private ItemRandFunc m_itemRandFunc;

		/// <summary>
		/// Attribute → indices into railGroups of the groups that have at least one transition,
		/// loop or random item; PickRailGroup draws from this.
		/// </summary>
		private MultiDictionary<RAILGROUP_ATTR, int> m_railGroupDecoBook;
		/// <summary>
		/// Groups with none of those items, with CliffLeft and CliffRight keyed as AutoCliffLeft
		/// and AutoCliffRight; AllocateCliff draws from this.
		/// </summary>
		private MultiDictionary<RAILGROUP_ATTR, int> m_inactiveRailGroupDecoBook;
		/// <summary>
		/// Rail unit uuid → index into railUnits, rebuilt by SetRail; looking up a uuid that
		/// railDictionary lacks throws KeyNotFoundException.
		/// </summary>
		private Dictionary<ulong, int> m_assetDictionary;

		/// <summary>
		/// Next item ID; it starts at 1, so CreateDecoObj never issues 0.
		/// </summary>
		private int m_USIDcounter = 1;

		/// <summary>
		/// Deactivated items stay here; the active and inactive ID sets tell which state each ID is
		/// in, and an ID is in at most one of them.
		/// </summary>
		private Dictionary<int, DecoObj> m_decoObjs = new Dictionary<int, DecoObj>();	// 配置しているデコリストの一括管理

		private HashSet<int> m_activeDecoObjIDs = new HashSet<int>();
		private HashSet<int> m_inActiveDecoObjIDs = new HashSet<int>();

		/// <summary>
		/// An active item whose track is A, B, AB or CURB is also in exactly one of these eight
		/// sets, chosen by m_isLeft and m_itemTrack; other track values go in none.
		/// </summary>
		private HashSet<int> m_leftAItemIDs = new HashSet<int>();		// 左側デコアイテムリスト（道路Ａ）
		private HashSet<int> m_leftBItemIDs = new HashSet<int>();		// 左側デコアイテムリスト（道路Ｂ）
		private HashSet<int> m_leftABItemIDs = new HashSet<int>();	// 左側デコアイテムリスト（道路ＡＢ）
		private HashSet<int> m_leftCurbItemIDs = new HashSet<int>();	// 左側デコアイテムリスト（縁石）
		private HashSet<int> m_rightAItemIDs = new HashSet<int>();	// 右側デコアイテムリスト（道路Ａ）
		private HashSet<int> m_rightBItemIDs = new HashSet<int>();	// 右側デコアイテムリスト（道路Ｂ）
		private HashSet<int> m_rightABItemIDs = new HashSet<int>();	// 右側デコアイテムリスト（道路ＡＢ）
		private HashSet<int> m_rightCurbItemIDs = new HashSet<int>();	// 右側デコアイテムリスト（縁石）

		/// <summary>
		/// Rails laid by SetRail, sorted with comparer_AllocatedRail once laying is done; SaveRoad
		/// reads them in that order.
		/// </summary>
		private List<AllocatedRail> m_allocatedRails = new List<AllocatedRail>();

		/// <summary>
		/// m_nextStartVpos grows from 0 as start units are laid, and m_nextGoalVpos shrinks from
		/// the course length as goal units are laid; the span between them is the middle that the
		/// normal groups fill.
		/// </summary>
		private double m_nextStartVpos;		//!< 割当が完了した先頭
		private double m_nextGoalVpos;		//!< 割当が完了した末尾
		private double m_allocatedLength;	//!< 固定区間として割り当て終わった線路長
		private double m_allocatedStartLength;	//!< 通常区間として割り当て終わった線路長

		/// <summary>
		/// Stretches returned by ZoneSearch; SetRail walks them to choose a group for each.
		/// </summary>
		private LinkedList<GroupInfo> m_list;

		/// <summary>
		/// Filled by SetCliffArea with track positions widened by CliffTransitionLength;
		/// SaveDecoration reads them, so SetCliffArea has to run first.
		/// </summary>
		private HitArea[] m_cliffLeft;	//!< 崖範囲（左側）
		private HitArea[] m_cliffRight;	//!< 崖範囲（右側）

		/// <summary>
		/// Track-position ranges occupied by rails on each side and track, set by SetRail.
		/// </summary>
		private HitArea[] m_occupiedAreaLeftA;
		private HitArea[] m_occupiedAreaLeftB;
		private HitArea[] m_occupiedAreaRightA;
		private HitArea[] m_occupiedAreaRightB;
		/// <summary>
		/// Sorted ranges taken by active items per side and track, rebuilt by CreateItemArray. The
		/// right A and right AB arrays also hold left items with m_isRightMove, projected to the
		/// right side.
		/// </summary>
		private HitArea[] m_itemAreaLeftA;
		private HitArea[] m_itemAreaLeftB;
		private HitArea[] m_itemAreaLeftAB;
		private HitArea[] m_itemAreaLeftCurb;
		private HitArea[] m_itemAreaRightA;
		private HitArea[] m_itemAreaRightB;
		private HitArea[] m_itemAreaRightAB;
		private HitArea[] m_itemAreaRightCurb;

		/// <summary>
		/// IDs of left A items (this set) and left AB items (next set) that have m_isRightMove,
		/// collected by CreateItemArray.
		/// </summary>
		private HashSet<int> m_itemAreaRightIDs = new HashSet<int>();
		private HashSet<int> m_itemAreaRightOnLeftIDs = new HashSet<int>();

		private Queue<DecoSprJob> m_sprQueue = new Queue<DecoSprJob>();
		/// <summary>
		/// Orders rails by vBegin, with every Goal rail after all others, so the goal units laid
		/// backward from the course end still come last. Example: a Goal rail at 950 sorts after a
		/// Normal rail at 980.
		/// </summary>
		private static System.Comparison<AllocatedRail> comparer_AllocatedRail = (a, b) =>
		{
			if (a.group == RAILGROUP_ATTR.Goal && b.group != RAILGROUP_ATTR.Goal) return 1;
			if (a.group != RAILGROUP_ATTR.Goal && b.group == RAILGROUP_ATTR.Goal) return -1;

			var d = a.vBegin - b.vBegin;
			if (d < 0) return -1;
			if (d > 0) return 1;
			return 0;
		};

		/// <summary>
		/// Orders items by m_vpos, ascending.
		/// </summary>
		private static System.Comparison<DecoObj> comparer_deco_obj = (a, b) =>
		{
			var d = a.m_vpos - b.m_vpos;
			if (d < 0) return -1;
			if (d > 0) return 1;
			return 0;
		};

		/// <summary>
		/// Sum of crowdCount over every rail unit laid by SetRail; it is reset at the start of each
		/// SetRail.
		/// </summary>
		private int crowdCount;		//!< 群衆

		/// <summary>
		/// 
		/// </summary>
		/// <param name="f"></param>
		public void SetItemRandFunc( ItemRandFunc f )
		{
			// While this is null, SaveDecoration writes only the automatic cliffs and none of the
			// user items.
			m_itemRandFunc = f;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="decoObjs"></param>
		public void GetArrDecoObj( out DecoObj[] decoObjs )
		{
			// Returns a fresh array of every item, active or inactive, in dictionary order.
			decoObjs = new DecoObj[ m_decoObjs.Count ];
			m_decoObjs.Values.CopyTo( decoObjs, 0 );
		}

		/// <summary>
		/// 群衆数を取得する
		/// </summary>
		/// <returns></returns>
		public int crowd_count
		{
			get { return crowdCount; }
		}

		/// <summary>
		/// デコアイテムの残数を取得する
		/// </summary>
		/// <returns></returns>
		public int GetDecoObjRemains()
		{
			// Example: 950 active items leave 50; inactive items are not counted.
			return kMax - m_activeDecoObjIDs.Count;
		}


		/// <summary>
		/// 線路割当の開始点を決める
		/// </summary>
		/// <param name="attr"></param>
		/// <param name="railGroup"></param>
		private void AllocateFixedRailStart( RAILGROUP_ATTR attr, ref XmlRail.RailGroup railGroup )
		{
			AllocatedRail apr;

			// 周回線路でなければ、ホームストレートの残り分を先に割り当てておく
			if( StaticObj.m_isLoop == false )
			{
				// On a one-way course, the dummy part of the home straight before the one-way start
				// is reserved first as a plain rail, so fixed start units begin after it.
				double len = StaticObj.m_homeStraightLength -StaticObj.m_oneWayStartLength;
				apr = new AllocatedRail( m_nextStartVpos, len );
				m_nextStartVpos += len;
				m_allocatedRails.Add( apr );
				m_allocatedLength += apr.length;
			}

			// Each transition item is laid in order, right after the previous one, as a
			// fixed-width rail, so the stretching of the middle leaves it unchanged.
			for( int k=0; k<railGroup.itemTransition.Length; k++ )
			{
				XmlRail.RailGroupItem item = railGroup.itemTransition[k];
				int itemsIndex = m_assetDictionary[ item.uuid ];
				XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[ itemsIndex ];
				double unitLength = railUnit.unitLength;

				apr = new AllocatedRail( attr, ref item, m_nextStartVpos, unitLength, ref railUnit.dispositionA, ref railUnit.dispositionB, true );
				m_nextStartVpos += unitLength;
				crowdCount += railUnit.crowdCount;

				m_allocatedRails.Add( apr );
				m_allocatedLength += apr.length;
			}
		}

		/// <summary>
		/// 線路割当の終了点を決める
		/// </summary>
		/// <param name="attr"></param>
		/// <param name="railGroup"></param>
		private void AllocateFixedRailGoal( RAILGROUP_ATTR attr, ref XmlRail.RailGroup railGroup )
		{
			// Goal items are laid from the last one backward, each ending where the previous one
			// began, so the last item ends at the course end. Example: a course end of 1000 with
			// units of 20 then 30 puts the second at 970..1000 and the first at 950..970.
			for( int k = railGroup.itemTransition.Length-1; k>=0; k-- )
			{
				XmlRail.RailGroupItem item = railGroup.itemTransition[k];
				int index = m_assetDictionary[ item.uuid ];
				XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[ index ];
				double unitLength = railUnit.unitLength;

				AllocatedRail apr = new AllocatedRail( attr, ref item, m_nextGoalVpos - unitLength, unitLength, ref railUnit.dispositionA, ref railUnit.dispositionB, true );
				m_nextGoalVpos -= unitLength;
				crowdCount += railUnit.crowdCount;
				m_allocatedRails.Add( apr );
				m_allocatedLength += apr.length;
			}
		}

		/// <summary>
		/// 線路を割り当てる
		/// </summary>
		/// <param name="startVpos"></param>
		/// <param name="goalVpos"></param>
		/// <param name="attr"></param>
		/// <param name="railGroup"></param>
		/// <param name="isForward"></param>
		/// <param name="isOneWayDummyRin"></param>
		/// <returns></returns>
		private double AllocateRail( double startVpos, double goalVpos, RAILGROUP_ATTR attr, ref XmlRail.RailGroup railGroup, bool isForward, bool isOneWayDummyRin )
		{
			// Lays one stretch from startVpos toward goalVpos: the opening transition item, then
			// loop or random units until one reaches the goal, then the closing transition. Every
			// rail laid here is stretchable and counted in m_allocatedStartLength.
			if( 1 <= railGroup.itemTransition.Length )
			{
				XmlRail.RailGroupItem item = railGroup.itemTransition[0];
				int itemsIndex = m_assetDictionary[ item.uuid ];
				XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[ itemsIndex ];
				double unitLength = railUnit.unitLength;

				AllocatedRail apr = new AllocatedRail( attr, ref item, startVpos, unitLength, ref railUnit.dispositionA, ref railUnit.dispositionB, false );
				startVpos += unitLength;
				crowdCount += railUnit.crowdCount;

				m_allocatedRails.Add( apr );

				m_allocatedStartLength += apr.length;
			}

			double transitionLength = 0.0;
			float[] transitionDisposition_A = new float[ 4 ];
			float[] transitionDisposition_B = new float[ 4 ];

			// The second transition item, if present, is held back to close the stretch once the
			// goal is reached; its dispositions are copied into local arrays that are passed when
			// it is laid.
			if( 2 <= railGroup.itemTransition.Length )
			{
				XmlRail.RailGroupItem item = railGroup.itemTransition[1];
				int itemsIndex = m_assetDictionary[ item.uuid ];
				XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[ itemsIndex ];
				transitionLength = railUnit.unitLength;

				railUnit.dispositionA.CopyTo( transitionDisposition_A, 0 );
				railUnit.dispositionB.CopyTo( transitionDisposition_B, 0 );
			}



			int itemLoopIndex = 0;

			// ループ位置をでたらめに決める
			if( 0 < railGroup.itemLoop.Length )
			{
				// The integer form of Random.Range excludes the maximum, so the start is a valid
				// index. Because the loop increments before reading, the first loop item used is
				// the one after it. Example: 3 items with a start of 2 give 0, 1, 2, 0, …
				itemLoopIndex = Random.Range( 0, railGroup.itemLoop.Length );
			}

			// ランダムアイテムの重み付けの合計を求める
			float itemRandTotalWeight = 0.0f;
			// Total of the appearance weights, used as the range of each weighted draw below.
			if( 0 < railGroup.itemRandom.Length )
			{
				foreach( XmlRail.RailGroupItem rgi in railGroup.itemRandom )
				{
					itemRandTotalWeight += rgi.appearance;
				}
			}


			for(;;)
			{
				XmlRail.RailGroupItem item;



				// ループアイテムのなかから都度アイテムを決める場合は次のものを参照する
				if( railGroup.itemLoop.Length > 0 )
				{
					itemLoopIndex++;

					if( itemLoopIndex >= railGroup.itemLoop.Length )
					{
						itemLoopIndex = 0;
					}
					item = railGroup.itemLoop[ itemLoopIndex ];

				}
				// ランダムアイテムが有効なら、重み付けに応じてランダムに決定
				else if( 0 < railGroup.itemRandom.Length )
				{
					// Weighted pick: weights are subtracted until the draw is used up. Example:
					// weights 1 and 3 with a draw of 2.5 give 1.5, then -1.5, so the second item
					// is chosen. If rounding never brings the draw to zero, the last item stays
					// chosen.
					float rand = Random.Range( 0.0f, itemRandTotalWeight);
					itemLoopIndex = 0;
					do
					{
						item = railGroup.itemRandom[ itemLoopIndex ];
						rand -= item.appearance;
						if( rand <= 0.0f ) break;
					} while( ++itemLoopIndex < railGroup.itemRandom.Length );
				}
				// ループ無し、ランダム無しの場合は、一個目のアイテムを割り当てて終了
				else
				{
					// Without loop or random items, only the opening transition is laid, and no
					// closing transition.
					break;
				}

				int itemsIndex = m_assetDictionary[ item.uuid ];
				XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[ itemsIndex ];
				double unitLength = railUnit.unitLength;

				// A unit shorter than 1 would let the loop run on with almost no progress, so the
				// stretch ends here.
				if( unitLength < 1 )
				{
					break;
				}

				// A forward stretch ends with the unit that reaches goalVpos. The last stretch
				// also counts the closing transition, so both fit before the goal. Example: start
				// 900, unit 40, transition 30, goal 960: forward lays on (940 < 960), while the
				// last stretch stops (970 ≥ 960).
				if( ( isForward && ( startVpos + unitLength >= goalVpos ) ) ||
					( !isForward && ( startVpos + unitLength + transitionLength >= goalVpos ) ) )
				{
					// With isOneWayDummyRin, the unit that would reach the goal is not laid; only
					// the closing transition is.
					if( !isOneWayDummyRin )
					{
						AllocatedRail apr = new AllocatedRail( attr, ref item, startVpos, unitLength, ref railUnit.dispositionA, ref railUnit.dispositionB, false );
						crowdCount += railUnit.crowdCount;

						m_allocatedRails.Add( apr );
						m_allocatedStartLength += apr.length;

						startVpos += unitLength;
					}

					if( transitionLength > 0.0 )
					{
						XmlRail.RailGroupItem tr = railGroup.itemTransition[1];

						AllocatedRail apr = new AllocatedRail(	attr,
																ref tr,
																startVpos,
																transitionLength,
																ref transitionDisposition_A,
																ref transitionDisposition_B,
																false );

						// crowdCount is read from the transition's own rail unit, found through
						// its uuid.
						crowdCount += StaticObj.m_rail.railUnits[ m_assetDictionary[ tr.uuid ] ].crowdCount;

						m_allocatedRails.Add( apr );
						m_allocatedStartLength += apr.length;

						startVpos += transitionLength;
					}

					break;
				}
				else
				{
					AllocatedRail apr = new AllocatedRail( attr, ref item, startVpos, unitLength, ref railUnit.dispositionA, ref railUnit.dispositionB, false );
					crowdCount += railUnit.crowdCount;

					m_allocatedRails.Add( apr );
					m_allocatedStartLength += apr.length;

					startVpos += unitLength;
				}
			}

			// The returned position is where the next stretch starts, and it may lie past
			// goalVpos.
			return startVpos;
		}

		/// <summary>
		/// 線路を割り当てる（コース全体）
		/// Lays rail units along the course: the start units (the home straight on a loop, the
		/// dummy and the one-way start units otherwise), the goal units of a one-way course, and
		/// between them the groups of each stretch (corners, straights split into scenery zones),
		/// stretched to fill it exactly. Then collects where each side's tracks leave no room for
		/// items.
		/// </summary>
		public void SetRail( ref Segment[] segments, int num, Dictionary<int, StraightData> stMap, Dictionary<int, CurveData> cpMap )
		{
			XmlRail.Rail rail = StaticObj.m_rail;

			// All rail state is reset first, so each call builds a new layout. The start and goal
			// positions are set once the course length is known.
			m_allocatedRails.Clear();
			crowdCount = 0;
			m_allocatedLength = 0.0;
			m_allocatedStartLength = 0.0;

			// uuid → rail unit index
			m_assetDictionary = new Dictionary<ulong, int>();
			// A uuid listed twice keeps the slot of its last entry.
			for( int i=0; i<rail.railDictionary.uuid.Length; i++ )
			{
				m_assetDictionary[ rail.railDictionary.uuid[i] ] = rail.railDictionary.slot[i];
			}

			// Groups with road units are laid on the course; the others only place decorations
			// (the cliff groups give the automatic cliffs).
			m_railGroupDecoBook = new MultiDictionary<RAILGROUP_ATTR, int>();
			m_inactiveRailGroupDecoBook = new MultiDictionary<RAILGROUP_ATTR, int>();
			for( int i=0; i<rail.railGroups.Length; i++ )
			{
				XmlRail.RailGroup group = rail.railGroups[i];
				RAILGROUP_ATTR attr = (RAILGROUP_ATTR)group.attr;
				if( group.itemTransition.Length > 0 || group.itemLoop.Length > 0 || group.itemRandom.Length > 0 )
				{
					m_railGroupDecoBook.Add( attr, i );
				}
				else
				{
					if( attr == RAILGROUP_ATTR.CliffLeft ) attr = RAILGROUP_ATTR.AutoCliffLeft;
					else if( attr == RAILGROUP_ATTR.CliffRight ) attr = RAILGROUP_ATTR.AutoCliffRight;
					m_inactiveRailGroupDecoBook.Add( attr, i );
				}
			}

			// The course length is the sum of both parts of every segment.
			double courseLength = 0.0;
			for( int i=0; i<num; i++ )
			{
				courseLength += segments[i].length1 + segments[i].length2;
			}

			// スタートとゴール
			m_nextStartVpos = 0.0;
			m_nextGoalVpos = courseLength;
			// A one-way course opens with a Start group, a loop with a HomeStraight group; if the
			// data has no such group, nothing fixed is laid at the start.
			int groupIndex = PickRailGroup( StaticObj.IsOneWay ? RAILGROUP_ATTR.Start : RAILGROUP_ATTR.HomeStraight );
			if( groupIndex >= 0 )
			{
				AllocateFixedRailStart( (RAILGROUP_ATTR)rail.railGroups[ groupIndex ].attr, ref rail.railGroups[ groupIndex ] );
			}
			// Only one-way courses get goal units, laid backward from the course end.
			if( StaticObj.IsOneWay )
			{
				groupIndex = PickRailGroup( RAILGROUP_ATTR.Goal );
				if( groupIndex >= 0 )
				{
					AllocateFixedRailGoal( RAILGROUP_ATTR.Goal, ref rail.railGroups[ groupIndex ] );
				}
			}

			double middleBegin = m_nextStartVpos;
			double middleEnd = m_nextGoalVpos;

			// 区間ごとのグループ（直線・コーナー）
			LinkedList<GroupInfo> pureList = new LinkedList<GroupInfo>();
			double vpos = 0.0;
			// Segment 0 is always the home straight. A curve listed in cpMap and not marked
			// straight gives one group per arc; everything else is Normal. Each group is clipped
			// to the middle, and neighbours with the same group are joined.
			for( int i=0; i<num; i++ )
			{
				if( i == 0 )
				{
					AddGroupInfo( pureList, RAILGROUP_ATTR.HomeStraight, vpos, vpos + segments[i].length1 + segments[i].length2, middleBegin, middleEnd );
				}
				else if( segments[i].IsCurve && cpMap.ContainsKey( segments[i].id ) && !cpMap[ segments[i].id ].isStraight )
				{
					CurveData cd = cpMap[ segments[i].id ];
					AddGroupInfo( pureList, GetCornerAttr( cd.GetRadius1st(), cd.GetDiffAngle1st(), segments[i].isTight ), vpos, vpos + segments[i].length1, middleBegin, middleEnd );
					AddGroupInfo( pureList, GetCornerAttr( cd.GetRadius2nd(), cd.GetDiffAngle2nd(), segments[i].isTight ), vpos + segments[i].length1, vpos + segments[i].length1 + segments[i].length2, middleBegin, middleEnd );
				}
				else
				{
					AddGroupInfo( pureList, RAILGROUP_ATTR.Normal, vpos, vpos + segments[i].length1 + segments[i].length2, middleBegin, middleEnd );
				}
				vpos += segments[i].length1 + segments[i].length2;
			}

			// 直線区間をシーナリーのゾーンに分ける
			m_list = new ZoneSearch( pureList, segments, middleEnd, num ).search();

			// 通常区間の割り当て
			double startVpos = middleBegin;
			for( LinkedListNode<GroupInfo> node = m_list.First; node != null; node = node.Next )
			{
				RAILGROUP_ATTR attr = node.Value.group;
				groupIndex = PickRailGroup( attr );
				// A stretch whose group has no road group falls back to Normal, and is skipped if
				// Normal is missing too.
				if( groupIndex < 0 )
				{
					attr = RAILGROUP_ATTR.Normal;
					groupIndex = PickRailGroup( attr );
				}
				if( groupIndex < 0 ) continue;

				// The last stretch keeps room for its closing transition before the goal.
				bool isLast = ( node.Next == null );
				double goalVpos = isLast ? middleEnd : node.Value.vEnd;
				// Stretches already passed by the previous stretch's overshoot are skipped, except
				// the last, which must still run to close the course.
				if( startVpos >= goalVpos && !isLast ) continue;
				startVpos = AllocateRail( startVpos, goalVpos, attr, ref rail.railGroups[ groupIndex ], !isLast, false );
			}

			// 通常区間をスタートとゴールの間に合わせて伸縮する
			if( m_allocatedStartLength > 0.0 && middleEnd > middleBegin )
			{
				double rate = ( middleEnd - middleBegin ) / m_allocatedStartLength;
				double v = middleBegin;
				foreach( AllocatedRail apr in m_allocatedRails )
				{
					if( apr.isFixWidth || apr.group == RAILGROUP_ATTR.None ) continue;
					apr.ModifyDisposition( rate );
					apr.vBegin = v;
					v += apr.length;
				}
				m_allocatedStartLength = middleEnd - middleBegin;
			}

			// Sorting after the stretch puts the goal rails, laid first from the end, behind the
			// middle ones.
			m_allocatedRails.Sort( comparer_AllocatedRail );

			// 線路が塞いでいる範囲（各側のトラック位置）
			LinkedList<HitArea> leftA = new LinkedList<HitArea>();
			LinkedList<HitArea> leftB = new LinkedList<HitArea>();
			LinkedList<HitArea> rightA = new LinkedList<HitArea>();
			LinkedList<HitArea> rightB = new LinkedList<HitArea>();
			foreach( AllocatedRail apr in m_allocatedRails )
			{
				apr.AddOccupiedListLeftA( ref leftA );
				apr.AddOccupiedListLeftB( ref leftB );
				apr.AddOccupiedListRightA( ref rightA );
				apr.AddOccupiedListRightB( ref rightB );
			}
			m_occupiedAreaLeftA = ToTrackArea( leftA, true );
			m_occupiedAreaLeftB = ToTrackArea( leftB, true );
			m_occupiedAreaRightA = ToTrackArea( rightA, false );
			m_occupiedAreaRightB = ToTrackArea( rightB, false );
		}

		/// <summary>
		/// Index of a random road group with this attribute in the rail data, -1 when there is none.
		/// </summary>
		private int PickRailGroup( RAILGROUP_ATTR attr )
		{
			// Each index with this attribute is equally likely to be drawn.
			if( !m_railGroupDecoBook.ContainsKey( attr ) ) return -1;
			List<int> list = m_railGroupDecoBook[ attr ];
			return list[ Random.Range( 0, list.Count ) ];
		}

		/// <summary>
		/// An arc whose curvature reaches the rail data's corner limit is a corner (tight on a
		/// tight segment); a gentler one counts as straight.
		/// </summary>
		private RAILGROUP_ATTR GetCornerAttr( double radius, double diffAngle, bool isTight )
		{
			// Example with a limit curvature of 0.01: radius 200 gives 0.005 and counts as Normal,
			// while radius 50 gives 0.02 and is a corner. A positive diffAngle turns right,
			// otherwise left; TightCorner is used only when the data has a road group for it.
			if( radius <= 0.0 || 1.0 / radius < StaticObj.m_rail.railDetail.limitCurvature ) return RAILGROUP_ATTR.Normal;
			if( isTight && m_railGroupDecoBook.ContainsKey( RAILGROUP_ATTR.TightCorner ) ) return RAILGROUP_ATTR.TightCorner;
			return ( diffAngle > 0.0 ) ? RAILGROUP_ATTR.CornerRight : RAILGROUP_ATTR.CornerLeft;
		}

		/// <summary>
		/// Adds the part of begin..end that lies in min..max, joined to the previous entry when
		/// both have the same group.
		/// </summary>
		private void AddGroupInfo( LinkedList<GroupInfo> list, RAILGROUP_ATTR attr, double begin, double end, double min, double max )
		{
			// Example: with min 100 and max 900, a range of 50..300 becomes 100..300, and a range
			// of 950..1000 adds nothing.
			if( begin < min ) begin = min;
			if( end > max ) end = max;
			if( end <= begin ) return;

			// The last entry is copied out, extended and stored back through its node.
			if( list.Last != null && list.Last.Value.group == attr )
			{
				GroupInfo last = list.Last.Value;
				last.vEnd = end;
				list.Last.Value = last;
				return;
			}
			GroupInfo info = new GroupInfo();
			info.group = attr;
			info.vBegin = begin;
			info.vEnd = end;
			list.AddLast( info );
		}

		private HitArea[] ToTrackArea( LinkedList<HitArea> list, bool isLeft )
		{
			// Copies the ranges, sorts them with HitArea.Comparer and converts them in place to
			// track positions of the given side.
			HitArea[] areas = new HitArea[ list.Count ];
			list.CopyTo( areas, 0 );
			System.Array.Sort( areas, HitArea.Comparer );
			StaticObj.m_inputPath.ConvertToTrackPos( ref areas, isLeft, false );
			return areas;
		}

		/// <summary>
		/// ロードゲート情報を書き込む
		/// </summary>
		/// <param name="wr"></param>
		public uint SaveRoad( ref MemoryStream bs, ref EndianBinWriter wr )
		{
			// On a one-way course the written positions leave out the dummy length at the start,
			// so heights are sampled at vBegin minus that length.
			double dummyLength = (StaticObj.m_isLoop == true) ? 0.0 : StaticObj.m_oneWayDummyLength;

			double st_height = 0.0;
			double ed_height = 0.0;
			double vpos = 0.0;

			uint count = 0;

			for( int i=0; i<m_allocatedRails.Count; i++ )
			{
				// Rails with group None are not written.
				if( m_allocatedRails[ i ].group != RAILGROUP_ATTR.None )
				{
					vpos = m_allocatedRails[ i ].vBegin - dummyLength;
					st_height = StaticObj.m_inputPath.GetVposIncludeHeight( vpos );
					ed_height = StaticObj.m_inputPath.GetVposIncludeHeight( vpos + m_allocatedRails[ i ].length );

					// Bit 0 carries the low bit of the rail's flag and bit 1 is set for
					// fixed-width rails, so a fixed rail with flag 1 writes 3.
					uint flag = 0;
					flag = (uint)( m_allocatedRails[ i ].flag & 1 );
					flag |= (uint)( m_allocatedRails[ i ].isFixWidth ? 2 : 0 );

					wr.Write( m_allocatedRails[ i ].uuid );
					wr.Write( flag );
					wr.Write( (float)st_height );
					wr.Write( (float)ed_height );
					count++;
				}

				var item = m_allocatedRails[ i ];
				Debug.Log( i + " " + item.name + " " + st_height + " ~ " + ed_height + " (" + (ed_height - st_height) + ")" );
			}

			// Returns the number of rails written; each one is a uuid, the flag word and two
			// heights as floats.
			return count;
		}

		/// <summary>
		/// デコ配置情報を書き込む
		/// </summary>
		/// <param name="header"></param>
		/// <param name="stream"></param>
		/// <param name="wr"></param>
		public uint SaveDecoration( ref MemoryStream bs,  ref EndianBinWriter wr )
		{
			List<DecoObj> allDecoObjs = new List<DecoObj>();

			// 崖設定

			// 海側の崖配置
			for( int i=0; i<m_cliffLeft.Length; i++ )
			{
				AllocateCliff( m_cliffLeft[i].vBegin, m_cliffLeft[i].vEnd, true, ref allDecoObjs );
			}

			// 反海側の崖配置
			for( int i=0; i<m_cliffRight.Length; i++ )
			{
				AllocateCliff( m_cliffRight[i].vBegin, m_cliffRight[i].vEnd, false, ref allDecoObjs );
			}

			// 岸側の設定
			if( m_itemRandFunc != null )
			{
				// Each active item gets a new rail unit index from m_itemRandFunc on every call,
				// and the index is stored back into m_decoObjs.
				foreach( var key in m_activeDecoObjIDs )
				{
					DecoObj obj = m_decoObjs[ key ];
					obj.m_railUnitIndex = m_itemRandFunc( obj.m_isLeft, obj.m_decoRailType, obj.m_itemTrack );
					allDecoObjs.Add( obj );
				}
			}

			// ランダム値の計算の後で、線路中心基準の位置に補正
			for( int i=0; i<allDecoObjs.Count; i++ )
			{
				// Both ends are turned from track positions into centre-line positions, and the
				// length and midpoint are recomputed from them; decoRailType 6 is converted as
				// curb.
				DecoObj deco = allDecoObjs[i];
				bool isCurbDecoRail = deco.m_decoRailType == 6;

				double st_vpos = deco.m_vpos - ( deco.m_itemLength * 0.5 );
				double ed_vpos = deco.m_vpos + ( deco.m_itemLength * 0.5 );

				st_vpos = StaticObj.m_inputPath.ConvertToCenterPos( st_vpos, deco.m_isLeft, isCurbDecoRail );
				ed_vpos = StaticObj.m_inputPath.ConvertToCenterPos( ed_vpos, deco.m_isLeft, isCurbDecoRail );

				deco.m_itemLength = ed_vpos - st_vpos;
				deco.m_vpos = ( st_vpos + ed_vpos ) * 0.5;

				allDecoObjs[ i ] = deco;
			}

			// ソートしておく
			allDecoObjs.Sort
			(
				(a, b) =>
				{
					double d = a.m_vpos - b.m_vpos;
					if( d < 0 ) return -1;
					if( d > 0 ) return 1;
					return 0;
				}
			);

			uint ui = 0;

			double dummyLength = (StaticObj.m_isLoop == true) ? 0.0 : StaticObj.m_oneWayDummyLength;

			foreach( DecoObj deco in allDecoObjs )
			{
				// Items whose rail unit index is outside railUnits, such as -1, are dropped.
				if( 0 <= deco.m_railUnitIndex && deco.m_railUnitIndex < StaticObj.m_rail.railUnits.Length )
				{
					XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[ deco.m_railUnitIndex ];

					// ute is 0 for left and 1 for right; it selects the rotation and the track
					// code.
					var ute = deco.m_isLeft == true ? 0 : 1;

					ulong uuid = railUnit.uuid;
					uint rot = (uint)railUnit.decoratedRailRot[ ute ];

					// 崖部品
					if( uuid == StaticObj.m_arrUuidCliffLeft[1] ||
						uuid == StaticObj.m_arrUuidCliffRight[1] )
					{
						// Items that would begin before the dummy length on a one-way course are
						// dropped.
						double st_vpos = deco.m_vpos - ( deco.m_itemLength * 0.5 ) - dummyLength;
						if(st_vpos < 0) continue;

						bool isLeft = (uuid == StaticObj.m_arrUuidCliffLeft[1]);

						// 崖部品の場合は、３分割して配置
						for( int i=0; i<3; i++ )
						{
							int index = (rot & 1) == 0 ? i : 2-i;

							ulong newUuid = isLeft ? StaticObj.m_arrUuidCliffLeft[index] : StaticObj.m_arrUuidCliffRight[index];

							double unitlength = ( i == 1 ) ? deco.m_itemLength * 0.5 :	// 真ん中なら最初の半分
													deco.m_itemLength * 0.25;			// その他は、1/4 の量

							double st_height = StaticObj.m_inputPath.GetVposIncludeHeight( st_vpos );
							double ed_height = StaticObj.m_inputPath.GetVposIncludeHeight( st_vpos + unitlength );

							st_vpos += unitlength;






							// Track code: values 2 to 4 become 0 to 2 on the left and 3 to 5 on
							// the right, and any other value becomes 6 on the left or 7 on the
							// right. Example: 3 on the right gives 1 + 3 = 4.
							int track = (int)deco.m_itemTrack;
							if( 2 <= track && track <= 4 )
							{
								track -= 2;
								track += ute*3;
							}
							else
							{
								track = 6 + ute;
							}

							wr.Write( newUuid );							// uuid
							wr.Write( rot );								// 色識別
							wr.Write( (float)st_height );					// 海抜高さ
							wr.Write( (float)ed_height );					// 海抜高さ
							wr.Write( (uint)track );						// タイプ

							ui++;
						}
					}
					// 通常
					else
					{
						// Same start cut and height sampling as for cliffs, taken over the whole
						// length as one record.
						double st_vpos = deco.m_vpos - ( deco.m_itemLength * 0.5 ) - dummyLength;

						if(st_vpos < 0) continue;



						double st_height = StaticObj.m_inputPath.GetVposIncludeHeight( st_vpos );
						double ed_height = StaticObj.m_inputPath.GetVposIncludeHeight( st_vpos + deco.m_itemLength );

						int track = (int)deco.m_itemTrack;
						if( 2 <= track && track <= 4 )
						{
							track -= 2;
							track += ute*3;
						}
						else
						{
							track = 6 + ute;
						}

						wr.Write( uuid );								// uuid
						wr.Write( rot );								// 色識別
						wr.Write( (float)st_height );					// 海抜高さ
						wr.Write( (float)ed_height );					// 海抜高さ
						wr.Write( (uint)track );						// タイプ

						ui++;
					}
				}
			}


			// Returns the number of records written, which counts three for each split cliff unit.
			return ui;
		}





		/// <summary>
		/// 崖を配置
		/// </summary>
		/// <param name="vBegin"></param>		配置開始 Vpos
		/// <param name="vEnd"></param>			配置終了 Vpos
		/// <param name="isLeft"></param>		左側？
		/// <param name="decoObjs_alloc"></param>
		private void AllocateCliff( double vBegin, double vEnd, bool isLeft, ref List<DecoObj> decoObjs_alloc )
		{
			RAILGROUP_ATTR attr = (isLeft == true) ? RAILGROUP_ATTR.AutoCliffLeft : RAILGROUP_ATTR.AutoCliffRight;

			// A random automatic cliff group for this side is picked; a group lacking two
			// transition items or an item for this side places nothing.
			List<int> list = m_inactiveRailGroupDecoBook[ attr ];

			var groupIndex = list[ Random.Range( 0, list.Count ) ];
			var group  = StaticObj.m_rail.railGroups[ groupIndex ];

			// 配置情報が整っていないものは配置しない
			if( group.itemTransitionDeco.Length < 2 ) return;
			if( isLeft )
			{
				if( group.itemLeft.Length < 1 ) return;
			}
			else
			{
				if( group.itemRight.Length < 1 ) return;
			}

			var item_transition_st = group.itemTransitionDeco[ 0 ];	// トランジション（スタート
			var item_transition_ed = group.itemTransitionDeco[ 1 ];	// トランジション（エンド
			var item_deco = ( isLeft == true ) ? group.itemLeft[ 0 ] : group.itemRight[ 0 ];			// 配置アイテム（直列）

			int item_transition_st_index = m_assetDictionary[ item_transition_st.uuid ];
			int item_deco_index          = m_assetDictionary[ item_deco.uuid ];
			int item_transition_ed_index = m_assetDictionary[ item_transition_ed.uuid ];

			var railUnit_transition_st = StaticObj.m_rail.railUnits[ item_transition_st_index ];	// トランジション（スタート
			var railUnit_deco = StaticObj.m_rail.railUnits[ item_deco_index ];						// 配置アイテム（直列）
			var railUnit_transition_ed = StaticObj.m_rail.railUnits[ item_transition_ed_index ];	// トランジション（エンド

			double length_transition_st = railUnit_transition_st.unitLength;	// ユニット分の長さ
			double length_deco = railUnit_deco.unitLength;
			double length_transition_ed = railUnit_transition_ed.unitLength;


			double limit_v = isLeft ? StaticObj.m_inputPath.LeftCourseLength : StaticObj.m_inputPath.RightCourseLength;
			// The range is cut at that side's course length.
			if( vEnd > limit_v ) vEnd = limit_v;
			double remain = vEnd - vBegin;

			remain -= length_transition_st;
			remain -= length_transition_ed;

			// Example: a range of 100 with transitions of 10 and a unit of 25 leaves 80, so 3
			// units fit. 10 + 10 + 75 = 95 is then scaled by 100/95, giving about 10.53 and 26.32,
			// which fills 100 exactly. If nothing is left after the transitions, only the two
			// transitions are placed, scaled to the range.
			int count_deco = 0;

			if( remain > 0 )
			{
				count_deco = (int)(remain/(length_deco) );
			}

			double length = (length_transition_st + length_transition_ed) + ( length_deco * count_deco );
			double rate = ( vEnd - vBegin ) / length;

			length_transition_st *= rate;
			length_transition_ed *= rate;
			length_deco *= rate;

			double st = vBegin;

			// Each piece is centred in its share and st moves on by its scaled length; every piece
			// uses StaticObj.m_autoCliffTrack and gets its rail unit index here rather than from
			// m_itemRandFunc.
			DecoObj deco = new DecoObj( isLeft, (Track)StaticObj.m_autoCliffTrack, length_transition_st, st + ( length_transition_st * 0.5 ), -1, item_transition_st_index );
			decoObjs_alloc.Add( deco );
			st += length_transition_st;

			for( int i=0; i<count_deco; i++ )
			{
				deco = new DecoObj( isLeft, (Track)StaticObj.m_autoCliffTrack, length_deco, st + ( length_deco * 0.5 ), -1, item_deco_index );
				decoObjs_alloc.Add( deco );
				st += length_deco;
			}

			deco = new DecoObj( isLeft, (Track)StaticObj.m_autoCliffTrack, length_transition_ed, st + ( length_transition_ed * 0.5 ), -1, item_transition_ed_index );
			decoObjs_alloc.Add( deco );
		}

		/// <summary>
		/// Vposを取得
		/// </summary>
		/// <param name="segments"></param>
		/// <param name="touchInfo"></param>
		/// <returns></returns>
		public double GetVpos( ref Segment[] segments_, ref DecoTouchInfo touchInfo )
		{
			// A negative touchInfo.us gives 0.
			if( touchInfo.us < 0 ) return 0;

			double vpos = 0;
			// Adds both parts of every segment before touchInfo.us, then ut of the first part, or,
			// when touchInfo.ࠌ is set, the whole first part plus ut of the second. Example:
			// segments of 30 + 20 and 40 + 10, with us 1 and ut 0.5, give 50 + 20 = 70, or 50 + 40
			// + 5 = 95 with ࠌ set.
			for( int j=0; j<touchInfo.us; j++ )
			{
				vpos += segments_[j].length1;
				vpos += segments_[j].length2;
			}

			double length = segments_[touchInfo.us].length1;
			if( touchInfo.ࠌ )
			{
				vpos += length;
				length = segments_[touchInfo.us].length2;
			}

			vpos += length*touchInfo.ut;

			return vpos;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="isLeft"></param>
		/// <param name="st_Vpos"></param>
		/// <param name="ed_Vpos"></param>
		/// <param name="track"></param>
		/// <returns></returns>
		public int CreateDecoObj( bool isLeft, Track track, double st_Vpos, double ed_Vpos, int decoRailType )
		{
			// The item starts active and is filed by side and track; a track other than A, B, AB
			// or CURB leaves it only in the active set. The returned ID is the counter's value
			// before the increment.
			var obj = new DecoObj( isLeft, track, st_Vpos, ed_Vpos, decoRailType,	-1 );
			m_decoObjs.Add( m_USIDcounter, obj );
			m_activeDecoObjIDs.Add( m_USIDcounter );

			if( isLeft )
			{
				if( track == Track.A )
				{
					m_leftAItemIDs.Add( m_USIDcounter );
				}
				else if( track == Track.B )
				{
					m_leftBItemIDs.Add( m_USIDcounter );
				}
				else if( track == Track.AB )
				{
					m_leftABItemIDs.Add( m_USIDcounter );
				}
				else if( track == Track.CURB )
				{
					m_leftCurbItemIDs.Add( m_USIDcounter );
				}
			}
			else
			{
				if( track == Track.A )
				{
					m_rightAItemIDs.Add( m_USIDcounter );
				}
				else if( track == Track.B )
				{
					m_rightBItemIDs.Add( m_USIDcounter );
				}
				else if( track == Track.AB )
				{
					m_rightABItemIDs.Add( m_USIDcounter );
				}
				else if( track == Track.CURB )
				{
					m_rightCurbItemIDs.Add( m_USIDcounter );
				}
			}

			return m_USIDcounter++;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="isLeft"></param>
		/// <param name="vpos"></param>
		/// <param name="uSID"></param>
		public void MoveDecoObj( bool isLeft, Track track, double vpos, int uSID )
		{
			// Unknown IDs are ignored.
			if( m_decoObjs.ContainsKey( uSID ) == false ) return;

			// Deactivating first takes the ID out of its old side and track set, and ItemActive
			// then files it under the new ones. An item that was already inactive ends up active,
			// because ItemDeactive leaves it alone and ItemActive revives it.
			ItemDeactive( uSID );

			DecoObj obj = m_decoObjs[ uSID ];
			obj.m_isLeft = isLeft;
			obj.m_itemTrack = track;
			obj.m_vpos = vpos;
			// DecoObj is a value type (GetDecoObj returns it as DecoObj?), so the edited copy has
			// to be written back.
			m_decoObjs[ uSID ] = obj;

			ItemActive( uSID );
		}

		/// <summary>
		/// 崖エリアを登録する
		/// </summary>
		/// <param name="cliffsL"></param>
		/// <param name="cliffsR"></param>
		public void SetCliffArea( ref LinkedList<HitArea> cliffsL, ref LinkedList<HitArea> cliffsR )
		{
			// Cliff ranges that hit the left path once widened by CliffTransitionLength at both
			// ends are removed from the caller's list. Example: with 50, a cliff at 200..300 is
			// tested as 150..350.
			var node = cliffsL.First;
			while( node != null )
			{
				var vpos_st = node.Value.vBegin - CliffTransitionLength;
				var vpos_ed = node.Value.vEnd + CliffTransitionLength;
				bool isHit = StaticObj.m_inputPath.IsHit( vpos_st, vpos_ed, true );	// 左
				if( isHit )
				{
					// The next node is taken before Remove detaches the current one.
					var remove = node;
					node = node.Next;
					cliffsL.Remove( remove );
				}
				else
				{
					node = node.Next;
				}
			}

			node = cliffsR.First;
			while( node != null )
			{
				var vpos_st = node.Value.vBegin-CliffTransitionLength;
				var vpos_ed = node.Value.vEnd + CliffTransitionLength;
				bool isHit = StaticObj.m_inputPath.IsHit( vpos_st, vpos_ed, false );	// 右
				if( isHit )
				{
					var remove = node;
					node = node.Next;
					cliffsR.Remove( remove );
				}
				else
				{
					node = node.Next;
				}
			}

			// The kept ranges are sorted, converted to track positions and then widened by the
			// transition length at each end.
			m_cliffLeft = new HitArea[ cliffsL.Count ];
			cliffsL.CopyTo( m_cliffLeft, 0 );
			System.Array.Sort( m_cliffLeft, HitArea.Comparer );
			StaticObj.m_inputPath.ConvertToTrackPos( ref m_cliffLeft, true, false );

			m_cliffRight = new HitArea[ cliffsR.Count ];
			cliffsR.CopyTo( m_cliffRight, 0 );
			System.Array.Sort( m_cliffRight, HitArea.Comparer );
			StaticObj.m_inputPath.ConvertToTrackPos( ref m_cliffRight, false, false );

			for( int i=0; i<m_cliffLeft.Length; i++ )
			{
				m_cliffLeft[ i ].vBegin -= CliffTransitionLength;
				m_cliffLeft[ i ].vEnd += CliffTransitionLength;
			}
			for( int i=0; i<m_cliffRight.Length; i++ )
			{
				m_cliffRight[ i ].vBegin -= CliffTransitionLength;
				m_cliffRight[ i ].vEnd += CliffTransitionLength;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getCliffLeft()
		{
			return m_cliffLeft;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getCliffRight()
		{
			return m_cliffRight;
		}

		public HitArea[] getOccupiedLeftA()
		{
			return m_occupiedAreaLeftA;
		}

		public HitArea[] getOccupiedLeftB()
		{
			return m_occupiedAreaLeftB;
		}

		public HitArea[] getOccupiedRightA()
		{
			return m_occupiedAreaRightA;
		}

		public HitArea[] getOccupiedRightB()
		{
			return m_occupiedAreaRightB;
		}

		/// <summary>
		/// 左右の道路と歩道の配置エリア情報を配列化
		/// </summary>
		public void CreateItemArray()
		{
			// 一時的に左から右にアクセスする場所
			m_itemAreaRightIDs.Clear();
			m_itemAreaRightOnLeftIDs.Clear();

			// Left A items with m_isRightMove also block the right A area, and left AB ones the
			// right AB area.
			foreach( var key in m_leftAItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				if( obj.m_isRightMove )
				{
					m_itemAreaRightIDs.Add( key );
				}
			}

			foreach( var key in m_leftABItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				if( obj.m_isRightMove )
				{
					m_itemAreaRightOnLeftIDs.Add( key );
				}
			}

			// Each array holds centre ± half length for every item in its set, sorted with
			// HitArea.Comparer.
			m_itemAreaLeftA = new HitArea[ m_leftAItemIDs.Count ];
			int i = 0;
			foreach( var key in m_leftAItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaLeftA[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaLeftA, HitArea.Comparer );

			m_itemAreaLeftB = new HitArea[ m_leftBItemIDs.Count ];
			i = 0;
			foreach( var key in m_leftBItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaLeftB[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaLeftB, HitArea.Comparer );

			m_itemAreaLeftAB = new HitArea[ m_leftABItemIDs.Count ];
			i = 0;
			foreach( var key in m_leftABItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaLeftAB[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaLeftAB, HitArea.Comparer );

			m_itemAreaLeftCurb = new HitArea[ m_leftCurbItemIDs.Count ];
			i = 0;
			foreach( var key in m_leftCurbItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaLeftCurb[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaLeftCurb, HitArea.Comparer );

			m_itemAreaRightA = new HitArea[ m_rightAItemIDs.Count + m_itemAreaRightIDs.Count ];
			i = 0;
			foreach( var key in m_rightAItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaRightA[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			foreach( var key in m_itemAreaRightIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				// A left track position is turned into a centre position and then into a right
				// track position; the length is kept.
				double vpos = StaticObj.m_inputPath.ConvertToCenterPos( obj.m_vpos, true, false );
				double movedVpos = StaticObj.m_inputPath.ConvertToTrackPos( vpos, false, false );
				m_itemAreaRightA[i++] = new HitArea( movedVpos - ( obj.m_itemLength * 0.5 ), movedVpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaRightA, HitArea.Comparer );

			m_itemAreaRightB = new HitArea[ m_rightBItemIDs.Count ];
			i = 0;
			foreach( var key in m_rightBItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaRightB[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaRightB, HitArea.Comparer );

			m_itemAreaRightAB = new HitArea[ m_rightABItemIDs.Count + m_itemAreaRightOnLeftIDs.Count ];
			i = 0;
			foreach( var key in m_rightABItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaRightAB[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			foreach( var key in m_itemAreaRightOnLeftIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				double vpos = StaticObj.m_inputPath.ConvertToCenterPos( obj.m_vpos, true, false );
				double movedVpos = StaticObj.m_inputPath.ConvertToTrackPos( vpos, false, false );
				m_itemAreaRightAB[i++] = new HitArea( movedVpos - ( obj.m_itemLength * 0.5 ), movedVpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaRightAB, HitArea.Comparer );

			m_itemAreaRightCurb = new HitArea[ m_rightCurbItemIDs.Count ];
			i = 0;
			foreach( var key in m_rightCurbItemIDs )
			{
				DecoObj obj = m_decoObjs[ key ];
				m_itemAreaRightCurb[i++] = new HitArea( obj.m_vpos - ( obj.m_itemLength * 0.5 ), obj.m_vpos + ( obj.m_itemLength * 0.5 ) );
			}
			System.Array.Sort( m_itemAreaRightCurb, HitArea.Comparer );
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemLeftA()
		{
			return m_itemAreaLeftA;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemLeftB()
		{
			return m_itemAreaLeftB;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemLeftAB()
		{
			return m_itemAreaLeftAB;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemLeftCurb()
		{
			return m_itemAreaLeftCurb;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemRightA()
		{
			return m_itemAreaRightA;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemRightB()
		{
			return m_itemAreaRightB;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemRightAB()
		{
			return m_itemAreaRightAB;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public HitArea[] getItemRightCurb()
		{
			return m_itemAreaRightCurb;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public int[] getItemKeys()
		{
			// Joins the six road sets in a fixed order; curb IDs come from getCurbKeys.
			int[] all = new int[	m_leftAItemIDs.Count +
									m_leftBItemIDs.Count +
									m_leftABItemIDs.Count +
									m_rightAItemIDs.Count +
									m_rightBItemIDs.Count +
									m_rightABItemIDs.Count ];

			int index = 0;
			m_leftAItemIDs.CopyTo( all, index );
			index += m_leftAItemIDs.Count;
			m_leftBItemIDs.CopyTo( all, index );
			index += m_leftBItemIDs.Count;
			m_leftABItemIDs.CopyTo( all, index );
			index += m_leftABItemIDs.Count;
			m_rightAItemIDs.CopyTo( all, index );
			index += m_rightAItemIDs.Count;
			m_rightBItemIDs.CopyTo( all, index );
			index += m_rightBItemIDs.Count;
			m_rightABItemIDs.CopyTo( all, index );
			index += m_rightABItemIDs.Count;

			return all;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public int[] getCurbKeys()
		{
			int[] all = new int[	m_leftCurbItemIDs.Count + m_rightCurbItemIDs.Count ];

			int index = 0;
			m_leftCurbItemIDs.CopyTo( all, index );
			index += m_leftCurbItemIDs.Count;
			m_rightCurbItemIDs.CopyTo( all, index );

			return all;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="uSID"></param>
		/// <returns></returns>
		public DecoObj GetItem( int uSID )
		{
			// Throws KeyNotFoundException for an unknown ID, whereas GetDecoObj returns null.
			return m_decoObjs[ uSID ];
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="uSID"></param>
		public void ItemActive( int uSID )
		{
			// 休止状態にあるなら
			if( m_inActiveDecoObjIDs.Contains( uSID ) == true )
			{
				// Reached only for an inactive ID, so a call on an active or unknown ID changes
				// nothing; the item is filed under its current side and track.
				m_inActiveDecoObjIDs.Remove( uSID );
				m_activeDecoObjIDs.Add( uSID );

				DecoObj obj = m_decoObjs[ uSID ];
				if( obj.m_isLeft )
				{
					if( obj.m_itemTrack == Track.A )
					{
						m_leftAItemIDs.Add( uSID );
					}
					else if( obj.m_itemTrack == Track.B )
					{
						m_leftBItemIDs.Add( uSID );
					}
					else if( obj.m_itemTrack == Track.AB )
					{
						m_leftABItemIDs.Add( uSID );
					}
					else if( obj.m_itemTrack == Track.CURB )
					{
						m_leftCurbItemIDs.Add( uSID );
					}
				}
				else
				{
					if( obj.m_itemTrack == Track.A )
					{
						m_rightAItemIDs.Add( uSID );
					}
					else if( obj.m_itemTrack == Track.B )
					{
						m_rightBItemIDs.Add( uSID );
					}
					else if( obj.m_itemTrack == Track.AB )
					{
						m_rightABItemIDs.Add( uSID );
					}
					else if( obj.m_itemTrack == Track.CURB )
					{
						m_rightCurbItemIDs.Add( uSID );
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="uSID"></param>
		public void ItemDeactive( int uSID )
		{
			// 活性状態にあるなら
			if( m_activeDecoObjIDs.Contains( uSID ) == true )
			{
				// Reached only for an active ID, so a second call changes nothing; the item is
				// removed from the set for its current side and track.
				m_activeDecoObjIDs.Remove( uSID );
				m_inActiveDecoObjIDs.Add( uSID );

				DecoObj obj = m_decoObjs[ uSID ];
				if( obj.m_isLeft )
				{
					if( obj.m_itemTrack == Track.A )
					{
						m_leftAItemIDs.Remove( uSID );
					}
					else if( obj.m_itemTrack == Track.B )
					{
						m_leftBItemIDs.Remove( uSID );
					}
					else if( obj.m_itemTrack == Track.AB )
					{
						m_leftABItemIDs.Remove( uSID );
					}
					else if( obj.m_itemTrack == Track.CURB )
					{
						m_leftCurbItemIDs.Remove( uSID );
					}
				}
				else
				{
					if( obj.m_itemTrack == Track.A )
					{
						m_rightAItemIDs.Remove( uSID );
					}
					else if( obj.m_itemTrack == Track.B )
					{
						m_rightBItemIDs.Remove( uSID );
					}
					else if( obj.m_itemTrack == Track.AB )
					{
						m_rightABItemIDs.Remove( uSID );
					}
					else if( obj.m_itemTrack == Track.CURB )
					{
						m_rightCurbItemIDs.Remove( uSID );
					}
				}
			}
		}

		/// <summary>
		/// 線路、崖情報が変化して取得したデコから逸脱したら移動および活性状態変化させる
		/// </summary>
		/// <param name="relocItems"></param>
		/// <returns></returns>
		public void GetRelocatedItems(	ref List<RelocatedItem> relocItems,
										double left_st_vpos, double left_old_ed_vpos, double left_new_ed_vpos,
										double right_st_vpos, double right_old_ed_vpos, double right_new_ed_vpos,
										double left_cliff_st_vpos, double left_cliff_old_ed_vpos, double left_cliff_new_ed_vpos,
										double right_cliff_st_vpos, double right_cliff_old_ed_vpos, double right_cliff_new_ed_vpos )
		{
			// Each offset is the new end minus the old end. Items with decoRailType 6 use the
			// cliff ends and offset of their side.
			double left_ofs = left_new_ed_vpos - left_old_ed_vpos;
			double right_ofs = right_new_ed_vpos - right_old_ed_vpos;
			double left_cliff_ofs = left_cliff_new_ed_vpos - left_cliff_old_ed_vpos;
			double right_cliff_ofs = right_cliff_new_ed_vpos - right_cliff_old_ed_vpos;

			double limit, new_limit, ofs_height;

			// 活性状態のデコをスキャン
			var arr = new List<int>(m_activeDecoObjIDs);
			foreach( var uSID in arr )
			{
				DecoObj obj = m_decoObjs[ uSID ];

				bool isCliff = ( obj.m_decoRailType == 6 );

				if( obj.m_isLeft )	// 左側の場合
				{
					limit = isCliff ? left_cliff_old_ed_vpos : left_old_ed_vpos;
					new_limit = isCliff ? left_cliff_new_ed_vpos : left_new_ed_vpos;
					ofs_height = isCliff ? left_cliff_ofs : left_ofs;
				}
				else // 右側
				{
					limit = isCliff ? right_cliff_old_ed_vpos : right_old_ed_vpos;
					new_limit = isCliff ? right_cliff_new_ed_vpos : right_new_ed_vpos;
					ofs_height = isCliff ? right_cliff_ofs : right_ofs;
				}

				// When the end grows, items centred at or past the old end move by the offset.
				if( ofs_height >= 0.0 )	// 延伸
				{
					if( obj.m_vpos >= limit )
					{
						relocItems.Add( new RelocatedItem( uSID, obj.m_vpos, obj.m_vpos + ofs_height ) );

						obj.m_vpos += ofs_height;
						m_decoObjs[ uSID ] = obj;
					}
				}
				else		// 縮小
				{
					// When the end shrinks, an item that starts before the old end and ends past
					// the new one is deactivated and recorded with -1, and items centred at or
					// past the old end move back. Example: old end 500, new end 480: an item at
					// 490 of length 10 (485..495) is deactivated, and one at 520 moves to 500.
					double left_limit = obj.m_vpos - ( obj.m_itemLength * 0.5 );
					double right_limit = obj.m_vpos + ( obj.m_itemLength * 0.5 );

					if( left_limit < limit && new_limit < right_limit )
					{
						relocItems.Add( new RelocatedItem( uSID, obj.m_vpos, -1.0 ) );
						ItemDeactive( uSID );
					}
					else if( obj.m_vpos >= limit )
					{
						relocItems.Add( new RelocatedItem( uSID, obj.m_vpos, obj.m_vpos + ofs_height ) );

						obj.m_vpos += ofs_height;
						m_decoObjs[ uSID ] = obj;
					}
				}
			}
		}

		public void GetOverlapItems( ref List<RelocatedItem> relocItems )
		{
			// Copied before the loop because ItemDeactive changes the active set.
			var arr = new List<int>(m_activeDecoObjIDs);
			foreach( var uSID in arr )
			{
				DecoObj obj = m_decoObjs[ uSID ];

				// Curb items are not checked.
				if( obj.m_itemTrack == Track.CURB ) continue;

				// まず記録されている側が占有しているか
				bool isOverlap = StaticObj.m_inputPath.IsHit( ref obj );
				if( isOverlap == true )
				{
					relocItems.Add( new RelocatedItem( uSID, obj.m_vpos, -1.0 ) );
					ItemDeactive( uSID );
					continue;
				}

				// 次に反対側が占有しているか
				if( obj.m_isRightMove == false ) continue;

				// For items with m_isRightMove, a copy moved to the right side is also tested; the
				// stored item is left unchanged.
				DecoObj tmp = obj;
				tmp.m_isLeft = false;

				double vpos = StaticObj.m_inputPath.ConvertToCenterPos( tmp.m_vpos, true, false );
				tmp.m_vpos = StaticObj.m_inputPath.ConvertToTrackPos( vpos, false, false );
				isOverlap = StaticObj.m_inputPath.IsHit( ref tmp );
				if( isOverlap == true )
				{
					relocItems.Add( new RelocatedItem( uSID, obj.m_vpos, -1.0 ) );
					ItemDeactive( uSID );
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="relocItems"></param>
		public void UndoItems( ref List<RelocatedItem> relocItems )
		{
			foreach( var item in relocItems )
			{
				// A newVpos of -1.0 marks a deactivation, so undo revives the item; any other
				// record has its old position put back.
				if( item.newVpos == -1.0 )
				{
					ItemActive( item.id );
				}
				else
				{
					var obj = m_decoObjs[ item.id ];
					obj.m_vpos = item.oldVpos;
					m_decoObjs[ item.id ] = obj;
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="relocItems"></param>
		public void RedoItems( ref List<RelocatedItem> relocItems )
		{
			foreach( var item in relocItems )
			{
				// Replays each record: the item is deactivated again or moved to newVpos.
				if( item.newVpos == -1.0 )
				{
					ItemDeactive( item.id );
				}
				else
				{
					var obj = m_decoObjs[ item.id ];
					obj.m_vpos = item.newVpos;
					m_decoObjs[ item.id ] = obj;
				}
			}
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="uSID"></param>
		/// <returns></returns>
		public DecoObj? GetDecoObj( int uSID )
		{
			if( m_decoObjs.ContainsKey( uSID ) == false )
			{
				return null;
			}

			return m_decoObjs[ uSID ];
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="fs"></param>
		/// <param name="wr"></param>
		public uint SaveDecoPoint( ref FileStream fs, ref EndianBinWriter wr )
		{
			uint count = 0;

			// Each active item writes 19 bytes: side, track and decoRailType as one byte each,
			// then length and position as doubles, in the order of the HashSet.
			foreach( var id in m_activeDecoObjIDs )
			{
				var obj = m_decoObjs[ id ];

				wr.Write( (byte)( obj.m_isLeft ? 1 : 0 ) );
				wr.Write( (byte)obj.m_itemTrack );
				wr.Write( (byte)obj.m_decoRailType );
				wr.Write( (double)obj.m_itemLength );
				wr.Write( (double)obj.m_vpos );

				count++;
			}

			return count;
		}
	}
}

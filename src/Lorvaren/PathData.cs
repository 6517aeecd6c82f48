/*
 * Stores a course as up to 101 straight and curve segments in m_p. For each segment id it also
 * keeps a StraightData or CurveData entry in one of two maps. The Set, Modify, Split, Insert,
 * Delete, Remove and Revert methods edit the array and must keep each map entry's stored segment
 * index in step with it. On that geometry the class answers touch picking, builds Unity meshes for
 * touch areas, track bands and decoration hit areas, and checks the course against terrain and
 * against the paths in StaticObj.m_inputPath and StaticObj.m_modifyPath. Course building runs in
 * stages: CreateVposList builds length tables for the centre line and both sides, InitBank and
 * then CreateHeightList derive banks and a smoothed height profile from the height map, and
 * SetAutoCliff marks cliffs from those heights. Decoration placement is delegated to a
 * DecoManager, and the Save and Load methods move all of this through EndianBinWriter and
 * EndianBinReader.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Lorvaren
{
	public class PathData
	{
		/// <summary>
		/// One entry of a cumulative length table built by CreateVposList. vpos is the running
		/// length at the end of a piece and length is the piece's own length, so the piece covers
		/// vpos − length up to vpos. segment is the index into m_p, and arcType says which arc of a
		/// curve the piece is, or NOT_ARC for a straight piece.
		/// </summary>
		public class TrackVpos
		{
			public double vpos;
			public double length;
			public int segment;
			public ArcType arcType;
			
			public TrackVpos(double p_vpos, double p_length, int p_segment, ArcType p_arcType)
			{
				vpos = p_vpos;
				length = p_length;
				segment = p_segment;
				arcType = p_arcType;
			}
			
			/// <summary>
			/// Orders entries by vpos only. BinarySearch with a probe that carries just a vpos
			/// therefore returns either an exact match or, after taking the complement of a
			/// negative result, the first piece whose end lies past the probe.
			/// </summary>
			public static readonly IComparer<TrackVpos> Comparer = new TrackVposCompare();
			
			private class TrackVposCompare : IComparer<TrackVpos>
			{
				public TrackVposCompare()
				{
				}
				public int Compare(TrackVpos a, TrackVpos b) 
				{
					return a.vpos.CompareTo(b.vpos);
				}
			}
		}
		
		#region CourseBuilder
		/// <summary>
		/// Per-section bank and height record. InitBank makes one per straight, one per curve
		/// flagged straight and two per arced curve, then appends a trailing head entry. m_crslen
		/// is the horizontal start length of the section. m_arrBank, m_arrHeight and m_arrPos hold
		/// m_divNum + 1 samples each. m_vpos and m_vlen are the start and the length of the section
		/// measured along the height profile.
		/// </summary>
		public class BankHeightData
		{
			public int m_segmentIndex;
			public ArcType m_arcType;
			public double m_length;
			public double m_bank;
			public double m_speed;
			public double m_shiftPrev;
			public double m_shiftNext;
			public bool m_isRightCorner = true;
			public int m_divNum;
			public double m_crslen;
			public double[] m_arrBank;
			public double[] m_arrHeight;
			public Point[] m_arrPos;
			public double m_vpos;
			public double m_vlen;
			
			public BankHeightData(int p_id, ArcType p_arcType, double p_length, double p_bank, double p_speed,
				bool p_isRightCorner = true)
			{
				m_segmentIndex = p_id;
				m_arcType = p_arcType;
				m_length = p_length;
				m_bank = p_bank;
				m_speed = p_speed;
				m_isRightCorner = p_isRightCorner;
			}
			
			/// <summary>
			/// Writes the heights as floats and returns how many it wrote. The first section writes
			/// from p_begin through m_divNum. Later sections start at 1 because their sample 0
			/// repeats the previous section's last sample, so the stream holds each shared sample
			/// once. Example: m_divNum 6 on a later section writes samples 1..6 and returns 6.
			/// </summary>
			public uint SaveHeight(ref MemoryStream ms, ref EndianBinWriter bw, bool p_isFirst, int p_begin = 0)
			{
				uint cnt = 0;
				int begin;
				if(p_isFirst)
				{
					begin = p_begin;
				}
				else
				{
					begin = 1;
				}
				for(int i = begin;i < m_divNum + 1;i++)
				{
					bw.Write((float)m_arrHeight[i]);
					cnt++;
				}
				return cnt;
			}
		}
		
		/// <summary>
		/// Result of calcCoursePointPosition: a map position and a direction. The direction is
		/// perpendicular to a straight, or the radial angle on an arc.
		/// </summary>
		private class CrsPointPosDir
		{
			public Point pos;
			public double dir;
			public CrsPointPosDir()
			{}
		}
		
		/// <summary>
		/// Control point of the vertical profile, built only while calcNewHeight runs. crs_len is
		/// its horizontal course position and section_len the distance to the next point.
		/// height_ratio is the grade to the next point, hr_diff the grade change at this point, and
		/// cv_len the length of the vertical curve that rounds that change.
		/// </summary>
		public class HeightPos
		{
			public Point	w_pos;
			public double	height;
			public double	section_len;
			public double	crs_len;
			public double	height_ratio;
			public double	hr_diff;
			public double	cv_len;
			public int		div_num;
			public HeightPos()
			{}
		}
		#endregion
		
		/// <summary>
		/// Size of the m_p array. LoadRawCP refuses files that hold more segments than this.
		/// </summary>
		private const int					MaxSegmentNum = 101;
		/// <summary>
		/// The ground at a road side must rise at least this far above the road for SetAutoCliff to
		/// count that sample as cliff.
		/// </summary>
		private const double				CliffHeightDiff = 5.0;
		
		/// <summary>
		/// Number of straight pieces each arc is cut into for touch picking, bounds, touch meshes
		/// and line meshes. The vertex and index counts of those meshes are derived from it.
		/// </summary>
		private int							splitDivNum = 16;
		/// <summary>
		/// Touch radius before MapVector2.GetRootSize is applied. The TouchSize setter stores half
		/// of the value it is given.
		/// </summary>
		private double						m_touchRange = 15.0;
		/// <summary>
		/// Id given to the next StraightData or CurveData entry. Clear does not reset it, so ids
		/// are never handed out twice.
		/// </summary>
		private int							m_nextId = 1;
		/// <summary>
		/// Segments in course order; only indices below m_num are live.
		/// </summary>
		private Segment[]					m_p = new Segment[MaxSegmentNum];
		private int							m_num;
		/// <summary>
		/// Decoration manager that receives all item, rail, cliff and save requests. Clear replaces
		/// it.
		/// </summary>
		private DecoManager					lhState;
		/// <summary>
		/// Results of the last _GetTouchedSegment call: the chosen index (−1 for none), the side
		/// and arc hit, the fraction along the hit piece, the facing angle and the point on the
		/// centre line.
		/// </summary>
		private int							m_touchedSegment = -1;
		private bool						m_touchedRight;
		private bool						m_touchedArc2nd;
		/// <summary>
		/// Scratch values left by the last SqDistPointSegment call and read by CalcVpos: the dot
		/// product of the point offset with the segment, and the squared segment length.
		/// </summary>
		private double						m_projDot;
		private double						m_projLenSq;
		private double						m_touchedRatio;
		private double						m_touchedAngle;
		private Point						m_touchedPos = new Point();
		/// <summary>
		/// Summary values recomputed by SetCourseLength.
		/// </summary>
		private double						m_courseTotalLength;
		private int							m_cornerNum;
		private double						m_maxStraightLength;
		/// <summary>
		/// Road-info list and the state machine that fills it (current type, begin, end, radius),
		/// used by SetCourseLength, _corner, _straight and _flush.
		/// </summary>
		private List<RoadInfo>				m_roadInfoList = new List<RoadInfo>();
		private Dictionary<int, StraightData>	m_stMap = new Dictionary<int, StraightData>();
		private Dictionary<int, CurveData>	m_cpMap = new Dictionary<int, CurveData>();
		private RoadInfoType				m_roadInfoType;
		private double						m_roadInfoBegin;
		private double						m_roadInfoEnd;
		private double						m_roadInfoRadius;
		/// <summary>
		/// Horizontal course lengths of checkpoints, filled by CreateCheckPoint and written by
		/// SaveCheckPoint.
		/// </summary>
		private List<double>				checkPointList = new List<double>();
		private bool						m_useTrackWidth;
		/// <summary>
		/// Cliff runs found by SetAutoCliff, stored as start and end course lengths per side.
		/// </summary>
		private LinkedList<HitArea>			m_cliffLeftList;
		private LinkedList<HitArea>			m_cliffRightList;
		private double						m_mapRotation;
		/// <summary>
		/// Five parallel tables filled by CreateVposList in the same branches: the centre line, the
		/// left and right lines at the rail offset, and the left and right lines at offset zero
		/// (the Old or curb variants). Equal indices always name the same piece, which the Convert
		/// and mesh methods rely on.
		/// </summary>
		private List<TrackVpos>				m_RvposList;
		private List<TrackVpos>				m_LvposList;
		private List<TrackVpos>				m_RvposListC;
		private List<TrackVpos>				m_LvposListC;
		private List<TrackVpos>				m_RvposList2;
		/// <summary>
		/// Totals of the five tables, in the same order.
		/// </summary>
		private double						m_centerCourseLength;
		private double						m_leftCourseLength;
		private double						m_rightCourseLength;
		private double						m_leftCourseLengthOld;
		private double						m_rightCourseLengthOld;
		/// <summary>
		/// Length along the height profile and the lowest and highest profile heights, set by
		/// CreateHeightList and setNewHeight.
		/// </summary>
		private double						m_courseHeightLength;
		private double						m_courseMinHeight;
		private double						m_courseMaxHeight;
		
		/// <summary>
		/// Filled by InitBank. The last entry is an extra flat head section 100 long, so most loops
		/// stop one entry short of the end.
		/// </summary>
		private List<BankHeightData>		m_BankHeightList = new List<BankHeightData>();
		/// <summary>
		/// Smallest non-zero bank transition InitBank allows, and the rounding length used by
		/// createBankForSection.
		/// </summary>
		private double						m_bankTransitionLength = 15.0;
		/// <summary>
		/// Index 0..4 into the speed and bank-rate tables. The m_cornerSpeedLevel setter clamps it.
		/// </summary>
		private int							m_targetSpeedLevel = 2;
		/// <summary>
		/// Profile control points; calcNewHeight fills the list and clears it again before
		/// returning.
		/// </summary>
		private List<HeightPos>				m_posHeightList = new List<HeightPos>();
		/// <summary>
		/// Horizontal course length without the head entry, set by calcNewHeight and read by
		/// initPointData.
		/// </summary>
		public double						m_TotalLength;
		public double						Width;				// 道幅(StaticObj.TrackWidth_ABが設定)
		public double						PassingWidth;
		public double						m_curbWidth;
		public int							Cost;				// 道路提供費用
		public bool							m_GrabDrawCourse;
		private double						m_CoursePointLength;
		private ImageGenerator				m_imageGenerator = new ImageGenerator();
		
		/// <summary>
		/// Shortest run, in course length, that SetAutoCliff stores as a cliff.
		/// </summary>
		public static double CliffLength = 100.0;
		
		/// <summary>
		/// Sets the number of pieces per arc and the touch radius, and creates an empty decoration
		/// manager.
		/// </summary>
		public PathData(int p_splitDivNum, double p_touchRange)
		{
			splitDivNum = p_splitDivNum;
			m_touchRange = p_touchRange;
			lhState = new DecoManager();
		}
		
		// from User
		public double TouchSize {	set{m_touchRange = (double)(value/2);} }
		
		// for CourseBuilder
		public int						m_numSegment
		{	get{ return m_num; }	}
		/// <summary>
		/// Number of free segment slots, not a total.
		/// </summary>
		public int						maxControlPointCount
		{	get{ return GetSegmentRemains(); }	}
		
		public bool		IsTouchedRight	{	get{ return m_touchedRight; } set{ m_touchedRight = value; } }
		public bool		IsTouchedArc2nd	{	get{ return m_touchedArc2nd; } }
		
		public double					TouchedRatio{ get{ return m_touchedRatio;	} }
		public double					TouchedAngle{ get{ return m_touchedAngle;	} }
		public Point					TouchedPos{ get{ return m_touchedPos;		} }
		
		public double					CourseTotalLength{ get{ return m_courseTotalLength;	} }
		public int						CornerNum{ get{ return m_cornerNum;		} }
		public double					MaxStraightLength{ get{ return m_maxStraightLength;	} }
		
		/// <summary>
		/// Wraps the live list, so a later SetCourseLength call shows through the collection
		/// already returned.
		/// </summary>
		public ReadOnlyCollection<RoadInfo> GetRoadInfoList()
		{
			return new ReadOnlyCollection<RoadInfo>(m_roadInfoList);
		}
		
		public void SetItemRandFunc(DecoManager.ItemRandFunc p_func)
		{
			lhState.SetItemRandFunc(p_func);
		}
		
		public int GetSegmentRemains()
		{	return MaxSegmentNum - m_num;	}
		public int GetManRoadCount()
		{	return lhState.crowd_count; }
		public int GetDecoObjRemains()
		{	return lhState.GetDecoObjRemains(); }
		
		/// <summary>
		/// Empties the course: clears the live segments and both maps, replaces the decoration
		/// manager and resets the corner speed level to 2. m_nextId and the bank, height and vpos
		/// tables keep their contents.
		/// </summary>
		public void Clear()
		{
			Array.Clear(m_p, 0, m_p.Length);
			m_num = 0;
			m_stMap.Clear();
			m_cpMap.Clear();
			lhState = new DecoManager();
			m_targetSpeedLevel = 2;
		}
		
		/// <summary>
		/// Also returns true for an empty course.
		/// </summary>
		public bool IsLastCurve()
		{
			if(m_num == 0)
			{
				return true;
			}
			return m_p[m_num - 1].type == Segment.SegmentType.CURVE;
		}
		
		/// <summary>
		/// Registers straight data under a fresh id and writes that id into the segment through the
		/// ref, which links the array slot to its map entry.
		/// </summary>
		private void CreateStraightData(int p_index, ref Segment p_seg)
		{
			StraightData sd = new StraightData(p_index, ref p_seg);
			m_stMap.Add(m_nextId, sd);
			p_seg.id = m_nextId++;
		}
		
		/// <summary>
		/// When CurveData reports that it could not fit the geometry, nothing is registered and the
		/// segment's id stays unchanged.
		/// </summary>
		private bool CreateCurveData(int p_index, ref Segment p_seg)
		{
			CurveData cd = new CurveData(p_index, ref p_seg);
			if(!cd.result)
			{
				return false;
			}
			m_cpMap.Add(m_nextId, cd);
			p_seg.id = m_nextId++;
			return true;
		}
		
		/// <summary>
		/// For a curve, returns the point and angle where its two arcs meet, or the chord midpoint
		/// and begin angle when CurveData flags it as straight. It returns true for any curve,
		/// leaving the outputs as passed when no curve data is found. Straights return false.
		/// </summary>
		public bool GetJointData(int p_index, ref double p_x, ref double p_y, ref double p_angle)
		{
			if(m_p[p_index].type == Segment.SegmentType.CURVE)
			{
				int id = m_p[p_index].id;
				if(m_cpMap.ContainsKey(id))
				{
					if(m_cpMap[id].isStraight)
					{
						p_x = (m_p[p_index].beginPos.x + m_p[p_index].endPos.x) * 0.5;
						p_y = (m_p[p_index].beginPos.y + m_p[p_index].endPos.y) * 0.5;
						p_angle = m_p[p_index].beginAngle;
					}
					else
					{
						p_x = m_cpMap[id].m_arc_1st.GetJointX();
						p_y = m_cpMap[id].m_arc_1st.GetJointY();
						p_angle = m_cpMap[id].m_arc_1st.GetJointAngle();
					}
				}
				return true;
			}
			return false;
		}
		
		public bool GetLastTight()
		{
			if(m_num == 0)
			{
				return false;
			}
			return m_p[m_num - 1].isTight;
		}
		
		/// <summary>
		/// Returns an angle of zero on an empty course.
		/// </summary>
		public void GetLastAngle(out double p_angle)
		{
			if(m_num == 0)
			{
				p_angle = 0.0;
				return;
			}
			p_angle = m_p[m_num - 1].endAngle;
		}
		
		/// <summary>
		/// Returns the origin on an empty course.
		/// </summary>
		public void GetLastPos(out double p_x, out double p_y)
		{
			if(m_num == 0)
			{
				p_x = 0.0;
				p_y = 0.0;
				return;
			}
			p_x = m_p[m_num - 1].endPos.x;
			p_y = m_p[m_num - 1].endPos.y;
		}
		
		/// <summary>
		/// Returns the end angle of the second-to-last segment, which is the begin angle of the
		/// last one, or zero when there are fewer than two segments.
		/// </summary>
		public void Get1BeforeAngle(out double p_angle)
		{
			if(m_num < 2)
			{
				p_angle = 0.0;
				return;
			}
			p_angle = m_p[m_num - 2].endAngle;
		}
		
		public void Get1BeforePos(out double p_x, out double p_y)
		{
			if(m_num < 2)
			{
				p_x = 0.0;
				p_y = 0.0;
				return;
			}
			p_x = m_p[m_num - 2].endPos.x;
			p_y = m_p[m_num - 2].endPos.y;
		}
		
		/// <summary>
		/// Returns a copy of the segment (a nullable value), or null outside 0..m_num − 1.
		/// </summary>
		public Segment? GetSegment(int p_index)
		{
			if(p_index < 0 || p_index >= m_num)
			{
				return null;
			}
			return m_p[p_index];
		}
		
		/// <summary>
		/// Only allowed while the course holds exactly one segment. The straight's direction comes
		/// from its endpoints.
		/// </summary>
		public bool ModifyMainStraight(double p_beginX, double p_beginY, double p_endX, double p_endY)
		{
			if(m_num != 1)
			{
				return false;
			}
			double angle = Math.Atan2(p_endY - p_beginY, p_endX - p_beginX);
			m_p[0].SetStraight(p_beginX, p_beginY, p_endX, p_endY, angle);
			return true;
		}
		
		/// <summary>
		/// Keeps the begin pose of the last segment and moves its end. The new end angle comes from
		/// GetCurveEndAngle, and then the arcs are fitted again. Returns false when the segment has
		/// no curve data or when Calc fails.
		/// </summary>
		public bool ModifyLastCurve(double p_endX, double p_endY)
		{
			if(m_num < 1)
			{
				return false;
			}
			int idx = m_num - 1;
			double beginX = m_p[idx].beginPos.x;
			double beginY = m_p[idx].beginPos.y;
			double beginAngle = m_p[idx].beginAngle;
			double endAngle = GetCurveEndAngle(beginX, beginY, beginAngle, p_endX, p_endY);
			m_p[idx].SetCurve(beginX, beginY, p_endX, p_endY, beginAngle, endAngle);
			bool res = false;
			if(m_cpMap.ContainsKey(m_p[idx].id))
			{
				res = m_cpMap[m_p[idx].id].Calc(ref m_p[idx]);
			}
			return res;
		}
		
		/// <summary>
		/// Moves the end of the last segment as a straight and turns the previous segment's end
		/// angle to the new direction, then fits that segment's curve again so it meets the
		/// straight. The result is Calc's, or false when the previous segment has no curve data.
		/// </summary>
		public bool ModifyLastStraight(double p_endX, double p_endY)
		{
			if(m_num < 2)
			{
				return false;
			}
			int idx = m_num - 1;
			double beginX = m_p[idx].beginPos.x;
			double beginY = m_p[idx].beginPos.y;
			double angle = Math.Atan2(p_endY - beginY, p_endX - beginX);
			m_p[idx].SetStraight(beginX, beginY, p_endX, p_endY, angle);
			int prevIdx = m_num - 2;
			m_p[prevIdx].ChangeEndAngle(angle);
			bool res = false;
			if(m_cpMap.ContainsKey(m_p[prevIdx].id))
			{
				res = m_cpMap[m_p[prevIdx].id].Calc(ref m_p[prevIdx]);
			}
			return res;
		}
		
		/// <summary>
		/// Appends the segment through the full SetCurve or SetStraight overload, so its begin pose
		/// is taken from p_seg and not from the current last segment.
		/// </summary>
		public bool SetBySegment(Segment p_seg)
		{
			if(p_seg.type == Segment.SegmentType.CURVE)
			{
				return SetCurve(p_seg.beginPos.x, p_seg.beginPos.y, p_seg.beginAngle, p_seg.endPos.x, p_seg.endPos.y, p_seg.endAngle, p_seg.isTight);
			}
			return SetStraight(p_seg.beginPos.x, p_seg.beginPos.y, p_seg.endPos.x, p_seg.endPos.y, p_seg.isTight);
		}
		
		/// <summary>
		/// True only when the segment is a curve and every existing neighbour is also a curve. In
		/// loop mode the last segment is always refused.
		/// </summary>
		public bool IsChangeCtoS(int p_index)
		{
			if(p_index + 1 >= m_num && StaticObj.m_isLoop)
			{
				return false;
			}
			if(p_index - 1 >= 0 && m_p[p_index - 1].type != Segment.SegmentType.CURVE)
			{
				return false;
			}
			if(p_index + 1 < m_num && m_p[p_index + 1].type != Segment.SegmentType.CURVE)
			{
				return false;
			}
			if(m_p[p_index].type != Segment.SegmentType.CURVE)
			{
				return false;
			}
			return true;
		}
		
		public int GetStraightCount()
		{
			return m_stMap.Count;
		}
		
		public int GetCurveCount()
		{
			return m_cpMap.Count;
		}
		
		/// <summary>
		/// Mirrors the begin heading across the chord: the difference between the chord angle and
		/// the begin angle is wrapped into −π..π and added once more. Example: begin angle 0 and
		/// end point (10, 10) from the origin give a chord of π/4 and an end angle of π/2, the
		/// tangent of a circular arc through both points.
		/// </summary>
		private double GetCurveEndAngle(double p_beginX, double p_beginY, double p_beginAngle, double p_endX, double p_endY)
		{
			double chordAngle = Math.Atan2(p_endY - p_beginY, p_endX - p_beginX);
			double diff = chordAngle - p_beginAngle;
			if(diff < -Math.PI)
			{
				diff += Math.PI * 2.0;
			}
			else if(diff > Math.PI)
			{
				diff -= Math.PI * 2.0;
			}
			double endAngle = chordAngle + diff;
			return endAngle;
		}
		
		/// <summary>
		/// Called after a removal has shifted the array left. Each map entry that pointed past
		/// p_index moves down by one.
		/// </summary>
		private void DeleteSegmentIndex(int p_index)
		{
			foreach(StraightData sd in m_stMap.Values)
			{
				if(sd.GetSegmentIndex() > p_index)
				{
					sd.SubSegmentIndex();
				}
			}
			foreach(CurveData cd in m_cpMap.Values)
			{
				if(cd.GetSegmentIndex() > p_index)
				{
					cd.SubSegmentIndex();
				}
			}
		}
		
		/// <summary>
		/// Called after the array has shifted right. Each entry at or past p_index moves up by one,
		/// so the caller must create the new entry for p_index only after this call.
		/// </summary>
		private void InsertSegmentIndex(int p_index)
		{
			foreach(StraightData sd in m_stMap.Values)
			{
				if(sd.GetSegmentIndex() >= p_index)
				{
					sd.AddSegmentIndex();
				}
			}
			foreach(CurveData cd in m_cpMap.Values)
			{
				if(cd.GetSegmentIndex() >= p_index)
				{
					cd.AddSegmentIndex();
				}
			}
		}
		
		/// <summary>
		/// Picks a segment at a device position. See _GetTouchedSegment.
		/// </summary>
		public int GetTouchedSegment(double p_spriteSize, bool p_isDeco, bool p_isWide, double p_x, double p_y, ref double p_distance,
			int p_target = -1, bool p_withNeighbor = false, bool p_isNarrow = false)
		{
			MapVector2 touchPos = new MapVector2();
			touchPos.SetDevicePos(p_x, p_y);
			return _GetTouchedSegment(p_spriteSize, p_isDeco, p_isWide, p_target, ref touchPos, ref p_distance, p_withNeighbor, p_isNarrow);
		}
		
		/// <summary>
		/// Same as the overload above, using the current UICamera touch position.
		/// </summary>
		public int GetTouchedSegment(double p_spriteSize, ref double p_distance, int p_target = -1)
		{
			MapVector2 touchPos = new MapVector2();
			touchPos.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			return _GetTouchedSegment(p_spriteSize, false, false, p_target, ref touchPos, ref p_distance, false, false);
		}
		
		/// <summary>
		/// Finds the segment nearest to the touch and returns its index when it lies within range,
		/// else −1. The index is also stored in m_touchedSegment. Squared distances are compared to
		/// straight segments and to the splitDivNum pieces of each arc. With p_target ≥ 0 only that
		/// segment, and with p_withNeighbor also its neighbours, is tested. When p_isDeco is set,
		/// each closer hit also updates side, ratio, angle and position for placing a decoration.
		/// </summary>
		private int _GetTouchedSegment(double p_spriteSize, bool p_isDeco, bool p_isWide, int p_target,
			ref MapVector2 p_touchPos, ref double p_distance, bool p_withNeighbor = false, bool p_isNarrow = false)
		{
			Point touch = new Point(p_touchPos.MapX, p_touchPos.MapY);
			double minDist = double.PositiveInfinity;
			int minIdx = -1;
			m_touchedSegment = -1;
			m_touchedRight = false;
			m_touchedArc2nd = false;
			m_touchedRatio = 0.0;
			
			int prevIdx;
			int nextIdx;
			// In loop mode the neighbours wrap. Example with 10 segments and target 0: prevIdx is
			// 9 and nextIdx is 1. In open mode prevIdx becomes −1 and matches nothing.
			if(StaticObj.m_isLoop)
			{
				prevIdx = p_target + m_num - 1;
				if(prevIdx >= m_num)
				{
					prevIdx -= m_num;
				}
				nextIdx = p_target + 1;
				if(nextIdx >= m_num)
				{
					nextIdx -= m_num;
				}
			}
			else
			{
				prevIdx = p_target - 1;
				nextIdx = p_target + 1;
			}
			
			foreach(StraightData sd in m_stMap.Values)
			{
				if(p_target >= 0)
				{
					if(p_withNeighbor)
					{
						if(sd.GetSegmentIndex() != p_target && sd.GetSegmentIndex() != prevIdx && sd.GetSegmentIndex() != nextIdx)
						{
							continue;
						}
					}
					else if(sd.GetSegmentIndex() != p_target)
					{
						continue;
					}
				}
				Segment seg = m_p[sd.GetSegmentIndex()];
				// Distances below 0.001 are raised to 0.001. An arc piece processed later that
				// passes even closer, such as at a shared joint, can therefore still replace this
				// hit. Ties keep the earlier hit because the comparison is strict.
				double dist = SqDistPointSegment(seg.beginPos, seg.endPos, touch);
				if(dist < 0.001)
				{
					dist = 0.001;
				}
				if(minDist > dist)
				{
					minDist = dist;
					minIdx = sd.GetSegmentIndex();
					if(p_isDeco)
					{
						// The side comes from the sign of the cross product of the segment
						// direction with the offset to the touch. CalcVpos must run straight after
						// the SqDistPointSegment call that produced this hit, because both use the
						// shared scratch fields.
						m_touchedRight = seg.endPos.subtract(seg.beginPos).cross(touch.subtract(seg.beginPos)) < 0.0;
						CalcVpos();
						// The facing angle turns a quarter turn from the begin angle toward the
						// touched side, and the position is the projection of the touch onto the
						// centre line.
						m_touchedAngle = (m_touchedRight)? (seg.beginAngle + 1.5707963267948965579989817342720925807952880859375): (seg.beginAngle - 1.5707963267948965579989817342720925807952880859375);
						m_touchedPos = seg.beginPos.add(seg.endPos.subtract(seg.beginPos).scale(m_touchedRatio));
					}
				}
			}
			
			foreach(CurveData cd in m_cpMap.Values)
			{
				if(p_target >= 0)
				{
					if(p_withNeighbor)
					{
						if(cd.GetSegmentIndex() != p_target && cd.GetSegmentIndex() != prevIdx && cd.GetSegmentIndex() != nextIdx)
						{
							continue;
						}
					}
					else if(cd.GetSegmentIndex() != p_target)
					{
						continue;
					}
				}
				if(cd.isStraight)
				{
					Segment seg = m_p[cd.GetSegmentIndex()];
					double dist = SqDistPointSegment(seg.beginPos, seg.endPos, touch);
					if(dist < 0.001)
					{
						dist = 0.001;
					}
					if(minDist > dist)
					{
						minDist = dist;
						minIdx = cd.GetSegmentIndex();
						if(p_isDeco)
						{
							m_touchedRight = seg.endPos.subtract(seg.beginPos).cross(touch.subtract(seg.beginPos)) < 0.0;
							m_touchedArc2nd = false;
							CalcVpos();
							m_touchedAngle = (m_touchedRight)? (seg.beginAngle + 1.5707963267948965579989817342720925807952880859375): (seg.beginAngle - 1.5707963267948965579989817342720925807952880859375);
							m_touchedPos = seg.beginPos.add(seg.endPos.subtract(seg.beginPos).scale(m_touchedRatio));
						}
					}
				}
				else
				{
					// Samples each arc as a polyline. prevPos carries the last point of the first
					// arc into the second arc, whose loop starts at k = 1 so the joint is not
					// repeated.
					Point prevPos = new Point();
					for(int j = 0;j < 2;j++)
					{
						ArcPath arc = (j == 0)? cd.m_arc_1st: cd.m_arc_2nd;
						double diffAngle = arc.diffAngle();
						double currDir = arc.GetBeginAngle();
						Point centerPos = arc.GetCenterPos();
						double radius = arc.GetRadius();
						double incr = diffAngle / splitDivNum;
						double step = 0.0;
						for(int k = j;k <= splitDivNum;k++)
						{
							if(k == 0)
							{
								prevPos = Point.fromPolar(radius, currDir).add(centerPos);
							}
							else
							{
								currDir += incr;
								Point pos = Point.fromPolar(radius, currDir).add(centerPos);
								double dist = SqDistPointSegment(prevPos, pos, touch);
								if(minDist > dist)
								{
									minDist = dist;
									minIdx = cd.GetSegmentIndex();
									if(p_isDeco)
									{
										m_touchedRight = pos.subtract(prevPos).cross(touch.subtract(prevPos)) < 0.0;
										m_touchedArc2nd = (j == 1);
										CalcVpos();
										// step counts the earlier pieces of this arc, so the
										// fraction covers the whole arc. Example with splitDivNum
										// 16: a hit half way along the fourth piece (step 3) gives
										// (3 + 0.5) / 16 = 0.21875.
										m_touchedRatio = (step + m_touchedRatio) / splitDivNum;
										// The angle is the radial direction at that fraction. It
										// is turned half a turn when the touch is on the right of
										// a clockwise arc or on the left of an anticlockwise one.
										bool isInside = false;
										if(arc.IsClockwise())
										{
											if(m_touchedRight)
											{
												isInside = true;
											}
										}
										else if(!m_touchedRight)
										{
											isInside = true;
										}
										m_touchedAngle = arc.GetBeginAngle() + diffAngle * m_touchedRatio;
										m_touchedPos = arc.GetCenterPos().add(Point.fromPolar(radius, m_touchedAngle));
										if(isInside)
										{
											m_touchedAngle += Math.PI;
										}
									}
								}
								prevPos = pos;
								step++;
							}
						}
					}
				}
			}
			
			// p_distance returns the true distance. Decoration picks accept a root size of up to
			// 20 (10 when narrow) plus 15 % of the view when wide, or any distance when neighbours
			// are included. Other picks use the larger of the touch radius and the sprite size,
			// with a strict comparison.
			p_distance = Math.Sqrt(minDist);
			double rootDist = MapVector2.GetRootSize(p_distance);
			if(p_isDeco)
			{
				double minRange = 0.0;
				double range = (p_isNarrow)? 10: 20;
				double extra = (p_isWide)? MapVector2.ViewSize * 0.15: 0.0;
				double maxRange = MapVector2.GetRootSize(range + extra);
				if(p_withNeighbor)
				{
					maxRange = double.PositiveInfinity;
				}
				if(minRange <= rootDist && rootDist <= maxRange)
				{
					m_touchedSegment = minIdx;
				}
			}
			else
			{
				double range = MapVector2.GetRootSize(m_touchRange);
				double spriteRange = MapVector2.GetSpriteRectSize(p_spriteSize);
				if(range < spriteRange)
				{
					range = spriteRange;
				}
				if(rootDist < range)
				{
					m_touchedSegment = minIdx;
				}
			}
			return m_touchedSegment;
		}
		
		/// <summary>
		/// Squared distance from p_c to the segment p_a–p_b. Before the start it is the distance to
		/// p_a, past the end the distance to p_b, and otherwise |ac|² minus the squared projection
		/// length. Example: a(0,0), b(10,0), c(4,3) give a dot product of 40 and a squared length
		/// of 100, so 25 − 1600/100 = 9.
		/// </summary>
		private double SqDistPointSegment(Point p_a, Point p_b, Point p_c)
		{
			Point ab = p_b.subtract(p_a);
			Point ac = p_c.subtract(p_a);
			Point bc = p_c.subtract(p_b);
			m_projDot = ac.dot(ab);
			if(m_projDot <= 0.0)
			{
				return ac.dot(ac);
			}
			m_projLenSq = ab.dot(ab);
			if(m_projDot >= m_projLenSq)
			{
				return bc.dot(bc);
			}
			return ac.dot(ac) - m_projDot * m_projDot / m_projLenSq;
		}
		
		/// <summary>
		/// Turns the scratch projection into a 0..1 fraction along the segment. In the example
		/// above this is 40/100 = 0.4. When m_projDot ≤ 0 the squared length was not refreshed, so
		/// that case is tested first.
		/// </summary>
		private void CalcVpos()
		{
			if(m_projDot <= 0.0)
			{
				m_touchedRatio = 0.0;
			}
			else if(m_projDot >= m_projLenSq)
			{
				m_touchedRatio = 1.0;
			}
			else
			{
				m_touchedRatio = m_projDot / m_projLenSq;
			}
		}
		
		/// <summary>
		/// Only widens the bounds the caller passes in, so they must be seeded beforehand.
		/// Straights contribute their endpoints, and arcs contribute splitDivNum + 1 sample points
		/// each.
		/// </summary>
		public void GetMinMaxPos(ref double p_minX, ref double p_maxX, ref double p_minY, ref double p_maxY)
		{
			foreach(StraightData sd in m_stMap.Values)
			{
				Segment seg = m_p[sd.GetSegmentIndex()];
				if(p_minX > seg.beginPos.x)	p_minX = seg.beginPos.x;
				if(p_maxX < seg.beginPos.x)	p_maxX = seg.beginPos.x;
				if(p_minX > seg.endPos.x)	p_minX = seg.endPos.x;
				if(p_maxX < seg.endPos.x)	p_maxX = seg.endPos.x;
				if(p_minY > seg.beginPos.y)	p_minY = seg.beginPos.y;
				if(p_maxY < seg.beginPos.y)	p_maxY = seg.beginPos.y;
				if(p_minY > seg.endPos.y)	p_minY = seg.endPos.y;
				if(p_maxY < seg.endPos.y)	p_maxY = seg.endPos.y;
			}
			foreach(CurveData cd in m_cpMap.Values)
			{
				if(cd.isStraight)
				{
					Segment seg = m_p[cd.GetSegmentIndex()];
					if(p_minX > seg.beginPos.x)	p_minX = seg.beginPos.x;
					if(p_maxX < seg.beginPos.x)	p_maxX = seg.beginPos.x;
					if(p_minX > seg.endPos.x)	p_minX = seg.endPos.x;
					if(p_maxX < seg.endPos.x)	p_maxX = seg.endPos.x;
					if(p_minY > seg.beginPos.y)	p_minY = seg.beginPos.y;
					if(p_maxY < seg.beginPos.y)	p_maxY = seg.beginPos.y;
					if(p_minY > seg.endPos.y)	p_minY = seg.endPos.y;
					if(p_maxY < seg.endPos.y)	p_maxY = seg.endPos.y;
				}
				else
				{
					Point pos = new Point();
					for(int j = 0;j < 2;j++)
					{
						ArcPath arc = (j == 0)? cd.m_arc_1st: cd.m_arc_2nd;
						double diffAngle = arc.diffAngle();
						double currDir = arc.GetBeginAngle();
						Point centerPos = arc.GetCenterPos();
						double radius = arc.GetRadius();
						double incr = diffAngle / splitDivNum;
						for(int k = 0;k <= splitDivNum;k++)
						{
							pos = Point.fromPolar(radius, currDir).add(centerPos);
							currDir += incr;
							if(p_minX > pos.x)
							{
								p_minX = pos.x;
							}
							else if(p_maxX < pos.x)
							{
								p_maxX = pos.x;
							}
							if(p_minY > pos.y)
							{
								p_minY = pos.y;
							}
							else if(p_maxY < pos.y)
							{
								p_maxY = pos.y;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Logs one line per segment with its length and, for arced curves, each arc's radius. The
		/// two arcs are shown as one when their radii differ by less than single-precision epsilon.
		/// </summary>
		public void DrawDebugInfo()
		{
			NGUIDebug.Clear();
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							double length = m_p[i].beginPos.distance(m_p[i].endPos);
							NGUIDebug.Log("Length:" + length.ToString("F1") + "m");
						}
						else
						{
							double length1 = m_cpMap[id].GetRightLength1st(0.0);
							double radius1 = m_cpMap[id].GetRadius1st();
							double length2 = m_cpMap[id].GetRightLength2nd(0.0);
							double radius2 = m_cpMap[id].GetRadius2nd();
							float epsilon = 1.1920929e-07f;
							if(epsilon > Math.Abs(radius1 - radius2))
							{
								NGUIDebug.Log("Length:" + (length1 + length2).ToString("F1") + "m  R:" + radius1.ToString("F1") + "m");
							}
							else
							{
								NGUIDebug.Log("Length:" + length1.ToString("F1") + "m  R:" + radius1.ToString("F1") + "m  Length:" + length2.ToString("F1") + "m  R:" + radius2.ToString("F1") + "m");
							}
						}
					}
				}
				else
				{
					double length = m_p[i].beginPos.distance(m_p[i].endPos);
					NGUIDebug.Log("Length:" + length.ToString("F1") + "m");
				}
			}
		}
		
		/// <summary>
		/// Recomputes the total length, the corner count, the longest straight and the road-info
		/// list. Stretches of the same kind are merged, with all positions accumulated along the
		/// course.
		/// </summary>
		public void SetCourseLength()
		{
			m_courseTotalLength = 0.0;
			m_cornerNum = 0;
			m_maxStraightLength = 0.0;
			m_roadInfoList.Clear();
			for(int i = 0;i < m_num;i++)
			{
				// Each segment adds both of its stored lengths, length1 and length2.
				m_courseTotalLength += m_p[i].length1;
				m_courseTotalLength += m_p[i].length2;
			}
			
			m_roadInfoType = RoadInfoType.BEGIN;
			m_roadInfoBegin = 0.0;
			m_roadInfoEnd = 0.0;
			m_roadInfoRadius = 0.0;
			
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						// A curve flagged straight gets its own straight entry. Open stretches are
						// flushed before and after it, so it never merges with neighbouring wide
						// arcs.
						if(m_cpMap[id].isStraight)
						{
							_flush();
							m_roadInfoType = RoadInfoType.STRAIGHT;
							m_roadInfoRadius = 0.0;
							_straight(m_p[i].length1);
							_flush();
							m_roadInfoType = RoadInfoType.BEGIN;
							if(m_maxStraightLength < m_p[i].length1)
							{
								m_maxStraightLength = m_p[i].length1;
							}
						}
						else
						{
							double radius = m_cpMap[id].GetRadius1st();
							double length = m_p[i].length1;
							// Arcs with a radius over 400 are reported as straight and can merge
							// with adjacent wide arcs. A positive diffAngle makes a right corner.
							if(radius <= 400.0)
							{
								_corner(length, radius, (m_cpMap[id].GetDiffAngle1st() > 0.0)? RoadInfoType.CORNER_RIGHT: RoadInfoType.CORNER_LEFT);
							}
							else
							{
								_straight(length);
							}
							radius = m_cpMap[id].GetRadius2nd();
							length = m_p[i].length2;
							if(radius <= 400.0)
							{
								_corner(length, radius, (m_cpMap[id].GetDiffAngle2nd() > 0.0)? RoadInfoType.CORNER_RIGHT: RoadInfoType.CORNER_LEFT);
							}
							else
							{
								_straight(length);
							}
						}
					}
				}
				else
				{
					// A true straight is always emitted as its own entry. Segment 0 does not count
					// toward m_maxStraightLength.
					_flush();
					m_roadInfoType = RoadInfoType.STRAIGHT;
					m_roadInfoRadius = 0.0;
					_straight(m_p[i].length1);
					_flush();
					m_roadInfoType = RoadInfoType.BEGIN;
					if(i != 0 && m_maxStraightLength < m_p[i].length1)
					{
						m_maxStraightLength = m_p[i].length1;
					}
				}
			}
			// Emits the stretch that is still open.
			_flush();
		}
		
		/// <summary>
		/// Continues the open corner entry while the type matches and the radius changes by less
		/// than 1. Otherwise it closes the entry and opens a new one. Example: right arcs of radius
		/// 100 and 100.5 merge, while 100 and 101 split.
		/// </summary>
		private void _corner(double p_length, double p_radius, RoadInfoType p_type)
		{
			if(m_roadInfoType != p_type)
			{
				_flush();
				m_roadInfoType = p_type;
				m_roadInfoRadius = p_radius;
			}
			else
			{
				double diff = m_roadInfoRadius - p_radius;
				if(diff <= -1.0 || diff >= 1.0)
				{
					_flush();
					m_roadInfoRadius = p_radius;
				}
			}
			m_roadInfoEnd += p_length;
		}
		
		/// <summary>
		/// Extends an open straight entry, or closes the previous entry and opens a straight one.
		/// </summary>
		private void _straight(double p_length)
		{
			if(m_roadInfoType != RoadInfoType.STRAIGHT)
			{
				_flush();
				m_roadInfoType = RoadInfoType.STRAIGHT;
				m_roadInfoRadius = 0.0;
			}
			m_roadInfoEnd += p_length;
		}
		
		/// <summary>
		/// Appends the open entry from m_roadInfoBegin to m_roadInfoEnd and counts it when it is a
		/// corner. The next entry then starts where this one ended. Nothing is emitted in the BEGIN
		/// state.
		/// </summary>
		private void _flush()
		{
			if(m_roadInfoType == RoadInfoType.BEGIN)
			{
				return;
			}
			RoadInfo info = new RoadInfo(m_roadInfoType, m_roadInfoBegin, m_roadInfoEnd, m_roadInfoRadius);
			m_roadInfoList.Add(info);
			if(m_roadInfoType == RoadInfoType.CORNER_RIGHT || m_roadInfoType == RoadInfoType.CORNER_LEFT)
			{
				m_cornerNum++;
			}
			m_roadInfoBegin = m_roadInfoEnd;
		}
		
		/// <summary>
		/// Places a checkpoint at the first segment start at or past each 1000 mark, then asks for
		/// the next one 1000 further on. Example: segments 600, 700 and 800 long start at 0, 600
		/// and 1300, giving one checkpoint at 1300. In one-way mode the scan stops within 1000 of
		/// the goal.
		/// </summary>
		public void CreateCheckPoint()
		{
			checkPointList.Clear();
			double length = 0.0;
			double next = 1000.0;
			for(int i = 0;i < m_num;i++)
			{
				if(!StaticObj.m_isLoop && length >= StaticObj.m_oneWayGoalPos - 1000.0)
				{
					break;
				}
				if(length >= next)
				{
					checkPointList.Add(length);
					next = length + 1000.0;
				}
				length += m_p[i].length1;
				length += m_p[i].length2;
			}
		}
		
		/// <summary>
		/// Replaces a curve with the straight p_seg, dropping its curve entry and registering
		/// straight data under a new id.
		/// </summary>
		public bool ChangeCtoS(int p_index, Segment p_seg)
		{
			m_cpMap.Remove(m_p[p_index].id);
			m_p[p_index] = p_seg;
			CreateStraightData(p_index, ref m_p[p_index]);
			return true;
		}
		
		/// <summary>
		/// Builds curve data first and drops the straight entry only on success. The segment's type
		/// is switched to CURVE after the curve data exists.
		/// </summary>
		public bool ChangeStoC(int p_index)
		{
			int oldId = m_p[p_index].id;
			bool res = CreateCurveData(p_index, ref m_p[p_index]);
			if(!res)
			{
				return false;
			}
			m_stMap.Remove(oldId);
			m_p[p_index].type = Segment.SegmentType.CURVE;
			return true;
		}
		
		/// <summary>
		/// Removes segment p_index. When it is not the last one, the segment that slides into its
		/// place is replaced by p_seg and refitted as a curve. Returns false when a curve fit
		/// fails; the steps already taken stay in effect.
		/// </summary>
		public bool DeleteSegment(int p_index, ref Segment p_seg)
		{
			// Last segment: drop its data and shrink the count; nothing moves.
			if(p_index + 1 == m_num)
			{
				if(m_p[p_index].type == Segment.SegmentType.CURVE)
				{
					m_cpMap.Remove(m_p[p_index].id);
				}
				else
				{
					m_stMap.Remove(m_p[p_index].id);
				}
				m_num--;
			}
			else
			{
				if(m_p[p_index].type == Segment.SegmentType.CURVE)
				{
					m_cpMap.Remove(m_p[p_index].id);
				}
				else
				{
					m_stMap.Remove(m_p[p_index].id);
				}
				// Shift the tail left over the removed slot and renumber the map entries. The old
				// next segment, now at p_index, is then replaced by p_seg while keeping its id and
				// type, so its existing map entry still matches.
				for(int i = p_index;i < m_num - 1;i++)
				{
					m_p[i] = m_p[i + 1];
				}
				m_num--;
				DeleteSegmentIndex(p_index);
				p_seg.id = m_p[p_index].id;
				p_seg.type = m_p[p_index].type;
				m_p[p_index] = p_seg;
				if(m_p[p_index].type == Segment.SegmentType.CURVE)
				{
					if(m_cpMap.ContainsKey(m_p[p_index].id))
					{
						bool res = m_cpMap[m_p[p_index].id].Calc(ref m_p[p_index]);
						if(!res)
						{
							return false;
						}
					}
				}
				else
				{
					// A straight landing here becomes a curve: its straight entry is dropped and
					// curve data is built under a new id.
					m_stMap.Remove(m_p[p_index].id);
					bool res = CreateCurveData(p_index, ref m_p[p_index]);
					if(!res)
					{
						return false;
					}
					m_p[p_index].type = Segment.SegmentType.CURVE;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Without p_next this is an append. Otherwise p_seg is inserted at p_index and p_next
		/// replaces the segment it pushed to p_index + 1. The array needs a free slot at m_num.
		/// </summary>
		public void InsertSegment(int p_index, Segment? p_seg, Segment? p_next)
		{
			if(!p_next.HasValue)
			{
				SetBySegment(p_seg.Value);
			}
			else
			{
				for(int i = m_num;i > p_index;i--)
				{
					m_p[i] = m_p[i - 1];
				}
				m_num++;
				// Renumber first, so the entry created next at p_index is not shifted up.
				InsertSegmentIndex(p_index);
				m_p[p_index] = p_seg.Value;
				if(m_p[p_index].type == Segment.SegmentType.CURVE)
				{
					CreateCurveData(p_index, ref m_p[p_index]);
				}
				else
				{
					CreateStraightData(p_index, ref m_p[p_index]);
				}
				// p_next keeps the id of the segment it replaces, so a curve there reuses its
				// entry. A straight has any curve entry under that id dropped and gets new
				// straight data.
				Segment next = p_next.Value;
				next.id = m_p[p_index + 1].id;
				m_p[p_index + 1] = next;
				if(next.type == Segment.SegmentType.CURVE)
				{
					if(m_cpMap.ContainsKey(m_p[p_index + 1].id))
					{
						m_cpMap[m_p[p_index + 1].id].Calc(ref m_p[p_index + 1]);
					}
				}
				else
				{
					m_cpMap.Remove(m_p[p_index + 1].id);
					CreateStraightData(p_index + 1, ref m_p[p_index + 1]);
				}
			}
		}
		
		/// <summary>
		/// Rewrites the geometry of an existing segment in place. Curves are refitted, and the
		/// tight flag is copied only when the update succeeded.
		/// </summary>
		public bool ModifyBySegment(int p_index, Segment p_seg)
		{
			bool res = false;
			if(p_seg.type == Segment.SegmentType.CURVE)
			{
				m_p[p_index].SetCurve(p_seg.beginPos.x, p_seg.beginPos.y, p_seg.endPos.x, p_seg.endPos.y, p_seg.beginAngle, p_seg.endAngle);
				if(m_cpMap.ContainsKey(m_p[p_index].id))
				{
					res = m_cpMap[m_p[p_index].id].Calc(ref m_p[p_index]);
				}
			}
			else
			{
				m_p[p_index].SetStraight(p_seg.beginPos.x, p_seg.beginPos.y, p_seg.endPos.x, p_seg.endPos.y, p_seg.endAngle);
				res = true;
			}
			if(res)
			{
				m_p[p_index].isTight = p_seg.isTight;
			}
			return res;
		}
		
		/// <summary>
		/// Drops the last segment and its curve entry when at least two segments exist.
		/// </summary>
		public void RemoveCurve()
		{
			if(m_num < 2)
			{
				return;
			}
			Segment seg = m_p[m_num - 1];
			m_cpMap.Remove(seg.id);
			m_num--;
		}
		
		/// <summary>
		/// Drops the single main straight.
		/// </summary>
		public void RemoveMainStraight()
		{
			if(m_num != 1)
			{
				return;
			}
			Segment seg = m_p[m_num - 1];
			m_stMap.Remove(seg.id);
			m_num--;
		}
		
		/// <summary>
		/// Drops the last straight when at least three segments exist, then sets the new last
		/// segment's end angle to p_angle and refits its curve.
		/// </summary>
		public void RemoveStraight(double p_angle)
		{
			if(m_num < 3)
			{
				return;
			}
			Segment seg = m_p[m_num - 1];
			m_stMap.Remove(seg.id);
			m_num--;
			m_p[m_num - 1].ChangeEndAngle(p_angle);
			if(m_cpMap.ContainsKey(m_p[m_num - 1].id))
			{
				m_cpMap[m_p[m_num - 1].id].Calc(ref m_p[m_num - 1]);
			}
		}
		
		/// <summary>
		/// Undoes ChangeCtoS: drops the straight entry, restores the curve p_seg and builds curve
		/// data under a new id.
		/// </summary>
		public bool RevertCtoS(int p_index, Segment p_seg)
		{
			m_stMap.Remove(m_p[p_index].id);
			m_p[p_index] = p_seg;
			CreateCurveData(p_index, ref m_p[p_index]);
			return true;
		}
		
		/// <summary>
		/// Undoes SplitCurve: drops both halves, shifts the tail left by one, renumbers and
		/// rebuilds the original curve p_seg at p_index.
		/// </summary>
		public void RevertSplitCurve(int p_index, Segment p_seg)
		{
			m_cpMap.Remove(m_p[p_index].id);
			m_cpMap.Remove(m_p[p_index + 1].id);
			for(int i = p_index;i < m_num - 1;i++)
			{
				m_p[i] = m_p[i + 1];
			}
			m_num--;
			DeleteSegmentIndex(p_index);
			m_p[p_index] = p_seg;
			CreateCurveData(p_index, ref m_p[p_index]);
		}
		
		/// <summary>
		/// Undoes SplitStraight: drops the straight–curve–straight triple and shifts the tail left
		/// by two. DeleteSegmentIndex runs twice, so entries after the triple move down by two. The
		/// original straight p_seg is then restored.
		/// </summary>
		public void RevertSplitStraight(int p_index, Segment p_seg)
		{
			m_stMap.Remove(m_p[p_index].id);
			m_cpMap.Remove(m_p[p_index + 1].id);
			m_stMap.Remove(m_p[p_index + 2].id);
			for(int i = p_index;i < m_num - 2;i++)
			{
				m_p[i] = m_p[i + 2];
			}
			m_num -= 2;
			DeleteSegmentIndex(p_index);
			DeleteSegmentIndex(p_index);
			m_p[p_index] = p_seg;
			CreateStraightData(p_index, ref m_p[p_index]);
		}
		
		/// <summary>
		/// Undoes ChangeStoC: drops the curve entry and registers straight data before marking the
		/// segment STRAIGHT.
		/// </summary>
		public bool RevertStoC(int p_index)
		{
			m_cpMap.Remove(m_p[p_index].id);
			CreateStraightData(p_index, ref m_p[p_index]);
			m_p[p_index].type = Segment.SegmentType.STRAIGHT;
			return true;
		}
		
		/// <summary>
		/// Appends a curve from the end of the last segment, taking its heading as the begin angle;
		/// the end angle follows from GetCurveEndAngle. Refused on an empty course.
		/// </summary>
		public bool SetCurve(double p_endX, double p_endY)
		{
			if(m_num == 0)
			{
				return false;
			}
			double beginX, beginY;
			GetLastPos(out beginX, out beginY);
			double beginAngle;
			GetLastAngle(out beginAngle);
			double endAngle = GetCurveEndAngle(beginX, beginY, beginAngle, p_endX, p_endY);
			return SetCurve(beginX, beginY, beginAngle, p_endX, p_endY, endAngle, false);
		}
		
		/// <summary>
		/// As above, with a caller-given begin angle.
		/// </summary>
		public bool SetCurve(double p_endX, double p_endY, double p_beginAngle)
		{
			if(m_num == 0)
			{
				return false;
			}
			double beginX, beginY;
			GetLastPos(out beginX, out beginY);
			double endAngle = GetCurveEndAngle(beginX, beginY, p_beginAngle, p_endX, p_endY);
			return SetCurve(beginX, beginY, p_beginAngle, p_endX, p_endY, endAngle, false);
		}
		
		public bool SetCurve(double p_endX, double p_endY, double p_beginAngle, double p_endAngle)
		{
			if(m_num == 0)
			{
				return false;
			}
			double beginX, beginY;
			GetLastPos(out beginX, out beginY);
			return SetCurve(beginX, beginY, p_beginAngle, p_endX, p_endY, p_endAngle);
		}
		
		/// <summary>
		/// The tight flag is set only when the curve was added.
		/// </summary>
		public bool SetCurve(double p_endX, double p_endY, double p_beginAngle, double p_endAngle, bool p_isTight)
		{
			bool res = SetCurve(p_endX, p_endY, p_beginAngle, p_endAngle);
			if(res)
			{
				m_p[m_num - 1].isTight = p_isTight;
			}
			return res;
		}
		
		public bool SetCurve(double p_beginX, double p_beginY, double p_beginAngle, double p_endX, double p_endY)
		{
			double endAngle = GetCurveEndAngle(p_beginX, p_beginY, p_beginAngle, p_endX, p_endY);
			return SetCurve(p_beginX, p_beginY, p_beginAngle, p_endX, p_endY, endAngle);
		}
		
		/// <summary>
		/// Writes into the free slot at m_num and counts it only when CurveData accepts the
		/// geometry. A rejected curve stays in that slot outside the live range.
		/// </summary>
		public bool SetCurve(double p_beginX, double p_beginY, double p_beginAngle, double p_endX, double p_endY, double p_endAngle)
		{
			m_p[m_num].SetCurve(p_beginX, p_beginY, p_endX, p_endY, p_beginAngle, p_endAngle);
			bool res = CreateCurveData(m_num, ref m_p[m_num]);
			if(!res)
			{
				return false;
			}
			m_num++;
			return true;
		}
		
		/// <summary>
		/// The flag is set on the free slot before the curve is written there.
		/// </summary>
		public bool SetCurve(double p_beginX, double p_beginY, double p_beginAngle, double p_endX, double p_endY, double p_endAngle, bool p_isTight)
		{
			m_p[m_num].isTight = p_isTight;
			return SetCurve(p_beginX, p_beginY, p_beginAngle, p_endX, p_endY, p_endAngle);
		}
		
		/// <summary>
		/// Adds the first straight of the course. It is refused when segments exist, unless
		/// p_isForce is set, and it is never tight.
		/// </summary>
		public bool SetMainStraight(double p_beginX, double p_beginY, double p_endX, double p_endY, bool p_isForce)
		{
			if(!p_isForce && m_num != 0)
			{
				return false;
			}
			double angle = Math.Atan2(p_endY - p_beginY, p_endX - p_beginX);
			m_p[m_num].SetStraight(p_beginX, p_beginY, p_endX, p_endY, angle);
			m_p[m_num].isTight = false;
			CreateStraightData(m_num, ref m_p[m_num]);
			m_num++;
			return true;
		}
		
		/// <summary>
		/// Appends a straight from the last end point. The previous segment's end angle is turned
		/// to the straight's direction, and its curve is refitted so it meets the straight.
		/// </summary>
		public bool SetStraight(double p_endX, double p_endY)
		{
			if(m_num == 0)
			{
				return false;
			}
			double beginX, beginY;
			GetLastPos(out beginX, out beginY);
			double angle = Math.Atan2(p_endY - beginY, p_endX - beginX);
			m_p[m_num].SetStraight(beginX, beginY, p_endX, p_endY, angle);
			m_p[m_num - 1].ChangeEndAngle(angle);
			if(m_cpMap.ContainsKey(m_p[m_num - 1].id))
			{
				m_cpMap[m_p[m_num - 1].id].Calc(ref m_p[m_num - 1]);
			}
			CreateStraightData(m_num, ref m_p[m_num]);
			m_num++;
			return true;
		}
		
		public bool SetStraight(double p_endX, double p_endY, bool p_isTight)
		{
			bool res = SetStraight(p_endX, p_endY);
			if(res)
			{
				m_p[m_num - 1].isTight = p_isTight;
			}
			return res;
		}
		
		/// <summary>
		/// Appends a straight at an explicit position without touching the previous segment.
		/// </summary>
		public bool SetStraight(double p_beginX, double p_beginY, double p_endX, double p_endY)
		{
			double angle = Math.Atan2(p_endY - p_beginY, p_endX - p_beginX);
			m_p[m_num].SetStraight(p_beginX, p_beginY, p_endX, p_endY, angle);
			CreateStraightData(m_num, ref m_p[m_num]);
			m_num++;
			return true;
		}
		
		public bool SetStraight(double p_beginX, double p_beginY, double p_endX, double p_endY, bool p_isTight)
		{
			m_p[m_num].isTight = p_isTight;
			return SetStraight(p_beginX, p_beginY, p_endX, p_endY);
		}
		
		/// <summary>
		/// Replaces curve p_index with two curves p_seg1 and p_seg2, shifting the tail right by
		/// one. Returns false at the first failed fit, with the earlier steps left in place.
		/// </summary>
		public bool SplitCurve(int p_index, Segment p_seg1, Segment p_seg2)
		{
			m_cpMap.Remove(m_p[p_index].id);
			for(int i = m_num;i > p_index;i--)
			{
				m_p[i] = m_p[i - 1];
			}
			m_num++;
			InsertSegmentIndex(p_index);
			m_p[p_index] = p_seg1;
			if(!CreateCurveData(p_index, ref m_p[p_index]))
			{
				return false;
			}
			m_p[p_index + 1] = p_seg2;
			if(!CreateCurveData(p_index + 1, ref m_p[p_index + 1]))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Replaces straight p_index with straight, curve, straight. The loop moves the tail right
		/// by two, and the old straight copied into p_index + 2 is then overwritten by p_seg3. The
		/// curve is built before both straights.
		/// </summary>
		public bool SplitStraight(int p_index, Segment p_seg1, Segment p_seg2, Segment p_seg3)
		{
			m_stMap.Remove(m_p[p_index].id);
			for(int i = m_num;i > p_index;i--)
			{
				m_p[i + 1] = m_p[i - 1];
			}
			m_num += 2;
			InsertSegmentIndex(p_index);
			InsertSegmentIndex(p_index);
			m_p[p_index + 1] = p_seg2;
			if(!CreateCurveData(p_index + 1, ref m_p[p_index + 1]))
			{
				return false;
			}
			m_p[p_index] = p_seg1;
			CreateStraightData(p_index, ref m_p[p_index]);
			m_p[p_index + 2] = p_seg3;
			CreateStraightData(p_index + 2, ref m_p[p_index + 2]);
			return true;
		}
		
		/// <summary>
		/// Returns false when nothing changed.
		/// </summary>
		public bool TightOff(int p_index)
		{
			if(!m_p[p_index].isTight)
			{
				return false;
			}
			m_p[p_index].isTight = false;
			return true;
		}
		
		public bool TightOn(int p_index)
		{
			if(m_p[p_index].isTight)
			{
				return false;
			}
			m_p[p_index].isTight = true;
			return true;
		}
		
		/// <summary>
		/// Collects the indices that an edit of p_index touches, sorted ascending. The segment
		/// itself and the next one are always included. The one before is added when p_index is a
		/// straight, and the one after next when the next is a straight. Example: straights at 2
		/// and 3 give 1, 2, 3, 4.
		/// </summary>
		public void FindAffectedSegments(int p_index, out List<int> p_list)
		{
			p_list = new List<int>();
			int idx = p_index;
			if(0 <= idx && idx < m_num)
			{
				p_list.Add(idx);
				if(m_p[idx].type == Segment.SegmentType.STRAIGHT)
				{
					idx = p_index - 1;
					if(0 <= idx && idx < m_num)
					{
						p_list.Add(idx);
					}
				}
				idx = p_index + 1;
				if(0 <= idx && idx < m_num)
				{
					p_list.Add(idx);
					if(m_p[idx].type == Segment.SegmentType.STRAIGHT)
					{
						idx = p_index + 2;
						if(0 <= idx && idx < m_num)
						{
							p_list.Add(idx);
						}
					}
				}
			}
			p_list.Sort();
		}
		
		/// <summary>
		/// Finds the centre length at the start of p_begin and at the end of p_end. It converts
		/// both to the left and right side positions, current and Old, through
		/// StaticObj.m_inputPath. All outputs stay zero until CreateVposList has built this
		/// instance's tables.
		/// </summary>
		public void GetOldVpos(int p_begin, int p_end,
			out double p_leftBegin, out double p_leftEnd, out double p_rightBegin, out double p_rightEnd,
			out double p_leftBeginOld, out double p_leftEndOld, out double p_rightBeginOld, out double p_rightEndOld)
		{
			p_leftBegin = 0.0;
			p_leftEnd = 0.0;
			p_rightBegin = 0.0;
			p_rightEnd = 0.0;
			p_leftBeginOld = 0.0;
			p_leftEndOld = 0.0;
			p_rightBeginOld = 0.0;
			p_rightEndOld = 0.0;
			if(m_RvposList == null)
			{
				return;
			}
			double length = 0.0;
			for(int i = 0;i < m_num;i++)
			{
				if(i == p_begin)
				{
					p_leftBegin = StaticObj.m_inputPath.ConvertToTrackPos(length, true, false);
					p_rightBegin = StaticObj.m_inputPath.ConvertToTrackPos(length, false, false);
					p_leftBeginOld = StaticObj.m_inputPath.ConvertToTrackPos(length, true, true);
					p_rightBeginOld = StaticObj.m_inputPath.ConvertToTrackPos(length, false, true);
				}
				length += m_p[i].length1 + m_p[i].length2;
				if(i == p_end)
				{
					p_leftEnd = StaticObj.m_inputPath.ConvertToTrackPos(length, true, false);
					p_rightEnd = StaticObj.m_inputPath.ConvertToTrackPos(length, false, false);
					p_leftEndOld = StaticObj.m_inputPath.ConvertToTrackPos(length, true, true);
					p_rightEndOld = StaticObj.m_inputPath.ConvertToTrackPos(length, false, true);
					break;
				}
			}
		}
		
		/// <summary>
		/// Same conversion for the end of segment p_index only.
		/// </summary>
		public void GetNewVpos(int p_index, out double p_leftEnd, out double p_rightEnd, out double p_leftEndOld, out double p_rightEndOld)
		{
			p_leftEnd = 0.0;
			p_rightEnd = 0.0;
			p_leftEndOld = 0.0;
			p_rightEndOld = 0.0;
			double length = 0.0;
			for(int i = 0;i < m_num;i++)
			{
				length += m_p[i].length1 + m_p[i].length2;
				if(i == p_index)
				{
					p_leftEnd = StaticObj.m_inputPath.ConvertToTrackPos(length, true, false);
					p_rightEnd = StaticObj.m_inputPath.ConvertToTrackPos(length, false, false);
					p_leftEndOld = StaticObj.m_inputPath.ConvertToTrackPos(length, true, true);
					p_rightEndOld = StaticObj.m_inputPath.ConvertToTrackPos(length, false, true);
					break;
				}
			}
		}
		
		/// <summary>
		/// Hands the old and new side positions, as produced by GetOldVpos and GetNewVpos, to the
		/// decoration manager.
		/// </summary>
		public void GetRelocatedItems(ref List<RelocatedItem> p_list,
			double p_oldLeftBegin, double p_oldLeftEnd, double p_oldRightBegin, double p_oldRightEnd,
			double p_oldLeftBeginC, double p_oldLeftEndC, double p_oldRightBeginC, double p_oldRightEndC,
			double p_newLeftEnd, double p_newRightEnd, double p_newLeftEndC, double p_newRightEndC)
		{
			lhState.GetRelocatedItems(ref p_list, p_oldLeftBegin, p_oldLeftEnd, p_oldRightBegin, p_oldRightEnd,
				p_oldLeftBeginC, p_oldLeftEndC, p_oldRightBeginC, p_oldRightEndC,
				p_newLeftEnd, p_newRightEnd, p_newLeftEndC, p_newRightEndC);
		}
		
		public void GetOverlapItems(ref List<RelocatedItem> p_list)
		{
			lhState.GetOverlapItems(ref p_list);
		}
		
		public void UndoItems(ref List<RelocatedItem> p_list)
		{
			lhState.UndoItems(ref p_list);
		}
		
		public void RedoItems(ref List<RelocatedItem> p_list)
		{
			lhState.RedoItems(ref p_list);
		}
		
		/// <summary>
		/// When set, GetStraightVertices uses half the track width as the outer width of every
		/// straight.
		/// </summary>
		public bool UseTrackWidth
		{
			get{ return m_useTrackWidth; }
			set{ m_useTrackWidth = value; }
		}
		
		/// <summary>
		/// Writes 8 vertices per straight, 4 at each end, with y negated: the pair at ±p_width and
		/// the pair at ± the outer width. The outer width is half the track width for segment 0 or
		/// with UseTrackWidth, unless p_isNarrow, and otherwise the tight or non-tight curvature
		/// width. GetCurveVertices continues at GetStraightCount() × 8, so the two methods fill one
		/// array.
		/// </summary>
		public void GetStraightVertices(ref Vector3[] p_vertices, double p_width, bool p_isNarrow = false)
		{
			int idx = 0;
			double nontightWidth = StaticObj.HIT_TEST_CURVATURE;
			double tightWidth = StaticObj.LIMIT_CURVATURE_TIGHT;
			double track2 = StaticObj.TrackWidth_AB * 0.5;
			foreach(StraightData sd in m_stMap.Values)
			{
				Segment seg = m_p[sd.GetSegmentIndex()];
				double width = seg.isTight ? tightWidth : nontightWidth;
				double dir = seg.beginAngle - 1.5707963267948965579989817342720925807952880859375;
				Point offset = Point.fromPolar(p_width, dir);
				double outerWidth = ((sd.GetSegmentIndex() == 0 || m_useTrackWidth) && !p_isNarrow)? track2: width;
				Point offsetOut = Point.fromPolar(outerWidth, dir);
				for(int j = 0;j < 2;j++)
				{
					Point pos = (j == 0)? seg.beginPos: seg.endPos;
					p_vertices[idx].Set((float)(pos.x + offset.x), (float)(-(pos.y + offset.y)), 0.0f);
					p_vertices[idx + 1].Set((float)(pos.x - offset.x), (float)(-(pos.y - offset.y)), 0.0f);
					p_vertices[idx + 2].Set((float)(pos.x + offsetOut.x), (float)(-(pos.y + offsetOut.y)), 0.0f);
					p_vertices[idx + 3].Set((float)(pos.x - offsetOut.x), (float)(-(pos.y - offsetOut.y)), 0.0f);
					idx += 4;
				}
			}
		}
		
		/// <summary>
		/// Each curve yields 2 × p_divNum + 1 sample points of 4 vertices. A curve flagged straight
		/// is sampled linearly in 2 × p_divNum steps. An arced curve gives p_divNum + 1 points on
		/// the first arc and p_divNum on the second, which skips the joint. Example: p_divNum 8
		/// gives 17 points, 68 vertices.
		/// </summary>
		public void GetCurveVertices(ref Vector3[] p_vertices, double p_width, double p_divNum)
		{
			int idx = GetStraightCount() * 8;
			double nontightWidth = StaticObj.HIT_TEST_CURVATURE;
			double tightWidth = StaticObj.LIMIT_CURVATURE_TIGHT;
			foreach(CurveData cd in m_cpMap.Values)
			{
				Segment seg = m_p[cd.GetSegmentIndex()];
				double width = seg.isTight ? tightWidth : nontightWidth;
				if(cd.isStraight)
				{
					Point pos = seg.beginPos;
					Point step = seg.endPos.subtract(seg.beginPos);
					step.x /= p_divNum * 2.0;
					step.y /= p_divNum * 2.0;
					double dir = seg.beginAngle - 1.5707963267948965579989817342720925807952880859375;
					Point offset = Point.fromPolar(p_width, dir);
					Point offsetOut = Point.fromPolar(width, dir);
					for(int k = 0;k <= p_divNum * 2.0;k++)
					{
						if(k > 0)
						{
							pos.x += step.x;
							pos.y += step.y;
						}
						p_vertices[idx].Set((float)(pos.x + offset.x), (float)(-(pos.y + offset.y)), 0.0f);
						p_vertices[idx + 1].Set((float)(pos.x - offset.x), (float)(-(pos.y - offset.y)), 0.0f);
						p_vertices[idx + 2].Set((float)(pos.x + offsetOut.x), (float)(-(pos.y + offsetOut.y)), 0.0f);
						p_vertices[idx + 3].Set((float)(pos.x - offsetOut.x), (float)(-(pos.y - offsetOut.y)), 0.0f);
						idx += 4;
					}
				}
				else
				{
					for(int j = 0;j < 2;j++)
					{
						ArcPath arc = (j == 0)? cd.m_arc_1st: cd.m_arc_2nd;
						double diffAngle = arc.diffAngle();
						double currDir = arc.GetBeginAngle();
						Point centerPos = arc.GetCenterPos();
						double radius = arc.GetRadius();
						double incr = diffAngle / p_divNum;
						for(int k = j;k <= p_divNum;k++)
						{
							if(k > 0)
							{
								currDir += incr;
							}
							Point pos = Point.fromPolar(radius, currDir).add(centerPos);
							Point offset = Point.fromPolar(p_width, currDir);
							// The offsets are radial. Flipping them when diffAngle ≤ 0 keeps
							// +offset on the same side of travel as on positive arcs and on
							// straights, where the offset is the begin angle minus a quarter turn.
							if(diffAngle <= 0.0)
							{
								offset.x = -offset.x;
								offset.y = -offset.y;
							}
							p_vertices[idx].Set((float)(pos.x + offset.x), (float)(-(pos.y + offset.y)), 0.0f);
							p_vertices[idx + 1].Set((float)(pos.x - offset.x), (float)(-(pos.y - offset.y)), 0.0f);
							offset = Point.fromPolar(width, currDir);
							if(diffAngle <= 0.0)
							{
								offset.x = -offset.x;
								offset.y = -offset.y;
							}
							p_vertices[idx + 2].Set((float)(pos.x + offset.x), (float)(-(pos.y + offset.y)), 0.0f);
							p_vertices[idx + 3].Set((float)(pos.x - offset.x), (float)(-(pos.y - offset.y)), 0.0f);
							idx += 4;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Set as a side effect of the last GetMapPosOnTrack call.
		/// </summary>
		public double MapRotation
		{
			get{	return m_mapRotation;	}
		}
		
		/// <summary>
		/// Passes the live segments and both maps to the decoration manager to build its rail data.
		/// </summary>
		public void CreateRailData()
		{
			lhState.SetRail(ref m_p, m_num, m_stMap, m_cpMap);
		}
		
		public double GetVpos(DecoTouchInfo _info)
		{
			return lhState.GetVpos(ref m_p, ref _info);
		}
		
		public int CreateDecoObj(bool p_isLeft, Track p_track, double p_length, double p_vpos, int p_railType)
		{
			return lhState.CreateDecoObj(p_isLeft, p_track, p_length, p_vpos, p_railType);
		}
		
		public void MoveDecoObj(bool p_isLeft, Track p_track, double p_vpos, int p_key)
		{
			lhState.MoveDecoObj(p_isLeft, p_track, p_vpos, p_key);
		}
		
		/// <summary>
		/// Walks the segments by cumulative centre length to the one containing p_vpos. On a
		/// straight, the point is stepped back from the end along the begin angle. Example: end
		/// (100,0), angle 0, cumulative 100 and vpos 70 give (70,0). On an arc the radial angle at
		/// the fraction is used, turned half a turn when p_isLeft meets a clockwise arc or
		/// !p_isLeft an anticlockwise one. Returns false beyond the course.
		/// </summary>
		public bool GetDecoPosition(double p_vpos, bool p_isLeft, ref double p_angle, ref Point p_pos)
		{
			double length = 0.0;
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							length += m_p[i].length1;
							if(p_vpos <= length)
							{
								Point back = Point.fromPolar(length - p_vpos, m_p[i].beginAngle);
								p_pos = m_p[i].endPos.subtract(back);
								p_angle = (p_isLeft)? (m_p[i].beginAngle + 1.5707963267948965579989817342720925807952880859375): (m_p[i].beginAngle - 1.5707963267948965579989817342720925807952880859375);
								return true;
							}
						}
						else
						{
							double begin = length;
							length += m_p[i].length1;
							if(p_vpos <= length)
							{
								double ratio = (p_vpos - begin) / (length - begin);
								ArcPath arc = m_cpMap[id].m_arc_1st;
								p_angle = arc.GetBeginAngle() + arc.diffAngle() * ratio;
								p_pos = arc.GetCenterPos().add(Point.fromPolar(arc.GetRadius(), p_angle));
								bool isInside = false;
								if(arc.IsClockwise())
								{
									if(p_isLeft)
									{
										isInside = true;
									}
								}
								else if(!p_isLeft)
								{
									isInside = true;
								}
								if(isInside)
								{
									p_angle = p_angle + Math.PI;
								}
								return true;
							}
							begin = length;
							length += m_p[i].length2;
							if(p_vpos <= length)
							{
								double ratio = (p_vpos - begin) / (length - begin);
								ArcPath arc = m_cpMap[id].m_arc_2nd;
								p_angle = arc.GetBeginAngle() + arc.diffAngle() * ratio;
								p_pos = arc.GetCenterPos().add(Point.fromPolar(arc.GetRadius(), p_angle));
								bool isInside = false;
								if(arc.IsClockwise())
								{
									if(p_isLeft)
									{
										isInside = true;
									}
								}
								else if(!p_isLeft)
								{
									isInside = true;
								}
								if(isInside)
								{
									p_angle = p_angle + Math.PI;
								}
								return true;
							}
						}
					}
				}
				else
				{
					length += m_p[i].length1;
					if(p_vpos <= length)
					{
						Point back = Point.fromPolar(length - p_vpos, m_p[i].beginAngle);
						p_pos = m_p[i].endPos.subtract(back);
						p_angle = (p_isLeft)? (m_p[i].beginAngle + 1.5707963267948965579989817342720925807952880859375): (m_p[i].beginAngle - 1.5707963267948965579989817342720925807952880859375);
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Marks cliff runs on each side from the height data, so CreateHeightList must have run.
		/// It samples every 25 along the horizontal course and compares the terrain beside the road
		/// with the road height at that point. The runs go to the decoration manager as cliff
		/// areas.
		/// </summary>
		public void SetAutoCliff()
		{
			m_cliffLeftList = new LinkedList<HitArea>();
			m_cliffRightList = new LinkedList<HitArea>();
			
			double vpos = 0.0;
			double sectionBegin = 0.0;
			double sectionEnd = 0.0;
			double heightLeft = 0.0;
			double heightRight = 0.0;
			Point lineVec = new Point();
			Point lineOffset = new Point();
			Point lineBegin = new Point();
			Point posLeft = new Point();
			Point posRight = new Point();
			double arcBeginDir = 0.0;
			double arcDiffAngle = 0.0;
			double arcRadius = 0.0;
			double arcOffset = 0.0;
			Point arcCenter = new Point();
			int leftCount = 0;
			int rightCount = 0;
			int leftLowCount = 0;
			int rightLowCount = 0;
			double leftBegin = 0.0;
			double leftEnd = 0.0;
			double rightBegin = 0.0;
			double rightEnd = 0.0;
			
			// Skips the trailing head entry. vpos is not reset per section, so samples stay 25
			// apart along the whole course.
			for(int bi = 0;bi < m_BankHeightList.Count - 1;bi++)
			{
				BankHeightData bhd = m_BankHeightList[bi];
				sectionEnd += bhd.m_length;
				
				int idx = bhd.m_segmentIndex;
				
				// The test points lie half a track width plus both the A and B widths out from the
				// centre line.
				double offset = StaticObj.TrackWidth_AB * 0.5 + StaticObj.m_TrackWidth_A + StaticObj.m_TrackWidth_B;
				if((bhd.m_arcType == ArcType.ARC_1ST)||(bhd.m_arcType == ArcType.ARC_2ND))
				{
					int id = m_p[idx].id;
					ArcPath arc = (bhd.m_arcType == ArcType.ARC_1ST) ? m_cpMap[id].m_arc_1st : m_cpMap[id].m_arc_2nd;
					arcBeginDir = arc.GetBeginAngle();
					arcDiffAngle = arc.diffAngle();
					arcRadius = arc.GetRadius();
					// On a clockwise arc the left test point is the one further from the centre.
					arcOffset = (arc.IsClockwise())? offset: -offset;
					arcCenter = arc.GetCenterPos();
				}
				else
				{
					double dir = m_p[idx].beginAngle;
					// On straights the left point is offset toward the begin angle minus a quarter
					// turn.
					double sideDir = dir - 1.5707963267948965579989817342720925807952880859375;
					lineBegin = m_p[idx].beginPos;
					lineVec = Point.fromPolar(sectionEnd - sectionBegin, dir);
					lineOffset = Point.fromPolar(offset, sideDir);
				}
				
				for(;vpos <= sectionEnd;vpos += 25.0)
				{
					// Fraction through this section and the road height, linearly interpolated
					// from the section's height samples.
					double ratio = (vpos - sectionBegin) / bhd.m_length;
					double roadHeight = BrokenLineGraph(ref bhd.m_arrHeight, ratio, 0, bhd.m_divNum);
					if((bhd.m_arcType == ArcType.ARC_1ST)||(bhd.m_arcType == ArcType.ARC_2ND))
					{
						double currDir = arcBeginDir + arcDiffAngle * ratio;
						posLeft = Point.fromPolar(arcRadius + arcOffset, currDir).add(arcCenter);
						posRight = Point.fromPolar(arcRadius - arcOffset, currDir).add(arcCenter);
					}
					else
					{
						posLeft = lineVec.scale(ratio).add(lineOffset).add(lineBegin);
						posRight = lineVec.scale(ratio).subtract(lineOffset).add(lineBegin);
					}
					heightLeft = GetHeight(posLeft.x, posLeft.y);
					heightRight = GetHeight(posRight.x, posRight.y);
					
					// left side
					if(heightLeft - roadHeight < CliffHeightDiff)
					{
						leftLowCount++;
					}
					else
					{
						leftEnd = vpos;
						leftLowCount = 0;
					}
					// Three low samples in a row close a run, which is kept when its
					// first-to-last-high span reaches CliffLength. The low counter is not cleared
					// here, so each further low sample passes through this branch again, and the
					// next run starts at the first high sample afterwards. Example: high from 0 to
					// 150, then low at 175, 200 and 225, gives a cliff from 0 to 150.
					if(leftLowCount > 2)
					{
						if(leftEnd - leftBegin >= CliffLength)
						{
							HitArea cliff = new HitArea(0.0, 0.0);
							cliff.vBegin = leftBegin;
							cliff.vEnd = leftEnd;
							m_cliffLeftList.AddLast(cliff);
						}
						leftBegin = 0.0;
						leftEnd = 0.0;
						leftCount = 0;
					}
					else
					{
						// A new run begins at the first sample after a reset.
						if(leftCount == 0)
						{
							leftBegin = vpos;
						}
						leftCount++;
					}
					
					// right side
					if(heightRight - roadHeight < CliffHeightDiff)
					{
						rightLowCount++;
					}
					else
					{
						rightEnd = vpos;
						rightLowCount = 0;
					}
					if(rightLowCount > 2)
					{
						if(rightEnd - rightBegin >= CliffLength)
						{
							HitArea cliff = new HitArea(0.0, 0.0);
							cliff.vBegin = rightBegin;
							cliff.vEnd = rightEnd;
							m_cliffRightList.AddLast(cliff);
						}
						rightBegin = 0.0;
						rightEnd = 0.0;
						rightCount = 0;
					}
					else
					{
						if(rightCount == 0)
						{
							rightBegin = vpos;
						}
						rightCount++;
					}
				}
				sectionBegin = sectionEnd;
			}
			
			// A run still open at the end is kept by the same length test.
			if(leftEnd - leftBegin >= CliffLength)
			{
				HitArea cliff = new HitArea(0.0, 0.0);
				cliff.vBegin = leftBegin;
				cliff.vEnd = leftEnd;
				m_cliffLeftList.AddLast(cliff);
			}
			if(rightEnd - rightBegin >= CliffLength)
			{
				HitArea cliff = new HitArea(0.0, 0.0);
				cliff.vBegin = rightBegin;
				cliff.vEnd = rightEnd;
				m_cliffRightList.AddLast(cliff);
			}
			
			lhState.SetCliffArea(ref m_cliffLeftList, ref m_cliffRightList);
		}
		
		/// <summary>
		/// Piecewise-linear lookup in p_divNum + 1 values starting at p_offset, clamped at both
		/// ends. Example: with p_divNum 10, a ratio of 0.37 gives position 3.7, so the result is v3
		/// + 0.7 × (v4 − v3).
		/// </summary>
		private double BrokenLineGraph(ref double[] p_values, double p_ratio, int p_offset, int p_divNum)
		{
			if(p_ratio <= 0.0)
			{
				return p_values[p_offset];
			}
			if(p_ratio >= 1.0)
			{
				return p_values[p_offset + p_divNum];
			}
			double pos = p_ratio * p_divNum;
			int idx = (int)pos;
			if(idx >= p_divNum)
			{
				return p_values[p_offset + p_divNum];
			}
			double frac = pos % 1.0;
			return p_values[p_offset + idx] + (p_values[p_offset + idx + 1] - p_values[p_offset + idx]) * frac;
		}
		
		/// <summary>
		/// Vertex count for GetTouchVertices: 4 per straight and (splitDivNum + 1) × 2 per arc.
		/// With splitDivNum 16 an arced curve needs 68. The side does not change the count.
		/// </summary>
		public int GetTouchVertexCount(Side p_side)
		{
			int count = 0;
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							count += 4;
						}
						else
						{
							count += 2 + splitDivNum * 2;
							count += 2 + splitDivNum * 2;
						}
					}
				}
				else
				{
					count += 4;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Triangle count to match: 2 per straight and 2 per arc piece, 64 for an arced curve with
		/// splitDivNum 16.
		/// </summary>
		public int GetTouchTriangleCount(Side p_side)
		{
			int count = 0;
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							count += 2;
						}
						else
						{
							count += splitDivNum * 2;
							count += splitDivNum * 2;
						}
					}
				}
				else
				{
					count += 2;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Fills the vertices in segment order with the same layout the two counters assume.
		/// </summary>
		public void GetTouchVertices(ref Vector3[] p_vertices, Side p_side, bool p_isWide)
		{
			int idx = 0;
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							GetTouchVerticesStraight(ref idx, ref p_vertices, p_side, p_isWide, ref m_p[i]);
						}
						else
						{
							GetTouchVerticesCurve(ref idx, ref p_vertices, p_side, p_isWide, ref m_cpMap[id].m_arc_1st);
							GetTouchVerticesCurve(ref idx, ref p_vertices, p_side, p_isWide, ref m_cpMap[id].m_arc_2nd);
						}
					}
				}
				else
				{
					GetTouchVerticesStraight(ref idx, ref p_vertices, p_side, p_isWide, ref m_p[i]);
				}
			}
		}
		
		/// <summary>
		/// Two vertices at each end: the inner one at half the track width, and the outer one
		/// further out by the decoration space width, plus a share of the view size when p_isWide.
		/// The left side stores each pair in swapped order; its geometry is mirrored, so
		/// GetTouchTriangles' single index pattern keeps the same winding on both sides.
		/// </summary>
		private void GetTouchVerticesStraight(ref int p_idx, ref Vector3[] p_vertices, Side p_side, bool p_isWide, ref Segment p_seg)
		{
			double width = (p_isWide)? (MapVector2.ViewSize * StaticObj.DecoTouchWidth + StaticObj.DecoSpaceWidth): StaticObj.DecoSpaceWidth;
			double dir = (p_side == Side.LEFT)? (p_seg.beginAngle - 1.5707963267948965579989817342720925807952880859375): (p_seg.beginAngle + 1.5707963267948965579989817342720925807952880859375);
			Point offsetIn = Point.fromPolar(StaticObj.TrackWidth_AB * 0.5, dir);
			Point offsetOut = Point.fromPolar(StaticObj.TrackWidth_AB * 0.5 + width, dir);
			if(p_side == Side.LEFT)
			{
				p_vertices[p_idx + 1].Set((float)(p_seg.beginPos.x + offsetIn.x), (float)(-(p_seg.beginPos.y + offsetIn.y)), 0.0f);
				p_vertices[p_idx].Set((float)(p_seg.beginPos.x + offsetOut.x), (float)(-(p_seg.beginPos.y + offsetOut.y)), 0.0f);
				p_vertices[p_idx + 3].Set((float)(p_seg.endPos.x + offsetIn.x), (float)(-(p_seg.endPos.y + offsetIn.y)), 0.0f);
				p_vertices[p_idx + 2].Set((float)(p_seg.endPos.x + offsetOut.x), (float)(-(p_seg.endPos.y + offsetOut.y)), 0.0f);
			}
			else
			{
				p_vertices[p_idx].Set((float)(p_seg.beginPos.x + offsetIn.x), (float)(-(p_seg.beginPos.y + offsetIn.y)), 0.0f);
				p_vertices[p_idx + 1].Set((float)(p_seg.beginPos.x + offsetOut.x), (float)(-(p_seg.beginPos.y + offsetOut.y)), 0.0f);
				p_vertices[p_idx + 2].Set((float)(p_seg.endPos.x + offsetIn.x), (float)(-(p_seg.endPos.y + offsetIn.y)), 0.0f);
				p_vertices[p_idx + 3].Set((float)(p_seg.endPos.x + offsetOut.x), (float)(-(p_seg.endPos.y + offsetOut.y)), 0.0f);
			}
			p_idx = p_idx + 4;
		}
		
		/// <summary>
		/// Writes splitDivNum + 1 vertex pairs along the arc, with radii on the requested side set
		/// by the turn direction and clamped at zero when the band would cross the centre.
		/// </summary>
		private void GetTouchVerticesCurve(ref int p_idx, ref Vector3[] p_vertices, Side p_side, bool p_isWide, ref ArcPath p_arc)
		{
			double width = (p_isWide)? (MapVector2.ViewSize * StaticObj.DecoTouchWidth + StaticObj.DecoSpaceWidth): StaticObj.DecoSpaceWidth;
			double radius = p_arc.GetRadius();
			double beginDir = p_arc.GetBeginAngle();
			double diffAngle = p_arc.diffAngle();
			Point centerPos = p_arc.GetCenterPos();
			double length0 = 0.0;
			double length1 = 0.0;
			
			if(p_side == Side.LEFT)
			{
				if(diffAngle > 0.0)
				{
					length0 = radius + StaticObj.TrackWidth_AB * 0.5 + width;
					length1 = radius + StaticObj.TrackWidth_AB * 0.5;
				}
				else
				{
					length0 = radius - StaticObj.TrackWidth_AB * 0.5 - width;
					length1 = radius - StaticObj.TrackWidth_AB * 0.5;
				}
			}
			else if(diffAngle > 0.0)
			{
				length0 = radius - StaticObj.TrackWidth_AB * 0.5;
				length1 = radius - StaticObj.TrackWidth_AB * 0.5 - width;
			}
			else
			{
				length0 = radius + StaticObj.TrackWidth_AB * 0.5;
				length1 = radius + StaticObj.TrackWidth_AB * 0.5 + width;
			}
			
			if(length0 < 0.0)
			{
				length0 = 0.0;
			}
			if(length1 < 0.0)
			{
				length1 = 0.0;
			}
			
			double currDir = beginDir;
			double incr = diffAngle / splitDivNum;
			for(int i = 0;i <= splitDivNum;i++)
			{
				Point pos0 = Point.fromPolar(length0, currDir).add(centerPos);
				Point pos1 = Point.fromPolar(length1, currDir).add(centerPos);
				p_vertices[p_idx].Set((float)pos0.x, (float)(-pos0.y), 0.0f);
				p_vertices[p_idx + 1].Set((float)pos1.x, (float)(-pos1.y), 0.0f);
				p_idx = p_idx + 2;
				currDir += incr;
			}
		}
		
		/// <summary>
		/// Each quad uses vertices v, v+2, v+1 and v+2, v+3, v+1. Within an arc consecutive quads
		/// share a pair, so v advances by 2, and the extra 2 after each arc skips its last pair
		/// because the next arc has its own strip.
		/// </summary>
		public void GetTouchTriangles(ref int[] p_indices, Side p_side)
		{
			int idx = 0;
			int vertex = 0;
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							p_indices[idx] = vertex;
							p_indices[idx + 1] = vertex + 2;
							p_indices[idx + 2] = vertex + 1;
							p_indices[idx + 3] = vertex + 2;
							p_indices[idx + 4] = vertex + 3;
							p_indices[idx + 5] = vertex + 1;
							idx += 6;
							vertex += 4;
						}
						else
						{
							for(int k = 0;k < splitDivNum;k++)
							{
								p_indices[idx] = vertex;
								p_indices[idx + 1] = vertex + 2;
								p_indices[idx + 2] = vertex + 1;
								p_indices[idx + 3] = vertex + 2;
								p_indices[idx + 4] = vertex + 3;
								p_indices[idx + 5] = vertex + 1;
								idx += 6;
								vertex += 2;
							}
							vertex += 2;
							for(int k = 0;k < splitDivNum;k++)
							{
								p_indices[idx] = vertex;
								p_indices[idx + 1] = vertex + 2;
								p_indices[idx + 2] = vertex + 1;
								p_indices[idx + 3] = vertex + 2;
								p_indices[idx + 4] = vertex + 3;
								p_indices[idx + 5] = vertex + 1;
								idx += 6;
								vertex += 2;
							}
							vertex += 2;
						}
					}
				}
				else
				{
					p_indices[idx] = vertex;
					p_indices[idx + 1] = vertex + 2;
					p_indices[idx + 2] = vertex + 1;
					p_indices[idx + 3] = vertex + 2;
					p_indices[idx + 4] = vertex + 3;
					p_indices[idx + 5] = vertex + 1;
					idx += 6;
					vertex += 4;
				}
			}
		}
		
		public double CenterCourseLength{ get{ return m_centerCourseLength; } }
		public double LeftCourseLength{ get{ return m_leftCourseLength; } }
		public double RightCourseLength{ get{ return m_rightCourseLength; } }
		
		public double CourseHeightLength{ get{ return m_courseHeightLength; } }
		public double CourseMinHeight{ get{ return m_courseMinHeight; } }
		public double CourseMaxHeight{ get{ return m_courseMaxHeight; } }
		
		/// <summary>
		/// The setter clamps to 0..4, the valid index range of both speed and bank-rate tables.
		/// </summary>
		public int m_cornerSpeedLevel
		{
			get{ return m_targetSpeedLevel; }
			set{
				m_targetSpeedLevel = value;
				if(m_targetSpeedLevel < 0)
					m_targetSpeedLevel = 0;
				else if(m_targetSpeedLevel > 4)
					m_targetSpeedLevel = 4;
			}
		}
		
		/// <summary>
		/// Design speed for the current level; level 2 gives 80.
		/// </summary>
		double getTargetSpeed()
		{
			double[] speedLevel = {40.0, 60.0, 80.0, 100.0, 120.0};
			return speedLevel[m_targetSpeedLevel];
		}
		
		/// <summary>
		/// Maximum bank rate for the current level; level 2 gives 0.08.
		/// </summary>
		double getMaxBankRatio()
		{
			double[] rateLevel = {0.02, 0.04, 0.08, 0.10, 0.12};
			return rateLevel[m_targetSpeedLevel];
		}
		
		/// <summary>
		/// Track width clamped to 6..15 for the transition length calculation.
		/// </summary>
		double getRoadWidth()
		{
			double width = StaticObj.TrackWidth_AB;
			if(width < 6.0)
				width = 6.0;
			if(width > 15.0)
				width = 15.0;
			return width;
		}
		
		/// <summary>
		/// Rebuilds m_BankHeightList from the live segments and sets each section's bank (in
		/// percent, negative on clockwise arcs) and its transition shifts toward its neighbours.
		/// </summary>
		public void InitBank()
		{
			m_BankHeightList.Clear();
			for(int i = 0;i < m_num;i++)
			{
				int id = m_p[i].id;
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					if(m_cpMap.ContainsKey(id))
					{
						// A curve flagged straight is one flat section at the design speed.
						if(m_cpMap[id].isStraight)
						{
							double length = m_p[i].beginPos.distance(m_p[i].endPos);
							double bank = 0.0;
							BankHeightData bhd = new BankHeightData(i, ArcType.NOT_ARC, length, bank, getTargetSpeed());
							m_BankHeightList.Add(bhd);
						}
						else
						{
							bool isRight = m_cpMap[id].m_arc_1st.IsClockwise();
							
							// calc 1st
							double arcLen1st = m_cpMap[id].GetRightLength1st(0.0);
							// The bank comes from the arc radius at the design speed and is then
							// scaled down for short arcs.
							double bank1st = calcBankAngle(getTargetSpeed(), getMaxBankRatio(), m_cpMap[id].m_arc_1st.GetRadius());
							bank1st = calcBankAngleLimit(bank1st, arcLen1st, m_cpMap[id].m_arc_1st.GetRadius());
							if(isRight){ bank1st = -bank1st; }
							BankHeightData bhd1 = new BankHeightData(i, ArcType.ARC_1ST, arcLen1st, bank1st, getTargetSpeed(), isRight);
							m_BankHeightList.Add(bhd1);
							
							// calc 2nd
							bool isRight2 = m_cpMap[id].m_arc_2nd.IsClockwise();
							double arcLen2nd = m_cpMap[id].GetRightLength2nd(0.0);
							double bank2nd = calcBankAngle(getTargetSpeed(), getMaxBankRatio(), m_cpMap[id].m_arc_2nd.GetRadius());
							bank2nd = calcBankAngleLimit(bank2nd, arcLen2nd, m_cpMap[id].m_arc_2nd.GetRadius());
							if(isRight2){ bank2nd = -bank2nd; }
							BankHeightData bhd2 = new BankHeightData(i, ArcType.ARC_2ND, arcLen2nd, bank2nd, getTargetSpeed(), isRight2);
							m_BankHeightList.Add(bhd2);
						}
					}
				}
				else if(m_stMap.ContainsKey(id))
				{
					// A true straight is one flat section with speed 80.
					double length = m_p[i].beginPos.distance(m_p[i].endPos);
					double bank = 0.0;
					double speed = 80.0;
					BankHeightData bhd = new BankHeightData(i, ArcType.NOT_ARC, length, bank, speed);
					m_BankHeightList.Add(bhd);
				}
			}
			
			// make head section
			double firstLength = 100.0;
			double firstBank = 0.0;
			double firstSpeed = 80.0;
			// The head entry reuses segment 0. It closes the list so that the last real section
			// also gets a transition toward a flat bank.
			BankHeightData headBhd = new BankHeightData(0, ArcType.NOT_ARC, firstLength, firstBank, firstSpeed);
			m_BankHeightList.Add(headBhd);
			
			adjustMaxBankAngle();
			
			// calc bank transition length
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				int n = i;
				int p = i + 1;
				
				// Transition length from the bank step between neighbours, of which each side gets
				// half. Example: width 10 and a 6-percent step give 10 × 0.06 × 150 = 90, so 45
				// each. Steps of 0.01 or less, or lengths under 5, give no transition, and other
				// short ones are raised to m_bankTransitionLength.
				double diff = Math.Abs(m_BankHeightList[p].m_bank - m_BankHeightList[n].m_bank);
				double transLength = calcBankTransitionLength(getRoadWidth(), diff*0.01);
				if((diff <= 0.01)||(transLength < 5.0))
				{
					transLength = 0.0;
				}
				else if(transLength < m_bankTransitionLength)
				{
					transLength = m_bankTransitionLength;
				}
				m_BankHeightList[n].m_shiftNext = transLength * 0.5;
				m_BankHeightList[p].m_shiftPrev = transLength * 0.5;
			}
			
			adjustInterporationBank();
		}
		
		/// <summary>
		/// When the arc's central angle (length / radius) is under 0.2 rad, the bank is scaled by
		/// angle / 0.2. Example: length 10 on radius 100 gives 0.1, so the bank is halved. A radius
		/// near zero leaves it unchanged.
		/// </summary>
		private double calcBankAngleLimit(double p_bankAngle, double p_arcLen, double p_radius)
		{
			double min_arcLen = 0.2;
			if(Math.Abs(p_radius) < 0.0001)
			{
				return p_bankAngle;
			}
			double ratio = p_arcLen / Math.Abs(p_radius);
			if(ratio < min_arcLen)
			{
				p_bankAngle = p_bankAngle * ratio / min_arcLen;
			}
			return p_bankAngle;
		}
		
		/// <summary>
		/// Caps each section's bank at length / 8 percent, keeping its sign. Example: a 40-long
		/// section allows at most 5.
		/// </summary>
		private void adjustMaxBankAngle()
		{
			foreach(BankHeightData bhd in m_BankHeightList)
			{
				double max = calcMaxBankAngle(bhd.m_length, 8.0, 0.01);
				if((bhd.m_bank > 0.0)&&(bhd.m_bank > max))
				{ bhd.m_bank = max; }
				if((bhd.m_bank < 0.0)&&(bhd.m_bank < -max))
				{ bhd.m_bank = -max; }
			}
		}
		
		/// <summary>
		/// Caps the shifts of the inner sections at 45 % of their length on each side, or at 90 %
		/// on one side when the other side has no transition. Capped values are copied to the
		/// neighbour's matching shift so both agree. Example: length 40 with shifts 30 and 20
		/// becomes 18 and 18.
		/// </summary>
		private void adjustInterporationBank()
		{
			for(int i = 1;i < m_BankHeightList.Count - 1;i++)
			{
				BankHeightData curr = m_BankHeightList[i];
				BankHeightData prev = m_BankHeightList[i - 1];
				BankHeightData next = m_BankHeightList[i + 1];
				
				double prevMax = curr.m_length * 0.45;
				double nextMax = curr.m_length * 0.45;
				double prevShift = curr.m_shiftPrev;
				double nextShift = curr.m_shiftNext;
				
				if(curr.m_shiftNext <= 0.0)
				{
					prevMax = curr.m_length * 0.9;
					nextMax = 0.0;
				}
				if(curr.m_shiftPrev <= 0.0)
				{
					prevMax = 0.0;
					nextMax = curr.m_length * 0.9;
				}
				
				if(curr.m_shiftPrev > prevMax)
				{
					curr.m_shiftPrev = prevMax;
					prev.m_shiftNext = prevMax;
				}
				if(curr.m_shiftNext > nextMax)
				{
					curr.m_shiftNext = nextMax;
					next.m_shiftPrev = nextMax;
				}
			}
			
			if(StaticObj.m_isLoop)
			{
				// In loop mode the first and last entries exchange their outer shifts, so the
				// wrap-around joint matches.
				int lastIdx = m_BankHeightList.Count - 1;
				m_BankHeightList[0].m_shiftPrev = m_BankHeightList[lastIdx].m_shiftPrev;
				m_BankHeightList[lastIdx].m_shiftNext = m_BankHeightList[0].m_shiftNext;
			}
		}
		
		private double calcDiffBank(double p_bank0, double p_bank1)
		{
			double diff = Math.Abs(p_bank0 - p_bank1);
			double diffBank = Math.Tan(diff);
			Console.Write("diff:{0} rate:{1} {2}\n", diff, diffBank, 1.0/diffBank);

			return diffBank;
		}
		
		/// <summary>
		/// Returns width × height ratio × 150, the run needed for the edge to rise 1 in 150.
		/// </summary>
		private double calcBankTransitionLength(double p_width, double p_diffHeight)
		{
			double shift = 0.0;
			double base_transHeight = 1.0 / 150.0;
			
			// transition = width * diff / transH
			shift = p_width * p_diffHeight / base_transHeight;
			
			return shift;
		}
		
		/// <summary>
		/// Returns length × base / width × 100.
		/// </summary>
		private double calcMaxBankAngle(double p_length, double p_width, double p_baseBank)
		{
			return (p_length * p_baseBank / p_width * 100.0);
		}
		
		/// <summary>
		/// Base radius from the design speed and bank rate, R = V² / (127 · e); for 80 and 0.08
		/// this is about 629.9. The bank for the given radius is then scaled to percent. Example:
		/// radius 1000 gives about 3.48 and radius 100 about 4.71, before the short-arc and length
		/// caps.
		/// </summary>
		private double calcBankAngle(double p_speed, double p_baseBankRate, double p_radius)
		{
			double bank = 0.0;
			
			double baseRadius = p_speed * p_speed / (127.0 * p_baseBankRate);
			double baseWidth = 10.0;
			bank = calcBank(1/baseRadius, 1/baseWidth, p_baseBankRate, p_radius, baseRadius);
			bank *= 100.0;	// rate to percent
			
			return bank;
		}
		
		/// <summary>
		/// Both branches are quadratic in 1/R and meet at the base radius p_threshold. Example: for
		/// 80 and 0.08 both give about 0.0406 there. Note that p_baseR and p_baseW arrive as
		/// reciprocals of the base radius and base width.
		/// </summary>
		private double calcBank(double p_baseR, double p_baseW, double p_baseB, double p_newR, double p_threshold)
		{
			double newB = 0.0;
			
			if(p_newR > p_threshold)
			{
				newB = p_baseB / (2.0 * p_baseR) * (1/p_baseW - 1/p_baseR) * (1/p_newR * (1/p_newR)) + p_baseB / p_baseR * (1/p_newR);
			}
			else
			{
				newB = p_baseB / (2.0 * p_baseW) * (1/(p_baseR - p_baseW)) * (1/p_newR - p_baseW) * (1/p_newR - p_baseW) + p_baseB;
			}
			
			return newB;
		}
		
		private void testBank()
		{
			double radius = 10.0;
			for(int i = 1;i < 100;i++)
			{
				radius = 10.0 * i;
				double bank = calcBankAngle(80, 0.08, radius);
				Console.Write("R:{0} Bank:{1}\n", radius, bank);
			}
		}
		
		public void CalcHeightList()
		{
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				Point p = calcCoursePointPosition(m_BankHeightList[i].m_crslen).pos;
				double h = GetHeight(p.x, p.y);
				Console.Write("{0}, {1}, {2}, {3}\n", p.x, p.y, h, m_BankHeightList[i].m_length);
			}
		}
		
		/// <summary>
		/// Position and direction at horizontal course length p_pos, using the m_crslen values set
		/// by calcTotalCourseLength. Straights are interpolated linearly; arcs are interpolated by
		/// angle. Past the end of the list the result is the origin with direction zero.
		/// </summary>
		private CrsPointPosDir calcCoursePointPosition(double p_pos)
		{
			Point pos = new Point();
			double dir = 0.0;
			
			CrsPointPosDir cpPosDir = new CrsPointPosDir();
			cpPosDir.pos.x = 0.0;
			cpPosDir.pos.y = 0.0;
			cpPosDir.dir = 0.0;
			
			int bankIdx = searchBankHeightDataIdx(p_pos);
			if(bankIdx < 0)
			{
				return cpPosDir;
			}
			
			BankHeightData targetBHD = m_BankHeightList[bankIdx];
			double target_pos = (p_pos - targetBHD.m_crslen)/targetBHD.m_length;
			Segment targetSeg = m_p[targetBHD.m_segmentIndex];
			if(targetBHD.m_arcType == ArcType.NOT_ARC)
			{
				Point scale_end = targetSeg.endPos.subtract(targetSeg.beginPos).scale(target_pos);
				pos = scale_end.add(targetSeg.beginPos);
				dir = targetSeg.beginAngle - 1.5707963267948965579989817342720925807952880859375;
			}
			else
			{
				int id = targetSeg.id;
				if(m_cpMap.ContainsKey(id))
				{
					ArcPath arc = (targetBHD.m_arcType == ArcType.ARC_1ST)? m_cpMap[id].m_arc_1st: m_cpMap[id].m_arc_2nd;
					double diffAngle = arc.diffAngle();
					double beginDir = arc.GetBeginAngle();
					Point center = arc.GetCenterPos();
					double radius = arc.GetRadius();
					
					// calc dir
					dir = diffAngle * target_pos + beginDir;
					
					// calc new pos
					pos = Point.fromPolar(radius, dir).add(center);
				}
			}
			
			cpPosDir.pos = pos;
			cpPosDir.dir = dir;
			return cpPosDir;
		}
		
		/// <summary>
		/// Sums m_length from the first entry, head included, and returns the first entry whose
		/// cumulative end reaches p_crslen0, or −1 beyond.
		/// </summary>
		private int searchBankHeightDataIdx(double p_crslen0)
		{
			int idx = -1;
			double length = 0;
			for(int i = 0;i < m_BankHeightList.Count;i++)
			{
				length += m_BankHeightList[i].m_length;
				if(p_crslen0 <= length)
				{
					idx = i;
					break;
				}
			}
			return idx;
		}
		
		/// <summary>
		/// Needs InitBank to have run. For each section it picks the sample count, builds the bank
		/// samples, and takes a first height at each sample from the terrain with bank.
		/// calcNewHeight then replaces those heights with a smoothed profile. Finally the section
		/// lengths along that profile are summed into m_vpos, m_vlen and m_courseHeightLength.
		/// </summary>
		public void CreateHeightList()
		{
			double buf_h0 = 0.0;
			double buf_h1 = m_BankHeightList[0].m_bank;
			double buf_h2 = 0.0;
			
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				// About one sample every 8 units, at least 6. Example: a 40-long section has
				// ceil(5) = 5 samples, raised to 6.
				int divNum = GetDivideNum(m_BankHeightList[i].m_length, 8.0);
				
				if(divNum < 6) divNum = 6;
				
				m_BankHeightList[i].m_divNum = divNum;
				buf_h2 = m_BankHeightList[i + 1].m_bank;
				// The banks at both ends are the averages with the neighbouring sections; the
				// first section pairs with zero.
				double buf_prev = (buf_h0 + buf_h1) * 0.5;
				double buf_next = (buf_h1 + buf_h2) * 0.5;
				
				createBankForSection(m_BankHeightList[i], divNum, buf_prev, buf_next);
				
				Segment seg = m_p[m_BankHeightList[i].m_segmentIndex];
				// Sign used to pick the bank's high side in GetHeightWithBank.
				double ward = (m_BankHeightList[i].m_isRightCorner)? (double)1.0: (double)(-1.0);
				
				m_BankHeightList[i].m_arrHeight = new double[divNum + 1];
				m_BankHeightList[i].m_arrPos = new Point[divNum + 1];
				if(m_BankHeightList[i].m_arcType == ArcType.NOT_ARC)
				{
					Point scale_pos = seg.endPos.subtract(seg.beginPos).scale(1.0/(double)divNum);
					double dir = seg.beginAngle - 1.5707963267948965579989817342720925807952880859375;
					for(int num = 0;num < divNum + 1;num++)
					{
						Point pos = scale_pos.scale(num).add(seg.beginPos);
						
						double bank = m_BankHeightList[i].m_arrBank[num];
						double newHeight = GetHeightWithBank(bank, dir, ward, pos);
						
						m_BankHeightList[i].m_arrHeight[num] = newHeight;
						m_BankHeightList[i].m_arrPos[num] = pos;
					}
				}
				else
				{
					int id = seg.id;
					if(m_cpMap.ContainsKey(id))
					{
						ArcPath arc = (m_BankHeightList[i].m_arcType == ArcType.ARC_1ST)? m_cpMap[id].m_arc_1st: m_cpMap[id].m_arc_2nd;
						double diffAngle = arc.diffAngle();
						double beginDir = arc.GetBeginAngle();
						Point center = arc.GetCenterPos();
						double radius = arc.GetRadius();
						
						double scale_dir = diffAngle/(double)divNum;
						
						for(int num = 0;num < divNum + 1;num++)
						{
							// calc dir
							double dir = beginDir + scale_dir*(double)num;
							
							// calc new pos
							Point pos = Point.fromPolar(radius, dir).add(center);
							
							double bank = m_BankHeightList[i].m_arrBank[num];
							double newHeight = GetHeightWithBank(bank, dir, ward, pos);
							
							m_BankHeightList[i].m_arrHeight[num] = newHeight;
							m_BankHeightList[i].m_arrPos[num] = pos;
						}
					}
				}
				
				buf_h0 = buf_h1;
				buf_h1 = buf_h2;
				
			}
			
			calcNewHeight();
			
			double posCrs = 0.0;
			
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				double posTrack = 0.0;
				// Each section's profile length is the sum of its sample steps with height
				// included. Example: a step of 6.67 with a rise of 0.5 adds about 6.69.
				double seg_length = m_BankHeightList[i].m_length / m_BankHeightList[i].m_divNum;
				for(int j = 1;j <= m_BankHeightList[i].m_divNum;j++)
				{
					double height_diff = m_BankHeightList[i].m_arrHeight[j] - m_BankHeightList[i].m_arrHeight[j-1];
					
					posTrack += Math.Sqrt(seg_length*seg_length + height_diff*height_diff);
				}
				
				m_BankHeightList[i].m_vpos = posCrs;
				m_BankHeightList[i].m_vlen = posTrack;
				posCrs += posTrack;
			}
			
			m_courseHeightLength = posCrs;
		}
		
		private void debugPrintBankAngle()
		{
			double pos = 0;
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				BankHeightData bhd = m_BankHeightList[i];
				for(int j = 0;j < bhd.m_divNum;j++)
				{
					pos = bhd.m_crslen + bhd.m_length * ((double)j/(double)bhd.m_divNum);
					Console.Write("{0}, {1}, {2},{3}\n", pos, bhd.m_arrBank[j], i, j);
				}
			}
		}
		
		/// <summary>
		/// Samples the bank across the section. Over the first shiftPrev it ramps linearly from
		/// p_bank0 with slope diff1 / (shiftPrev − 7.5), and the last 15 of the ramp are replaced
		/// by a parabola that meets the base bank flat. The end ramp toward p_bank2 is the mirror
		/// image. Example: from 0 to 6 with shiftPrev 45, the bank is 4.8 at 30 and 5.7 at 37.5.
		/// </summary>
		private void createBankForSection(BankHeightData p_bhd, int divNum, double p_bank0, double p_bank2)
		{
			double interpolVal = m_bankTransitionLength;
			
			p_bhd.m_arrBank = new double[divNum + 1];
			double baseBank = p_bhd.m_bank;
			double seg_length = p_bhd.m_length;
			double diff1 = p_bhd.m_bank - p_bank0;
			double diff2 = p_bank2 - p_bhd.m_bank;
			double diffBank1 = 0.0;
			double diffBank2 = 0.0;
			if(p_bhd.m_shiftPrev - interpolVal > 0.0)
			{
				diffBank1 = diff1 / (p_bhd.m_shiftPrev - interpolVal * 0.5);
			}
			if(p_bhd.m_shiftNext - interpolVal > 0.0)
			{
				diffBank2 = diff2 / (p_bhd.m_shiftNext - interpolVal * 0.5);
			}
			
			double pos;
			double bank;
			for(int i = 0;i < divNum + 1;i++)
			{
				pos = i * seg_length / divNum;
				
				bank = baseBank;
				
				if((p_bhd.m_shiftPrev > 0.0)&&(pos <= p_bhd.m_shiftPrev))	// shift(prev)
				{
					bank = p_bank0 + diff1 * (pos / (p_bhd.m_shiftPrev - (interpolVal*0.5)));
					
					if(pos > p_bhd.m_shiftPrev - interpolVal)
					{
						double buf_bank = bank;
						pos = p_bhd.m_shiftPrev - pos;
						bank = -diffBank1 / (2.0 * interpolVal) * pos * pos;
						bank += p_bhd.m_bank;
					}
				}
				else if((p_bhd.m_shiftNext > 0.0)&&(pos >= seg_length - p_bhd.m_shiftNext))// shift(next)
				{
					bank = p_bank2 - diff2 * ((seg_length - pos)/(p_bhd.m_shiftNext - (interpolVal*0.5)));
					
					if(pos < seg_length - p_bhd.m_shiftNext + interpolVal)
					{
						double buf_bank = bank;
						pos = pos - (seg_length - p_bhd.m_shiftNext);
						bank = diffBank2 / (2.0 * interpolVal) * pos * pos;
						bank += p_bhd.m_bank;
					}
				}
				
				p_bhd.m_arrBank[i] = bank;
			}
		}
		
		/// <summary>
		/// Returns ceil(length / split), but at least 1.
		/// </summary>
		private int GetDivideNum(double p_length, double p_splitLength)
		{
			int num = (int)Math.Ceiling(p_length / p_splitLength);
			if(num < 1)
			{	num = 1;	}
			return num;
		}
		
		/// <summary>
		/// Treats p_bank as degrees and samples the terrain at the centre and at two points at
		/// w0·cosθ to each side along p_dir, with w0 = (track width + 5) / 2. The two side heights
		/// are raised and lowered by w0·sinθ, and the highest of the three is returned, keeping the
		/// road above the ground at each of those points.
		/// </summary>
		private double GetHeightWithBank(double p_bank, double p_dir, double p_ward, Point p_pos)
		{
			p_bank = p_bank * 0.01745329251994329576923690768489;	// degree to radian
			
			double threshold = (StaticObj.TrackWidth_AB + 5.0) * 0.5;
			double cosVal = threshold * Math.Cos( p_bank );		// h1 = w0 * cos θ
			double sinVal = threshold * Math.Sin( p_bank );		// h2 = w0 * sin θ
			
			Point offset = Point.fromPolar(cosVal, p_dir);
			double cpx1 = p_pos.x + p_ward * offset.x;
			double cpy1 = p_pos.y + p_ward * offset.y;
			
			double cpx2 = p_pos.x - p_ward * offset.x;
			double cpy2 = p_pos.y - p_ward * offset.y;
			
			double h0 = GetHeight(p_pos.x, p_pos.y);
			double h1 = GetHeight(cpx1, cpy1) + sinVal;
			double h2 = GetHeight(cpx2, cpy2) - sinVal;
			
			double height = Math.Max(Math.Max(h0, h1), h2);
			
			return height;
		}
		
		/// <summary>
		/// Maps the map position onto the height-map grid with the map centred on the origin, then
		/// interpolates bicubically over a 4×4 neighbourhood using Weight. Example: x = 0 with a
		/// grid width of 256 lands on column 128. Indices outside the grid are clamped to the edge.
		/// The weighted sum is scaled from the stored range into minElevation..maxElevation.
		/// </summary>
		private double GetHeight(double p_x, double p_y)
		{
			int width = StaticObj.m_heightMap.width;
			int height = StaticObj.m_heightMap.height;
			double x = width * (p_x + StaticObj.m_mapWidth * 0.5) / StaticObj.m_mapWidth;
			double z = height * (p_y + StaticObj.m_mapHeight * 0.5) / StaticObj.m_mapHeight;
			
			int ix = (int)Math.Floor(x);
			int iz = (int)Math.Floor(z);
			
			double[] weight_x = new double[4];
			double[] weight_z = new double[4];
			
			// calc weight
			for(int i = -1;i <= 2; i++)
			{
				double xd = x - (ix + i);
				if(xd < 0)
				{
					xd = -xd;
				}
				double zd = z - (iz + i);
				if(zd < 0)
				{
					zd = -zd;
				}
				weight_x[i+1] = Weight(xd);
				weight_z[i+1] = Weight(zd);
			}
			
			double dy = 0;
			
			for(int i = 0;i < 4;i++)
			{
				int iz1 = iz - 1 + i;
				if(iz1 < 0)
				{
					iz1 = 0;
				}
				else if(iz1 >= height)
				{
					iz1 = height - 1;
				}
				for(int k = 0;k < 4;k++)
				{
					int ix1 = ix - 1 + k;
					if(ix1 < 0)
					{
						ix1 = 0;
					}
					else if(ix1 >= width)
					{
						ix1 = width - 1;
					}
					
					double weight = weight_x[k] * weight_z[i];
					if(weight != 0)
					{
						dy += weight * StaticObj.m_heightMap.heights[(iz1 * width) + ix1];
					}
				}
			}
			
			return dy * (StaticObj.m_heightMap.maxElevation - StaticObj.m_heightMap.minElevation) + StaticObj.m_heightMap.minElevation;
		}
		
		/// <summary>
		/// Cubic convolution kernel with coefficient −1. It is 1 at distance 0, 0 at distances 1
		/// and 2, and 0 beyond 2.
		/// </summary>
		private double Weight(double p_diff)
		{
			double coef = -1.0;
			double w;
			if (p_diff <= 1.0)
			{
				w = (coef + 2) * p_diff * p_diff * p_diff - (coef + 3) * p_diff * p_diff + 1;
			}
			else if (p_diff <= 2.0)
			{
				w = coef * p_diff * p_diff * p_diff - 5.0 * coef * p_diff * p_diff + 8.0 * coef * p_diff - 4.0 * coef;
			}
			else
			{
				w = 0.0;
			}
			return w;
		}
		
		private static int compareCrsLen(HeightPos hp0, HeightPos hp1)
		{
			if(hp0.crs_len < hp1.crs_len)
			{
				return -1;
			}
			else if(hp0.crs_len > hp1.crs_len)
			{
				return 1;
			}
			return 0;
		}
		
		/// <summary>
		/// Orders the profile points by course position; arrangePointData calls it after adding a
		/// point.
		/// </summary>
		private void sortHightPosList()
		{
			m_posHeightList.Sort(compareCrsLen);
		}
		
		/// <summary>
		/// Terrain height at a horizontal course position, without bank.
		/// </summary>
		private double getGroundHeight(double p_crslen)
		{
			Point pos = calcCoursePointPosition(p_crslen).pos;
			return GetHeight(pos.x, pos.y);
		}
		
		/// <summary>
		/// Builds the vertical profile in five steps: section start lengths, first control points,
		/// extra points where the straight profile strays from the ground, grades with
		/// vertical-curve lengths, and resampling of every section's heights. The control point
		/// list exists only during this call.
		/// </summary>
		public void calcNewHeight()
		{
			m_posHeightList.Clear();
			
			m_TotalLength = calcTotalCourseLength();
			initPointData();
			
			arrangePointData();
			
			calcHightRatioAndCurveLength();
			
			setNewHeight();
			
			m_posHeightList.Clear();
		}
		
		/// <summary>
		/// Returns 0 for a straight section, 1 for a right corner and −1 for a left corner.
		/// </summary>
		private int calcCornerType(BankHeightData crnDat)
		{
			int type = 0;
			
			if(crnDat.m_arcType != ArcType.NOT_ARC)
			{
				if(!crnDat.m_isRightCorner)
				{
					type = -1;
				}
				else
				{
					type = 1;
				}
			}
			else
			{
				type = 0;
			}
			
			return type;
		}
		
		/// <summary>
		/// Sums section_len from the first point, so it assumes the first point sits at course
		/// length 0. Returns −1 past the end.
		/// </summary>
		private int searchHeightPosIdx(double p_crslen0)
		{
			int idx = -1;
			double length = 0.0;
			for(int i = 0;i < m_posHeightList.Count;i++)
			{
				length += m_posHeightList[i].section_len;
				if(p_crslen0 < length)
				{
					idx = i;
					break;
				}
			}
			return idx;
		}
		
		private void addHeightPointData(Point p_wPos, double p_height, double p_crs_len, double p_sec_len, int p_divNum)
		{
			HeightPos hp = new HeightPos();
			hp.w_pos = p_wPos;
			hp.height = p_height;
			hp.section_len = p_sec_len;
			hp.crs_len = p_crs_len;
			hp.div_num = p_divNum;
			m_posHeightList.Add(hp);
		}
		
		/// <summary>
		/// Writes each section's horizontal start length and returns the total. The head entry gets
		/// the total as its start.
		/// </summary>
		private double calcTotalCourseLength()
		{
			double length = 0.0;
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				m_BankHeightList[i].m_crslen = length;
				length += m_BankHeightList[i].m_length;
			}
			m_BankHeightList[m_BankHeightList.Count-1].m_crslen = length;
			
			return length;
		}
		
		/// <summary>
		/// Adds one control point per section start, at the banked terrain height plus 0.2. Starts
		/// closer than 80 to the previous point are skipped, except those at 0 or at the total
		/// length. In loop mode the head entry's position wraps to the course start.
		/// </summary>
		public void initPointData()
		{
			int cornerType = 0;
			int cornerType_prev = 0;
			
			double m_min_section_len = 80.0;
			
			double height;
			double crs_len=0 , disWarp = 0;
			
			for(int i = 0;i < m_BankHeightList.Count;i++)
			{
				double m_section_len = m_BankHeightList[i].m_crslen;
				if( StaticObj.m_isLoop && (m_section_len >= m_TotalLength))
				{
					m_section_len = 0;
				}
				
				if((m_section_len > 0) && (m_section_len < m_TotalLength))
				{
					double section_len = m_section_len - disWarp;
					if(section_len < m_min_section_len)
					{
						continue;
					}
				}
				
				CrsPointPosDir cpPosDir = calcCoursePointPosition(m_section_len);
				
				int ward = m_BankHeightList[i].m_isRightCorner ? 1 : (-1);
				height = GetHeightWithBank(m_BankHeightList[i].m_bank,
							cpPosDir.dir, ward, cpPosDir.pos);
				crs_len = m_BankHeightList[i].m_crslen;
				// Where the corner type changes between sections, the point is moved to the middle
				// of the previous section and uses the average of both banks.
				if((i > 0)&&(i < m_BankHeightList.Count - 1))
				{
					cornerType = calcCornerType(m_BankHeightList[i]);
					if(cornerType != cornerType_prev)
					{
						double prev_section_len = m_BankHeightList[i-1].m_crslen
												+ (m_BankHeightList[i-1].m_length * 0.5);
						cpPosDir = calcCoursePointPosition(prev_section_len);
						double bankValue = (m_BankHeightList[i-1].m_bank + m_BankHeightList[i].m_bank) * 0.5;
						height = GetHeightWithBank(bankValue,
									cpPosDir.dir, ward, cpPosDir.pos);
						crs_len = prev_section_len;
					}
				}
				height += 0.2;
				
				addHeightPointData(cpPosDir.pos, height, crs_len,
					m_BankHeightList[i].m_length, m_BankHeightList[i].m_divNum);
				
				cornerType_prev = calcCornerType(m_BankHeightList[i]);
				disWarp = crs_len;
			}
		}
		
		/// <summary>
		/// Checks each point in turn. When a point gains a new neighbour, the list is re-sorted and
		/// its lengths and grades recomputed, and the same index is checked again. The loop ends
		/// because the split distances halve down to 250.
		/// </summary>
		private void arrangePointData()
		{
			calcHeightPointCrsLen();
			calcHeightRatio();
			
			for(int i = 0;i < m_posHeightList.Count;)
			{
				if(checkCrsHeightDis(m_posHeightList[i]))
				{
					sortHightPosList();
					calcHeightPointCrsLen();
					calcHeightRatio();
				}
				else
				{
					i++;
				}
			}
		}
		
		/// <summary>
		/// Tests the straight-line profile at half, a quarter, and further halvings of the section
		/// while each step is at least 250. At the first offset where it is more than 8 off the
		/// ground, a ground-height point is added there and true is returned. Example: a 1200-long
		/// section is tested at 600 and 300, and a 400-long section not at all.
		/// </summary>
		private bool checkCrsHeightDis(HeightPos hp)
		{
			double targetHeightDis = 8.0;
			double splitMinLen = 250.0;
			for(double div = hp.section_len*0.5; div >= splitMinLen; div *= 0.5)
			{
				double height2 = getNewHeight(hp.crs_len + div, true);
				double groundHeight = getGroundHeight(hp.crs_len + div);
				if(Math.Abs(height2 - groundHeight) > targetHeightDis)
				{
					Point tmpPs = calcCoursePointPosition(hp.crs_len + div).pos;
					addHeightPointData(tmpPs, groundHeight, hp.crs_len + div, div, 0);
					return true;
				}
			}
			return false;
			
		}
		
		private bool checkCrsHeightDis_0(HeightPos hp)
		{
			double splitMinLen = 250.0;
			double targetHeightDis = 8.0;
			for(double div = splitMinLen; div < hp.section_len - splitMinLen; div += 20.0)
			{
				double height = getNewHeight(hp.crs_len + div);
				double groundHeight = getGroundHeight(hp.crs_len + div);
				if(Math.Abs(height - groundHeight) > targetHeightDis)
				{
					Point tmpPs = calcCoursePointPosition(hp.crs_len + div).pos;
					addHeightPointData(tmpPs, groundHeight, hp.crs_len + div, div, 0);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Each section runs to the next point's position; the last point keeps the length it was
		/// created with.
		/// </summary>
		private void calcHeightPointCrsLen()
		{
			for(int i = 0;i < m_posHeightList.Count-1;i++)
			{
				m_posHeightList[i].section_len = m_posHeightList[i+1].crs_len - m_posHeightList[i].crs_len;
			}
		}
		
		private void debugHpList()
		{
			for(int i = 0;i < m_posHeightList.Count;i++)
			{
				HeightPos hp = (HeightPos)m_posHeightList[i];
				Console.Write("{0} : {1},{2} dis:{3} len:{4}\nhr:{5} slen:{6} cvlen:{7} h:{8}\n",
					i, m_posHeightList[i].w_pos.x, m_posHeightList[i].w_pos.y, m_posHeightList[i].crs_len,
					m_posHeightList[i].section_len, hp.height_ratio, hp.section_len, hp.cv_len, hp.height);
			}
		}
		
		/// <summary>
		/// Grade to the next point. The last point keeps its previous value.
		/// </summary>
		private void calcHeightRatio()
		{
			for(int i = 0;i < m_posHeightList.Count-1;i++)
			{
				m_posHeightList[i].height_ratio = (m_posHeightList[i+1].height - m_posHeightList[i].height) / m_posHeightList[i].section_len;
			}
		}
		
		/// <summary>
		/// Computes each point's grade change and the vertical-curve length that rounds it. A
		/// rising grade gets 2000 per unit of change and a falling one 3000, each capped at half of
		/// the adjacent sections. Example: a change of +0.03 gives 60 and −0.03 gives 90.
		/// </summary>
		private void calcHightRatioAndCurveLength()
		{
			calcHeightRatio();
			for(int i = 0;i < m_posHeightList.Count;i++)
			{
				HeightPos prevHP = getPrevHeightPoint(i);
				
				m_posHeightList[i].hr_diff = m_posHeightList[i].height_ratio - prevHP.height_ratio;
				if(m_posHeightList[i].hr_diff > 0.0)
				{
					m_posHeightList[i].cv_len = 20.0 * m_posHeightList[i].hr_diff * 100.0;
				}
				else
				{
					m_posHeightList[i].cv_len = -30.0 * m_posHeightList[i].hr_diff * 100.0;
				}
				if(m_posHeightList[i].cv_len > m_posHeightList[i].section_len * 0.5)
				{
					m_posHeightList[i].cv_len = m_posHeightList[i].section_len * 0.5;
				}
				if(m_posHeightList[i].cv_len > prevHP.section_len * 0.5)
				{
					m_posHeightList[i].cv_len = prevHP.section_len * 0.5;
				}
			}
			
			// posHeightList[0]をposHeightList[len-1]にコピー
			if((StaticObj.m_isLoop)&&(m_posHeightList.Count > 1))
			{
				// In loop mode the last point duplicates the first, so it takes the first point's
				// values.
				HeightPos hpLast = m_posHeightList[m_posHeightList.Count - 1];
				HeightPos hpFist = m_posHeightList[0];
				hpLast.cv_len = hpFist.cv_len;
				hpLast.section_len = hpFist.section_len;
				hpLast.height_ratio = hpFist.height_ratio;
				hpLast.hr_diff = hpFist.hr_diff;
			}
		}
		
		/// <summary>
		/// Previous point of currIdx. In loop mode index 0 wraps to Count − 2, skipping the
		/// duplicate end point; otherwise point 0 pairs with itself and gets no grade change.
		/// </summary>
		private HeightPos getPrevHeightPoint(int currIdx)
		{
			int prevIdx = currIdx-1;
			if(prevIdx < 0)
			{
				if(StaticObj.m_isLoop)
				{
					prevIdx = m_posHeightList.Count-2;
				}
				else
				{
					prevIdx = 0;
				}
			}
			return m_posHeightList[prevIdx];
		}
		
		/// <summary>
		/// Profile height at horizontal course length p_crslen0, or 0 beyond the last point.
		/// Positions in the last section are handled by the last real section.
		/// </summary>
		private double getNewHeight(double p_crslen0, bool tst = false)
		{
			double newH = 0.0;
			
			int i = searchHeightPosIdx(p_crslen0);
			if(i < 0)
			{
				return newH;
			}
			
			if(i >= m_posHeightList.Count - 1)
			{
				i = m_posHeightList.Count - 2;
			}
			double s = p_crslen0 - m_posHeightList[i].crs_len;
			newH = getNewHeight_Section(i, s, tst);
			return newH;
		}
		
		/// <summary>
		/// Linear from the current point, plus a parabola near each vertical curve. Near the end it
		/// adds next.hr_diff / (2·cv) × d². Near the start it extends the previous grade and adds
		/// the current curve. Example: grades 0 then 0.04 with cv_len 80 lift the vertex by 0.04 ×
		/// 80 / 8 = 0.4 and meet the straight grade at 40. With tst set only the linear part is
		/// returned.
		/// </summary>
		private double getNewHeight_Section(int idx, double pos, bool tst = false)
		{
			HeightPos prevHP = getPrevHeightPoint(idx);
			HeightPos currHP = m_posHeightList[idx];
			HeightPos nextHP = m_posHeightList[idx+1];
			double cpos = pos;
			
			double diff1 = 0;
			double newH = currHP.height_ratio * cpos + currHP.height;
			if(tst)	return newH;
			double s0 = currHP.cv_len * 0.5;
			double s1 = currHP.section_len - nextHP.cv_len*0.5;
			if(cpos > s1)
			{
				cpos -= s1;
				diff1 = nextHP.hr_diff / (2.0 * nextHP.cv_len) * cpos * cpos;
				newH += diff1;
			}
			else if(pos < s0)
			{
				newH = prevHP.height_ratio * (prevHP.section_len + cpos) + prevHP.height;
				cpos += currHP.cv_len * 0.5;
				diff1 = currHP.hr_diff / (2.0 * currHP.cv_len) * cpos * cpos;
				newH += diff1;
			}
			
			return newH;
		}
		
		/// <summary>
		/// Profile height at sample divNum of a point's section, counted in that point's own
		/// div_num steps.
		/// </summary>
		public double getNewHeight(int idx, int divNum)
		{
			HeightPos currHP = m_posHeightList[idx];
			double pos = (double)divNum / (double)currHP.div_num;
			double crs_pos = currHP.section_len * pos;
			return getNewHeight_Section(idx, crs_pos);
		}
		
		public double getNewHeight_test(int idx, int divNum)
		{
			HeightPos currHP = m_posHeightList[idx];
			double pos = (double)divNum / (double)currHP.div_num;
			double crs_pos = currHP.section_len * pos;
			return currHP.height_ratio * crs_pos + currHP.height;
		}
		
		/// <summary>
		/// Overwrites every section's height samples with the smoothed profile and records the
		/// lowest and highest heights.
		/// </summary>
		public void setNewHeight()
		{
			bool isFirst = true;
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				for(int j = m_BankHeightList[i].m_divNum, n = 0;n < j + 1;n++)
				{
					double div = (double)n / (double)m_BankHeightList[i].m_divNum;
					double pos = m_BankHeightList[i].m_length * div;
					double h = getNewHeight(m_BankHeightList[i].m_crslen + pos);
					m_BankHeightList[i].m_arrHeight[n] = h;
					if(isFirst)
					{
						isFirst = false;
						m_courseMinHeight = h;
						m_courseMaxHeight = h;
					}
					else
					{
						if(m_courseMinHeight > h)
						{
							m_courseMinHeight = h;
						}
						if(m_courseMaxHeight < h)
						{
							m_courseMaxHeight = h;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Maps a horizontal course length to the length along the height profile, in proportion
		/// within its section. Example: start 100, length 50, m_vpos 102 and m_vlen 51 map 125 to
		/// 127.5. Beyond the course the last entry is used.
		/// </summary>
		public double GetVposIncludeHeight(double p_crslen)
		{
			int idx = searchBankHeightDataIdx(p_crslen);
			if(idx < 0)	idx = m_BankHeightList.Count - 1;
			BankHeightData bhd = m_BankHeightList[idx];
			
			double pos = (p_crslen - bhd.m_crslen)/bhd.m_length;
			
			return (bhd.m_vpos + bhd.m_vlen*pos);
		}
		public double GetVposIncludeHeight()
		{	return m_courseHeightLength;	}
		
		#region LineMesh
		/// <summary>
		/// Builds three line meshes. mesh gets right-side lines centred 10 and 20 out, mesh_1P the
		/// same lines on the left, and mesh_2P a right-side line at distance 0. The deco line width
		/// is GetMapLength(0.012), capped at 5.
		/// </summary>
		public void CreateItemLineMesh(ref Mesh mesh, ref Mesh mesh_1P, ref Mesh mesh_2P, Color colorItem, Color colorHit)
		{
			double width = MapVector2.GetMapLength(1.0 / MapVector2.DeviceHeight);
			double decoLineWidth = MapVector2.GetMapLength(0.012); // 12mm
			if(decoLineWidth > 5.0)
			{
				decoLineWidth = 5.0;
			}
			
			ItemLineInfo[] arrItemLineInfo = new ItemLineInfo[] {
				new ItemLineInfo(){ width = width, distance = 10.0, color = colorItem },
				new ItemLineInfo(){ width = width, distance = 20.0, color = colorItem },
			};
			
			ItemLineInfo[] arrItemLineInfo_1P = new ItemLineInfo[] {
				new ItemLineInfo(){ width = width, distance = 10.0, color = colorItem },
				new ItemLineInfo(){ width = width, distance = 20.0, color = colorItem },
			};
			
			ItemLineInfo[] arrDecoLineInfo = new ItemLineInfo[] {
				new ItemLineInfo(){ width = decoLineWidth, distance = 0.0, color = colorHit },
			};
			
			CreateItemLineMesh(ref mesh, true, false, ref arrItemLineInfo);
			CreateItemLineMesh(ref mesh_1P, false, false, ref arrItemLineInfo_1P);
			CreateItemLineMesh(ref mesh_2P, true, false, ref arrDecoLineInfo);
		}
		
		/// <summary>
		/// Bands 10 wide centred 5 and 15 out, i.e. the A band from 0 to 10 and the B band from 10
		/// to 20. A and B get the right side and 1P and 2P the left side.
		/// </summary>
		public void CreateTrackMesh(ref Mesh mesh_A, ref Mesh mesh_B, ref Mesh mesh_1P, ref Mesh mesh_2P, Color colorTrack)
		{
			ItemLineInfo[] arrTrackLineInfo_A = new ItemLineInfo[] {
				new ItemLineInfo(){ width = 10.0, distance = 5.0, color = colorTrack },
			};
			
			ItemLineInfo[] arrTrackLineInfo_B = new ItemLineInfo[] {
				new ItemLineInfo(){ width = 10.0, distance = 15.0, color = colorTrack },
			};
			
			ItemLineInfo[] arrTrackLineInfo_1P = new ItemLineInfo[] {
				new ItemLineInfo(){ width = 10.0, distance = 5.0, color = colorTrack },
			};
			
			ItemLineInfo[] arrTrackLineInfo_2P = new ItemLineInfo[] {
				new ItemLineInfo(){ width = 10.0, distance = 15.0, color = colorTrack },
			};
			
			CreateItemLineMesh(ref mesh_A, true, false, ref arrTrackLineInfo_A);
			CreateItemLineMesh(ref mesh_B, true, false, ref arrTrackLineInfo_B);
			CreateItemLineMesh(ref mesh_1P, false, false, ref arrTrackLineInfo_1P);
			CreateItemLineMesh(ref mesh_2P, false, false, ref arrTrackLineInfo_2P);
		}
		
		/// <summary>
		/// Builds the cliff and occupied-area meshes: mesh_1P from the left-side data, mesh_2P from
		/// the right-side data.
		/// </summary>
		public void CreateHitMesh(ref Mesh mesh_1P, ref Mesh mesh_2P, Color colorHit, bool isHitEdgeA)
		{
			CreateHitMesh(ref mesh_1P, true, colorHit, isHitEdgeA);
			CreateHitMesh(ref mesh_2P, false, colorHit, isHitEdgeA);
		}
		
		public void CreateCurbLineMesh(ref Mesh mesh_1P, ref Mesh mesh_2P, Color colorHit)
		{
			double width = MapVector2.GetMapLength(1.0 / MapVector2.DeviceHeight);
			
			ItemLineInfo[] arrItemLineInfo_1P = new ItemLineInfo[] {
				new ItemLineInfo(){ width = width, distance = 10.0, color = colorHit },
			};
			
			ItemLineInfo[] arrItemLineInfo_2P = new ItemLineInfo[] {
				new ItemLineInfo(){ width = width, distance = 10.0, color = colorHit },
			};
			
			CreateItemLineMesh(ref mesh_1P, true, true, ref arrItemLineInfo_1P);
			CreateItemLineMesh(ref mesh_2P, false, true, ref arrItemLineInfo_2P);
		}
		
		/// <summary>
		/// Refreshes the manager's item arrays before reading them.
		/// </summary>
		public void CreateItemMesh(ref Mesh mesh_1P, ref Mesh mesh_2P, Color colorHit)
		{
			lhState.CreateItemArray();
			CreateItemMesh(ref mesh_1P, true, colorHit, false);
			CreateItemMesh(ref mesh_2P, false, colorHit, false);
		}
		
		public void CreateCurbMesh(ref Mesh mesh_1P, ref Mesh mesh_2P, Color colorHit)
		{
			lhState.CreateItemArray();
			CreateItemMesh(ref mesh_1P, true, colorHit, true);
			CreateItemMesh(ref mesh_2P, false, colorHit, true);
		}
		
		/// <summary>
		/// Needs CreateVposList to have run. The mesh is cleared first, so an empty course leaves
		/// it empty. Each segment adds one band per line description, with arced curves cut into
		/// splitDivNum pieces per arc.
		/// </summary>
		private void CreateItemLineMesh(ref Mesh mesh, bool p_isRight, bool p_isCurb, ref ItemLineInfo[] arrInfo)
		{
			mesh.Clear();

			if (m_RvposList.Count < 1)
			{
				return;
			}
			
			List<Vector3> list_Position = new List<Vector3>();
			List<Color> list_Color = new List<Color>();
			List<int> list_Triangle = new List<int>();
			
			// Apply Formula
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							for(int k = 0;k < arrInfo.Length;k++)
							{
								CreateItemLineStraight(ref m_p[i], p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref arrInfo[k]);
							}
						}
						else
						{
							for(int k = 0;k < arrInfo.Length;k++)
							{
								CreateItemLineCurve(ref m_cpMap[id].m_arc_1st, p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref arrInfo[k]);
								CreateItemLineCurve(ref m_cpMap[id].m_arc_2nd, p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref arrInfo[k]);
							}
						}
					}
				}
				else
				{
					for(int k = 0;k < arrInfo.Length;k++)
					{
						CreateItemLineStraight(ref m_p[i], p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref arrInfo[k]);
					}
				}
			}
			
			// List -> Array
			if((list_Position.Count > 0)&&(list_Color.Count > 0)&&(list_Triangle.Count > 0))
			{
				// The vertices are assigned before SetTriangles because Unity checks triangle
				// indices against the current vertex array.
				Vector3[]	arr_vertices	= new Vector3[list_Position.Count];
				Color[]		arr_colors		= new Color[list_Color.Count];
				int[]		arr_indices		= new int[list_Triangle.Count];
				
				list_Position.CopyTo(arr_vertices);
				list_Color.CopyTo(arr_colors);
				list_Triangle.CopyTo(arr_indices);
			
				mesh.vertices = arr_vertices;
				mesh.colors = arr_colors;
				mesh.SetTriangles(arr_indices,0);
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
				mesh.Optimize();
			}
		}
		
		/// <summary>
		/// With p_isRight set it draws the left-side areas; GetMapPosOnLine treats the same
		/// direction (the begin angle minus a quarter turn) as left. Curb mode draws one area
		/// covering segment 0; otherwise it draws cliffs on the auto-cliff track plus the occupied
		/// areas of tracks A and B.
		/// </summary>
		private void CreateHitMesh(ref Mesh mesh, bool p_isRight, Color p_colorHit, bool p_isCurb)
		{
			mesh.Clear();

			if (m_RvposList.Count < 1)
			{
				return;
			}
			
			List<Vector3> list_Position = new List<Vector3>();
			List<Color> list_Color = new List<Color>();
			List<int> list_Triangle = new List<int>();
			List<Vector2> list_UV = new List<Vector2>();
			
			HitArea[] har;
			
			// Apply Formula
			if(p_isRight)
			{
				if(!p_isCurb)
				{
					har = lhState.getCliffLeft();
					CreateHitArea(ref har, (Track)StaticObj.m_autoCliffTrack, p_isRight,
						ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
					);
					har = lhState.getOccupiedLeftA();
					CreateHitArea(ref har, Track.A, p_isRight,
						ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
					);
					har = lhState.getOccupiedLeftB();
					CreateHitArea(ref har, Track.B, p_isRight,
						ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
					);
				}
				else
				{
					if(m_num > 0)
					{
						har = new HitArea[1];
						har[0] = new HitArea(0.0, m_p[0].length1);
						CreateHitArea(ref har, Track.CURB, p_isRight,
							ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
						);
					}
				}
			}
			else
			{
				if(!p_isCurb)
				{
					har = lhState.getCliffRight();
					CreateHitArea(ref har, (Track)StaticObj.m_autoCliffTrack, p_isRight,
						ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
					);
					har = lhState.getOccupiedRightA();
					CreateHitArea(ref har, Track.A, p_isRight,
						ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
					);
					har = lhState.getOccupiedRightB();
					CreateHitArea(ref har, Track.B, p_isRight,
						ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
					);
				}
				else
				{
					if(m_num > 0)
					{
						har = new HitArea[1];
						har[0] = new HitArea(0.0, m_p[0].length1);
						CreateHitArea(ref har, Track.CURB, p_isRight,
							ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, p_colorHit, p_isCurb
						);
					}
				}
			}
			
			// List -> Array
			if((list_Position.Count > 0)&&(list_Color.Count > 0)&&(list_Triangle.Count > 0)&&(list_UV.Count > 0))
			{
				Vector3[]	arr_vertices	= new Vector3[list_Position.Count];
				Color[]		arr_colors		= new Color[list_Color.Count];
				int[]		arr_indices		= new int[list_Triangle.Count];
				Vector2[]	arr_uv			= new Vector2[list_UV.Count];
			
				list_Position.CopyTo(arr_vertices);
				list_Color.CopyTo(arr_colors);
				list_Triangle.CopyTo(arr_indices);
				list_UV.CopyTo(arr_uv);
				
				mesh.vertices = arr_vertices;
				mesh.colors = arr_colors;
				mesh.SetTriangles(arr_indices,0);
				mesh.uv = arr_uv;
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
				mesh.Optimize();
			}
		}
		
		/// <summary>
		/// Adds one quad for a band whose centre lies at distance from the centre line. Example:
		/// width 10 at distance 15 spans 10 to 20. The vertex order depends on the side so both
		/// sides keep the same winding.
		/// </summary>
		private void CreateItemLineStraight(
			ref Segment p_seg, bool p_isRight,
			ref List<Vector3> list_Position, ref List<Color> list_Color, ref List<int> list_Triangle,
			ref ItemLineInfo _info)
		{
			int verCntBegin = list_Position.Count;
			// Unity meshes with 16-bit indices hold at most 65000 vertices; a band that would pass
			// that is skipped.
			if((verCntBegin + 4) >= 65000)
			{
				Debug.Log("vertexCount:" + (verCntBegin + 4) + " is too large. A mesh may not have more than 65000 vertices.");
				return;
			}
			
			double width = _info.width;
			double distance = _info.distance - width * 0.5;
			
			double dir = (p_isRight)? (p_seg.beginAngle - 1.5707963267948965579989817342720925807952880859375): (p_seg.beginAngle + 1.5707963267948965579989817342720925807952880859375);
			Point offsetIn = Point.fromPolar(distance, dir);
			Point offsetOut = Point.fromPolar(distance + width, dir);
			if(p_isRight)
			{
				list_Position.Add(new Vector3((float)(p_seg.beginPos.x + offsetOut.x), (float)(-(p_seg.beginPos.y + offsetOut.y)), 0.0f));
				list_Position.Add(new Vector3((float)(p_seg.beginPos.x + offsetIn.x), (float)(-(p_seg.beginPos.y + offsetIn.y)), 0.0f));
				list_Position.Add(new Vector3((float)(p_seg.endPos.x + offsetOut.x), (float)(-(p_seg.endPos.y + offsetOut.y)), 0.0f));
				list_Position.Add(new Vector3((float)(p_seg.endPos.x + offsetIn.x), (float)(-(p_seg.endPos.y + offsetIn.y)), 0.0f));
			}
			else
			{
				list_Position.Add(new Vector3((float)(p_seg.beginPos.x + offsetIn.x), (float)(-(p_seg.beginPos.y + offsetIn.y)), 0.0f));
				list_Position.Add(new Vector3((float)(p_seg.beginPos.x + offsetOut.x), (float)(-(p_seg.beginPos.y + offsetOut.y)), 0.0f));
				list_Position.Add(new Vector3((float)(p_seg.endPos.x + offsetIn.x), (float)(-(p_seg.endPos.y + offsetIn.y)), 0.0f));
				list_Position.Add(new Vector3((float)(p_seg.endPos.x + offsetOut.x), (float)(-(p_seg.endPos.y + offsetOut.y)), 0.0f));
			}
			for(int i = 0;i < 4;i++)
			{
				list_Color.Add(_info.color);
			}

			list_Triangle.Add(verCntBegin + 0);
			list_Triangle.Add(verCntBegin + 2);
			list_Triangle.Add(verCntBegin + 1);
			list_Triangle.Add(verCntBegin + 2);
			list_Triangle.Add(verCntBegin + 3);
			list_Triangle.Add(verCntBegin + 1);
		}
		
		/// <summary>
		/// Same band along an arc, as splitDivNum + 1 vertex pairs joined into a strip. Which
		/// radius is larger depends on the side and the turn direction, and radii below zero are
		/// clamped.
		/// </summary>
		private void CreateItemLineCurve(
			ref ArcPath p_arc, bool p_isRight,
			ref List<Vector3> list_Position, ref List<Color> list_Color, ref List<int> list_Triangle,
			ref ItemLineInfo _info)
		{
			
			int verCntBegin = list_Position.Count;
			if((verCntBegin + (splitDivNum + 1) * 2) >= 65000)
			{
				Debug.Log("vertexCount:" + (verCntBegin + (splitDivNum + 1) * 2) + " is too large. A mesh may not have more than 65000 vertices.");
				return;
			}
			
			double width = _info.width;
			double distance = _info.distance - width * 0.5;
			
			double radius = p_arc.GetRadius();
			double beginDir = p_arc.GetBeginAngle();
			double diffAngle = p_arc.diffAngle();
			Point centerPos = p_arc.GetCenterPos();
			double length0 = 0;
			double length1 = 0;
			
			if(p_isRight)
			{
				if(diffAngle > 0)
				{
					length0 = radius + distance + width;
					length1 = radius + distance;
				}
				else
				{
					length0 = radius - distance - width;
					length1 = radius - distance;
				}
			}
			else
			{
				if(diffAngle > 0)
				{
					length0 = radius - distance;
					length1 = radius - distance - width;
				}
				else
				{
					length0 = radius + distance;
					length1 = radius + distance + width;
				}
			}
			
			if(length0 < 0)
			{
				length0 = 0.0;
			}
			if(length1 < 0)
			{
				length1 = 0.0;
			}
			
			double currDir = beginDir;
			double incr = diffAngle / splitDivNum;
			
			for(int i = 0;i <= splitDivNum;i++)
			{
				Point offset1 = Point.fromPolar(length0, currDir).add(centerPos);
				Point offset2 = Point.fromPolar(length1, currDir).add(centerPos);
				
				list_Position.Add(new Vector3((float)(offset1.x), (float)(-offset1.y), 0.0f));
				list_Position.Add(new Vector3((float)(offset2.x), (float)(-offset2.y), 0.0f));
				
				currDir += incr;
			}
			
			for(int i = 0;i <= splitDivNum;i++)
			{
				list_Color.Add(_info.color);
				list_Color.Add(_info.color);
			}
			
			for(int i = 0;i < splitDivNum;i++)
			{
				list_Triangle.Add(verCntBegin + 0);
				list_Triangle.Add(verCntBegin + 2);
				list_Triangle.Add(verCntBegin + 1);
				list_Triangle.Add(verCntBegin + 2);
				list_Triangle.Add(verCntBegin + 3);
				list_Triangle.Add(verCntBegin + 1);
				verCntBegin += 2;
			}
		}
		
		/// <summary>
		/// Draws each area as pieces following the side's length table. Each area is clamped to the
		/// side length, and the first and last pieces are found by binary search. Each piece gets
		/// its start and end fractions and the area's v coordinates. Example: area 30..70 over two
		/// 50-long pieces gives piece 0 from 0.6 to 1 with v 0..0.5, and piece 1 from 0 to 0.4 with
		/// v 0.5..1.
		/// </summary>
		private void CreateHitArea(ref HitArea[] hitAreas, Track _track, bool p_isRight,
			ref List<Vector3> list_Position, ref List<Color> list_Color, ref List<int> list_Triangle,
			ref List<Vector2> list_UV, Color p_colorHit, bool p_isCurb
			)
		{
			foreach(HitArea hit in hitAreas)
			{
				double v_begin = hit.vBegin;
				double v_end = hit.vEnd;
				Color v_color = p_colorHit;
				// The side length depends on the side and on curb mode, and so does the table
				// chosen below.
				double v_targetVpos = (p_isRight)? ((p_isCurb)? m_leftCourseLengthOld : m_leftCourseLength): ((p_isCurb)? m_rightCourseLengthOld : m_rightCourseLength);
				
				if(v_begin < 0.0)			v_begin = 0.0;
				else if(v_begin > v_targetVpos)	v_begin = v_targetVpos;
				
				if(v_end < 0.0)				v_end = 0.0;
				else if(v_end > v_targetVpos)	v_end = v_targetVpos;

				int firstTc = (p_isRight)?
								((p_isCurb)? m_LvposListC.BinarySearch(new TrackVpos(v_begin,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer):
											m_LvposList.BinarySearch(new TrackVpos(v_begin,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer)
								):
								((p_isCurb)? m_RvposList2.BinarySearch(new TrackVpos(v_begin,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer):
											m_RvposListC.BinarySearch(new TrackVpos(v_begin,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer)
								);
				if(firstTc < 0)
				{
					firstTc = ~firstTc;
				}
				
				
				int lastTc = (p_isRight)?
								((p_isCurb)? m_LvposListC.BinarySearch(new TrackVpos(v_end,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer):
											m_LvposList.BinarySearch(new TrackVpos(v_end,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer)
								):
								((p_isCurb)? m_RvposList2.BinarySearch(new TrackVpos(v_end,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer):
											m_RvposListC.BinarySearch(new TrackVpos(v_end,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer)
								);
				if(lastTc < 0)
				{
					lastTc = ~lastTc;
				}
				
				for(int i = firstTc;i <= lastTc;i++)
				{
					TrackVpos tc = (p_isRight)?
								((p_isCurb)? m_LvposListC[i]: m_LvposList[i]): ((p_isCurb)? m_RvposList2[i]: m_RvposListC[i]);
					
					double start = 0.0;
					double end = 1.0;
					
					if(i == firstTc)
					{
						start = (v_begin - (tc.vpos - tc.length)) / tc.length;
					}
					if(i == lastTc)
					{
						end = (v_end - (tc.vpos - tc.length)) / tc.length;
					}
					
					double endY = (tc.vpos - v_begin) / (v_end - v_begin);
					if(endY > 1.0)
						endY = 1.0;
					double startY = (tc.vpos - tc.length - v_begin) / (v_end - v_begin);
					if(startY < 0.0)
						startY = 0.0;
					
					CreateHitArea
					(
						start, end, startY, endY, tc.segment, tc.arcType,
						_track, p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, v_color
					);
				}
			}
		}
		
		/// <summary>
		/// Sends each piece to the arc or straight builder according to the arc type stored in the
		/// length table.
		/// </summary>
		private void CreateHitArea(
			double p_start, double p_end,
			double p_startY, double p_endY,
			int p_segmentIdx, ArcType p_arcType,
			Track _track, bool p_isRight,
			ref List<Vector3> list_Position, ref List<Color> list_Color, ref List<int> list_Triangle,
			ref List<Vector2> list_UV, Color _color)
		{
			if(p_arcType == ArcType.ARC_1ST)
			{
				int segId = m_p[p_segmentIdx].id;
				CreateHitAreaCurve(ref m_cpMap[segId].m_arc_1st, p_start, p_end, 
							p_startY, p_endY, _track, p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, _color);
			}
			else if(p_arcType == ArcType.ARC_2ND)
			{
				int segId = m_p[p_segmentIdx].id;
				CreateHitAreaCurve(ref m_cpMap[segId].m_arc_2nd, p_start, p_end, 
							p_startY, p_endY, _track, p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, _color);
			}
			else
			{
				CreateHitAreaStraight(ref m_p[p_segmentIdx], p_start, p_end, 
							p_startY, p_endY, _track, p_isRight, ref list_Position, ref list_Color, ref list_Triangle, ref list_UV, _color);
			}
		}
		
		/// <summary>
		/// Band across a straight between the fractions p_start and p_end. It starts width1 from
		/// the centre line and is width2 wide: A spans 0..10, B 10..20, AB 0..20 and CURB 1.2..10.
		/// u runs across the band, reversed for a right-side curb, and v runs from p_startY to
		/// p_endY.
		/// </summary>
		private void CreateHitAreaStraight(
			ref Segment p_seg, double p_start, double p_end,
			double p_startY, double p_endY,
			Track _track, bool p_isRight,
			ref List<Vector3> list_Position, ref List<Color> list_Color, ref List<int> list_Triangle,
			ref List<Vector2> list_UV, Color _color)
		{
			int verCntBegin = list_Position.Count;
			if((verCntBegin + 4) >= 65000)
			{
				Debug.Log("vertexCount:" + (verCntBegin + 4) + " is too large. A mesh may not have more than 65000 vertices.");
				return;
			}
			
			double width = 2.4;
			double width2 = 0.0;
			if(_track == Track.AB)
			{
				width2 = 20.0;
			}
			else
			{
				width2 = 10.0;
			}
			
			if(_track == Track.CURB)
			{
				width2 = 10.0 - (width*0.5);
			}
			
			double width1 = 0.0;
			if(_track == Track.B)
			{
				width1 = 10.0;
			}
			else
			{
				width1 = 0.0;
			}
			if(_track == Track.CURB)
			{
				width1 = (width*0.5);
			}
			
			double dir = (p_isRight)? (p_seg.beginAngle - 1.5707963267948965579989817342720925807952880859375): (p_seg.beginAngle + 1.5707963267948965579989817342720925807952880859375);
			Point offsetIn = Point.fromPolar((width1), dir);
			Point offsetOut = Point.fromPolar((width1 + width2), dir);
			Point vec = p_seg.endPos.subtract(p_seg.beginPos);
			
			Point begin = vec.scale(p_start).add(p_seg.beginPos);
			Point end = vec.scale(p_end).add(p_seg.beginPos);
			
			if(p_isRight)
			{
				list_Position.Add(new Vector3((float)(begin.x + offsetOut.x), (float)(-(begin.y + offsetOut.y)), 0.0f));
				list_Position.Add(new Vector3((float)(begin.x + offsetIn.x), (float)(-(begin.y + offsetIn.y)), 0.0f));
				list_Position.Add(new Vector3((float)(end.x + offsetOut.x), (float)(-(end.y + offsetOut.y)), 0.0f));
				list_Position.Add(new Vector3((float)(end.x + offsetIn.x), (float)(-(end.y + offsetIn.y)), 0.0f));
			}
			else
			{
				list_Position.Add(new Vector3((float)(begin.x + offsetIn.x), (float)(-(begin.y + offsetIn.y)), 0.0f));
				list_Position.Add(new Vector3((float)(begin.x + offsetOut.x), (float)(-(begin.y + offsetOut.y)), 0.0f));
				list_Position.Add(new Vector3((float)(end.x + offsetIn.x), (float)(-(end.y + offsetIn.y)), 0.0f));
				list_Position.Add(new Vector3((float)(end.x + offsetOut.x), (float)(-(end.y + offsetOut.y)), 0.0f));
			}
			for(int i = 0;i < 4;i++)
			{
				list_Color.Add(_color);
			}

			list_Triangle.Add(verCntBegin + 0);
			list_Triangle.Add(verCntBegin + 2);
			list_Triangle.Add(verCntBegin + 1);
			list_Triangle.Add(verCntBegin + 2);
			list_Triangle.Add(verCntBegin + 3);
			list_Triangle.Add(verCntBegin + 1);
			
			float	u0 = 0.0f;
			float	u1 = 1.0f;
			if((_track == Track.CURB)&&(p_isRight))
			{
				u0 = 1.0f;
				u1 = 0.0f;
			}
			
			list_UV.Add(new Vector2(u0, (float)p_startY));
			list_UV.Add(new Vector2(u1, (float)p_startY));
			list_UV.Add(new Vector2(u0, (float)p_endY));
			list_UV.Add(new Vector2(u1, (float)p_endY));
		}
		
		/// <summary>
		/// Band along the arc between fractions p_start and p_end, with the same widths as the
		/// straight version. Its inner vertices fall on the same splitDivNum divisions as the other
		/// arc meshes, and its two end vertices lie at the exact fractions.
		/// </summary>
		private void CreateHitAreaCurve(
			ref ArcPath p_arc, double p_start, double p_end,
			double p_startY, double p_endY,
			Track _track, bool p_isRight,
			ref List<Vector3> list_Position, ref List<Color> list_Color, ref List<int> list_Triangle,
			ref List<Vector2> list_UV, Color _color)
		{
			int verCntBegin = list_Position.Count;
			if((verCntBegin + (splitDivNum + 1) * 2) >= 65000)
			{
				Debug.Log("vertexCount:" + (verCntBegin + (splitDivNum + 1) * 2) + " is too large. A mesh may not have more than 65000 vertices.");
				return;
			}
			
			double width = 2.4;
			double width2 = 0.0;
			if(_track == Track.AB)
			{
				width2 = 20.0;
			}
			else
			{
				width2 = 10.0;
			}
			
			if(_track == Track.CURB)
			{
				width2 = 10.0 - (width*0.5);
			}
			
			double width1 = 0.0;
			if(_track == Track.B)
			{
				width1 = 10.0;
			}
			else
			{
				width1 = 0.0;
			}
			if(_track == Track.CURB)
			{
				width1 = (width*0.5);
			}
			
			double radius = p_arc.GetRadius();
			double beginDir = p_arc.GetBeginAngle();
			double diffAngle = p_arc.diffAngle();
			Point centerPos = p_arc.GetCenterPos();
			double length0 = 0;
			double length1 = 0;
			
			if(p_isRight)
			{
				if(diffAngle > 0)
				{
					length0 = radius + width1 + width2;
					length1 = radius + width1;
				}
				else
				{
					length0 = radius - width1 - width2;
					length1 = radius - width1;
				}
			}
			else
			{
				if(diffAngle > 0)
				{
					length0 = radius - width1;
					length1 = radius - width1 - width2;
				}
				else
				{
					length0 = radius + width1;
					length1 = radius + width1 + width2;
				}
			}
			
			if(length0 < 0)
			{
				length0 = 0.0;
			}
			if(length1 < 0)
			{
				length1 = 0.0;
			}
			
			// End vertices are pulled onto the polyline chord. A point at angle φ from the middle
			// of a piece lies at cos(Δ/2)/cos(φ) of the radius. Example: a fraction half way
			// through a piece gives φ = 0 and the chord midpoint, while a fraction on a division
			// gives 1.
			int vertexCount = 0;
			
			// [1] correct start
			double cosSt = Math.Cos(diffAngle*0.5/splitDivNum);
			double tmp = p_start * splitDivNum % 1.0;
			tmp *= 2.0;
			tmp -= 1.0;
			if(tmp < 0)
			{
				tmp = -tmp;
			}
			double diffAngleHalf = tmp*0.5*diffAngle/splitDivNum;
			double lMul = cosSt / Math.Cos(diffAngleHalf);
			float	u0 = 0.0f;
			float	u1 = 1.0f;
			if((_track == Track.CURB)&&(p_isRight))
			{
				u0 = 1.0f;
				u1 = 0.0f;
			}
			
			double currDir = beginDir + (diffAngle * p_start);
			Point _pos0 = Point.fromPolar(length0 * lMul, currDir).add(centerPos);
			Point _pos1 = Point.fromPolar(length1 * lMul, currDir).add(centerPos);
			list_Position.Add(new Vector3((float)(_pos0.x), (float)(-(_pos0.y)), 0.0f));
			list_Position.Add(new Vector3((float)(_pos1.x), (float)(-(_pos1.y)), 0.0f));
			list_UV.Add(new Vector2(u0, (float)p_startY));
			list_UV.Add(new Vector2(u1, (float)p_startY));
			vertexCount++;
			
			// [2] normal vertex
			for(int i = 0;i <= splitDivNum;i++)
			{
				// Inner vertices only at divisions strictly between the two ends, with v
				// interpolated by position.
				double div = (double)i/splitDivNum;
				if(div <= p_start)
				{
					continue;
				}
				if(div >= p_end)
				{
					break;
				}
				else
				{
					currDir = beginDir + (diffAngle * div);
					Point offset1 = Point.fromPolar(length0, currDir).add(centerPos);
					Point offset2 = Point.fromPolar(length1, currDir).add(centerPos);
					list_Position.Add(new Vector3((float)(offset1.x), (float)(-(offset1.y)), 0.0f));
					list_Position.Add(new Vector3((float)(offset2.x), (float)(-(offset2.y)), 0.0f));
					
					double control = (div - p_start) / (p_end - p_start);
					double tmpUV = p_startY + (p_endY - p_startY) * control;
					list_UV.Add(new Vector2(u0, (float)tmpUV));
					list_UV.Add(new Vector2(u1, (float)tmpUV));
					vertexCount++;
				}
			}
			
			// [3] correct end
			cosSt = Math.Cos(diffAngle*0.5/splitDivNum);
			tmp = p_end * splitDivNum % 1.0;
			tmp *= 2.0;
			tmp -= 1.0;
			if(tmp < 0)
			{
				tmp = -tmp;
			}
			diffAngleHalf = tmp*0.5*diffAngle/splitDivNum;
			lMul = cosSt / Math.Cos(diffAngleHalf);
			
			currDir = beginDir + (diffAngle * p_end);
			Point pos0 = Point.fromPolar(length0 * lMul, currDir).add(centerPos);
			Point pos1 = Point.fromPolar(length1 * lMul, currDir).add(centerPos);
			list_Position.Add(new Vector3((float)(pos0.x), (float)(-(pos0.y)), 0.0f));
			list_Position.Add(new Vector3((float)(pos1.x), (float)(-(pos1.y)), 0.0f));
			list_UV.Add(new Vector2(u0, (float)p_endY));
			list_UV.Add(new Vector2(u1, (float)p_endY));
			vertexCount++;
			
			// vertexCount counts pairs; n pairs make n − 1 quads.
			for(int i = 0;i < vertexCount;i++)
			{
				list_Color.Add(_color);
				list_Color.Add(_color);
			}
			
			for(int i = 0;i < vertexCount-1;i++)
			{
				list_Triangle.Add(verCntBegin + 0);
				list_Triangle.Add(verCntBegin + 2);
				list_Triangle.Add(verCntBegin + 1);
				list_Triangle.Add(verCntBegin + 2);
				list_Triangle.Add(verCntBegin + 3);
				list_Triangle.Add(verCntBegin + 1);
				verCntBegin += 2;
			}
		}
		
		/// <summary>
		/// Builds a mesh for one area of width p_width centred at p_center on the chosen side, used
		/// for the object being placed.
		/// </summary>
		public void CreateItemCurrentMesh(ref Mesh p_mesh, bool p_isRight,
			Track _track, double p_width, double p_center, Color p_colorHit,
			bool p_isCurb, bool isWrap = false)
		{
			p_mesh.Clear();
			
			HitArea[] har = new HitArea[1];
			har[0] = new HitArea(p_center - (0.5*p_width), p_center + (0.5*p_width));
			
			List<Vector3> list_Position = new List<Vector3>();
			List<Color> list_Color = new List<Color>();
			List<int> list_Triangle = new List<int>();
			List<Vector2> list_UV = new List<Vector2>();
			
			CreateHitArea(ref har, _track, p_isRight,
							ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
							p_colorHit, p_isCurb
						 );
			
			// With isWrap the position is converted from the left track to the centre line and
			// then to the right track through StaticObj.m_inputPath, and a second area is drawn on
			// the opposite side.
			if(isWrap)
			{
				// 他のコースのvpos取得
				double oldHit = StaticObj.m_inputPath.ConvertToCenterPos(p_center, true, false);
				double oldHitL = StaticObj.m_inputPath.ConvertToTrackPos(oldHit, false, false);
				
				har[0] = new HitArea(oldHitL - (0.5*p_width), oldHitL + (0.5*p_width));
				CreateHitArea(ref har, _track, !p_isRight,
							ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
							p_colorHit, p_isCurb
						 );
			}
			
			// List -> Array
			if((list_Position.Count > 0)&&(list_Color.Count > 0)&&(list_Triangle.Count > 0)&&(list_UV.Count > 0))
			{
				Vector3[]	arr_vertices	= new Vector3[list_Position.Count];
				Color[]		arr_colors		= new Color[list_Color.Count];
				int[]		arr_indices		= new int[list_Triangle.Count];
				Vector2[]	arr_uv			= new Vector2[list_UV.Count];
			
				list_Position.CopyTo(arr_vertices);
				list_Color.CopyTo(arr_colors);
				list_Triangle.CopyTo(arr_indices);
				list_UV.CopyTo(arr_uv);
				
				p_mesh.vertices = arr_vertices;
				p_mesh.colors = arr_colors;
				p_mesh.SetTriangles(arr_indices,0);
				p_mesh.uv = arr_uv;
				p_mesh.RecalculateNormals();
				p_mesh.RecalculateBounds();
				p_mesh.Optimize();
			}
		}
		
		/// <summary>
		/// Draws the manager's item areas for one side: only curb items in curb mode, otherwise the
		/// A, B and AB items on their own bands.
		/// </summary>
		private void CreateItemMesh(ref Mesh mesh, bool p_isRight, Color colorHit, bool p_isCurb)
		{
			mesh.Clear();
			
			List<Vector3> list_Position = new List<Vector3>();
			List<Color> list_Color = new List<Color>();
			List<int> list_Triangle = new List<int>();
			List<Vector2> list_UV = new List<Vector2>();
			
			HitArea[] har = null;
			
			// Apply Formula
			if(p_isRight)
			{
				if(p_isCurb)
				{
					har = lhState.getItemLeftCurb();
					CreateHitArea(ref har, Track.CURB, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
				}
				else
				{
					har = lhState.getItemLeftA();
					CreateHitArea(ref har, Track.A, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
					har = lhState.getItemLeftB();
					CreateHitArea(ref har, Track.B, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
					har = lhState.getItemLeftAB();
					CreateHitArea(ref har, Track.AB, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
				}
			}
			else
			{
				if(p_isCurb)
				{
					har = lhState.getItemRightCurb();
					CreateHitArea(ref har, Track.CURB, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
				}
				else
				{
					har = lhState.getItemRightA();
					CreateHitArea(ref har, Track.A, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
					har = lhState.getItemRightB();
					CreateHitArea(ref har, Track.B, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
					har = lhState.getItemRightAB();
					CreateHitArea(ref har, Track.AB, p_isRight,
								ref list_Position, ref list_Color, ref list_Triangle, ref list_UV,
								colorHit, p_isCurb
								);
				}
			}
			
			// List -> Array
			if((list_Position.Count > 0)&&(list_Color.Count > 0)&&(list_Triangle.Count > 0))
			{
				Vector3[]	arr_vertices	= new Vector3[list_Position.Count];
				Color[]		arr_colors		= new Color[list_Color.Count];
				int[]		arr_indices		= new int[list_Triangle.Count];
				Vector2[]	arr_uv			= new Vector2[list_UV.Count];
			
				list_Position.CopyTo(arr_vertices);
				list_Color.CopyTo(arr_colors);
				list_Triangle.CopyTo(arr_indices);
				list_UV.CopyTo(arr_uv);
				
				mesh.vertices = arr_vertices;
				mesh.colors = arr_colors;
				mesh.SetTriangles(arr_indices,0);
				mesh.uv = arr_uv;
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
				mesh.Optimize();
			}
		}
		
		public int[] GetItemKeys()
		{
			return lhState.getItemKeys();
		}
		public int[] GetCurbKeys()
		{
			return lhState.getCurbKeys();
		}
		public DecoObj GetItem(int key)
		{
			return lhState.GetItem(key);
		}
		public void ItemActive(int p_key)
		{
			lhState.ItemActive(p_key);
		}
		public void ItemDeactive(int p_key)
		{
			lhState.ItemDeactive(p_key);
		}
		
		public DecoObj? GetDecoObj(int p_key)
		{	return lhState.GetDecoObj(p_key); }
		
		#endregion
		
		/// <summary>
		/// Reads numCP − 1 segments and throws when that exceeds MaxSegmentNum. Each record has a
		/// type byte (1 for a curve), then end x, end y and end angle, then a tight byte when the
		/// format has one. Only these fields are filled here; ids, the other begin poses and the
		/// two maps are not set.
		/// </summary>
		public void LoadRawCP(ref FileStream fs, ref EndianBinReader br, int numCP, uint formatVersion)
		{
			if(numCP - 1 > MaxSegmentNum)
			{
				throw new InvalidDataException("Segment count " + (numCP - 1) + " exceeds the maximum of " + MaxSegmentNum + ".");
			}
			m_num = numCP - 1;
			
			for(int i = 0;i < m_num;i++)
			{
				m_p[i] = new Segment();
				if(br.ReadByte() == 1)
				{
					m_p[i].type = Segment.SegmentType.CURVE;
					m_p[i].endPos.x = br.ReadDouble();
					m_p[i].endPos.y = br.ReadDouble();
					m_p[i].endAngle = br.ReadDouble();
					if(formatVersion >= RawData.VERSION_TIGHT)
					{	m_p[i].isTight = (br.ReadByte() == 1);	}
				}
				else
				{
					// The first straight is stored as two records, begin pose then end pose, which
					// is why numCP counts one more than the segments. The byte skipped next is the
					// type marker that SaveRawCP writes before the end record.
					if(i == 0)
					{
						m_p[i].beginPos.x = br.ReadDouble();
						m_p[i].beginPos.y = br.ReadDouble();
						m_p[i].beginAngle = br.ReadDouble();
						br.ReadByte();
					}
					m_p[i].type = Segment.SegmentType.STRAIGHT;
					m_p[i].endPos.x = br.ReadDouble();
					m_p[i].endPos.y = br.ReadDouble();
					m_p[i].endAngle = br.ReadDouble();
					if(formatVersion >= RawData.VERSION_TIGHT)
					{	m_p[i].isTight = (br.ReadByte() == 1);	}
				}
			}
		}
		
		/// <summary>
		/// Each record is a side byte (non-zero means left), a track byte, a rail-type byte, the
		/// item length and its position, both doubles. Each one is recreated through CreateDecoObj.
		/// </summary>
		public void LoadDecoPoint(ref FileStream fs, ref EndianBinReader br, int numDecoP)
		{
			for(int i = 0;i < numDecoP; i++)
			{
				bool itemL = (br.ReadByte() != 0)? true: false;
				Track itemT = (Track)br.ReadByte();
				int itemRType = br.ReadByte();
				double itemLength = br.ReadDouble();
				double itemV = br.ReadDouble();
				CreateDecoObj(itemL, itemT, itemLength, itemV, itemRType);
			}
		}
		
		public void GetArrDecoObj(out DecoObj[] _arrDecoObj)
		{	lhState.GetArrDecoObj(out _arrDecoObj); }
		
		/// <summary>
		/// Recreates every decoration of fromPath here with the same side, track, length, position
		/// and rail type.
		/// </summary>
		public void CopyDeco(ref PathData fromPath)
		{
			DecoObj[] arrDecoObj;
			fromPath.GetArrDecoObj(out arrDecoObj);
			for(int i = 0;i < arrDecoObj.Length;i++)
			{
				CreateDecoObj(arrDecoObj[i].m_isLeft, arrDecoObj[i].m_itemTrack, arrDecoObj[i].m_itemLength, arrDecoObj[i].m_vpos, arrDecoObj[i].m_decoRailType);
			}
		}
		
		public double CoursePointLength
		{
			get
			{	return m_CoursePointLength;	}
		}
		
		/// <summary>
		/// Validates the edited segments and returns the first problem found, or EMPTY. The checks
		/// are: total length over 10000 (StaticObj.m_inputPath's fixed part plus this path's
		/// length), an arc radius below the tight or non-tight limit, a segment shorter than the
		/// minimum, and a band around each segment crossing terrain or other segments of either
		/// path.
		/// </summary>
		public NoticeMessage.NoticeType HitCheck()
		{
			// m_CoursePointLength = inputPath.GetFixedSegmentLength() + modifyPath.GetModifiedSegmentLength()
			m_CoursePointLength = StaticObj.m_inputPath.GetFixedSegmentLength() + GetModifiedSegmentLength();
			
			if(m_CoursePointLength > 10000.0)
			{	return NoticeMessage.NoticeType.COURSE_LENGTH; }
			
			double nonTightRadius = StaticObj.HIT_TEST_CURVATURE;
			double tightRadius = StaticObj.LIMIT_CURVATURE_TIGHT;
			double minSegment = StaticObj.m_minSegmentLength;
			
			// check min segment
			for(int i = 0;i < m_num;i++)
			{
				// The same tight or non-tight value is the minimum radius here and the half-width
				// of the test band below.
				bool cp = (m_p[i].type == Segment.SegmentType.CURVE);
				double radius = m_p[i].isTight ? tightRadius : nonTightRadius;
				
				if(cp)
				{
					if(m_cpMap.ContainsKey(m_p[i].id))
					{
						// not special check straight
						if(m_cpMap[m_p[i].id].isStraight)
						{
							cp = false;
						}
						else
						{
							// min radius and segment
							double segLen = 0.0;
							for(int j = 0;j < 2;j++)
							{
								ArcPath arc = (j == 0)? m_cpMap[m_p[i].id].m_arc_1st: m_cpMap[m_p[i].id].m_arc_2nd;
								if(arc.GetRadius() < radius)
								{
									return NoticeMessage.NoticeType.CORNER_R;
								}
								segLen += arc.length();
							}
							// Both arcs together must reach the minimum segment length.
							if(segLen < minSegment)
							{
								return NoticeMessage.NoticeType.SEGMENT_LENGTH;
							}
						}
					}
				}
				
				// check segment
				if(!cp)
				{
					Segment seg = m_p[i];
					double length = seg.beginPos.distance(seg.endPos);
					if(length < minSegment)
					{
						return NoticeMessage.NoticeType.SEGMENT_LENGTH;
					}
				}
			}
			
			// (1) check hit itself
			nonTightRadius = StaticObj.HIT_TEST_CURVATURE;
			tightRadius = StaticObj.LIMIT_CURVATURE_TIGHT;
			
			NoticeMessage.NoticeType n_type = NoticeMessage.NoticeType.EMPTY;
			for(int i = 0;i < m_num;i++)
			{	
				bool isBeginCP = (i == 0)? true: false;
				bool isEndCP = (i == m_num - 1)? true: false;
				
				bool cp = (m_p[i].type == Segment.SegmentType.CURVE);
				double radius = m_p[i].isTight ? tightRadius : nonTightRadius;
				
				if(cp)
				{
					if(m_cpMap.ContainsKey(m_p[i].id))
					{
						// not special check straight
						if(m_cpMap[m_p[i].id].isStraight)
						{
							cp = false;
						}
						else
						{
							Point p12 = new Point();
							Point p22 = new Point();
							Point p10 = new Point();
							Point p11 = new Point();
							Point p21 = new Point();
							Point p20 = new Point();
							for(int j = 0;j < 2;j++)
							{
								ArcPath arc = (j == 0)? m_cpMap[m_p[i].id].m_arc_1st: m_cpMap[m_p[i].id].m_arc_2nd;
								double len = arc.length();
								// Each arc is cut into about one piece per 40 units, at least 4.
								// Each piece forms a quad from the previous and current outer and
								// inner points.
								int diviNum = (int)(len / 40.0);
								if(diviNum < 4)
								{
									diviNum = 4;
								}
								double diffAngle = arc.diffAngle();
								double beginAngle = arc.GetBeginAngle();
								Point centerPos = arc.GetCenterPos();
								double radius2 = arc.GetRadius();
								
								for(int k = j;k <= diviNum;k++)
								{
									double currDir = beginAngle + diffAngle * k / (double)diviNum;
									Point pos0 = Point.fromPolar(radius2 + radius, currDir).add(centerPos);
									Point pos1 = Point.fromPolar(radius2 - radius, currDir).add(centerPos);
									// a11 and a21 are the outer and inner points ordered by turn
									// direction. p10, p11, p21 and p20 form the same quad for the
									// second test, so the nudges below do not disturb each other.
									Point a11 = (diffAngle > 0) ? pos0 : pos1;
									Point a21 = (diffAngle > 0) ? pos1 : pos0;
									
									p10 = p12;
									p11 = a11;
									p21 = a21;
									p20 = p22;
									
									if(k > 0)
									{
										// hit check
										bool isBegin = ((isBeginCP)&&(j == 0)&&(k == 1));
										bool isEnd = ((isEndCP)&&(j == 1)&&(k == diviNum));
										// At the very start or end of the whole course, the quad
										// is shortened by 0.1 along its edges, so that touching
										// the neighbouring course end does not count as a
										// crossing.
										if(isBegin || isEnd)
										{
											Point add = a11.subtract(p12).normalize().scale(0.1);
											Point add2 = a21.subtract(p22).normalize().scale(0.1);
											if(isBegin)
											{
												p12 = p12.add(add);
												p22 = p22.add(add2);
											}
											if(isEnd)
											{
												a11 = a11.subtract(add);
												a21 = a21.subtract(add2);
											}
										}
											
										n_type = StaticObj.m_inputPath.HitCheck(ref p12, ref a11, ref a21, ref p22, isBegin, isEnd);
										if(n_type != NoticeMessage.NoticeType.EMPTY)
										{
											return n_type;
										}
										
										// hit check(vs modifyPath)
										isBegin = ((j == 0)&&(k == 1));
										// Against StaticObj.m_modifyPath the nudge applies at
										// every segment start and end, and the segment index is
										// passed along.
										isEnd = ((j == 1)&&(k == diviNum));
										if(isBegin || isEnd)
										{
											Point add = p11.subtract(p10).normalize().scale(0.1);
											Point add2 = p21.subtract(p20).normalize().scale(0.1);
											if(isBegin)
											{
												p10 = p10.add(add);
												p20 = p20.add(add2);
											}
											if(isEnd)
											{
												p11 = p11.subtract(add);
												p21 = p21.subtract(add2);
											}
										}
										n_type = StaticObj.m_modifyPath.HitCheck(ref p10, ref p11, ref p21, ref p20, isBegin, isEnd, i);
										if(n_type != NoticeMessage.NoticeType.EMPTY)
										{
											return n_type;
										}
									}
									
									// The current points become the previous ones for the next
									// piece.
									p12 = a11;
									p22 = a21;
								}
							}
						}
					}
				}
				
				// check segment
				if(!cp)
				{
					Segment seg = m_p[i];
					double currDir = seg.beginAngle - 1.5707963267948965579989817342720925807952880859375;
					Point offset = Point.fromPolar(radius, currDir);
					
					// A straight's band uses the same half-width, and its ends are pulled in by
					// 0.1 when they are the course ends; for StaticObj.m_modifyPath both ends are
					// pulled in.
					Point add = seg.endPos.subtract(seg.beginPos).normalize().scale(0.1);
					Point p00 = (isBeginCP)? seg.beginPos.add(add): seg.beginPos;
					Point p01 = (isEndCP)? seg.endPos.subtract(add): seg.endPos;
					
					Point p10 = p00.add(offset);
					Point p11 = p01.add(offset);
					Point p20 = p01.subtract(offset);
					Point p21 = p00.subtract(offset);
					
					n_type = StaticObj.m_inputPath.HitCheck(ref p10, ref p11, ref p20, ref p21, isBeginCP, isEndCP);
					if(n_type != NoticeMessage.NoticeType.EMPTY)
					{
						return n_type;
					}
					
					// hit check(vs modifyPath)
					p00 = seg.beginPos.add(add);
					p01 = seg.endPos.subtract(add);
					p10 = p00.add(offset);
					p11 = p01.add(offset);
					p20 = p01.subtract(offset);
					p21 = p00.subtract(offset);
					
					n_type = StaticObj.m_modifyPath.HitCheck(ref p10, ref p11, ref p20, ref p21, true, true, i);
					if(n_type != NoticeMessage.NoticeType.EMPTY)
					{
						return n_type;
					}
				}
			}
			
			return NoticeMessage.NoticeType.EMPTY;
		}
		
		// Line to Point
		private NoticeMessage.NoticeType HitCheck(ref Point p10, ref Point p11, ref Point p20, ref Point p21,
			bool isBegin, bool isEnd, int p_cpIdx = -1)
		{
			// Tests the quad's long edges p10→p11 and p20→p21, plus the start cap p21→p10 when
			// isBegin and the end cap p11→p20 when isEnd. They are tested against the terrain
			// bounds and the hit edges (HIT_GROUND), then against this path's own segment bands
			// (HIT_WALL).
			NoticeMessage.NoticeType n_type = NoticeMessage.NoticeType.HIT_GROUND;
			
			// Terrain bounds in x and z. Only the two long edges are tested against its four
			// sides.
			double wx = StaticObj.m_scenery.Terrain.aabb_min[0];
			double ex = StaticObj.m_scenery.Terrain.aabb_max[0];
			double nz = StaticObj.m_scenery.Terrain.aabb_min[1];
			double sz = StaticObj.m_scenery.Terrain.aabb_max[1];
			
			bool isHit = false;
			
			Point lineBegin = new Point(wx, nz);
			Point lineEnd = new Point(ex, nz);
			
			Point lineBegin2 = new Point();
			Point lineEnd2 = new Point();
			
			// p0Pos, p1Pos, p2Pos, p3Pos
			isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			
			lineBegin.x = ex;
			lineBegin.y = nz;
			lineEnd.x = ex;
			lineEnd.y = sz;
			
			// p0Pos, p1Pos, p2Pos, p3Pos
			isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			
			lineBegin.x = ex;
			lineBegin.y = sz;
			lineEnd.x = wx;
			lineEnd.y = sz;
			
			// p0Pos, p1Pos, p2Pos, p3Pos
			isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			
			lineBegin.x = wx;
			lineBegin.y = sz;
			lineEnd.x = wx;
			lineEnd.y = nz;
			
			// p0Pos, p1Pos, p2Pos, p3Pos
			isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
			if(isHit){ return n_type; }
			
			// Each hit edge joins two terrain vertices, read in x and z.
			foreach(int[] hitEdge in StaticObj.m_hitEdge.Values)
			{
				int vertex1 = hitEdge[0];
				int vertex2 = hitEdge[1];
				lineBegin.x = StaticObj.m_scenery.TerrainAttr.Vertex.data[vertex1][0];
				lineBegin.y = StaticObj.m_scenery.TerrainAttr.Vertex.data[vertex1][2];
				
				lineEnd.x = StaticObj.m_scenery.TerrainAttr.Vertex.data[vertex2][0];
				lineEnd.y = StaticObj.m_scenery.TerrainAttr.Vertex.data[vertex2][2];
				
				isHit = false;
				
				// Begin-Begin and End-End
				if(isBegin)
				{
					isHit = HitLine(ref p21, ref p10, ref lineBegin, ref lineEnd);
					if(isHit){ return n_type; }
				}
				isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
				if(isHit){ return n_type; }
				isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
				if(isHit){ return n_type; }
				// Begin-End and End-Begin
				if(isEnd)
				{
					isHit = HitLine(ref p11, ref p20, ref lineBegin, ref lineEnd);
					if(isHit){ return n_type; }
				}
			}
			
			// hit check to segment
			n_type = NoticeMessage.NoticeType.HIT_WALL;
			
			double nontightWidth = StaticObj.HIT_TEST_CURVATURE;
			double tightWidth = StaticObj.LIMIT_CURVATURE_TIGHT;
			double track2 = StaticObj.TrackWidth_AB * 0.5;
			
			for(int i = 0;i < m_num;i++)
			{
				bool isIgnore = false;
				
				// Segments to skip: the caller's own index when given, else every index in
				// StaticObj.m_idList.
				if(p_cpIdx < 0)
				{
					if(StaticObj.m_idList != null)
					{
						for(int j = 0;j < StaticObj.m_idList.Count;j++)
						{
							if(StaticObj.m_idList[j] == i)
							{
								isIgnore = true;
								break;
							}
						}
					}
				}
				else
				{
					isIgnore = (i == p_cpIdx);
				}
				
				if(isIgnore)
				{
					continue;
				}
				
				bool cp = (m_p[i].type == Segment.SegmentType.CURVE);
				double width = m_p[i].isTight ? tightWidth : nontightWidth;
				
				if(cp)
				{
					if(m_cpMap.ContainsKey(m_p[i].id))
					{
						if(m_cpMap[m_p[i].id].isStraight)
						{
							cp = false;
						}
						else
						{
							for(int j = 0;j < 2;j++)
							{
								ArcPath arc = (j == 0)? m_cpMap[m_p[i].id].m_arc_1st: m_cpMap[m_p[i].id].m_arc_2nd;
								double len = arc.length();
								int diviNum = (int)(len / 40.0);
								if(diviNum < 4)
								{
									diviNum = 4;
								}
								double diffAngle = arc.diffAngle();
								double beginAngle = arc.GetBeginAngle();
								Point centerPos = arc.GetCenterPos();
								double radius = arc.GetRadius();
								
								for(int k = j;k <= diviNum;k++)
								{
									double currDir = beginAngle + diffAngle * k / (double)diviNum;
									Point pos0 = Point.fromPolar(radius + width, currDir).add(centerPos);
									Point pos1 = Point.fromPolar(radius - width, currDir).add(centerPos);
									// Outer and inner side lines of each arc piece. lineBegin and
									// lineEnd2 hold the previous piece's points, so tests start at
									// k > 0.
									lineEnd = (diffAngle > 0) ? pos0 : pos1;
									lineBegin2 = (diffAngle > 0) ? pos1 : pos0;
									
									if(k > 0)
									{
										isHit = false;
										if(isBegin)
										{
											isHit = HitLine(ref p21, ref p10, ref lineBegin, ref lineEnd);
											if(isHit){ return n_type; }
											isHit = HitLine(ref p21, ref p10, ref lineBegin2, ref lineEnd2);
											if(isHit){ return n_type; }
										}
										isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
										if(isHit){ return n_type; }
										isHit = HitLine(ref p10, ref p11, ref lineBegin2, ref lineEnd2);
										if(isHit){ return n_type; }
										isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
										if(isHit){ return n_type; }
										isHit = HitLine(ref p20, ref p21, ref lineBegin2, ref lineEnd2);
										if(isHit){ return n_type; }
										
										if(isEnd)
										{
											isHit = HitLine(ref p11, ref p20, ref lineBegin, ref lineEnd);
											if(isHit){ return n_type; }
											isHit = HitLine(ref p11, ref p20, ref lineBegin2, ref lineEnd2);
											if(isHit){ return n_type; }
										}
									}
									
									lineBegin = lineEnd;
									lineEnd2 = lineBegin2;
								}
							}
						}
					}
				}
				
				// check segment
				if(!cp)
				{
					Segment seg = m_p[i];
					double currDir = seg.beginAngle - 1.5707963267948965579989817342720925807952880859375;
					// Segment 0 uses half the track width. It is also tested across its start,
					// from lineBegin to lineEnd2.
					Point offset = (i == 0)? Point.fromPolar(track2, currDir): Point.fromPolar(width, currDir);
					lineBegin = seg.beginPos.add(offset);
					lineEnd = seg.endPos.add(offset);
					lineBegin2 = seg.endPos.subtract(offset);
					lineEnd2 = seg.beginPos.subtract(offset);
					
					isHit = false;
					// begin segment
					if(isBegin)
					{
						isHit = HitLine(ref p21, ref p10, ref lineBegin, ref lineEnd);
						if(isHit){ return n_type; }
						isHit = HitLine(ref p21, ref p10, ref lineBegin2, ref lineEnd2);
						if(isHit){ return n_type; }
					}
					isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd);
					if(isHit){ return n_type; }
					isHit = HitLine(ref p10, ref p11, ref lineBegin2, ref lineEnd2);
					if(isHit){ return n_type; }
					isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd);
					if(isHit){ return n_type; }
					isHit = HitLine(ref p20, ref p21, ref lineBegin2, ref lineEnd2);
					if(isHit){ return n_type; }
					if(i == 0)
					{
						isHit = HitLine(ref p10, ref p11, ref lineBegin, ref lineEnd2);
						if(isHit){ return n_type; }
						isHit = HitLine(ref p20, ref p21, ref lineBegin, ref lineEnd2);
						if(isHit){ return n_type; }
					}
					// end segment
					if(isEnd)
					{
						isHit = HitLine(ref p11, ref p20, ref lineBegin, ref lineEnd);
						if(isHit){ return n_type; }
						isHit = HitLine(ref p11, ref p20, ref lineBegin2, ref lineEnd2);
						if(isHit){ return n_type; }
					}
				}
			}
			
			return NoticeMessage.NoticeType.EMPTY;
		}
		
		/// <summary>
		/// Proper crossing test of pq with rs, built from signed areas. Touching or collinear
		/// segments do not count. The fourth area follows from the other three, so it needs no
		/// call. Example: p(0,0), q(2,0), r(1,−1), s(1,1) give areas 2 and −2 on pq and 2 and −2 on
		/// rs, so they cross.
		/// </summary>
		private bool HitLine(ref Point p, ref Point q, ref Point r, ref Point s)
		{
			double po = Signed2DTriArea(ref p, ref q, ref s);
			double pr = Signed2DTriArea(ref p, ref q, ref r);
			if(po * pr < 0)
			{
				double ro = Signed2DTriArea(ref r, ref s, ref p);
				double rq = ro + pr - po;
				if(ro * rq < 0)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Twice the signed area of triangle abc; the sign gives the side of c relative to ab.
		/// </summary>
		private double Signed2DTriArea(ref Point a, ref Point b, ref Point c)
		{
			return (a.x - c.x) * (b.y - c.y) - (a.y - c.y) * (b.x - c.x);
		}
		
		#region CheckItemHitArea
		/// <summary>
		/// Length of all segments except those whose index is in StaticObj.m_idList.
		/// </summary>
		private double GetFixedSegmentLength()
		{
			double courseLength = 0.0;
			for(int i = 0;i < m_num;i++)
			{
				bool isIgnoreSegment = false;	// ignore itemRail start or end Point
				if(StaticObj.m_idList != null)
				{
					for(int j = 0;j < StaticObj.m_idList.Count;j++)
					{
						if(StaticObj.m_idList[j] == i)
						{
							isIgnoreSegment = true;
							break;
						}
					}
				}
				
				if(isIgnoreSegment)
				{
					continue;
				}
				
				courseLength += m_p[i].length1 + m_p[i].length2;
			}
			
			return courseLength;
		}
		
		/// <summary>
		/// Length of all segments.
		/// </summary>
		private double GetModifiedSegmentLength()
		{
			double courseLength = 0.0;
			for(int i = 0;i < m_num;i++)
			{
				courseLength += m_p[i].length1 + m_p[i].length2;
			}
			
			return courseLength;
		}
		#endregion
		
		/// <summary>
		/// Writes the layout that LoadRawCP reads and returns the record count. That count is one
		/// more than the segments when segment 0 is a straight, because a straight first segment
		/// also writes its begin pose, type 0, with no tight byte.
		/// </summary>
		public uint SaveRawCP(ref FileStream fs, ref EndianBinWriter bw)
		{
			uint numCPoinit = 0;
			for(int i = 0;i < m_num;i++)
			{
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					bw.Write((byte)1);
					bw.Write(m_p[i].endPos.x);
					bw.Write(m_p[i].endPos.y);
					bw.Write(m_p[i].endAngle);
					bw.Write((byte)((m_p[i].isTight) ? 1 : 0));
					numCPoinit++;
				}
				else
				{
					if(i == 0)
					{
						bw.Write((byte)0);
						bw.Write(m_p[i].beginPos.x);
						bw.Write(m_p[i].beginPos.y);
						bw.Write(m_p[i].beginAngle);
						numCPoinit++;
					}
					bw.Write((byte)0);
					bw.Write(m_p[i].endPos.x);
					bw.Write(m_p[i].endPos.y);
					bw.Write(m_p[i].endAngle);
					bw.Write((byte)((m_p[i].isTight) ? 1 : 0));
					numCPoinit++;
				}
			}
			
			return numCPoinit;
		}
		
		public uint SaveDecoPoint(ref FileStream fs, ref EndianBinWriter bw)
		{
			return lhState.SaveDecoPoint(ref fs, ref bw);
		}
		
		/// <summary>
		/// Straight-line gap from the course end back to its start.
		/// </summary>
		public double GetLengthGoalToStart()
		{
			if(m_num < 1)
			{
				return 0.0;
			}
			return m_p[m_num - 1].endPos.distance(m_p[0].beginPos);
		}
		
		/// <summary>
		/// Writes one record per point: a uint route word, then x, y and centre x and z as floats.
		/// Straights write 0 and arcs write 1 or 2 by arc order, with the top bit set when
		/// clockwise. Curves flagged straight and arcs with a radius over 50000 write 3 with a zero
		/// centre. Returns the record count.
		/// </summary>
		public uint SaveCP(ref MemoryStream restXmlBody, ref EndianBinWriter bw)
		{
			uint cpCnt = 0;
			for(int i = 0;i < m_num;i++)
			{
				int id = m_p[i].id;
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					if(m_cpMap.ContainsKey(id))
					{
						if(m_cpMap[id].isStraight)
						{
							uint route = 0x00000003;
							bw.Write(route);
							bw.Write((float)m_p[i].endPos.x);
							bw.Write((float)m_p[i].endPos.y);
							bw.Write(0.0f);	// centerX
							bw.Write(0.0f);	// centerZ
							cpCnt++;
						}
						else
						{
							double r1 = m_cpMap[id].m_arc_1st.GetRadius();
							if(r1 > 50000.0)
							{
								uint route = 0x00000003;
								bw.Write(route);
								Point a1 = m_cpMap[id].m_arc_1st.GetEndPos();
								bw.Write((float)a1.x);
								bw.Write((float)a1.y);
								bw.Write(0.0f);	// centerX
								bw.Write(0.0f);	// centerZ
							}
							else
							{
								uint route = 0x00000001;
								route |= (uint)((m_cpMap[id].m_arc_1st.IsClockwise())? 0x80000000: 0);
								bw.Write(route);
								
								Point a1 = m_cpMap[id].m_arc_1st.GetEndPos();
								Point ac1 = m_cpMap[id].m_arc_1st.GetCenterPos();
								bw.Write((float)a1.x);
								bw.Write((float)a1.y);
								bw.Write((float)ac1.x);	// centerX
								bw.Write((float)ac1.y);	// centerZ
							}
							cpCnt++;
							
							double r2 = m_cpMap[id].m_arc_2nd.GetRadius();
							if(r2 > 50000.0)
							{
								uint route = 0x00000003;
								bw.Write(route);
								Point a2 = m_cpMap[id].m_arc_2nd.GetEndPos();
								bw.Write((float)a2.x);
								bw.Write((float)a2.y);
								bw.Write(0.0f);	// centerX
								bw.Write(0.0f);	// centerZ
							}
							else
							{
								uint route = 0x00000002;
								route |= (uint)((m_cpMap[id].m_arc_2nd.IsClockwise())? 0x80000000: 0);
								bw.Write(route);
								
								Point a2 = m_cpMap[id].m_arc_2nd.GetEndPos();
								Point ac2 = m_cpMap[id].m_arc_2nd.GetCenterPos();
								bw.Write((float)a2.x);
								bw.Write((float)a2.y);
								bw.Write((float)ac2.x);	// centerX
								bw.Write((float)ac2.y);	// centerZ
							}
							cpCnt++;
						}
					}
				}
				else
				{
					uint route = 0x00000000;
					if(i == 0)
					{
						route = 0x00000000;
						
						double beginX;
						double beginY;
						if(!StaticObj.m_isLoop)
						{
							// In one-way mode the start point is moved forward along the first
							// straight by m_oneWayDummyLength.
							Point target = m_p[i].endPos.subtract(m_p[i].beginPos).normalize();
							target = target.scale(StaticObj.m_oneWayDummyLength);
							beginX = m_p[i].beginPos.x + target.x;
							beginY = m_p[i].beginPos.y + target.y;
						}
						else
						{
							beginX = m_p[i].beginPos.x;
							beginY = m_p[i].beginPos.y;
						}
						bw.Write(route);
						bw.Write((float)beginX);
						bw.Write((float)beginY);
						bw.Write(0.0f);
						bw.Write(0.0f);
						cpCnt++;
					}
					
					route = 0x00000000;
					bw.Write(route);
					bw.Write((float)m_p[i].endPos.x);
					bw.Write((float)m_p[i].endPos.y);
					bw.Write(0.0f);
					bw.Write(0.0f);
					cpCnt++;
				}
			}

			return cpCnt;
		}

		/// <summary>
		/// Writes per section (head excluded): bank, both shifts, sample count, the index of the
		/// section's first height sample, the profile start and the profile length. Positions are
		/// relative to the one-way start. Returns the section count.
		/// </summary>
		public uint SaveBank(ref MemoryStream restXmlBody, ref EndianBinWriter bw)
		{
			int vcnt = 0;
			
			double beginLength;
			if(StaticObj.m_isLoop)
			{
				beginLength = 0;
			}
			else
			{
				beginLength = GetVposIncludeHeight(StaticObj.m_oneWayDummyLength);
			}
			
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				if(!StaticObj.m_isLoop)
				{
					if(i == 0)
					{
						// In one-way mode the first section drops the samples that fall in the
						// dummy length. Example: 20 samples, dummy 100 and home straight 400 drop
						// 5, leaving 15; the start is written as 0 and the length is shortened.
						double sec1 = m_BankHeightList[i].m_divNum;
						sec1 *= StaticObj.m_oneWayDummyLength;
						sec1 /= StaticObj.m_homeStraightLength;
						
						int section = m_BankHeightList[i].m_divNum - (int)sec1;
						if(section < 1)
						{
							section = 1;
						}
						bw.Write((float)(m_BankHeightList[i].m_bank));
						bw.Write((float)(m_BankHeightList[i].m_shiftPrev));
						bw.Write((float)(m_BankHeightList[i].m_shiftNext));
						bw.Write((uint)(section));
						bw.Write(vcnt);
						bw.Write(0.0f);
						bw.Write((float)(m_BankHeightList[i].m_vlen - beginLength));
						
						vcnt += section;
					}
					else
					{
						bw.Write((float)(m_BankHeightList[i].m_bank));
						bw.Write((float)(m_BankHeightList[i].m_shiftPrev));
						bw.Write((float)(m_BankHeightList[i].m_shiftNext));
						bw.Write((uint)(m_BankHeightList[i].m_divNum));
						// vcnt grows by the written step count, matching SaveHeight, which writes
						// one extra sample only for the first section.
						bw.Write(vcnt);
						bw.Write((float)(m_BankHeightList[i].m_vpos - beginLength));
						bw.Write((float)(m_BankHeightList[i].m_vlen));
						
						vcnt += m_BankHeightList[i].m_divNum;
					}
				}
				else
				{
					bw.Write((float)(m_BankHeightList[i].m_bank));
					bw.Write((float)(m_BankHeightList[i].m_shiftPrev));
					bw.Write((float)(m_BankHeightList[i].m_shiftNext));
					bw.Write((uint)(m_BankHeightList[i].m_divNum));
					bw.Write(vcnt);
					bw.Write((float)(m_BankHeightList[i].m_vpos - beginLength));
					bw.Write((float)(m_BankHeightList[i].m_vlen));
					
					vcnt += m_BankHeightList[i].m_divNum;
				}
			}
			
			return (uint)(m_BankHeightList.Count - 1);
		}
		
		/// <summary>
		/// Writes all height samples as one stream and returns their count. In one-way mode the
		/// first section starts after the samples dropped by SaveBank. Example: 20 steps with 15
		/// kept start at sample 5 and write 16 values.
		/// </summary>
		public uint SaveHeight(ref MemoryStream restXmlBody, ref EndianBinWriter bw)
		{
			uint vcnt = 0;
			for(int i = 0;i < m_BankHeightList.Count - 1;i++)
			{
				if(!StaticObj.m_isLoop)
				{
					if(i == 0)
					{
						double sec1 = m_BankHeightList[i].m_divNum;
						sec1 *= StaticObj.m_oneWayDummyLength;
						sec1 /= StaticObj.m_homeStraightLength;
						
						int section = m_BankHeightList[i].m_divNum - (int)sec1;
						if(section < 1)
						{
							section = 1;
						}
						int begin = m_BankHeightList[i].m_divNum - section;
						vcnt += m_BankHeightList[i].SaveHeight(ref restXmlBody, ref bw, (i == 0), begin);
					}
					else
					{
						vcnt += m_BankHeightList[i].SaveHeight(ref restXmlBody, ref bw, (i == 0));
					}
				}
				else
				{
					vcnt += m_BankHeightList[i].SaveHeight(ref restXmlBody, ref bw, (i == 0));
				}
			}

			return vcnt;
		}
		
		/// <summary>
		/// Converts each checkpoint to a length along the height profile through
		/// StaticObj.m_inputPath, relative to the one-way start, and writes it as a float.
		/// </summary>
		public uint SaveCheckPoint(ref MemoryStream restXmlBody, ref EndianBinWriter bw)
		{
			double vposBegin;
			if(StaticObj.m_isLoop)
			{
				vposBegin = 0;
			}
			else
			{
				vposBegin = GetVposIncludeHeight(StaticObj.m_oneWayDummyLength);
			}
			
			foreach(double l_crslen in checkPointList)
			{
				float cpVal = (float)(StaticObj.m_inputPath.GetVposIncludeHeight(l_crslen) - vposBegin);
				bw.Write(cpVal);
			}
			
			return (uint)checkPointList.Count;
		}
		
		public uint SaveRoad(ref MemoryStream restXmlBody, ref EndianBinWriter bw)
		{
			return lhState.SaveRoad(ref restXmlBody, ref bw);
		}
		
		public uint SaveDecoration(ref MemoryStream restXmlBody, ref EndianBinWriter bw)
		{
			return lhState.SaveDecoration(ref restXmlBody, ref bw);
		}
		
		public Texture2D GetThumbnail()
		{
			return m_imageGenerator.GetThumbnail(m_num, m_p, m_cpMap);
		}
		
		// for CourseBuilder
		public void CreateVposList()
		{
			// Builds the five parallel length tables. Straights, including curves flagged
			// straight, add their length1 to all five. Arced curves add one entry per arc to each
			// table, with side lengths from CurveData at the rail offset and at offset zero.
			// Totals go to the matching course lengths.
			m_RvposList = new List<TrackVpos>();
			m_LvposList = new List<TrackVpos>();
			m_RvposListC = new List<TrackVpos>();
			m_LvposListC = new List<TrackVpos>();
			m_RvposList2 = new List<TrackVpos>();
			
			// Side offset: half the rail's maximum width plus track width A.
			double offset = (StaticObj.m_rail.railDetail.maxWidth * 0.5) + StaticObj.m_TrackWidth_A;
			double vpos = 0.0;
			double vpos_l = 0.0;
			double vpos_r = 0.0;
			double vposC_l = 0.0;
			double vposC_r = 0.0;
			double arcL = 0.0;
			
			for(int i = 0;i < m_num;i++)
			{
				bool isArc = false;
				if(m_p[i].type == Segment.SegmentType.CURVE)
				{
					int id = m_p[i].id;
					if(m_cpMap.ContainsKey(id))
					{
						if(!m_cpMap[id].isStraight)
						{
							isArc = true;
							arcL = m_p[i].length1;
							
							vpos += arcL;
							m_RvposList.Add( new TrackVpos(vpos, arcL, i, ArcType.ARC_1ST) );
							
							// offset
							arcL = m_cpMap[id].GetLeftLength1st(offset);
							vpos_l += arcL;
							m_LvposList.Add( new TrackVpos(vpos_l, arcL, i, ArcType.ARC_1ST) );
							
							arcL = m_cpMap[id].GetRightLength1st(offset);
							vpos_r += arcL;
							m_RvposListC.Add( new TrackVpos(vpos_r, arcL, i, ArcType.ARC_1ST) );
							
							arcL = m_cpMap[id].GetLeftLength1st(0.0);
							vposC_l += arcL;
							m_LvposListC.Add( new TrackVpos(vposC_l, arcL, i, ArcType.ARC_1ST) );
							
							arcL = m_cpMap[id].GetRightLength1st(0.0);
							vposC_r += arcL;
							m_RvposList2.Add( new TrackVpos(vposC_r, arcL, i, ArcType.ARC_1ST) );
							
							arcL = m_p[i].length2;
							
							vpos += arcL;
							m_RvposList.Add( new TrackVpos(vpos, arcL, i, ArcType.ARC_2ND) );
							
							// offset
							arcL = m_cpMap[id].GetLeftLength2nd(offset);
							vpos_l += arcL;
							m_LvposList.Add( new TrackVpos(vpos_l, arcL, i, ArcType.ARC_2ND) );
							
							arcL = m_cpMap[id].GetRightLength2nd(offset);
							vpos_r += arcL;
							m_RvposListC.Add( new TrackVpos(vpos_r, arcL, i, ArcType.ARC_2ND) );
							
							arcL = m_cpMap[id].GetLeftLength2nd(0.0);
							vposC_l += arcL;
							m_LvposListC.Add( new TrackVpos(vposC_l, arcL, i, ArcType.ARC_2ND) );
							
							arcL = m_cpMap[id].GetRightLength2nd(0.0);
							vposC_r += arcL;
							m_RvposList2.Add( new TrackVpos(vposC_r, arcL, i, ArcType.ARC_2ND) );
						}
					}
				}
				if(!isArc)
				{
					arcL = m_p[i].length1;
					
					vpos += arcL;
					vpos_l += arcL;
					vpos_r += arcL;
					vposC_l += arcL;
					vposC_r += arcL;
					
					m_RvposList.Add( new TrackVpos(vpos, arcL, i, ArcType.NOT_ARC) );
					m_LvposList.Add( new TrackVpos(vpos_l, arcL, i, ArcType.NOT_ARC) );
					m_RvposListC.Add( new TrackVpos(vpos_r, arcL, i, ArcType.NOT_ARC) );
					m_LvposListC.Add( new TrackVpos(vposC_l, arcL, i, ArcType.NOT_ARC) );
					m_RvposList2.Add( new TrackVpos(vposC_r, arcL, i, ArcType.NOT_ARC) );
				}
			}
			
			m_centerCourseLength = vpos;
			m_leftCourseLength = vpos_l;
			m_rightCourseLength = vpos_r;
			m_leftCourseLengthOld = vposC_l;
			m_rightCourseLengthOld = vposC_r;
		}
		
		/// <summary>
		/// For each area, maps both ends from the centre table to the chosen side table in
		/// proportion within the same piece; see the single-value overload. Ends beyond the course
		/// go to that side's total. Each modified copy is written back into the array.
		/// </summary>
		public void ConvertToTrackPos(ref HitArea[] hitAreaRef, bool isLeft, bool isOldVpos)
		{
			double vpos = 0.0;
			double length = 0.0;
			double vposRes = 0.0;
			double lengthRes = 0.0;
			for(int i = 0;i < hitAreaRef.Length;i++)
			{
				HitArea hear = hitAreaRef[i];
				int tc_seg = m_RvposList.BinarySearch(new TrackVpos(hear.vBegin,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				if(tc_seg < 0)
				{
					tc_seg = ~tc_seg;
				}
				
				if(tc_seg >= m_RvposList.Count)
				{
					hear.vBegin = (isLeft) ? ((isOldVpos)? m_leftCourseLengthOld: m_leftCourseLength): ((isOldVpos)? m_rightCourseLengthOld: m_rightCourseLength);
				}
				else
				{
					vpos = m_RvposList[tc_seg].vpos;
					length = m_RvposList[tc_seg].length;
					vposRes = (isLeft)? ((isOldVpos)? m_LvposListC[tc_seg].vpos: m_LvposList[tc_seg].vpos): ((isOldVpos)? m_RvposList2[tc_seg].vpos: m_RvposListC[tc_seg].vpos);
					lengthRes = (isLeft)? ((isOldVpos)?	m_LvposListC[tc_seg].length: m_LvposList[tc_seg].length): ((isOldVpos)? m_RvposList2[tc_seg].length: m_RvposListC[tc_seg].length);
					
					double max = vpos - length;
					double value = hear.vBegin - max;
					double ratio = value / length;
					
					hear.vBegin = vposRes - lengthRes + lengthRes * ratio;
				}
				
				tc_seg = m_RvposList.BinarySearch(new TrackVpos(hear.vEnd,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				if(tc_seg < 0)
				{
					tc_seg = ~tc_seg;
				}
				
				if(tc_seg >= m_RvposList.Count)
				{
					hear.vEnd = (isLeft) ? ((isOldVpos)? m_leftCourseLengthOld: m_leftCourseLength): ((isOldVpos)? m_rightCourseLengthOld: m_rightCourseLength);
				}
				else
				{
					vpos = m_RvposList[tc_seg].vpos;
					length = m_RvposList[tc_seg].length;
					vposRes = (isLeft)? ((isOldVpos)? m_LvposListC[tc_seg].vpos: m_LvposList[tc_seg].vpos):
										((isOldVpos)? m_RvposList2[tc_seg].vpos: m_RvposListC[tc_seg].vpos);
					lengthRes = (isLeft)? ((isOldVpos)? m_LvposListC[tc_seg].length: m_LvposList[tc_seg].length):
										((isOldVpos)? m_RvposList2[tc_seg].length: m_RvposListC[tc_seg].length);
					
					double max = vpos - length;
					double value = hear.vEnd - max;
					double ratio = value / length;
					
					hear.vEnd = vposRes - lengthRes + lengthRes * ratio;
				}
				
				hitAreaRef[i] = hear;
			}
		}
		
		/// <summary>
		/// Maps a centre length to a side length in proportion within the same piece. Example: a
		/// centre piece ending at 200 with length 100 and its side piece ending at 210 with length
		/// 105 map 150 to 157.5.
		/// </summary>
		public double ConvertToTrackPos(double vpos, bool isLeft, bool isOldVpos)
		{
			double res_vpos = 0.0;
			double length = 0.0;
			double vposRes = 0.0;
			double lengthRes = 0.0;
			
			int tc_seg = m_RvposList.BinarySearch(new TrackVpos(vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
			if(tc_seg < 0)
			{
				tc_seg = ~tc_seg;
			}
			
			if(tc_seg >= m_RvposList.Count)
			{
				vpos = (isLeft) ? ((isOldVpos)? m_leftCourseLengthOld: m_leftCourseLength): ((isOldVpos)? m_rightCourseLengthOld: m_rightCourseLength);
			}
			else
			{
				res_vpos = m_RvposList[tc_seg].vpos;
				length = m_RvposList[tc_seg].length;
				vposRes = (isLeft)? ((isOldVpos)? m_LvposListC[tc_seg].vpos: m_LvposList[tc_seg].vpos): ((isOldVpos)? m_RvposList2[tc_seg].vpos: m_RvposListC[tc_seg].vpos);
				lengthRes = (isLeft)? ((isOldVpos)?	m_LvposListC[tc_seg].length: m_LvposList[tc_seg].length): ((isOldVpos)? m_RvposList2[tc_seg].length: m_RvposListC[tc_seg].length);
				
				double max = res_vpos - length;
				double value = vpos - max;
				double ratio = value / length;
				
				vpos = vposRes - lengthRes + lengthRes * ratio;
			}
			
			return vpos;
		}
		
		/// <summary>
		/// Inverse of ConvertToTrackPos: looks the value up in the side table and maps it into the
		/// centre piece at the same index. In the example above, 157.5 maps back to 150. Values
		/// beyond the side table give the centre total.
		/// </summary>
		public double ConvertToCenterPos(double vpos, bool isLeft, bool isOldVpos)
		{
			int tc_seg = 0;
			if(isLeft)
			{
				if(isOldVpos)
				{
					tc_seg = m_LvposListC.BinarySearch(new TrackVpos(vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
				else
				{
					tc_seg = m_LvposList.BinarySearch(new TrackVpos(vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
			}
			else
			{
				if(isOldVpos)
				{
					tc_seg = m_RvposList2.BinarySearch(new TrackVpos(vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
				else
				{
					tc_seg = m_RvposListC.BinarySearch(new TrackVpos(vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
			}
			
			if(tc_seg < 0)
			{
				tc_seg = ~tc_seg;
			}
			
			if(tc_seg >= m_RvposList.Count)
			{
				vpos = m_centerCourseLength;
			}
			else
			{
				double vposRes;
				double lengthRes;
				if(isLeft)
				{
					if(isOldVpos)
					{
						vposRes = m_LvposListC[tc_seg].vpos;
						lengthRes = m_LvposListC[tc_seg].length;
					}
					else
					{
						vposRes = m_LvposList[tc_seg].vpos;
						lengthRes = m_LvposList[tc_seg].length;
					}
				}
				else
				{
					if(isOldVpos)
					{
						vposRes = m_RvposList2[tc_seg].vpos;
						lengthRes = m_RvposList2[tc_seg].length;
					}
					else
					{
						vposRes = m_RvposListC[tc_seg].vpos;
						lengthRes = m_RvposListC[tc_seg].length;
					}
				}
				
				double vpos0 = m_RvposList[tc_seg].vpos;
				double length0 = m_RvposList[tc_seg].length;
				
				double max = vposRes - lengthRes;
				double value = vpos - max;
				double ratio = value / lengthRes;
				
				vpos = vpos0 - length0 + length0 * ratio;
			}
			
			return vpos;
		}
		
		/// <summary>
		/// Looks for room to place an object of width p_width that spans both sides at the touch
		/// position. On each side it finds the free gap around the converted position and requires
		/// it to be wide enough and to contain the position. It then slides the position so the
		/// width fits on both sides, converting through the centre line. res_vpos is the left-side
		/// position.
		/// </summary>
		public bool GetSpaceGate(ref DecoTouchInfo _info, Track p_track, double p_width, out double res_vpos)
		{
			bool isOldVpos = false;
			bool isLeft = true;
			double decoPosX = ConvertToTrackPos(_info.CalcVPos(), isLeft, isOldVpos);
			res_vpos = decoPosX;
			double decoPosMin = decoPosX;
			
			if(p_track == Track.NULL)
			{
				return false;
			}
			
			double max = 0.0;
			double maxEnd = m_leftCourseLength;
			
			HitArea[] har;
			double vMax;
			double vMaxEnd;
			
			// check border area
			if((p_track == Track.AB)||(StaticObj.m_autoCliffTrack == 4)||((int)p_track == StaticObj.m_autoCliffTrack))
			{
				// Cliffs block when the object uses both tracks, when the auto-cliff track is 4,
				// or when it matches the requested track.
				har = lhState.getCliffLeft();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
			}
			
			// check current
			if(p_track == Track.A || p_track == Track.AB)
			{
				har = lhState.getOccupiedLeftA();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
				
				har = lhState.getItemLeftA();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
			}
			if(p_track == Track.B || p_track == Track.AB)
			{
				har = lhState.getOccupiedLeftB();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
				
				har = lhState.getItemLeftB();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
			}
			
			har = lhState.getItemLeftAB();
			GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
			if(max < vMax)
				max = vMax;
			if(maxEnd > vMaxEnd)
				maxEnd = vMaxEnd;
			
			// The gap must be at least the object's width and contain the touch position.
			if((maxEnd - max) < p_width)
			{
				return false;
			}
			
			if((decoPosMin < max)||(maxEnd < decoPosMin))
			{
				return false;
			}
			
			isLeft = false;
			decoPosX = ConvertToTrackPos(_info.CalcVPos(), isLeft, isOldVpos);
			double decoPosMinE = decoPosX;
			double min = 0.0;
			double minEnd = m_rightCourseLength;
			
			// check border area
			if((p_track == Track.AB)||(StaticObj.m_autoCliffTrack == 4)||((int)p_track == StaticObj.m_autoCliffTrack))
			{
				har = lhState.getCliffRight();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(min < vMax)
					min = vMax;
				if(minEnd > vMaxEnd)
					minEnd = vMaxEnd;
			}
			
			// check current
			if(p_track == Track.A || p_track == Track.AB)
			{
				har = lhState.getOccupiedRightA();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(min < vMax)
					min = vMax;
				if(minEnd > vMaxEnd)
					minEnd = vMaxEnd;
				
				har = lhState.getItemRightA();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(min < vMax)
					min = vMax;
				if(minEnd > vMaxEnd)
					minEnd = vMaxEnd;
			}
			if(p_track == Track.B || p_track == Track.AB)
			{
				har = lhState.getOccupiedRightB();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(min < vMax)
					min = vMax;
				if(minEnd > vMaxEnd)
					minEnd = vMaxEnd;
				
				har = lhState.getItemRightB();
				GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(min < vMax)
					min = vMax;
				if(minEnd > vMaxEnd)
					minEnd = vMaxEnd;
			}
			
			har = lhState.getItemRightAB();
			GetSpace(ref har, decoPosX, isLeft, p_width, out vMax, out vMaxEnd, isOldVpos);
			if(min < vMax)
				min = vMax;
			if(minEnd > vMaxEnd)
				minEnd = vMaxEnd;
			
			if((minEnd - min) < p_width)
			{
				return false;
			}
			
			if((decoPosMinE < min)||(minEnd < decoPosMinE))
			{
				return false;
			}
			
			//---------------------------
			// ベストポジションを探す
			//---------------------------
			double halfWidth = p_width * 0.5;
			double left = decoPosMin;
			if((left - halfWidth) < max)
			{
				left = max + halfWidth;
			}
			else if((left + halfWidth) > maxEnd)
			{
				left = maxEnd - halfWidth;
			}
			
			// Carry the left position to the right side through the centre line. If it does not
			// fit there, shift it and carry it back.
			double pos_center = ConvertToCenterPos(left, true, false);
			pos_center = ConvertToTrackPos(pos_center, false, false);
			
			if((pos_center - halfWidth) < min)
			{
				pos_center = min + halfWidth;
				
				left = ConvertToCenterPos(pos_center, false, false);
				left = ConvertToTrackPos(left, true, false);
			}
			else if((pos_center + halfWidth) > minEnd)
			{
				pos_center = minEnd - halfWidth;
				
				left = ConvertToCenterPos(pos_center, false, false);
				left = ConvertToTrackPos(left, true, false);
				
			}
			
			// The shifted left position must still fit its own gap.
			if(left - halfWidth < max)
			{
				return false;
			}
			if(left + halfWidth > maxEnd)
			{
				return false;
			}
			
			res_vpos = left;
			return true;
		}
		
		/// <summary>
		/// Single-side version. The flag _info.ࡌ selects the side. In Old (curb) mode the blockers
		/// are segment 0's length and the curb items; otherwise they are cliffs, occupied areas and
		/// items as in GetSpaceGate. Returns true with res_vpos moved so the width fits, or false
		/// when the gap is too small or misses the position.
		/// </summary>
		public bool GetSpace(ref DecoTouchInfo _info, Track p_track, double p_width, out double res_vpos, bool isOldVpos)
		{
			res_vpos = ConvertToTrackPos(_info.CalcVPos(), _info.ࡌ, isOldVpos);
			if(p_track == Track.NULL)
			{
				return false;
			}
			
			double max = 0.0;
			double maxEnd = (_info.ࡌ)? ((isOldVpos)? m_leftCourseLengthOld: m_leftCourseLength): ((isOldVpos)? m_rightCourseLengthOld: m_rightCourseLength);
			
			HitArea[] har;
			double vMax;
			double vMaxEnd;
			if(isOldVpos)
			{
				if(m_num > 0)
				{
					har = new HitArea[1];
					har[0] = new HitArea(0.0, m_p[0].length1);
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
					
					har = (_info.ࡌ)?
											lhState.getItemLeftCurb(): lhState.getItemRightCurb();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
			}
			else if(_info.ࡌ)
			{
				if((p_track == Track.AB)||(StaticObj.m_autoCliffTrack == 4)||((int)p_track == StaticObj.m_autoCliffTrack))
				{
					har = lhState.getCliffLeft();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
				if(p_track == Track.A || p_track == Track.AB)
				{
					har = lhState.getOccupiedLeftA();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
					har = lhState.getItemLeftA();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
				if(p_track == Track.B || p_track == Track.AB)
				{
					har = lhState.getOccupiedLeftB();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
					har = lhState.getItemLeftB();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
				har = lhState.getItemLeftAB();
				GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
			}
			else
			{
				if((p_track == Track.AB)||(StaticObj.m_autoCliffTrack == 4)||((int)p_track == StaticObj.m_autoCliffTrack))
				{
					har = lhState.getCliffRight();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
				if(p_track == Track.A || p_track == Track.AB)
				{
					har = lhState.getOccupiedRightA();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
					har = lhState.getItemRightA();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
				if(p_track == Track.B || p_track == Track.AB)
				{
					har = lhState.getOccupiedRightB();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
					har = lhState.getItemRightB();
					GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
					if(max < vMax)
						max = vMax;
					if(maxEnd > vMaxEnd)
						maxEnd = vMaxEnd;
				}
				har = lhState.getItemRightAB();
				GetSpace(ref har, res_vpos, _info.ࡌ, p_width, out vMax, out vMaxEnd, isOldVpos);
				if(max < vMax)
					max = vMax;
				if(maxEnd > vMaxEnd)
					maxEnd = vMaxEnd;
			}
			
			if((maxEnd - max >= p_width)&&((max <= res_vpos && res_vpos <= maxEnd)))
			{
				/* modify area pos */
				if(res_vpos - p_width*0.5 < max)
				{
					// Slide the position so the whole width fits inside the gap.
					res_vpos = max + p_width*0.5;
				}
				else if(res_vpos + p_width*0.5 > maxEnd)
				{
					res_vpos = maxEnd - p_width*0.5;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Finds the free gap around p_vpos in an ordered area array. max is the end of the area
		/// before the search point and maxEnd the start of the area after it. Example: if the
		/// search lands between areas 10..20 and 50..60, the gap is 20..50. A null or empty array
		/// leaves the whole side free.
		/// </summary>
		private void GetSpace(ref HitArea[] hitAreaRef, double p_vpos, bool isLeft, double p_width, out double max, out double maxEnd, bool isOldVpos)
		{
			max = 0.0;
			maxEnd = (isLeft)? ((isOldVpos)? m_leftCourseLengthOld: m_leftCourseLength): ((isOldVpos)? m_rightCourseLengthOld: m_rightCourseLength);
			
			if(hitAreaRef == null)
			{
				return;
			}
			
			if(hitAreaRef.Length <= 0)
			{
				return;
			}

			int find_id = Array.BinarySearch(hitAreaRef, new HitArea(p_vpos,p_vpos), HitArea.Comparer);
			if(find_id < 0)
			{
				find_id = ~find_id;
			}
			
			if(find_id >= 1)
			{
				max = hitAreaRef[find_id - 1].vEnd;
			}
			
			if(find_id < hitAreaRef.Length)
			{
				maxEnd = hitAreaRef[find_id].vBegin;
			}
		}
		
		/// <summary>
		/// Map point on the chosen side table and track at p_vpos. The fraction within the piece is
		/// clamped to 0..1, and positions beyond the last piece use it. Sets MapRotation as a side
		/// effect, and returns the origin when a curve has no data.
		/// </summary>
		public Point GetMapPosOnTrack(bool isLeft, Track p_track, double p_vpos, bool isOldVpos, bool isDebugMode = false)
		{
			
			int trackIdx = 0;
			
			if(isLeft)
			{
				if(isOldVpos)
				{
					trackIdx = m_LvposListC.BinarySearch(new TrackVpos(p_vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
				else
				{
					trackIdx = m_LvposList.BinarySearch(new TrackVpos(p_vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
			}
			else
			{
				if(isOldVpos)
				{
					trackIdx = m_RvposList2.BinarySearch(new TrackVpos(p_vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
				else
				{
					trackIdx = m_RvposListC.BinarySearch(new TrackVpos(p_vpos,0.0,0,ArcType.NOT_ARC), TrackVpos.Comparer);
				}
			}
			
			if(trackIdx < 0)
			{	trackIdx = ~trackIdx;	}
			if(trackIdx >= m_RvposList.Count)
			{	trackIdx = m_RvposList.Count - 1;	}
			
			TrackVpos p = (isLeft) ? ((isOldVpos)? m_LvposListC[trackIdx]: m_LvposList[trackIdx])
					: ((isOldVpos)? m_RvposList2[trackIdx]: m_RvposListC[trackIdx]);
			
			double ratio = (p_vpos - (p.vpos - p.length)) / p.length;
			
			if(ratio < 0.0)
			{
				ratio = 0.0;
			}
			else if(ratio > 1.0)
			{
				ratio = 1.0;
			}
			
			if(p.arcType == ArcType.ARC_1ST)
			{
				int segId = m_p[p.segment].id;
				if(m_cpMap.ContainsKey(segId))
				{
					return GetMapPosOnArc(ref m_cpMap[segId].m_arc_1st, ratio, isLeft, p_track, isDebugMode);
				}
			}
			else if(p.arcType == ArcType.ARC_2ND)
			{
				int segId = m_p[p.segment].id;
				if(m_cpMap.ContainsKey(segId))
				{
					return GetMapPosOnArc(ref m_cpMap[segId].m_arc_2nd, ratio, isLeft, p_track, isDebugMode);
				}
			}
			else
			{
				return GetMapPosOnLine(ref m_p[p.segment], ratio, isLeft, p_track, isDebugMode);
			}
			
			return new Point(0.0, 0.0);
		}
		
		/// <summary>
		/// Radius offset per track: 16.5 for B, 5.5 for A and CURB, 11 for AB, 0 otherwise. With
		/// isRotationOnly it is at least GetMapLength(0.04). The offset goes outward on the left of
		/// positive arcs and inward otherwise, clamped at zero. The rotation is the tangent at that
		/// angle.
		/// </summary>
		private Point GetMapPosOnArc(ref ArcPath p_arc, double target, bool isLeft, Track p_track, bool isRotationOnly)
		{
			double radiusPlus;
			
			if(p_track == Track.B)
			{
				radiusPlus = 16.5;	// (10 / 2) + (12 / 2) - 0.5 = 16.5
			}
			else if(p_track == Track.A)
			{
				radiusPlus = 5.5;
			}
			else if(p_track == Track.AB)
			{
				radiusPlus = 11.0;	// AB
			}
			else if(p_track == Track.CURB)
			{
				radiusPlus = 5.5;
			}
			else
			{
				radiusPlus = 0.0;
			}
			if(isRotationOnly)
			{
				double test = MapVector2.GetMapLength(0.04);
				if(radiusPlus < test)
				{
					radiusPlus = test;
				}
			}
			
			double radius = p_arc.GetRadius();
			double beginDir = p_arc.GetBeginAngle();
			double diffAngle = p_arc.diffAngle();
			Point centerPos = p_arc.GetCenterPos();
			
			double targetLength = 0;
			
			if(isLeft)
			{
				if(diffAngle > 0.0)
				{
					targetLength = radius + radiusPlus;
				}
				else
				{
					targetLength = radius - radiusPlus;
				}
			}
			else
			{
				if(diffAngle > 0.0)
				{
					targetLength = radius - radiusPlus;
				}
				else
				{
					targetLength = radius + radiusPlus;
				}
			}
			
			if(targetLength < 0.0)
			{
				targetLength = 0.0;
			}
			
			double targetDir = beginDir + diffAngle * target;
			Point pos0 = Point.fromPolar(targetLength, targetDir).add(centerPos);
			
			m_mapRotation = ((diffAngle > 0)? (targetDir + 1.5707963267948965579989817342720925807952880859375): (targetDir - 1.5707963267948965579989817342720925807952880859375));
			
			return pos0;
		}
		
		/// <summary>
		/// Same offsets on a straight, toward the begin angle minus a quarter turn for the left
		/// side. The rotation is the begin angle.
		/// </summary>
		private Point GetMapPosOnLine(ref Segment seg, double target, bool isLeft, Track p_track, bool isRotationOnly)
		{
			double aplus;
			if(p_track == Track.B)
			{
				aplus = 16.5;	// (10 / 2) + (12 / 2) - 0.5 = 16.5
			}
			else if(p_track == Track.A)
			{
				aplus = 5.5;
			}
			else if(p_track == Track.AB)
			{
				aplus = 11.0;	// AB
			}
			else if(p_track == Track.CURB)
			{
				aplus = 5.5;
			}
			else
			{
				aplus = 0.0;
			}
			if(isRotationOnly)
			{
				double test = MapVector2.GetMapLength(0.04);
				if(aplus < test)
				{
					aplus = test;
				}
			}
			
			double currDir = (isLeft)? seg.beginAngle - 1.5707963267948965579989817342720925807952880859375: seg.beginAngle + 1.5707963267948965579989817342720925807952880859375;
			Point offset = Point.fromPolar(aplus, currDir);
			
			Point vec = seg.endPos.subtract(seg.beginPos);
			Point pos0 = vec.scale(target).add(seg.beginPos).add(offset);
			
			m_mapRotation = seg.beginAngle;
			
			return pos0;
		}
		
		/// <summary>
		/// True when the item's span, its position ± half its length, overlaps a cliff on its side
		/// or an occupied area of its track on that side. Overlap is strict, so areas that only
		/// touch do not count.
		/// </summary>
		public bool IsHit(ref DecoObj _info)
		{
			double posAstart = _info.m_vpos - (_info.m_itemLength * 0.5);
			double posAend = _info.m_vpos + (_info.m_itemLength * 0.5);
			HitArea[] har;
			
			if(_info.m_isLeft)
			{
				har = lhState.getCliffLeft();
				
				for(int cleft = 0;cleft < har.Length;cleft++)
				{
					if((har[cleft].vBegin < posAend)
						&&(posAstart < har[cleft].vEnd))
					{
						return true;
					}
				}
				
				if((_info.m_itemTrack == Track.A)||(_info.m_itemTrack == Track.AB))
				{
					har = lhState.getOccupiedLeftA();
					
					for(int occLA = 0;occLA < har.Length; occLA++)
					{
						if((har[occLA].vBegin < posAend)
							&&(posAstart < har[occLA].vEnd))
						{
							return true;
						}
					}
				}
				if((_info.m_itemTrack == Track.B)||(_info.m_itemTrack == Track.AB))
				{
					har = lhState.getOccupiedLeftB();
					
					for(int occLB = 0;occLB < har.Length; occLB++)
					{
						if((har[occLB].vBegin < posAend)
							&&(posAstart < har[occLB].vEnd))
						{
							return true;
						}
					}
				}
			}
			else
			{
				har = lhState.getCliffRight();
				
				for(int croA = 0;croA < har.Length;croA++)
				{
					if((har[croA].vBegin < posAend)
						&&(posAstart < har[croA].vEnd))
					{
						return true;
					}
				}
				
				if((_info.m_itemTrack == Track.A)||(_info.m_itemTrack == Track.AB))
				{
					har = lhState.getOccupiedRightA();
					
					for(int occRA = 0;occRA < har.Length;occRA++)
					{
						if((har[occRA].vBegin < posAend)
							&&(posAstart < har[occRA].vEnd))
						{
							return true;
						}
					}
				}
				if((_info.m_itemTrack == Track.B)||(_info.m_itemTrack == Track.AB))
				{
					har = lhState.getOccupiedRightB();
					
					for(int orb = 0;orb < har.Length;orb++)
					{
						if((har[orb].vBegin < posAend)
							&&(posAstart < har[orb].vEnd))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// True when the span overlaps an occupied area of the auto-cliff track on the given side;
		/// both A and B are tested when that track is AB.
		/// </summary>
		public bool IsHit(double p_begin, double p_end, bool isLeft)
		{
			HitArea[] har;
			
			int k = StaticObj.m_autoCliffTrack;
			if(isLeft)
			{
				if((k == (int)Track.A)||(k == (int)Track.AB))
				{
					har = lhState.getOccupiedLeftA();
					
					for(int i = 0;i < har.Length;i++)
					{
						if((har[i].vBegin < p_end)
							&&(p_begin < har[i].vEnd))
						{
							return true;
						}
					}
				}
				if((k == (int)Track.B)||(k == (int)Track.AB))
				{
					har = lhState.getOccupiedLeftB();
					
					for(int i = 0;i < har.Length;i++)
					{
						if((har[i].vBegin < p_end)
							&&(p_begin < har[i].vEnd))
						{
							return true;
						}
					}
				}
			}
			else
			{
				if((k == (int)Track.A)||(k == (int)Track.AB))
				{
					har = lhState.getOccupiedRightA();
					
					for(int i = 0;i < har.Length;i++)
					{
						if((har[i].vBegin < p_end)
							&&(p_begin < har[i].vEnd))
						{
							return true;
						}
					}
				}
				if((k == (int)Track.B)||(k == (int)Track.AB))
				{
					har = lhState.getOccupiedRightB();
					
					for(int i = 0;i < har.Length;i++)
					{
						if((har[i].vBegin < p_end)
							&&(p_begin < har[i].vEnd))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}

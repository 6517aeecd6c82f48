/*
 * Describes one route piece as a value type, either a straight or a curve, with its start and end
 * positions and headings. SetStraight and SetCurve fill a segment in place. IsCurve tells
 * ImageGenerator.Store which branch to take.
 */
using UnityEngine;

namespace Lorvaren {
    public struct Segment
    {
        public enum SegmentType
        {
            STRAIGHT = 1,			//! 直線
            CURVE = 2,				//! 曲線
        };

	/// <summary>
	/// ImageGenerator.Store uses this key to look up a curve's CurveData.
	/// </summary>
	public int id;
	public SegmentType type;
        public Point beginPos;		//! 開始位置
        public double beginAngle;	//! 始点角度
        public Point endPos;	//! 終点位置
        public double endAngle;	//! 終点角度
        public double length1;		//! 曲線はR（半径）、直線はL（距離）
        public double length2;
	public bool isTight;

		// レール毎の属性
		public RAILGROUP_ATTR railGroupAttr_1st;	//! 1st（T路線のみ）
		public RAILGROUP_ATTR railGroupAttr_2nd;	//! 2nd

        /// <summary>
        /// The single angle becomes both the begin and the end heading. length1 is the point
        /// distance, so (0,0) to (3,4) gives 5.
        /// </summary>
        public void SetStraight(double x0, double z0, double x1, double z1, double angle)
        {
			this.type = Segment.SegmentType.STRAIGHT;
            this.beginPos.Set(x0, z0);	//! 開始位置
            this.endPos.Set(x1, z1);		//! 終点位置
            this.beginAngle = angle;			//! 開始角度
            this.endAngle = angle;			//! 終点角度
            length1 = beginPos.distance(endPos);
            length2 = 0;
        }
        /// <summary>
        /// Both lengths are set to zero. id, isTight and the rail attributes are left untouched.
        /// </summary>
        public void SetCurve(double x0, double z0, double x1, double z1, double angle0, double angle1)
        {
			this.type = Segment.SegmentType.CURVE;
            this.beginPos.Set(x0, z0);	//! 開始位置
            this.endPos.Set(x1, z1);		//! 終点位置
            this.beginAngle = angle0;			//! 開始角度
            this.endAngle = angle1;			//! 終点角度
            this.length1 = length2 = 0;
        }
        public void ChangeEndAngle(double angle)
        {
            this.endAngle = angle;
        }

		//! 曲線判定
		public bool IsCurve { get { return type == Segment.SegmentType.CURVE; } }
    };
}

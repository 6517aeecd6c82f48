/*
 * Models a circular arc fixed by a start point, a unit tangent at that start and an end point. The
 * constructor derives the signed curvature, centre, start and end angles and the end normal and
 * tangent once, and every query then reads those fields. When start and end coincide or the end
 * lies on the tangent line, curvature is 0 and only the inputs, chord and begin normal are set, so
 * radius and the angle fields stay 0. The isReverse flag decides whether begin or end is reported
 * by the getters that flip.
 */
using System;

namespace Lorvaren
{
    public class ArcPath
    {
        // 弧の始点
        private Point beginPos;
        // 弧の始点の接線ベクトル
        private Point beginTangent;
        // 弧の終点
        private Point endPos;
        // 始点の法線ベクトル（接線を左に回転）
        private Point beginNormal;
        // 始点から終点へのベクトル
        private Point chord;
        // 円の中心
        private Point center;

        // 曲率
        private double curvature;
        // 半径
        private double radius;

        // 始点の接線ベクトルが終点を向いていたら真
        private bool tangentTowardEnd;
        // 始点の法線ベクトルが終点を向いていたら真
        private bool normalTowardEnd;

        // 終点の法線ベクトル
        private Point endNormal;
        // 終点の接線ベクトル
        private Point endTangent;
        // 終点の角度
        private double endAngle;
        // 始点の角度
        private double beginAngle;
        /// <summary>
        /// True for every instance built through fromControlPoint or offsetBy; when false,
        /// GetBeginAngle and GetEndPos report the end and the start instead, and the signs of
        /// diffAngle and IsClockwise flip.
        /// </summary>
        private readonly bool isReverse;

        public ArcPath(Point beginPos, Point beginTangent, Point endPos, bool drawReverse)
        {
            isReverse = drawReverse;

            this.beginPos = beginPos;
            this.beginTangent = beginTangent;
            this.endPos = endPos;

            this.chord = endPos.subtract(beginPos);
            this.beginNormal = this.beginTangent.rotateLeft();
            double num = this.chord.length_squared();

            if (System.Math.Abs(num) < 1e-09)
            {
                this.curvature = 0.0;
            }
            else
            {
                // With n the unit normal and r the signed radius, the centre beginPos + r·n must
                // lie r away from endPos, which gives 1/r = 2(chord·n)/|chord|²; for chord (1,1)
                // with chord·n = 1 this is 2·1/2 = 1. The formula needs a unit tangent, which
                // fromControlPoint gets by normalizing.
                this.curvature = 2.0 * this.chord.dot(this.beginNormal) / this.chord.length_squared();
                if (System.Math.Abs(this.curvature) < 1e-09)
                {
                    this.curvature = 0.0;
                }
                else
                {
                    // Negative when the end lies on the side opposite the normal, which puts the
                    // centre behind beginPos along the normal; GetRadius returns only the
                    // magnitude.
                    this.radius = 1.0 / this.curvature;
                    this.center = this.beginPos.@add(this.beginNormal.scale(this.radius));
                    this.tangentTowardEnd = (this.chord.dot(this.beginTangent) > 0.0);
                    this.normalTowardEnd = (this.chord.dot(this.beginNormal) > 0.0);
                    Point toCenter = this.center.subtract(this.endPos).normalize();
                    // Flipping by normalTowardEnd keeps the end normal on the same side of the arc
                    // as beginNormal, toward the centre for positive curvature and away from it
                    // for negative, which offsetBy depends on.
                    this.endNormal = toCenter.scale(this.normalTowardEnd ? 1 : -1);
                    this.endTangent = this.endNormal.rotateRight();
                    this.beginAngle = this.toAngle(this.beginPos);
                    this.endAngle = this.toAngle(this.endPos);
                }
            }
        }

        public static ArcPath fromControlPoint(Point beginPos, Point controlPos, Point endPos)
        {
            Point v1 = controlPos.subtract(beginPos);
            Point beginTangent = v1.normalize();
            return new ArcPath(beginPos, beginTangent, endPos, true);
        }

        public double toAngle(Point pos)
        {
            return System.Math.Atan2(pos.y - this.center.y, pos.x - this.center.x);
        }

        public Point fromAngle(double angle)
        {
            return this.center.@add(Point.fromPolar(this.radius, angle));
        }

        public double length()
        {
            double num = System.Math.Abs(this.endAngle - this.beginAngle);
            // The two atan2 angles give a sweep in [0, 2π] but not which way round; a tangent
            // heading toward the end means the short arc, otherwise the long one, so
            // tangentTowardEnd true with 3π/2 becomes π/2, while false with π/2 becomes 3π/2.
            if (this.tangentTowardEnd == (num > 3.1415926535897931))
            {
                num = 6.2831853071795862 - num;
            }
            return System.Math.Abs(num * this.radius);
        }

        public double diffAngle()
        {
            double num = System.Math.Abs(this.endAngle - this.beginAngle);
            if (this.tangentTowardEnd == (num > 3.1415926535897931))
            {
                num = 6.2831853071795862 - num;
            }
            if (this.isReverse)
            {
                // IsClockwise is true in exactly the cases where this returns a positive sweep.
                return this.normalTowardEnd ? -num : num;
            }
            else
            {
                return this.normalTowardEnd ? num : -num;
            }
        }

        public double GetBeginAngle()
        {
            double resultAngle;
            if (this.isReverse)
            {
                resultAngle = this.beginAngle;
            }
            else
            {
                resultAngle = this.endAngle;
            }
            return resultAngle;
        }

        public Point GetCenterPos()
        {
            return this.center;
        }

        public double GetRadius()
        {
            return System.Math.Abs(this.radius);
        }

        public double GetCurvature()
        {
            return this.curvature;
        }

        public bool IsClockwise()
        {
            bool resultIsClockwise;

            if (isReverse)
            {
                resultIsClockwise = (false == normalTowardEnd);
            }
            else
            {
                resultIsClockwise = normalTowardEnd;
            }

            return resultIsClockwise;
        }

        public Point GetEndPos()
        {
            Point resultEndPos;
            if (this.isReverse)
            {
                resultEndPos = this.endPos;
            }
            else
            {
                resultEndPos = this.beginPos;
            }
            return resultEndPos;
        }

        /// <summary>
        /// The joint getters use endPos and endTangent whatever isReverse says.
        /// </summary>
        public double GetJointX()
        {
            return this.endPos.x;
        }

        public double GetJointY()
        {
            return this.endPos.y;
        }

        public double GetJointAngle()
        {
            double returnDeg;
            // The result is in radians, in the range atan2 returns.
            returnDeg = System.Math.Atan2(endTangent.y, endTangent.x);
            return returnDeg;
        }

        public ArcPath offsetBy(double offset)
        {
            // Moving both ends the same distance along their normals keeps them equally far from
            // the old centre, so the rebuilt arc with the same tangent is concentric and its
            // radius differs by offset; it is always built with drawReverse true.
            return new ArcPath(this.beginPos.@add(this.beginNormal.scale(offset)), this.beginTangent, this.endPos.@add(this.endNormal.scale(offset)), true);
        }
    }
}

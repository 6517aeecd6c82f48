using System;

namespace Lorvaren
{
    public struct Point
    {
        public double x;
        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Creates a new <see cref="Point"/> by rotating (<paramref name="r"/>,0) by <paramref
        /// name="rad"/>. That's px = r * cos(rad), py = r * sin(rad).
        /// </summary>
        public static Point fromPolar(double r, double rad)
        {
            return new Point(r * Math.Cos(rad), r * Math.Sin(rad));
        }

        /// <summary>
        /// Returns nullable point of where ab and cd intersect when extended infinitely. Returns null (no
        /// intersection) or a point.
        /// </summary>
        public static Point? intersectLines(Point a, Point b, Point c, Point d)
        {
            // Parallel or near-parallel lines make the directions' cross product (almost) zero, so
            // its reciprocal is huge or infinite and null is returned.
            var denom = 1.0 / ((d.y - c.y) * (b.x - a.x) - (d.x - c.x) * (b.y - a.y));
            if (Math.Abs(denom) > 1000000000.0 || denom == Double.PositiveInfinity || denom == Double.NegativeInfinity)
                return null;
            // ua is the fraction along ab where cd crosses it, and it may fall outside 0..1. With
            // a=(0,0), b=(2,0), c=(1,-1) and d=(1,1), the cross product is 4 and ua=0.5, giving
            // (1,0).
            var ua = denom * ((d.x - c.x) * (a.y - c.y) - (d.y - c.y) * (a.x - c.x));
            return a.add(b.subtract(a).scale(ua));
        }

        public void Set(double x, double y = 0)
        {
            this.x = x;
            this.y = y;
        }

        public double length_squared()
        {
            return this.x * this.x + this.y * this.y;
        }

        public double length()
        {
            return Math.Sqrt(this.length_squared());
        }

        public Point normalize()
        {
            // A zero-length point gives 0/0, so both components come out NaN.
            var len = length();
            return new Point(x / len, y / len);
        }

        public Point scale(double factor)
        {
            return new Point(x * factor, y * factor);
        }

        /// <summary>
        /// Maps (1,0) to (0,-1).
        /// </summary>
        public Point rotateLeft()
        {
            return new Point(y, -x);
        }

        /// <summary>
        /// Maps (1,0) to (0,1).
        /// </summary>
        public Point rotateRight()
        {
            return new Point(-y, x);
        }

        /// <summary>
        /// Angle r is in radians, and rotate(π/2) maps (1,0) to about (0,1).
        /// </summary>
        public Point rotate(double r)
        {
            var s = Math.Sin(r);
            var c = Math.Cos(r);
            return new Point(x * c - y * s, x * s + y * c);
        }

        public Point add(Point q)
        {
            return new Point(x + q.x, y + q.y);
        }

        public Point subtract(Point p)
        {
            return new Point(x - p.x, y - p.y);
        }

        public double dot(Point q)
        {
            return x * q.x + y * q.y;
        }

        public double cross(Point q)
        {
            return x * q.y - y * q.x;
        }

        public double distance(Point other)
        {
            return other.subtract(this).length();
        }

        /// <summary>
        /// Result is in radians within -π..π.
        /// </summary>
        public double angle()
        {
            return Math.Atan2(y, x);
        }
    }
}

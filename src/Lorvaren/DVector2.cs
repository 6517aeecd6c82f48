/*
 * Holds a double-precision 2D vector as a mutable struct. The operators and Lerp build new values,
 * while Set changes the fields in place, so calling Set on a copy leaves the original untouched.
 */
using System;

namespace Lorvaren
{
	/// <summary>
	/// Two-component vector of doubles (Map's device positions and glide gap).
	/// </summary>
	public struct DVector2
	{
		public double x;
		public double y;

		public DVector2(double x, double y)
		{
			this.x = x;
			this.y = y;
		}

		public static DVector2 zero
		{
			get { return new DVector2(0, 0); }
		}

		public double magnitude
		{
			get { return Math.Sqrt(x * x + y * y); }
		}

		public void Set(double new_x, double new_y)
		{
			x = new_x;
			y = new_y;
		}

		// t is clamped to 0..1
		public static DVector2 Lerp(DVector2 a, DVector2 b, double t)
		{
			// t is clamped before use, so Lerp(a, b, 1.5) returns b and Lerp never extrapolates.
			t = Math.Max(0.0, Math.Min(1.0, t));
			return new DVector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static DVector2 operator +(DVector2 a, DVector2 b)
		{
			return new DVector2(a.x + b.x, a.y + b.y);
		}

		public static DVector2 operator -(DVector2 a, DVector2 b)
		{
			return new DVector2(a.x - b.x, a.y - b.y);
		}

		public static DVector2 operator *(DVector2 a, double d)
		{
			return new DVector2(a.x * d, a.y * d);
		}
	}
}

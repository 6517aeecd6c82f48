/*
 * Holds an interval from vBegin to vEnd as two public doubles. A shared static comparer orders
 * intervals by their start alone.
 */
using System;
using System.Collections.Generic;

namespace Lorvaren
{
    public class HitArea
    {

        public HitArea(double begin = 0, double end = 0)
        {
	    vBegin = begin;
	    vEnd = end;
        }

	public double vBegin, vEnd;
        public static readonly IComparer<HitArea> Comparer = new HitAreaCompare();

        private class HitAreaCompare : IComparer<HitArea>
        {
            public HitAreaCompare()
            {
            }

            public int Compare(HitArea x, HitArea y)
            {
                // Only vBegin is compared, so two intervals with the same start compare equal
                // whatever their ends.
                return x.vBegin.CompareTo(y.vBegin);
            }
        }
    } 
} // namespace Lorvaren

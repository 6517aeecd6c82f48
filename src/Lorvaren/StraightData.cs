/*
 * Keeps a segment index given at construction. AddSegmentIndex and SubSegmentIndex shift it by
 * one, and nothing keeps it within a range.
 */
using UnityEngine;

namespace Lorvaren
{
    public class StraightData {
        private int segmentIndex;

        public StraightData(int index, ref Segment segment) {
            this.segmentIndex = index;
        }
        
        public int GetSegmentIndex() {
            return this.segmentIndex;
        }

        public void AddSegmentIndex() {
            this.segmentIndex++;
        }

        public void SubSegmentIndex() {
            this.segmentIndex--;
        }
    }
}

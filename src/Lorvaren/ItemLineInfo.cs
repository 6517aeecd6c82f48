using UnityEngine;

namespace Lorvaren
{
    /// <summary>
    /// Item line info.
    /// ラインに対する情報
    /// </summary>
    public struct ItemLineInfo
    {
        /// <summary>
        /// A struct, so assigning it copies all three fields.
        /// </summary>
        public double           width;
		public double			distance;
		public Color			color;
    }
}

/*
 * Represents a branch section placed at X position vBegin with a given length, holding for groups
 * A and B two drawing intervals each, stored as offsets from vBegin in indices 0–1 and 2–3. The
 * branching constructor copies identity data from a RailGroupItem and orders each interval's ends
 * ascending, while the one-sided constructor leaves every interval at zero. ModifyDisposition
 * scales the intervals and length, mirroring them first when flag bit 0 is set, so it should run
 * before the AddOccupied methods. Those methods append the parts of the section lying outside one
 * interval to a HitArea list.
 */
using System;
using System.Collections.Generic;

namespace Lorvaren
{
    /// <summary>
    /// X方向描画座標を割り当てられた分岐区間
    /// </summary>
    public class AllocatedRail
    {
        public RAILGROUP_ATTR group;    //!< グループの種別
        public ulong uuid;              //!< UUID
        public int flag;                //!< フラグ
        public bool isFixWidth;         //!< 区間の幅が固定ならtrue
        public double vBegin;           //!< 始端側接続点のX座標
        public double length;           //!< オブジェクトの長さ[m]
        public string name;             //!< 名前

        /// <summary>
        /// Four offsets from vBegin, where [0],[1] bound one interval and [2],[3] the other; after
        /// construction each pair is ascending.
        /// </summary>
        public double[] dispositionA;        //!< Aグループの描画区間, Aグループが無い場合は0が格納される
        public double[] dispositionB;        //!< Bグループの描画区間, Bグループが無い場合は0が格納される

        /// <summary>
        /// 片側だけの空白区間
        /// </summary>
        public AllocatedRail(double begin, double len)
        {
            // All four offsets stay 0, so each AddOccupied method reports the whole section as one
            // area when length is positive.
            group = RAILGROUP_ATTR.None;
            uuid = 0;
            flag = 0;
            isFixWidth = false;

            vBegin = begin;
            length = len;

            name = "Oneway_Dummy";

            dispositionA = new double[4];
            dispositionB = new double[4];
        }

        /// <summary>
        /// 両側に分岐する区間
        /// </summary>
        public AllocatedRail(RAILGROUP_ATTR g, ref XmlRail.RailGroupItem info, double begin, double len, ref float[] dispA, ref float[] dispB, bool wfix)
        {
            group = g;
            uuid = info.uuid;
            flag = info.flag;
            isFixWidth = wfix;

            vBegin = begin;
            length = len;

            name = info.name;

            dispositionA = new double[4];
            dispositionB = new double[4];

            // Each pair is stored low-then-high regardless of input order, e.g. {5,2} becomes
            // [2,5]; dispA and dispB need at least four elements.
            if (dispA[0] < dispA[1])
            {
                dispositionA[0] = dispA[0];
                dispositionA[1] = dispA[1];
            }
            else
            {
                dispositionA[0] = dispA[1];
                dispositionA[1] = dispA[0];
            }

            if (dispA[2] < dispA[3])
            {
                dispositionA[2] = dispA[2];
                dispositionA[3] = dispA[3];
            }
            else
            {
                dispositionA[2] = dispA[3];
                dispositionA[3] = dispA[2];
            }


            if (dispB[0] < dispB[1])
            {
                dispositionB[0] = dispB[0];
                dispositionB[1] = dispB[1];
            }
            else
            {
                dispositionB[0] = dispB[1];
                dispositionB[1] = dispB[0];
            }

            if (dispB[2] < dispB[3])
            {
                dispositionB[2] = dispB[2];
                dispositionB[3] = dispB[3];
            }
            else
            {
                dispositionB[2] = dispB[3];
                dispositionB[3] = dispB[2];
            }
        }

        /// <summary>
        /// Scales every offset and length by n; calling it twice scales twice.
        /// </summary>
        public void ModifyDisposition(double n)
        {
            if ((flag & 1) == 0)	// 反転ではない
            {
                for (int i = 0; i < 4; i++)
                {
                    dispositionA[i] *= n;
                    dispositionB[i] *= n;
                }
            }
            else
            {
                // 要素の入れ替えが必要
                double[] aTemp = new double[4];
                double[] bTemp = new double[4];

                // Copies are read instead of the live arrays because the loop overwrites low
                // indices before reading them from the high end.
                dispositionA.CopyTo(aTemp, 0);
                dispositionB.CopyTo(bTemp, 0);

                for (int i = 0; i < 4; i++)
                {
                    // Mirrors about length and reverses order, so the pairs swap and stay
                    // ascending: with length 10, n 2, A [1,3,4,8] becomes [4,12,14,18].
                    dispositionA[i] = (length - aTemp[3 - i]) * n;
                    dispositionB[i] = (length - bTemp[3 - i]) * n;
                }
            }

            // Scaled after the loop, since mirroring uses the unscaled length.
            length *= n;
        }

        /// <summary>
        /// Appends the parts of the section before offset [0] and after offset [1] of A as absolute
        /// coordinates: vBegin 100, length 20, [2,15] gives 100–102 and 115–120; an interval
        /// covering 0..length adds nothing.
        /// </summary>
        public void AddOccupiedListLeftA(ref LinkedList<HitArea> lst)
        {
            if (dispositionA[0] > 0)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin;
                hit.vEnd = vBegin + dispositionA[0];
                lst.AddLast(hit);
            }

            if (dispositionA[1] < length)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin + dispositionA[1];
                hit.vEnd = vBegin + length;
                lst.AddLast(hit);
            }
        }

        /// <summary>
        /// Same as AddOccupiedListLeftA using B offsets [0] and [1].
        /// </summary>
        public void AddOccupiedListLeftB(ref LinkedList<HitArea> lst)
        {
            if (dispositionB[0] > 0)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin;
                hit.vEnd = vBegin + dispositionB[0];
                lst.AddLast(hit);
            }

            if (dispositionB[1] < length)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin + dispositionB[1];
                hit.vEnd = vBegin + length;
                lst.AddLast(hit);
            }
        }

        /// <summary>
        /// Same pattern using A offsets [2] and [3].
        /// </summary>
        public void AddOccupiedListRightA(ref LinkedList<HitArea> lst)
        {
            if (dispositionA[2] > 0)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin;
                hit.vEnd = vBegin + dispositionA[2];
                lst.AddLast(hit);
            }

            if (dispositionA[3] < length)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin + dispositionA[3];
                hit.vEnd = vBegin + length;
                lst.AddLast(hit);
            }
        }

        /// <summary>
        /// Same pattern using B offsets [2] and [3].
        /// </summary>
        public void AddOccupiedListRightB(ref LinkedList<HitArea> lst)
        {
            if (dispositionB[2] > 0)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin;
                hit.vEnd = vBegin + dispositionB[2];
                lst.AddLast(hit);
            }

            if (dispositionB[3] < length)
            {
                HitArea hit = new HitArea(0, 0);
                hit.vBegin = vBegin + dispositionB[3];
                hit.vEnd = vBegin + length;
                lst.AddLast(hit);
            }
        }
    }
}

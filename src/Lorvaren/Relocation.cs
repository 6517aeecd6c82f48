/*
 * Shared state for layout commands: the terrain positions before and after a path edit, and the
 * terrain items that edit affected. Commands that move positions call GetOldVpos before changing
 * the path and GetNewVpos after it. They then pass both sets to the input path to collect items,
 * which their undo and redo replay.
 */
using System.Collections.Generic;

namespace Lorvaren
{
	// 地形反映が必要なアイテム情報
	public struct RelocatedItem
	{
		/// <summary>
		/// Each entry pairs an item id with its position before and after, so undo and redo can
		/// move it either way.
		/// </summary>
		public int id;		// 識別ID
		public double oldVpos;		// 変更前座標
		public double newVpos;		// 変更後座標

		public RelocatedItem( int i, double o, double n )
		{
			id = i;
			oldVpos = o;
			newVpos = n;
		}
	}

	// 影響のあった位置情報
	// 子クラスとして要素を追加
	public class Relocation
	{
		protected double m_oldLeftBegin;				// 曲線だった位置(左外側)
		protected double m_oldLeftEnd;
		/// <summary>
		/// Only end positions get new values, because GetNewVpos reads just the ends.
		/// </summary>
		protected double m_newLeftEnd;
		protected double m_oldRightBegin;				// 曲線だった位置(右内側)
		protected double m_oldRightEnd;
		protected double m_newRightEnd;
		protected double m_oldLeftCurbBegin;				// 曲線だった位置(左外側)
		protected double m_oldLeftCurbEnd;
		protected double m_newLeftCurbEnd;
		protected double m_oldRightCurbBegin;				// 曲線だった位置(右内側)
		protected double m_oldRightCurbEnd;
		protected double m_newRightCurbEnd;

		protected readonly UndoSys.CommandType m_commandType;								// コマンドタイプ
		protected List<RelocatedItem> m_relocatedItems = new List<RelocatedItem>();		// 影響のあった地形情報

		//---------
		public Relocation( UndoSys.CommandType type )
		{
			m_commandType = type;
		}
		public UndoSys.CommandType GetCommandType() { return m_commandType; }

		//---------
		// 旧座標値の取得
		protected void GetOldVpos( int firstIdx, int lastIdx )
		{
			StaticObj.m_inputPath.GetOldVpos( firstIdx, lastIdx, out m_oldLeftBegin, out m_oldLeftEnd, out m_oldRightBegin, out m_oldRightEnd, out m_oldLeftCurbBegin, out m_oldLeftCurbEnd, out m_oldRightCurbBegin, out m_oldRightCurbEnd );
		}

		//---------
		// 新座標値の取得
		protected void GetNewVpos( int lastIdx )
		{
			StaticObj.m_inputPath.GetNewVpos( lastIdx, out m_newLeftEnd, out m_newRightEnd, out m_newLeftCurbEnd, out m_newRightCurbEnd );
		}
	}
}

/*
 * Command that turns the joint after one segment by subtracting an angle from that segment's end
 * angle and from the next segment's begin angle. Like the move command, it snapshots the affected
 * segments at construction. Invoke applies the rotated copies and does a full rollback on failure.
 * Undo and redo swap the snapshots and replay the terrain items.
 */
using System.Collections.Generic;

namespace Lorvaren
{
	// 回転
	public class CmdModifyRotate : Relocation, ICommand
	{
		private List<int> m_indexes;		// 変更した対象
		private int m_modifyIndex;		// 変更指示を出した位置
		private double m_diff_angle;		// 変更後回転量

		private List<Segment> m_segments = new List<Segment>();		// 変更前の値
		private List<Segment> m_newSegments = new List<Segment>();		// 変更後の値

		public CmdModifyRotate( UndoSys.CommandType type, int index, double diff ) : base( type )
		{
			m_modifyIndex = index;
			m_diff_angle = diff;

			// 変更を行う前に処理対象インデックスを取得しておく
			StaticObj.m_inputPath.FindAffectedSegments( m_modifyIndex, out m_indexes );

			// 元の値を保管しておく
			foreach ( int index2 in m_indexes ) {
				Segment? tmpSeg = StaticObj.m_inputPath.GetSegment( index2 );
				if ( !tmpSeg.HasValue ) {
					continue;
				}
				m_segments.Add( tmpSeg.Value );
			}
		}

		//---------
		public bool invoke()
		{
			// Old positions are captured before any segment changes, and GetRelocatedItems relies
			// on them later.
			GetOldVpos( m_indexes[0], m_indexes[m_indexes.Count-1] );
			for ( int ix = 0; ix < m_segments.Count; ix++ ) {
				// The angle is subtracted, not added: an endAngle of 1.0 with diff 0.25 becomes
				// 0.75, and the next segment's begin angle drops by the same 0.25.
				Segment newSegment = m_segments[ix];

				// 前の区間の後側を動かす
				if ( m_indexes[ix] == m_modifyIndex ) {
					// 角度の変更
					newSegment.endAngle -= m_diff_angle;
				// 後ろの区間の前を動かす
				} else if ( m_indexes[ix] == m_modifyIndex+1 ) {
					// 角度の変更
					newSegment.beginAngle -= m_diff_angle;
				}
				// Segments other than these two are stored unchanged, so the list stays
				// index-aligned with m_indexes.
				m_newSegments.Add( newSegment );
			}

			// 変更を適用して失敗したら元に戻す
			bool retFlg = true;
			for ( int ix = 0; ix < m_newSegments.Count; ix++ ) {
				if ( ! StaticObj.m_inputPath.ModifyBySegment( m_indexes[ix], m_newSegments[ix] ) ) {
					retFlg = false;
				}
			}
			// Applying went on past a rejected segment, so on failure every snapshot is written
			// back before false is returned.
			if ( ! retFlg ) {
				for ( int ix = 0; ix < m_segments.Count; ix++ ) {
					StaticObj.m_inputPath.ModifyBySegment( m_indexes[ix], m_segments[ix] );
				}
			}
			return retFlg;
		}

		//---------
		public void undo()
		{
			for ( int ix = 0; ix < m_segments.Count; ix++ ) {
				StaticObj.m_inputPath.ModifyBySegment( m_indexes[ix], m_segments[ix] );
			}
			StaticObj.m_inputPath.UndoItems( ref m_relocatedItems );
		}

		public void redo()
		{
			for ( int ix = 0; ix < m_newSegments.Count; ix++ ) {
				StaticObj.m_inputPath.ModifyBySegment( m_indexes[ix], m_newSegments[ix] );
			}
			StaticObj.m_inputPath.RedoItems( ref m_relocatedItems );
		}

		//---------
		// 地形情報を更新する
		public void GetRelocatedItems()
		{
			GetNewVpos( m_indexes[m_indexes.Count-1] );
			StaticObj.m_inputPath.GetRelocatedItems( ref m_relocatedItems, m_oldLeftBegin, m_oldLeftEnd, m_newLeftEnd, m_oldRightBegin, m_oldRightEnd, m_newRightEnd, m_oldLeftCurbBegin, m_oldLeftCurbEnd, m_newLeftCurbEnd, m_oldRightCurbBegin, m_oldRightCurbEnd, m_newRightCurbEnd );
			StaticObj.m_inputPath.GetOverlapItems( ref m_relocatedItems );
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

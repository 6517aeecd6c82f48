/*
 * Command that moves the joint at the end of one segment to a new point, changing that segment and
 * the one after it. The constructor snapshots the affected segments before anything changes.
 * Invoke builds moved copies, realigns the joints between straights and curves, applies the copies
 * and rolls back on failure. Undo and redo switch between the two snapshots and replay the terrain
 * items gathered by GetRelocatedItems.
 */
using System.Collections.Generic;

namespace Lorvaren
{
	// 移動
	public class CmdModifyMove : Relocation, ICommand
	{
		private List<int> m_indexes;		// 変更した対象
		private int m_modifyIndex;		// 変更指示を出した位置
		private double m_end_x;		// 変更後座標
		private double m_end_y;

		private List<Segment> m_segments = new List<Segment>();		// 変更前の値
		private List<Segment> m_newSegments = new List<Segment>();		// 変更後の値

		public CmdModifyMove( UndoSys.CommandType type, int index, double end_x, double end_y ) : base( type )
		{
			m_modifyIndex = index;
			m_end_x = end_x;
			m_end_y = end_y;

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
			// Old positions span the first through the last affected index, so m_indexes must not
			// be empty. They are read here, before the path changes.
			GetOldVpos( m_indexes[0], m_indexes[m_indexes.Count-1] );

			// 変更を行う
			for ( int ix = 0; ix < m_segments.Count; ix++ ) {
				Segment newSegment = m_segments[ix];

				// 前の区間の後側を動かす
				if ( m_indexes[ix] == m_modifyIndex ) {
					// 位置変更
					newSegment.endPos.Set( m_end_x, m_end_y );
					// 直線なら連動して角度の計算をする
					if ( ! newSegment.IsCurve ) {
						// For a straight, both angles become its heading: begin (0,0) with the end
						// moved to (10,10) gives Atan2(10,10) = π/4.
						double newAngle = System.Math.Atan2( newSegment.endPos.y - newSegment.beginPos.y, newSegment.endPos.x - newSegment.beginPos.x );
						newSegment.beginAngle = newAngle;
						newSegment.endAngle = newAngle;
					}

				// 後ろの区間の前を動かす
				} else if ( m_indexes[ix] == m_modifyIndex+1 ) {
					// 位置変更
					newSegment.beginPos.Set( m_end_x, m_end_y );
					// 直線なら連動して角度の計算をする
					if ( ! newSegment.IsCurve ) {
						double newAngle = System.Math.Atan2( newSegment.endPos.y - newSegment.beginPos.y, newSegment.endPos.x - newSegment.beginPos.x );
						newSegment.beginAngle = newAngle;
						newSegment.endAngle = newAngle;
					}
				}
				m_newSegments.Add( newSegment );
			}

			// 直線と曲線のジョイントがずれないように方向を補正する
			for ( int ix = 0; ix < m_newSegments.Count; ix++ ) {
				// Each straight pushes its direction onto its neighbours, so a curve meeting it at
				// either end starts or ends along the same direction.
				if ( m_newSegments[ix].IsCurve ) {
					continue;
				}
				int prevIx = ix - 1;
				if ( prevIx >= 0 ) {
					// A List indexer returns a copy of the struct, so the neighbour is copied,
					// changed and written back.
					Segment tmpSeg = m_newSegments[prevIx];
					tmpSeg.endAngle = m_newSegments[ix].beginAngle;
					m_newSegments[prevIx] = tmpSeg;
				}
				int nextIx = ix + 1;
				if ( nextIx < m_newSegments.Count ) {
					Segment tmpSeg = m_newSegments[nextIx];
					tmpSeg.beginAngle = m_newSegments[ix].endAngle;
					m_newSegments[nextIx] = tmpSeg;
				}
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
			// Must run after invoke, because the old values passed here were captured there; the
			// new end values come from the last affected segment.
			GetNewVpos( m_indexes[m_indexes.Count-1] );
			StaticObj.m_inputPath.GetRelocatedItems( ref m_relocatedItems, m_oldLeftBegin, m_oldLeftEnd, m_newLeftEnd, m_oldRightBegin, m_oldRightEnd, m_newRightEnd, m_oldLeftCurbBegin, m_oldLeftCurbEnd, m_newLeftCurbEnd, m_oldRightCurbBegin, m_oldRightCurbEnd, m_newRightCurbEnd );
			StaticObj.m_inputPath.GetOverlapItems( ref m_relocatedItems );
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

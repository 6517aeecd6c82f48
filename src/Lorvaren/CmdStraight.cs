/*
 * Command that appends a straight ending at a given point after the current last segment. It saves
 * the path's last angle so that undo can remove the straight and pass that angle back.
 */
namespace Lorvaren
{
	// ストレート
	public class CmdStraight : Relocation, ICommand
	{
		private double m_end_x;
		private double m_end_y;
		private double m_last_angle;		// 元の終点角度
		private int m_index;		// 影響範囲
		private bool m_buildOnly;		// 地形を作成しないフラグ

		public CmdStraight( UndoSys.CommandType type, double end_x, double end_y, bool buildOnly ) : base( type )
		{
			m_end_x = end_x;
			m_end_y = end_y;
			m_buildOnly = buildOnly;
		}

		//---------
		// コマンド実行
		public bool invoke()
		{
			// ストレートを引いて処理対象区間を決める
			m_index = StaticObj.m_inputPath.m_numSegment - 1;
			// The target is the last segment before the new straight is added. Its old positions
			// are captured now, and GetRelocatedItems later reads its new end values.
			GetOldVpos( m_index, m_index );

			// 元の終了角度を取得しておく
			StaticObj.m_inputPath.GetLastAngle( out m_last_angle );

			return StaticObj.m_inputPath.SetStraight( m_end_x, m_end_y, m_buildOnly );
		}

		//---------
		public void undo()
		{
			StaticObj.m_inputPath.RemoveStraight( m_last_angle );
			// Terrain items are reverted after the path is, and in redo they are replayed after
			// the straight is rebuilt.
			StaticObj.m_inputPath.UndoItems( ref m_relocatedItems );
		}

		public void redo()
		{
			StaticObj.m_inputPath.SetStraight( m_end_x, m_end_y, m_buildOnly );
			StaticObj.m_inputPath.RedoItems( ref m_relocatedItems );
		}

		//---------
		// 地形情報を更新する
		public void GetRelocatedItems()
		{
			GetNewVpos( m_index );
			StaticObj.m_inputPath.GetRelocatedItems( ref m_relocatedItems, m_oldLeftBegin, m_oldLeftEnd, m_newLeftEnd, m_oldRightBegin, m_oldRightEnd, m_newRightEnd, m_oldLeftCurbBegin, m_oldLeftCurbEnd, m_newLeftCurbEnd, m_oldRightCurbBegin, m_oldRightCurbEnd, m_newRightCurbEnd );
			StaticObj.m_inputPath.GetOverlapItems( ref m_relocatedItems );
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

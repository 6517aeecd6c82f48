/*
 * Command that splits one curve into two curves meeting at a joint point and angle supplied by the
 * input path. Undo restores the original segment saved at construction.
 */
namespace Lorvaren
{
	// カーブを分割する
	public class CmdSplitCurve : Relocation, ICommand
	{
		private int m_index;		// 対象区間
		private Segment? m_segment;

		private Segment m_fseg;
		private Segment m_bseg;

		public CmdSplitCurve( UndoSys.CommandType type, int index ) : base( type )
		{
			m_index = index;
			m_segment = StaticObj.m_inputPath.GetSegment( m_index );
		}

		//---------
		public bool invoke()
		{
			// 曲線＝始点角度・終点角度のみが異なる区間が存在する前提
			double mid_x = 0;
			double mid_y = 0;
			double mid_radian = 0;
			// The midpoint and its direction come from GetJointData. If that fails, nothing is
			// changed and the command is not recorded.
			if ( ! StaticObj.m_inputPath.GetJointData( m_index, ref mid_x, ref mid_y, ref mid_radian ) ) {
				return false;
			}

			// 左側
			m_fseg.SetCurve( m_segment.Value.beginPos.x, m_segment.Value.beginPos.y, mid_x, mid_y, m_segment.Value.beginAngle, mid_radian );
			// Each half keeps the original's tight flag and outer angle, and both halves use the
			// mid angle at their shared joint.
			m_fseg.isTight = m_segment.Value.isTight;
			// 右側
			m_bseg.SetCurve( mid_x, mid_y, m_segment.Value.endPos.x, m_segment.Value.endPos.y, mid_radian, m_segment.Value.endAngle );
			m_bseg.isTight = m_segment.Value.isTight;

			// 分割
			return StaticObj.m_inputPath.SplitCurve( m_index, m_fseg, m_bseg );
		}

		//---------
		public void undo()
		{
			StaticObj.m_inputPath.RevertSplitCurve( m_index, m_segment.Value );
		}

		public void redo()
		{
			StaticObj.m_inputPath.SplitCurve( m_index, m_fseg, m_bseg );
		}

		//---------
		// 地形情報を更新する
		public void GetRelocatedItems()
		{
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

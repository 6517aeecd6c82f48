/*
 * Command that replaces one straight with a straight, a curve and a straight, each spanning a
 * third of the chord and inheriting the original's tight flag. Undo puts back the original segment
 * saved at construction.
 */
namespace Lorvaren
{
	// 直線を分割する
	public class CmdSplitStraight : Relocation, ICommand
	{
		private int m_index;		// 対象区間
		private Segment? m_segment;		// 元の区間

		private Segment m_fseg;		// 直線1：0%～33%
		private Segment m_mseg;		// 曲線：33%～66%
		private Segment m_bseg;		// 直線2：66%～100%

		public CmdSplitStraight( UndoSys.CommandType type, int index ) : base( type )
		{
			m_index = index;
			// 元の区間情報を保管
			m_segment = StaticObj.m_inputPath.GetSegment( m_index );
		}

		//---------
		public bool invoke()
		{
			// ３等分の区間を作って分割する
			Point q;
			// q is one third of the begin-to-end vector: begin (0,0) and end (9,3) give q (3,1),
			// so the pieces run (0,0)–(3,1), (3,1)–(6,2) and (6,2)–(9,3).
			q = m_segment.Value.endPos.subtract( m_segment.Value.beginPos );
			q.x /= 3;
			q.y /= 3;

			// 直線1
			m_fseg.SetStraight( m_segment.Value.beginPos.x, m_segment.Value.beginPos.y, m_segment.Value.beginPos.x+q.x, m_segment.Value.beginPos.y+q.y, m_segment.Value.beginAngle );
			m_fseg.isTight = m_segment.Value.isTight;
			// 曲線
			m_mseg.SetCurve( m_segment.Value.beginPos.x+q.x, m_segment.Value.beginPos.y+q.y, m_segment.Value.endPos.x-q.x, m_segment.Value.endPos.y-q.y, m_segment.Value.beginAngle, m_segment.Value.endAngle );
			// The curve goes from the original begin angle to the original end angle, while each
			// outer straight keeps the angle at its own end of the original.
			m_mseg.isTight = m_segment.Value.isTight;
			// 直線2
			m_bseg.SetStraight( m_segment.Value.endPos.x-q.x, m_segment.Value.endPos.y-q.y, m_segment.Value.endPos.x, m_segment.Value.endPos.y, m_segment.Value.endAngle );
			m_bseg.isTight = m_segment.Value.isTight;

			// 分割
			return StaticObj.m_inputPath.SplitStraight( m_index, m_fseg, m_mseg, m_bseg );
		}

		//---------
		public void undo()
		{
			StaticObj.m_inputPath.RevertSplitStraight( m_index, m_segment.Value );
		}

		public void redo()
		{
			StaticObj.m_inputPath.SplitStraight( m_index, m_fseg, m_mseg, m_bseg );
		}

		//---------
		// 地形情報を更新する
		public void GetRelocatedItems()
		{
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

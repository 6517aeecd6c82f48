/*
 * Command that turns off tight correction for one segment, and undo turns it back on. Only
 * overlapping terrain items are collected, since no old or new positions are captured.
 */
namespace Lorvaren
{
	// 曲線補正オフ
	public class CmdTightOff : Relocation, ICommand
	{
		private int m_index;		// 対象区間

		public CmdTightOff( UndoSys.CommandType type, int index ) : base( type )
		{
			m_index = index;
		}

		//---------
		public bool invoke()
		{
			return StaticObj.m_inputPath.TightOff( m_index );
		}

		//---------
		public void undo()
		{
			StaticObj.m_inputPath.TightOn( m_index );
			// Terrain items are restored only after the segment has been switched back.
			StaticObj.m_inputPath.UndoItems( ref m_relocatedItems );
		}

		public void redo()
		{
			StaticObj.m_inputPath.TightOff( m_index );
			StaticObj.m_inputPath.RedoItems( ref m_relocatedItems );
		}

		//---------
		// 地形情報を更新する
		public void GetRelocatedItems()
		{
			StaticObj.m_inputPath.GetOverlapItems( ref m_relocatedItems );
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

/*
 * Command that places the main straight on the shared input path, removes it on undo and places it
 * again on redo from the endpoints and connect flag stored at construction.
 */
namespace Lorvaren
{
	// メインストレート
	public class CmdMainStraight : Relocation, ICommand
	{
		private double m_begin_x;
		private double m_begin_y;
		private double m_end_x;
		private double m_end_y;
		private bool m_connect;

		//---------
		public CmdMainStraight( UndoSys.CommandType type, double begin_x, double begin_y, double end_x, double end_y, bool connect ) : base( type )
		{
			m_begin_x = begin_x;
			m_begin_y = begin_y;
			m_end_x = end_x;
			m_end_y = end_y;
			m_connect = connect;
		}

		//---------
		// 子クラスで実装したコマンドの実体を記述してください
		public bool invoke()
		{
			// A false result makes Invoke in UndoSys log the failure and leave this command out of
			// the history.
			return StaticObj.m_inputPath.SetMainStraight( m_begin_x, m_begin_y, m_end_x, m_end_y, m_connect );
		}

		public void undo()
		{
			StaticObj.m_inputPath.RemoveMainStraight();
		}

		public void redo()
		{
			StaticObj.m_inputPath.SetMainStraight( m_begin_x, m_begin_y, m_end_x, m_end_y, m_connect );
		}

		// 影響を受けた地形を取得する
		public void GetRelocatedItems()
		{
		}

		UndoSys.CommandType ICommand.GetCommandType() { return GetCommandType(); }
	}
}

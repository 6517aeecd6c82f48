/*
 * Command contract with invoke, undo, redo and an UndoSys command type.
 */
namespace Lorvaren
{
	public interface ICommand
	{
		bool invoke();			// 成功したらtrueを返す
		void undo();
		void redo();
		void GetRelocatedItems();
		UndoSys.CommandType GetCommandType();
	}
}

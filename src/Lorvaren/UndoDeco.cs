/*
 * Builds the decoration-item commands and hands each one to the Invoke inherited from UndoSys,
 * returning its result.
 */
namespace Lorvaren
{
  /// <summary>
  /// 装飾配置時のRedo/Undoをコントロールする機能
  /// </summary>
  public class UndoDeco : UndoSys
  {
    /// <summary> 
    /// コンストラクタ
    /// </summary>
    public UndoDeco(){
    }

    /// <summary> 
    /// 装飾アイテムを配置したコマンドを送る
    /// </summary>
    public bool SetPointItem(bool isLeft, Track track, double pos, double length, int kind){
      // アイテム数の上限チェック
      // 装飾アイテム配置時
      // 上限に達したら、配置できない
      if(StaticObj.m_inputPath.GetDecoObjRemains() < 1){
        // When GetDecoObjRemains is 0 or less, no command is created or recorded and placement
        // reports false.
        UnityEngine.Debug.Log("アイテム数の上限に達した");
        return false;
      }

      CmdDecoSetPointItem cmd = new CmdDecoSetPointItem (UndoSys.CommandType.DECO_SET_POINT_ITEM, isLeft, track, pos, length, kind);
      // The command is passed on and Invoke's result is returned unchanged; the same holds for
      // MoveItem and DeleteItem.
      return Invoke (cmd);
    }

    /// <summary> 
    /// 装飾アイテムを移動させるコマンドを送る
    /// </summary>
    public bool MoveItem(bool isLeft, Track track, double pos, int index, ref DecoObj bakObj)
    {
       // bakObj is handed through by ref so the command keeps the pre-move placement for undo.
       CmdDecoMoveItem cmd = new CmdDecoMoveItem (UndoSys.CommandType.DECO_MOVE_ITEM, isLeft, track, pos, index, ref bakObj);
       return Invoke (cmd);
    }

    /// <summary> 
    /// 装飾アイテムを削除するコマンドを送る
    /// </summary>
    public bool DeleteItem(int index){
      CmdDecoDeleteItem cmd = new CmdDecoDeleteItem (UndoSys.CommandType.DECO_DELETE_ITEM, index);
      return Invoke (cmd);
    }
  }

};

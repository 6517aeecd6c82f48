/*
 * Undoable commands for decoration items: deleting one, moving one and placing one. Each is built
 * with its UndoSys.CommandType and makes its change on StaticObj.m_inputPath in invoke. It
 * reverses that change in undo and reapplies it in redo, so invoke has to run first. Every invoke
 * returns true, and no command relocates other items, which is why each GetRelocatedItems is
 * empty.
 */
namespace Lorvaren
{
  /// <summary> 
  /// 装飾アイテムの削除用のコマンド
  /// </summary>
  public class CmdDecoDeleteItem : Relocation, ICommand //Paramクラス
  {
    /// <summary>
    /// Index of the target item in StaticObj.m_inputPath. The item is switched off and on by this
    /// index rather than recreated, so undo and redo need nothing else.
    /// </summary>
    int m_itemIndex;

    /// <summary> 
    /// コンストラクタ
    /// </summary>
    public CmdDecoDeleteItem (UndoSys.CommandType commType, int itemIndex) : base (commType)
    {
      m_itemIndex = itemIndex;
    }

    /// <summary> 
    /// 削除の実行
    /// </summary>
    public bool invoke(){
      StaticObj.m_inputPath.ItemDeactive(m_itemIndex);
      return true;
    }

    /// <summary> 
    /// アンドゥ
    /// </summary>
    public void undo(){
      StaticObj.m_inputPath.ItemActive(m_itemIndex);
    }

    /// <summary> 
    /// リドゥ
    /// </summary>
    public void redo(){
      StaticObj.m_inputPath.ItemDeactive(m_itemIndex);
    }

    /// <summary> 
    /// 装飾アイテムは再配置する必要が無いので、処理不要
    /// </summary>
    public void GetRelocatedItems ()
    {
      // なにもしない
    }

    /// <summary>
    /// Explicit ICommand implementation that forwards to the GetCommandType inherited from
    /// Relocation; the other two commands do the same.
    /// </summary>
    UndoSys.CommandType ICommand.GetCommandType() {
      return GetCommandType(); }
  };


  /// <summary> 
  /// 装飾アイテム移動用のパラメータコマンドクラス
  /// </summary>
  public class CmdDecoMoveItem : Relocation, ICommand //Paramクラス
  {
    /// <summary>
    /// Target placement given to the constructor; invoke and redo both move the item here.
    /// </summary>
    bool m_isLeft;
    Track m_itemTrack;
    double m_pos;
    int m_itemIndex;

    /// <summary>
    /// Placement before the move; undo reads its m_isLeft, m_itemTrack and m_vpos.
    /// </summary>
    private DecoObj m_bakObj;

    public CmdDecoMoveItem(UndoSys.CommandType commType,
                           bool isLeft, Track track, double pos, int index, ref DecoObj bakObj) : base (commType)
    {
      m_isLeft    =  isLeft;
      m_itemTrack =  track;
      m_pos       =  pos;
      m_itemIndex =  index;

      m_bakObj    =  bakObj;
    }

    /// <summary> 
    /// 装飾アイテムの移動を実行
    /// </summary>
    public bool invoke(){
      StaticObj.m_inputPath.MoveDecoObj(m_isLeft, m_itemTrack, m_pos, m_itemIndex);
      return true;
    }

    /// <summary> 
    /// アンドゥ
    /// </summary>
    public void undo(){
      // Undo keeps the same index but takes the side, track and position from m_bakObj, so the
      // caller must pass a bakObj holding the placement from before the move.
      StaticObj.m_inputPath.MoveDecoObj(m_bakObj.m_isLeft, m_bakObj.m_itemTrack, m_bakObj.m_vpos, m_itemIndex);
    }

    /// <summary> 
    /// リドゥ
    /// </summary>
    public void redo(){
      StaticObj.m_inputPath.MoveDecoObj(m_isLeft, m_itemTrack, m_pos, m_itemIndex);
    }

    /// <summary> 
    /// 装飾アイテムは再配置する必要が無いので、処理不要
    /// </summary>
    public void GetRelocatedItems ()
    {
      // なにもしない
    }

    UndoSys.CommandType ICommand.GetCommandType() {
      return GetCommandType(); }
  };




  /// <summary> 
  /// 装飾アイテムを置かせるためのパラメータクラス
  /// </summary>
  public class CmdDecoSetPointItem : Relocation, ICommand // Paramクラス
  {
    bool m_isLeft;
    Track m_itemTrack;
    double m_pos;
    double m_length;
    int m_kind;

    /// <summary>
    /// Stays -1 until invoke stores the index CreateDecoObj returns. Undo and redo pass this value,
    /// so calling them before invoke passes -1.
    /// </summary>
    int m_objIndex = -1;

    public CmdDecoSetPointItem(UndoSys.CommandType commType,
                               bool isLeft, Track track, double pos, double length, int kind) : base (commType)
    {
      m_isLeft    =  isLeft;
      m_itemTrack =  track;
      m_pos       =  pos;
      m_length =     length;
      m_kind      =  kind;
    }

    /// <summary> 
    /// 装飾アイテムを置かれた事を実行する
    /// ※実際に置いている訳ではないので注意
    /// </summary>
    public bool invoke(){
      m_objIndex = StaticObj.m_inputPath.CreateDecoObj(m_isLeft, m_itemTrack, m_pos, m_length, m_kind);
      return true;
    }

    /// <summary> 
    /// アンドゥ
    /// </summary>
    public void undo(){
      // Undo deactivates the created object. Redo reactivates the same index instead of calling
      // CreateDecoObj again, so the object keeps one index across any number of undo and redo
      // steps.
      StaticObj.m_inputPath.ItemDeactive(m_objIndex);
    }

    /// <summary> 
    /// リドゥ
    /// </summary>
    public void redo(){
      StaticObj.m_inputPath.ItemActive(m_objIndex);
    }

    /// <summary> 
    /// 装飾アイテムは再配置する必要が無いので、処理不要
    /// </summary>
    public void GetRelocatedItems ()
    {
      // なにもしない
    }

    UndoSys.CommandType ICommand.GetCommandType() {
      return GetCommandType(); }
  };
}

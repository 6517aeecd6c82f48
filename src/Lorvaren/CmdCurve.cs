/*
 * Undoable commands that append a curve to StaticObj.m_inputPath. Each invoke first stores the
 * path's last angle so redo can rebuild the curve from that same heading. CmdCurve also records
 * items moved by overlap and replays them, while CmdCurveWithAngle takes an explicit turn angle
 * and circle flag and keeps no items.
 */
using Lorvaren;

namespace Lorvaren
{
/*
*   コマンドクラス（カーブ追加）
*/

/// <summary>
/// カーブを追加する処理
/// </summary>
public class CmdCurve : Relocation, ICommand
{
    private double m_maxTurnAngle;
    private double m_mapRadius;
    private double m_beginAngle;

    public CmdCurve(UndoSys.CommandType type, double maxTurnAngle, double mapRadius) : base(type)
    {
        m_maxTurnAngle = maxTurnAngle;
        m_mapRadius  = mapRadius;
    }

    /*
    *  ICommand interface method
    */

    public bool invoke()
    {
        // Read before SetCurve adds the curve, so it is the heading the new curve starts from.
        StaticObj.m_inputPath.GetLastAngle(out m_beginAngle);
        return StaticObj.m_inputPath.SetCurve(m_maxTurnAngle, m_mapRadius);
    }

    public void undo()
    {
        StaticObj.m_inputPath.RemoveCurve();
        StaticObj.m_inputPath.UndoItems(ref m_relocatedItems);
    }

    public void redo()
    {
        // Redo supplies the stored begin angle instead of reading the path's last angle again.
        StaticObj.m_inputPath.SetCurve(m_maxTurnAngle, m_mapRadius, m_beginAngle);
        StaticObj.m_inputPath.RedoItems(ref m_relocatedItems);
    }

    public void GetRelocatedItems()
    {
        StaticObj.m_inputPath.GetOverlapItems(ref m_relocatedItems);
    }

    UndoSys.CommandType ICommand.GetCommandType()
    {
        return GetCommandType();
    }
}

/// <summary>
/// 角度を指定してカーブを追加する処理
/// </summary>
public class CmdCurveWithAngle : Relocation, ICommand
{
    private double m_turnAngle;

    private double m_maxTurnAngle;
    private double m_mapRadius;
    private double m_beginAngle;
    private bool m_bCircle;

    public CmdCurveWithAngle(UndoSys.CommandType type, double turnAngle, double maxTurnAngle, double mapRadius, bool bCircle) : base(type)
    {
        m_turnAngle = turnAngle;

        m_maxTurnAngle = maxTurnAngle;
        m_mapRadius  = mapRadius;
        m_bCircle = bCircle;
    }

    /*
    *  ICommand interface method
    */

    public bool invoke()
    {
        StaticObj.m_inputPath.GetLastAngle(out m_beginAngle);
        // Unlike CmdCurve, invoke also passes the begin angle it just read to SetCurve.
        return StaticObj.m_inputPath.SetCurve(m_turnAngle, m_maxTurnAngle, m_beginAngle, m_mapRadius, m_bCircle);
    }

    public void undo()
    {
        // Only the curve is removed; no items are restored because GetRelocatedItems collects
        // none.
        StaticObj.m_inputPath.RemoveCurve();
    }

    public void redo()
    {
        StaticObj.m_inputPath.SetCurve(m_turnAngle, m_maxTurnAngle, m_beginAngle, m_mapRadius, m_bCircle);
    }

    public void GetRelocatedItems()
    {
    }

    UndoSys.CommandType ICommand.GetCommandType()
    {
        return GetCommandType();
    }
}

} // Lorvaren

/*
 * Undoable commands that turn a curved segment of StaticObj.m_inputPath into a straight and back.
 * CmdChangeCtoS snapshots the segment and its neighbours at construction; invoke replaces the
 * middle one with a straight along its chord and rebuilds each existing neighbour as a curve
 * meeting that straight's angle, restoring the snapshots when a step fails. Undo and redo replay
 * the snapshots or the built segments together with the relocated items. CmdChangeStoC hands both
 * the conversion of a straight to a curve and its reversal to the path.
 */
using System;
using Lorvaren;

namespace Lorvaren
{
/*
*   コマンドクラス（カーブを直線に変換）
*/

/// <summary>
/// 直線が含まれているコースのクロソイド/サークルと直線を変換
/// </summary>
public class CmdChangeCtoS : Relocation, ICommand
{
    private int m_index;
    /// <summary>
    /// Neighbours are null when GetSegment has no segment at index - 1 or index + 1; m_seg1 must
    /// exist, since invoke and undo read its Value.
    /// </summary>
    private Segment? m_seg0;
    private Segment? m_seg1;
    private Segment? m_seg2;
    private Segment m_newseg;
    private Segment m_newseg0;
    private Segment m_newseg2;

    public CmdChangeCtoS(UndoSys.CommandType type, int index) : base(type)
    {
        m_index    = index;
        // Snapshots are taken when the command is built, so undo restores the segments as they
        // were at construction.
        m_seg0     = StaticObj.m_inputPath.GetSegment(index - 1);
        m_seg1     = StaticObj.m_inputPath.GetSegment(index);
        m_seg2     = StaticObj.m_inputPath.GetSegment(index + 1);
    }

    /*
    *  ICommand interface method
    */

    public bool invoke()
    {
        // The range for the old vertex positions shrinks to the segment itself where a neighbour
        // is missing; e.g. index 5 with no following segment gives 4..5.
        var index0 = (m_seg0.HasValue ? m_index - 1 : m_index);
        var index2 = (m_seg2.HasValue ? m_index + 1 : m_index);
        GetOldVpos(index0, index2);

        // Heading of the chord from begin to end; e.g. begin (0, 0) and end (100, 100) give π/4,
        // which the straight keeps and both neighbours adopt at the shared end.
        double angle = Math.Atan2(m_seg1.Value.endPos.y - m_seg1.Value.beginPos.y, m_seg1.Value.endPos.x - m_seg1.Value.beginPos.x);
        m_newseg.SetStraight(m_seg1.Value.beginPos.x, m_seg1.Value.beginPos.y, m_seg1.Value.endPos.x, m_seg1.Value.endPos.y, angle);
        m_newseg.isTight = m_seg1.Value.isTight;
        if (m_seg0 != null)
        {
            // The previous segment keeps its positions and start angle but ends at the straight's
            // angle; the next one starts at it and keeps its own end angle.
            m_newseg0.SetCurve(m_seg0.Value.beginPos.x, m_seg0.Value.beginPos.y, m_seg0.Value.endPos.x, m_seg0.Value.endPos.y, m_seg0.Value.beginAngle, angle);
            m_newseg0.isTight = m_seg0.Value.isTight;
        }
        if (m_seg2 != null)
        {
            m_newseg2.SetCurve(m_seg2.Value.beginPos.x, m_seg2.Value.beginPos.y, m_seg2.Value.endPos.x, m_seg2.Value.endPos.y, angle, m_seg2.Value.endAngle);
            m_newseg2.isTight = m_seg2.Value.isTight;
        }

        // Each failure path puts back what was changed so far before returning false; a failed
        // next-segment change restores all three segments.
        if (!StaticObj.m_inputPath.ChangeCtoS(m_index, m_newseg))
        {
            StaticObj.m_inputPath.RevertCtoS(m_index, m_seg1.Value);
            return false;
        }
        if(m_seg0 != null)
        {
            if (!StaticObj.m_inputPath.ModifyBySegment(m_index - 1, m_newseg0))
            {
                // ModifyFailed
                StaticObj.m_inputPath.RevertCtoS(m_index, m_seg1.Value);
                StaticObj.m_inputPath.ModifyBySegment(m_index - 1, m_seg0.Value);
                return false;
            }
        }
        if (m_seg2 != null)
        {
            if (!StaticObj.m_inputPath.ModifyBySegment(m_index + 1, m_newseg2))
            {
                // ModifyFailed
                StaticObj.m_inputPath.RevertCtoS(m_index, m_seg1.Value);
                if (m_seg0 != null) StaticObj.m_inputPath.ModifyBySegment(m_index - 1, m_seg0.Value);
                StaticObj.m_inputPath.ModifyBySegment(m_index + 1, m_seg2.Value);
                return false;
            }
        }
        return true;
    }

    public void undo()
    {
        StaticObj.m_inputPath.RevertCtoS(m_index, m_seg1.Value);
        if (m_seg0 != null) StaticObj.m_inputPath.ModifyBySegment(m_index - 1, m_seg0.Value);  // 前の Segement も変更
        if (m_seg2 != null) StaticObj.m_inputPath.ModifyBySegment(m_index + 1, m_seg2.Value);  // 後ろの Segement も変更
        StaticObj.m_inputPath.UndoItems(ref m_relocatedItems);
    }

    public void redo()
    {
        StaticObj.m_inputPath.ChangeCtoS(m_index, m_newseg);
        if (m_seg0 != null) StaticObj.m_inputPath.ModifyBySegment(m_index - 1, m_newseg0);  // 前の Segement も変更
        if (m_seg2 != null) StaticObj.m_inputPath.ModifyBySegment(m_index + 1, m_newseg2);  // 後ろの Segement も変更
        StaticObj.m_inputPath.RedoItems(ref m_relocatedItems);
    }

    public void GetRelocatedItems()
    {
        // New vertex positions are read up to the following segment, or the segment itself when
        // there is none, and paired with the old positions taken in invoke.
        var index2 = (m_seg2 != null ? m_index + 1 : m_index);
        GetNewVpos(index2);

        StaticObj.m_inputPath.GetRelocatedItems(ref m_relocatedItems, m_oldLeftBegin, m_oldLeftEnd, m_newLeftEnd, m_oldRightBegin, m_oldRightEnd, m_newRightEnd, m_oldLeftCurbBegin, m_oldLeftCurbEnd, m_newLeftCurbEnd, m_oldRightCurbBegin, m_oldRightCurbEnd, m_newRightCurbEnd);
        StaticObj.m_inputPath.GetOverlapItems(ref m_relocatedItems);
    }

    UndoSys.CommandType ICommand.GetCommandType()
    {
        return GetCommandType();
    }
}

/*
*   コマンドクラス（直線をカーブに変換）
*/

/// <summary>
/// 直線が含まれているコースのクロソイド/サークルと直線を変換
/// </summary>
public class CmdChangeStoC : Relocation, ICommand
{
    private int m_index;

    public CmdChangeStoC(UndoSys.CommandType type, int index) : base(type)
    {
        m_index    = index;
    }

    /*
    *  ICommand interface method
    */

    public bool invoke()
    {
        // The path does the whole conversion; no snapshots or relocated items are kept, so
        // GetRelocatedItems has nothing to collect.
        return StaticObj.m_inputPath.ChangeStoC(m_index);
    }

    public void undo()
    {
        StaticObj.m_inputPath.RevertStoC(m_index);
    }

    public void redo()
    {
        StaticObj.m_inputPath.ChangeStoC(m_index);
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

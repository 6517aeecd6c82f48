/*
 * Undoable commands that delete a segment from StaticObj.m_inputPath and that close the path into
 * a loop. CmdDelete snapshots the segment at the index and its follower, merges them into one
 * curve on delete and reinserts both on undo, clearing StaticObj.m_isLoop while the deleted
 * segment was a loop's last. CmdFinish joins the path's end to the first segment's start with a
 * curve and sets m_isLoop while that curve exists.
 */
using Lorvaren;

namespace Lorvaren
{
/*
*   コマンドクラス（サークル／直線削除）
*/
public class CmdDelete : Relocation, ICommand
{
    private int         m_index;
    private Segment?    m_seg0;
    private Segment?    m_seg1;
    private Segment     m_newseg;
    private bool        m_isLast;

    public CmdDelete(UndoSys.CommandType type, int index) : base(type)
    {
        m_index     = index;
        m_seg0      = StaticObj.m_inputPath.GetSegment(index);
        m_seg1      = StaticObj.m_inputPath.GetSegment(index + 1);
        // True only when no segment follows and the path is currently a loop; invoke, undo and
        // redo toggle m_isLoop from it.
        m_isLast    = ((m_seg1 == null) && StaticObj.m_isLoop);
    }

    public bool invoke()
    {
        // Segment 0 is never deleted.
        if (m_index == 0) return false;

        int endIndex;
        bool result;

        // Old vertex positions span the deleted segment and its follower, or the segment alone
        // when it is last.
        endIndex = (m_seg1 != null) ? m_index + 1 : m_index;
        GetOldVpos(m_index, endIndex);

        if (m_seg1 != null)
        {
            // The merged curve runs from the deleted segment's start to the follower's end with
            // their outer angles and takes the follower's tightness; without a follower m_newseg
            // stays default.
            m_newseg.SetCurve(m_seg0.Value.beginPos.x, m_seg0.Value.beginPos.y, m_seg1.Value.endPos.x, m_seg1.Value.endPos.y, m_seg0.Value.beginAngle, m_seg1.Value.endAngle);
            m_newseg.isTight = m_seg1.Value.isTight;
        }
        result = StaticObj.m_inputPath.DeleteSegment(m_index, ref m_newseg);
        if (result == false) 
        {
            // A failed delete reinserts both snapshots.
            StaticObj.m_inputPath.InsertSegment(m_index, m_seg0, m_seg1);
        }
        else 
        {
            if(m_isLast) StaticObj.m_isLoop = false; // Last segment deleted.
        }
        return result;
    }

    public void undo()
    {
        StaticObj.m_inputPath.InsertSegment(m_index, m_seg0, m_seg1);
        StaticObj.m_inputPath.UndoItems(ref m_relocatedItems);
        if (m_isLast) StaticObj.m_isLoop = true; // Last segment revived.
    }

    public void redo()
    {
        StaticObj.m_inputPath.DeleteSegment(m_index, ref m_newseg);
        StaticObj.m_inputPath.RedoItems(ref m_relocatedItems);
        if (m_isLast) StaticObj.m_isLoop = false; // Last segment deleted again.
    }

    public void GetRelocatedItems()
    {
        if (m_seg1 != null)
        {
            GetNewVpos(m_index);
        }
        else
        {
            // With no follower nothing replaces the deleted segment, so the new end positions
            // collapse onto the old begin positions.
            m_newLeftEnd = m_oldLeftBegin;
            m_newRightEnd = m_oldRightBegin;
            m_newLeftCurbEnd = m_oldLeftCurbBegin;
            m_newRightCurbEnd = m_oldRightCurbBegin;
        }

        StaticObj.m_inputPath.GetRelocatedItems(ref m_relocatedItems, m_oldLeftBegin, m_oldLeftEnd, m_newLeftEnd, m_oldRightBegin, m_oldRightEnd, m_newRightEnd, m_oldLeftCurbBegin, m_oldLeftCurbEnd, m_newLeftCurbEnd, m_oldRightCurbBegin, m_oldRightCurbEnd, m_newRightCurbEnd);
        StaticObj.m_inputPath.GetOverlapItems(ref m_relocatedItems);
    }

    UndoSys.CommandType ICommand.GetCommandType()
    {
        return GetCommandType();
    }
}

/*
*   コマンドクラス（コース追加完了）
*/

public class CmdFinish : Relocation, ICommand
{
    private Segment m_newseg;
    private bool m_isTight;

    public CmdFinish(UndoSys.CommandType type, bool isTight) : base(type)
    {
        m_isTight = isTight;
    }

    public bool invoke()
    {
        // Segment 0 supplies the closing curve's end position and angle; a path without it cannot
        // be closed.
        var v2 = StaticObj.m_inputPath.GetSegment(0);
        if (v2 == null) return false;

        m_newseg.endPos   = v2.Value.beginPos;
        m_newseg.endAngle = v2.Value.beginAngle;

        StaticObj.m_inputPath.GetLastPos(out m_newseg.beginPos.x, out m_newseg.beginPos.y);
        StaticObj.m_inputPath.GetLastAngle(out m_newseg.beginAngle);

        // 終点と始点の距離が50mm未満なら閉じない
        if (m_newseg.beginPos.distance(m_newseg.endPos) < 50)
        {
            return false;
        }
        // Reached only when the gap is at least 50 mm; e.g. last point (0, 0) and first point (30,
        // 40) are exactly 50 apart, so the curve is still attempted.
        var seg = StaticObj.m_inputPath.SetCurve(m_newseg.beginPos.x, m_newseg.beginPos.y, m_newseg.beginAngle, m_newseg.endPos.x, m_newseg.endPos.y, m_newseg.endAngle, m_isTight);
        if (seg)
        {
            // m_isLoop is set only when the curve was added; undo clears it and redo sets it
            // again.
            StaticObj.m_isLoop = true;
        }
        return seg;
    }

    public void undo()
    {
        StaticObj.m_inputPath.RemoveCurve();
        StaticObj.m_inputPath.UndoItems(ref m_relocatedItems);
        StaticObj.m_isLoop = false;
    }

    public void redo()
    {
        StaticObj.m_inputPath.SetCurve(m_newseg.beginPos.x, m_newseg.beginPos.y, m_newseg.beginAngle, m_newseg.endPos.x, m_newseg.endPos.y, m_newseg.endAngle, m_isTight);
        StaticObj.m_inputPath.RedoItems(ref m_relocatedItems);
        StaticObj.m_isLoop = true;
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

} // Lorvaren

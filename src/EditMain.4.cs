/*
 * Drives the decoration placement screen: entering and leaving it, a per-frame cursor step, map
 * press, drag and release, a drag-and-drop path started from the item frame, and the course,
 * no-entry and grid meshes. One pointer on a placed item enters point-drag mode to move it, and
 * one on empty map enters point-select mode to add the selected item. Scroll or zoom mode and a
 * quick second pointer hand touches to m_map. Each step asks StaticObj.m_inputPath for track,
 * space and map position, redraws a preview in an OK or NG colour, and commits through
 * StaticObj.m_undoLayout. Held pointer IDs (-1000 when free), the guideline timers and StaticObj's
 * mode carry state between calls.
 */
using UnityEngine;

public partial class EditMain : MonoBehaviour
{
    // Decorate screen: map position of the touched item, the marker's follow and reached flags,
    // and the map scale the line meshes were built at.
    double fo;
    double fp;
    /// <summary>
    /// fq is set when a drag leaves every valid spot; UpdateDecorate then steps the cursor toward
    /// m_decoTouchInfo's uo, up each frame instead of leaving it on a track position.
    /// </summary>
    bool fq;
    /// <summary>
    /// fr is cleared when a frame drag starts and set once that drag first lands on a valid spot;
    /// it is fed back into SetNewInfoDrag and decides whether an off-track drag eases the cursor or
    /// moves it straight with the pointer.
    /// </summary>
    bool fr;
    /// <summary>
    /// ࠌ is compared with the current view size; a ratio outside 0.9 to 1.1 rebuilds the line
    /// meshes and stores the new size. Built at 500 and now viewed at 560 gives about 0.89, so they
    /// are rebuilt; at 520 the ratio is about 0.96 and they are kept.
    /// </summary>
    double ࠌ;

    // ============================
    // デコ置きシーン 初期化
    // ============================
    private void ActiveDecorate()
    {

        // Smooth scrolling stays off while this screen is open; DeactiveDecorate turns it back on.
        Lorvaren.Map.SmoothScroll = false;

        // Selected rail type 6 takes the curb button mode and any other type the A/B track mode;
        // the object toggles below read StaticObj.m_isCurbMode after this choice.
        if (m_selectItemManager.SelectedDecoRailType() == 6)
        {
            ButtonToCurbMode();
        }
        else
        {
            ButtonToABTrackMode();
        }
        // Recomputes the view-side touch info at zero offset; its CalcVPos result positions
        // DecorateScript and its uq, ur become the map view position, so the view starts where
        // that info points.
        m_decoTouchInfoBefore.SetNewInfo(false, m_selectItemManager.IsConnectiveDecoRailType, 0.0d, 0.0d, true, true);
        DecorateScript.SetVpos(m_decoTouchInfoBefore.CalcVPos());
        Lorvaren.MapVector2.SetViewPos(m_decoTouchInfoBefore.uq, m_decoTouchInfoBefore.ur);
        // The view size is fixed at 500 before the item and curb line meshes are built, so they
        // are built at that scale.
        m_map.initViewSize(500.0);
        StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
        StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
        MoveBG(false);

        // The two course meshes (AllRoad and CurrentRoad from StartDrawCourseLayout) are hidden;
        // the first group of objects shows only outside curb mode, the second only in curb mode,
        // and ࡤ, gv, ࡗ always.
        m_meshObject1.SetActive(false);
        m_meshObject2.SetActive(false);
        ࢿ.SetActive(!StaticObj.m_isCurbMode);
        gf.SetActive(!StaticObj.m_isCurbMode);
        ࢆ.SetActive(!StaticObj.m_isCurbMode);
        ࢨ.SetActive(!StaticObj.m_isCurbMode);
        gi.SetActive(!StaticObj.m_isCurbMode);
        ࡤ.SetActive(true);
        ࢎ.SetActive(StaticObj.m_isCurbMode);
        go.SetActive(StaticObj.m_isCurbMode);
        gp.SetActive(StaticObj.m_isCurbMode);
        ࠨ.SetActive(StaticObj.m_isCurbMode);
        gu.SetActive(StaticObj.m_isCurbMode);
        gv.SetActive(true);
        ࡗ.SetActive(true);
        // TrackOn hides its four buttons and then lights the ones matching the selected item's
        // track bits.
        TrackOn();
        m_itemSpriteManager.SetActive(true);
        m_itemSpriteManager.ZoomScroll();
        m_selectItemManager.SetActive(true);
        m_ItemNameLabel.enabled = true;
        // The cursor starts snapped rather than following the pointer.
        fq = false;

        // Hidden while decorating and shown again by DeactiveDecorate.
        m_homeStraightObj.SetActive(false);

        // If the view size drifted more than 10% from the scale of the last rebuild, the line
        // meshes are built again and ࠌ takes the new size.
        double num = this.ࠌ / Lorvaren.MapVector2.ViewSize;
        if (num > 1.1 || num < 0.9)
        {
            this.ࠌ = Lorvaren.MapVector2.ViewSize;
            StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
            StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
        }


        // Unity's object bool check skips this when DecorateScript is missing or destroyed; the
        // photo toggle is told whether strPhotoName is non-empty.
        if (DecorateScript)
        {
            DecorateScript.UpdateToggleZoneMap(this.ed);
            DecorateScript.UpdateTogglePhoto(strPhotoName != string.Empty, hj);
        }
    }

    // ============================
    // デコ置きシーン 終了
    // ============================
    private void DeactiveDecorate()
    {

        // Restores the smooth scrolling that ActiveDecorate switched off and clears
        // DecorateScript.
        Lorvaren.Map.SmoothScroll = true;
        DecorateScript.Clear();

        // Any cursor and follow state left by an unfinished drag is dropped.
        m_itemCursor.Disable();
        m_ItemNameLabel.enabled = false;
        fq = false;

        // Reverses ActiveDecorate's toggles: the two course meshes come back and every decorate
        // object, including the four buttons TrackOn lights, is hidden whatever the curb mode.
        m_meshObject1.SetActive(true);
        m_meshObject2.SetActive(true);
        ࢿ.SetActive(false);
        gf.SetActive(false);
        ࢆ.SetActive(false);
        ࢨ.SetActive(false);
        gi.SetActive(false);
        ࡤ.SetActive(false);
        ࢎ.SetActive(false);
        go.SetActive(false);
        gp.SetActive(false);
        ࠨ.SetActive(false);
        gu.SetActive(false);
        gv.SetActive(false);
        ࡗ.SetActive(false);
        gz.SetActive(false);
        ࢁ.SetActive(false);
        ࢪ.SetActive(false);
        hf.SetActive(false);

        m_homeStraightObj.SetActive(true);

        // The sprite and selection managers go inactive last.
        m_itemSpriteManager.SetActive(false);
        m_selectItemManager.SetActive(false);
    }

    // ============================
    // デコ置きシーン 更新
    // ============================
    private void UpdateDecorate()
    {
        // ____________________
        //
        // シーン進行
        // ____________________
        //
        if (m_guidelinesAlphaValue >= 0.0f)
        {
            // A negative m_guidelinesAlphaValue means stopped; from zero it counts seconds since
            // the first press, and OnPressDecorate reads it to tell a quick second finger (0 to
            // 0.1 s) from a late one.
            m_guidelinesAlphaValue += Time.deltaTime;
        }

        if (m_guidelinesAlphaMaxTime >= 0.0f)
        {
            // m_guidelinesAlphaMaxTime times a still hold. Drags set it to -1, so OpenMenuItem
            // fires only after one second without movement in point-drag mode, and the reset to -1
            // makes it fire once per press. Example: a press held 1.02 s with no drag opens the
            // menu on that frame.
            m_guidelinesAlphaMaxTime += Time.deltaTime;
            if (StaticObj.IsPointDragMode)
            {
                if (m_guidelinesAlphaMaxTime >= 1.0f)
                {
                    m_guidelinesAlphaMaxTime = -1.0f;
                    OpenMenuItem();
                }
            }
        }

        if (m_itemCursor)
        {
            // With fq set the cursor moves toward the pointer's uo, up by an amount tied to the
            // frame time, instead of sitting on a track position.
            if (fq)
            {
                m_itemCursor.MoveTo(Time.deltaTime, this.m_decoTouchInfo.uo, this.m_decoTouchInfo.up);
            }
        }
    }

    // ============================
    // デコ置きシーン タップ押したとき
    // ============================
    private void OnPressDecorate(bool isPressed)
    {
        // While StaticObj.xf is set, presses and releases are both ignored, so the held pointer
        // slots keep their values.
        if (StaticObj.xf)
        {
            return;
        }

        if (isPressed)
        {
            // ____________________
            //
            // タップ押した時
            // ____________________
            //
            if (this.m_itemCursorBeforeX == -1000)
            {
                // Only touch IDs -1, -2 and 0 can become the first pointer; any other ID arriving
                // while the first slot is free has no effect.
                if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == -2 || UICamera.currentTouchID == 0)
                {
                    // Remembers the first pointer and restarts both guideline timers at zero; both
                    // start positions are recorded for a possible two-finger handover.
                    this.m_itemCursorBeforeX = UICamera.currentTouchID;
                    this.m_guidelinesAlphaMaxTime = 0.0f;
                    this.m_guidelinesAlphaValue = 0.0f;
                    this.m_guideLineSenterPos.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
                    this.m_guideLineStartPos.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
                    // Scroll or zoom mode, touch ID -2 and browse view send the press to the map
                    // instead of to items.
                    if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode || UICamera.currentTouchID == -2 || StaticObj.m_browseView)
                    {
                        this.m_map.Select1st();
                    }
                    else
                    {
                        // 既存デコっているかチェック
                        if (m_itemSpriteManager.IsTouched())
                        {
                            // A touch on a placed item stores its map position in fo, fp, which
                            // later drags reuse, and looks the item up by key; a key with no item
                            // does nothing further.
                            fo = m_itemSpriteManager.getMainX;
                            fp = m_itemSpriteManager.getMainY;
                            m_decoTouchBeforeDeco = StaticObj.m_inputPath.GetDecoObj(m_itemSpriteManager.getMainKey);
                            if (m_decoTouchBeforeDeco.HasValue)
                            {
                                Lorvaren.DecoObj value = m_decoTouchBeforeDeco.Value;
                                // SetNewInfo computes the spot for that position; when un is false
                                // the item is not grabbed and the map takes the touch instead.
                                this.m_decoTouchInfo.SetNewInfo(false, this.m_selectItemManager.IsConnectiveDecoRailType, fo, fp);
                                if (this.m_decoTouchInfo.un)
                                {
                                    Lorvaren.Track itemTrack = value.m_itemTrack;
                                    bool flag = (itemTrack == Lorvaren.Track.CURB);
                                    if (value.m_isCenter)
                                    {
                                        // A centre item always uses ࡌ = true.
                                        this.m_decoTouchInfo.ࡌ = true;
                                    }
                                    // The item is marked inactive and the curb or item mesh plus
                                    // sprites are rebuilt before the preview is drawn; the release
                                    // path calls ItemActive again however the drag ends.
                                    StaticObj.m_inputPath.ItemDeactive(this.m_itemSpriteManager.getMainKey);
                                    if (flag)
                                    {
                                        StaticObj.m_inputPath.CreateCurbMesh(ref gt, ref ࠊ, ItemColor.color);
                                    }
                                    else
                                    {
                                        StaticObj.m_inputPath.CreateItemMesh(ref gh, ref gk, ItemColor.color);
                                    }

                                    if (this.m_itemSpriteManager != null)
                                    {
                                        this.m_itemSpriteManager.CreateItemSprite(flag);
                                    }
                                    // Centre items test space with GetSpaceGate, others with
                                    // GetSpace; either one fills magRate, which the preview mesh
                                    // and GetMapPosOnTrack both take.
                                    double itemLength = value.m_itemLength;
                                    double magRate;
                                    bool flag2;
                                    if (value.m_isCenter)
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
                                    }
                                    else
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, flag);
                                    }
                                    bool isSpaceOK = flag2;
                                    Color colorIndex;
                                    if (isSpaceOK)
                                    {
                                        // A grabbed item previews in ItemDragColor while its spot
                                        // fits and in ItemNGColor when it does not; new items use
                                        // ItemColor instead of the drag colour.
                                        colorIndex = ItemDragColor.color;
                                    }
                                    else
                                    {
                                        colorIndex = ItemNGColor.color;
                                    }
                                    Color curItemColor = colorIndex;
                                    // Curb items draw their preview into gr and all others into ࣁ;
                                    // only the ࣁ preview receives the centre flag.
                                    if (flag)
                                    {
                                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, false);
                                    }
                                    else
                                    {
                                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, value.m_isCenter);
                                    }
                                    Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                                    bool isOn = this.m_decoTouchInfo.ࡌ;
                                    int path;
                                    // Centre items ask GetMapPosOnTrack for track value 0, others
                                    // for their own track.
                                    if (value.m_isCenter)
                                    {
                                        path = 0;
                                    }
                                    else
                                    {
                                        path = (int)itemTrack;
                                    }
                                    Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, flag, false);
                                    // Icon set 2 with the item's rail type; the cursor jumps
                                    // straight to the track position.
                                    m_itemCursor.Enable();
                                    m_itemCursor.SetIcon(2, value.m_decoRailType);
                                    m_itemCursor.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                                    // Point-drag mode marks this press as a move of an existing
                                    // item, which OnDragDecorate and the release branch both
                                    // check.
                                    StaticObj.ToPointDragMode();
                                    fq = false;
                                }
                                else
                                {
                                    this.m_map.Select1st();
                                }
                            }
                        }
                        else
                        {
                            // Empty map spot: start placing the currently selected item from the
                            // pressed position.
                            this.m_decoTouchInfo.SetNewInfo(false, this.m_selectItemManager.IsConnectiveDecoRailType, 0.0d, 0.0d);
                            if (this.m_decoTouchInfo.un)
                            {
                                // If the selected item has no track on this side, ࡌ is flipped and
                                // the track read once more, and that second result is kept even if
                                // it is still NULL. Curb mode then overrides the track with CURB,
                                // and a connective rail type forces ࡌ true after the choice.
                                Lorvaren.Track itemTrack = GetItemTrack();
                                if (itemTrack == Lorvaren.Track.NULL)
                                {
                                    this.m_decoTouchInfo.ࡌ = !this.m_decoTouchInfo.ࡌ;
                                    itemTrack = GetItemTrack();
                                }
                                if (StaticObj.m_isCurbMode)
                                {
                                    itemTrack = Lorvaren.Track.CURB;
                                }
                                if (this.m_selectItemManager.IsConnectiveDecoRailType)
                                {
                                    this.m_decoTouchInfo.ࡌ = true;
                                }
                                // The length comes from the selected item, so the checks run
                                // against the item about to be added.
                                double itemLength = m_selectItemManager.GetItemLength();
                                double magRate;
                                bool flag2;
                                if (m_selectItemManager.IsConnectiveDecoRailType)
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
                                }
                                else
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
                                }
                                bool isSpaceOK = flag2;
                                Color colorIndex;
                                if (isSpaceOK)
                                {
                                    // New items preview in ItemColor when they fit, ItemNGColor
                                    // otherwise.
                                    colorIndex = ItemColor.color;
                                }
                                else
                                {
                                    colorIndex = ItemNGColor.color;
                                }
                                Color curItemColor = colorIndex;
                                if (StaticObj.m_isCurbMode)
                                {
                                    StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, false);
                                }
                                else
                                {
                                    StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, m_selectItemManager.IsConnectiveDecoRailType);
                                }
                                Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                                bool isOn = this.m_decoTouchInfo.ࡌ;
                                int path;
                                if (m_selectItemManager.IsConnectiveDecoRailType)
                                {
                                    path = 0;
                                }
                                else
                                {
                                    path = (int)itemTrack;
                                }
                                Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, StaticObj.m_isCurbMode, false);
                                m_itemCursor.Enable();
                                m_itemCursor.SetIcon(2, m_selectItemManager.SelectedDecoRailType());
                                m_itemCursor.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                                // Point-select mode marks a new placement, which the release
                                // branch commits through SetPointItem.
                                StaticObj.ToPointSelectMode();
                                fq = false;
                            }
                            else
                            {
                                this.m_map.Select1st();
                            }
                        }
                    }
                }
            }
            else if (this.m_itemCursorBeforeZ == -1000)
            {
                // A second pointer while one is held takes the second slot; in scroll or zoom mode
                // it becomes the map's second point.
                this.m_itemCursorBeforeZ = UICamera.currentTouchID;
                if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode)
                {
                    this.m_map.Select2nd();
                }
                else if (this.m_guidelinesAlphaValue >= 0.0f && this.m_guidelinesAlphaValue <= 0.1)
                {
                    // Landing within 0.1 s of the first press abandons the item gesture: previews
                    // and cursor are dropped and the map starts a two-point gesture from the first
                    // pointer's recorded start. Example: a second finger at 0.06 s switches; one
                    // at 0.25 s is only recorded.
                    StaticObj.ToNothingMode();
                    this.ࣁ.Clear();
                    this.gr.Clear();
                    this.m_itemCursor.Disable();
                    this.m_map.Select1st(ref this.m_guideLineStartPos);
                    this.m_map.Select2nd();
                }

                // Stops the quick-second-finger timer so no later pointer can trigger the switch.
                m_guidelinesAlphaValue = -1.0f;
            }
            else
            {
                // Third and later pointers are passed to touchMore3rd.
                this.touchMore3rd();
            }
        }
        else
        {
            // ____________________
            //
            // タップはなした時
            // ____________________
            //
            if (UICamera.currentTouchID == this.m_itemCursorBeforeX)
            {
                // First pointer lifted: its slot is freed and both timers stop, so the hold menu
                // cannot open after release.
                this.m_itemCursorBeforeX = -1000;
                m_guidelinesAlphaMaxTime = -1.0f;
                m_guidelinesAlphaValue = -1.0f;
                if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode)
                {
                    this.deselect1stInScrollMode();
                }
                else
                {
                    // 既存デコの移動
                    if (!StaticObj.xe)
                    {
                        // Commits happen only while StaticObj.xe is clear; otherwise this release
                        // leaves items and previews as they are.
                        if (StaticObj.IsPointDragMode)
                        {
                            // The grabbed item is reactivated first, undoing the press-time
                            // ItemDeactive whatever the outcome.
                            StaticObj.m_inputPath.ItemActive(this.m_itemSpriteManager.getMainKey);
                            // If the last drag left un false the item is deleted; otherwise it
                            // moves only when uu holds and the spot still fits.
                            if (this.m_decoTouchInfo.un)
                            {
                                Lorvaren.DecoObj value = m_decoTouchBeforeDeco.Value;
                                Lorvaren.Track track = value.m_itemTrack;
                                bool flag = track == Lorvaren.Track.CURB;
                                bool flag3 = false;
                                // flag3 records a committed move; without one the meshes and
                                // sprites are rebuilt so the item is drawn again at its old place.
                                if (this.m_decoTouchInfo.uu)
                                {
                                    double length = value.m_itemLength;
                                    double end;
                                    bool flag2;
                                    if (value.m_isCenter)
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, track, length, out end);
                                    }
                                    else
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, track, length, out end, flag);
                                    }
                                    bool isSpaceOK = flag2;
                                    if (isSpaceOK)
                                    {
                                        // The move is committed through m_undoLayout with the end
                                        // value returned by the space check.
                                        StaticObj.m_undoLayout.MoveItem(this.m_decoTouchInfo.ࡌ, track, end, this.m_itemSpriteManager.getMainKey, ref value);
                                        flag3 = true;
                                    }
                                }

                                if (!flag3)
                                {
                                    if (flag)
                                    {
                                        StaticObj.m_inputPath.CreateCurbMesh(ref gt, ref ࠊ, this.ItemColor.color);
                                    }
                                    else
                                    {
                                        StaticObj.m_inputPath.CreateItemMesh(ref gh, ref gk, ItemColor.color);
                                    }
                                    if (this.m_itemSpriteManager != null)
                                    {
                                        this.m_itemSpriteManager.CreateItemSprite(flag);
                                    }
                                }

                            }
                            else
                            {
                                // Releasing a grabbed item where un is false removes it through
                                // m_undoLayout.
                                StaticObj.m_undoLayout.DeleteItem(this.m_itemSpriteManager.getMainKey);
                            }

                            // Both preview meshes and the cursor are cleared after every
                            // point-drag release.
                            ࣁ.Clear();
                            gr.Clear();
                            m_itemCursor.Disable();
                        }
                        else if (StaticObj.IsPointSelectMode)
                        {
                            // A new item repeats the press-time track choice and space check at
                            // the release position before anything is added.
                            if (m_decoTouchInfo.un)
                            {
                                Lorvaren.Track itemTrack = GetItemTrack();
                                if (itemTrack == Lorvaren.Track.NULL)
                                {
                                    m_decoTouchInfo.ࡌ = !m_decoTouchInfo.ࡌ;
                                    itemTrack = GetItemTrack();
                                }
                                if (StaticObj.m_isCurbMode)
                                {
                                    itemTrack = Lorvaren.Track.CURB;
                                }
                                if (m_selectItemManager.IsConnectiveDecoRailType)
                                {
                                    m_decoTouchInfo.ࡌ = true;
                                }
                                double itemLength = m_selectItemManager.GetItemLength();
                                double magRate;
                                bool flag2;
                                if (m_selectItemManager.IsConnectiveDecoRailType)
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
                                }
                                else
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
                                }
                                bool isSpaceOK = flag2;
                                if (isSpaceOK)
                                {
                                    // Audience cap: placed road spectators, iCrowdCount and the
                                    // item's own crowd are summed, and only items that add a crowd
                                    // are checked. Example: 1900 + 50 + 60 = 2010 exceeds 2000, so
                                    // MAX_AUDIENCE is shown and nothing is placed; an item with
                                    // crowd 0 skips the check.
                                    int num = StaticObj.m_inputPath.GetManRoadCount() + this.iCrowdCount + m_selectItemManager.GetCrowdCount();
                                    if (m_selectItemManager.GetCrowdCount() > 0 && num > 2000)
                                    {
                                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_AUDIENCE);
                                    }
                                    else if (!StaticObj.m_undoLayout.SetPointItem(m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, m_itemCursor.IconNumber))
                                    {
                                        // When SetPointItem returns false the item is not added
                                        // and MAX_ITEMS is shown.
                                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_ITEMS);
                                    }
                                }
                            }

                            ࣁ.Clear();
                            gr.Clear();
                            m_itemCursor.Disable();
                        }
                    }
                }
            }
            else if (UICamera.currentTouchID == this.m_itemCursorBeforeZ)
            {
                // Second pointer lifted: its slot is freed; only scroll or zoom mode tells the
                // map.
                this.m_itemCursorBeforeZ = -1000;
                if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode)
                {
                    this.deselect2ndInScrollMode();
                }
            }
            else if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode)
            {
                // Any other pointer lifted in scroll or zoom mode ends the map gesture.
                this.deselectInScrollMode();
            }

            // Once neither slot holds a pointer the mode returns to nothing, whichever branch ran
            // above.
            if (m_itemCursorBeforeX == -1000 && m_itemCursorBeforeZ == -1000)
            {
                StaticObj.ToNothingMode();
            }
        }
    }

    // ============================
    // デコ置きシーン ドラッグしたとき
    // ============================
    private void OnDragDecorate(Vector2 delta)
    {

        // Ignored, like presses, while StaticObj.xf is set.
        if (StaticObj.xf)
        {
            return;
        }

        // Only the first and second pointers drive drags; any other pointer is ignored here.
        if (UICamera.currentTouchID == this.m_itemCursorBeforeX)
        {
            // Moving the first pointer updates the start position for a two-finger handover and
            // cancels the hold timer, so a drag never opens the item menu.
            this.m_guideLineStartPos.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
            m_guidelinesAlphaMaxTime = -1.0f;
            if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode)
            {
                // Map drag: the touch info is recomputed with its extra flag true and the view
                // re-centred from it, as ActiveDecorate does. In zoom mode the line meshes are
                // rebuilt when the scale ratio leaves 0.9 to 1.1.
                this.m_map.Drag1st();
                m_decoTouchInfoBefore.SetNewInfo(false, m_selectItemManager.IsConnectiveDecoRailType, 0.0d, 0.0d, true);
                DecorateScript.SetVpos(m_decoTouchInfoBefore.CalcVPos());
                Lorvaren.MapVector2.SetViewPos(m_decoTouchInfoBefore.uq, m_decoTouchInfoBefore.ur);
                if (StaticObj.IsMapZoomMode)
                {
                    double num = this.ࠌ / Lorvaren.MapVector2.ViewSize;
                    if (num > 1.1 || num < 0.9)
                    {
                        this.ࠌ = Lorvaren.MapVector2.ViewSize;
                        StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
                        StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
                    }
                }
                MoveBG(false);
            }
            else if (StaticObj.IsPointDragMode)
            {
                // Dragging a grabbed item rebuilds the touch info from the stored fo, fp, with ࡌ
                // taken from the item's m_isLeft. The space check runs even when un is false, and
                // its result only picks the colour.
                m_decoTouchInfo.SetNewInfo(true, m_selectItemManager.IsConnectiveDecoRailType, fo, fp);
                Lorvaren.DecoObj value = m_decoTouchBeforeDeco.Value;
                m_decoTouchInfo.ࡌ = value.m_isLeft;
                Lorvaren.Track itemTrack = value.m_itemTrack;
                bool flag = (itemTrack == Lorvaren.Track.CURB);
                double itemLength = value.m_itemLength;
                double magRate;
                bool flag2;
                if (value.m_isCenter)
                {
                    flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
                }
                else
                {
                    flag2 = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, flag);
                }
                bool isSpaceOK = flag2;
                if (m_decoTouchInfo.un)
                {
                    Color colorIndex;
                    if (isSpaceOK)
                    {
                        colorIndex = this.ItemDragColor.color;
                    }
                    else
                    {
                        colorIndex = this.ItemNGColor.color;
                    }
                    Color curItemColor = colorIndex;
                    if (flag)
                    {
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, false);
                    }
                    else
                    {
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, value.m_isCenter);
                    }

                    Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                    bool isOn = this.m_decoTouchInfo.ࡌ;
                    int path;
                    if (value.m_isCenter)
                    {
                        path = 0;
                    }
                    else
                    {
                        path = (int)itemTrack;
                    }
                    Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, flag);


                    this.m_itemCursor.Enable();
                    this.m_itemCursor.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                    fq = false;
                }
                else
                {
                    // Off any valid spot the previews vanish and fq makes UpdateDecorate move the
                    // cursor toward the pointer.
                    ࣁ.Clear();
                    gr.Clear();
                    fq = true;
                }
            }
            else if (StaticObj.IsPointSelectMode)
            {
                // Dragging a new item repeats the press-time track choice, space check, colour and
                // preview, with the first SetNewInfo argument now true.
                m_decoTouchInfo.SetNewInfo(true, m_selectItemManager.IsConnectiveDecoRailType, 0.0d, 0.0d);
                if (m_decoTouchInfo.un)
                {
                    Lorvaren.Track itemTrack = GetItemTrack();
                    if (itemTrack == Lorvaren.Track.NULL)
                    {
                        m_decoTouchInfo.ࡌ = !m_decoTouchInfo.ࡌ;
                        itemTrack = GetItemTrack();
                    }
                    if (StaticObj.m_isCurbMode)
                    {
                        itemTrack = Lorvaren.Track.CURB;
                    }
                    if (m_selectItemManager.IsConnectiveDecoRailType)
                    {
                        m_decoTouchInfo.ࡌ = true;
                    }
                    double itemLength = m_selectItemManager.GetItemLength();
                    double magRate;
                    bool flag;
                    if (m_selectItemManager.IsConnectiveDecoRailType)
                    {
                        flag = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
                    }
                    else
                    {
                        flag = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
                    }
                    bool isSpaceOK = flag;
                    Color colorIndex;
                    if (isSpaceOK)
                    {
                        colorIndex = this.ItemColor.color;
                    }
                    else
                    {
                        colorIndex = this.ItemNGColor.color;
                    }
                    Color curItemColor = colorIndex;
                    if (StaticObj.m_isCurbMode)
                    {
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, false);
                    }
                    else
                    {
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, m_selectItemManager.IsConnectiveDecoRailType);
                    }
                    Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                    bool isOn = this.m_decoTouchInfo.ࡌ;
                    int path;
                    if (m_selectItemManager.IsConnectiveDecoRailType)
                    {
                        path = 0;
                    }
                    else
                    {
                        path = (int)itemTrack;
                    }
                    Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, StaticObj.m_isCurbMode);


                    this.m_itemCursor.Enable();
                    this.m_itemCursor.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                    fq = false;
                }
                else
                {
                    // As with a grabbed item, an invalid spot clears both previews and switches
                    // the cursor to following.
                    ࣁ.Clear();
                    gr.Clear();
                    fq = true;
                }
            }
        }
        else if (UICamera.currentTouchID == this.m_itemCursorBeforeZ)
        {
            // Second pointer: a map two-point drag with the same re-centring and zoom-scale check
            // as the first pointer.
            if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode)
            {
                this.m_map.Drag2nd();
                this.m_decoTouchInfoBefore.SetNewInfo(false, this.m_selectItemManager.IsConnectiveDecoRailType, 0.0d, 0.0d, true);
                this.DecorateScript.SetVpos(this.m_decoTouchInfoBefore.CalcVPos());
                Lorvaren.MapVector2.SetViewPos(this.m_decoTouchInfoBefore.uq, this.m_decoTouchInfoBefore.ur);
                if (StaticObj.IsMapZoomMode)
                {
                    double num = this.ࠌ / Lorvaren.MapVector2.ViewSize;
                    if (num > 1.1d || num < 0.9d)
                    {
                        this.ࠌ = Lorvaren.MapVector2.ViewSize;
                        StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ,
                            ref ࣆ, this.TrackColor.color, this.CenterColor.color);
                        StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
                    }
                }
                MoveBG(false);
            }
        }
    }

    // ============================
    // デコ配置フレームタップ押したとき
    // ============================
    public void OnPressItemDrag()
    {
        // Drag-and-drop from the item frame switches mode and clears fr so this gesture starts
        // with no valid spot. It also shows the selected item's icon at uo, up.
        StaticObj.ToPointDragAndDropMode();
        fr = false;

        this.m_decoTouchInfo.SetNewInfoDrag(false, m_selectItemManager.IsConnectiveDecoRailType);
        this.m_itemCursor.Enable();
        m_itemCursor.SetIcon(2, m_selectItemManager.SelectedDecoRailType());
        this.m_itemCursor.Move(this.m_decoTouchInfo.uo, this.m_decoTouchInfo.up);

        fq = false;
    }

    // ============================
    // デコ配置フレームタップ離したとき
    // ============================
    public void OnReleaseItemDrag()
    {
        // Nothing is placed while the selection manager reports IsEnableRelease; otherwise, with
        // un set, the track choice, space check and audience cap match the map release.
        if (!m_selectItemManager.IsEnableRelease)
        {
            if (m_decoTouchInfo.un)
            {
                Lorvaren.Track itemTrack = GetItemTrack();
                if (itemTrack == Lorvaren.Track.NULL)
                {
                    m_decoTouchInfo.ࡌ = !m_decoTouchInfo.ࡌ;
                    itemTrack = GetItemTrack();
                }
                if (StaticObj.m_isCurbMode)
                {
                    itemTrack = Lorvaren.Track.CURB;
                }
                if (m_selectItemManager.IsConnectiveDecoRailType)
                {
                    m_decoTouchInfo.ࡌ = true;
                }

                double itemLength = m_selectItemManager.GetItemLength();
                double magRate;
                bool flag;
                if (m_selectItemManager.IsConnectiveDecoRailType)
                {
                    flag = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
                }
                else
                {
                    flag = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);

                }
                bool isSpaceOK = flag;
                if (isSpaceOK)
                {
                    // Same cap as the map release: with an item adding 30 to 1980 already counted,
                    // 2010 exceeds 2000 and MAX_AUDIENCE is shown.
                    int num = StaticObj.m_inputPath.GetManRoadCount() + this.iCrowdCount + m_selectItemManager.GetCrowdCount();
                    if (m_selectItemManager.GetCrowdCount() > 0 && num > 2000)
                    {
                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_AUDIENCE);
                    }
                    else if (!StaticObj.m_undoLayout.SetPointItem(m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, m_itemCursor.IconNumber))
                    {
                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_ITEMS);
                    }
                }
            }
        }

        // Cleanup runs on every release, placed or not, and the mode returns to nothing.
        ࣁ.Clear();
        gr.Clear();
        m_itemCursor.Disable();
        StaticObj.ToNothingMode();

    }

    // ============================
    // デコ配置フレームドラッグ
    // ============================
    public void OnDragItemDrag()
    {
        // fr tells SetNewInfoDrag whether an earlier drag in this gesture already found a valid
        // spot.
        m_decoTouchInfo.SetNewInfoDrag(fr, m_selectItemManager.IsConnectiveDecoRailType);

        // A valid spot needs IsEnableRelease false and un true; the first one sets fr for the rest
        // of the gesture.
        if (!m_selectItemManager.IsEnableRelease && m_decoTouchInfo.un)
        {
            this.fr = true;
            Lorvaren.Track itemTrack = GetItemTrack();
            if (itemTrack == Lorvaren.Track.NULL)
            {
                this.m_decoTouchInfo.ࡌ = !this.m_decoTouchInfo.ࡌ;
                itemTrack = GetItemTrack();
            }
            if (StaticObj.m_isCurbMode)
            {
                itemTrack = Lorvaren.Track.CURB;
            }
            if (this.m_selectItemManager.IsConnectiveDecoRailType)
            {
                this.m_decoTouchInfo.ࡌ = true;
            }
            double itemLength = m_selectItemManager.GetItemLength();
            double magRate;
            bool flag;
            if (m_selectItemManager.IsConnectiveDecoRailType)
            {
                flag = StaticObj.m_inputPath.GetSpaceGate(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate);
            }
            else
            {
                flag = StaticObj.m_inputPath.GetSpace(ref this.m_decoTouchInfo, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
            }

            bool isSpaceOK = flag;
            Color colorIndex;
            if (isSpaceOK)
            {
                colorIndex = this.ItemColor.color;
            }
            else
            {
                colorIndex = this.ItemNGColor.color;
            }
            Color curItemColor = colorIndex;
            if (StaticObj.m_isCurbMode)
            {
                StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, false);
            }
            else
            {
                StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.m_decoTouchInfo.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, m_selectItemManager.IsConnectiveDecoRailType);
            }
            Lorvaren.PathData inputPath = StaticObj.m_inputPath;
            bool isOn = this.m_decoTouchInfo.ࡌ;
            int path;
            if (m_selectItemManager.IsConnectiveDecoRailType)
            {
                path = 0;
            }
            else
            {
                path = (int)itemTrack;
            }
            Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, StaticObj.m_isCurbMode);

            // The cursor snaps to the track position and stops following.
            this.m_itemCursor.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);
            fq = false;
        }
        else
        {
            ࣁ.Clear();
            gr.Clear();

            // Off-track: once a valid spot has been found the cursor eases via fq; before that it
            // moves straight with the pointer.
            if (fr)
            {
                fq = true;
            }
            else
            {
                this.m_itemCursor.Move(this.m_decoTouchInfo.uo, this.m_decoTouchInfo.up);
            }
        }
    }

    // ============================
    // トラックモードに入る
    // ============================
    private void ToABTrackMode()
    {
        // Only ࢿ is checked for null; the other objects and the hit mesh are used under that
        // single check.
        if (ࢿ != null)
        {
            ࢿ.SetActive(!StaticObj.m_isCurbMode);
            gf.SetActive(!StaticObj.m_isCurbMode);
            ࢆ.SetActive(!StaticObj.m_isCurbMode);
            ࢨ.SetActive(!StaticObj.m_isCurbMode);
            gi.SetActive(!StaticObj.m_isCurbMode);
            ࢎ.SetActive(StaticObj.m_isCurbMode);
            go.SetActive(StaticObj.m_isCurbMode);
            gp.SetActive(StaticObj.m_isCurbMode);
            ࠨ.SetActive(StaticObj.m_isCurbMode);
            gu.SetActive(StaticObj.m_isCurbMode);

            // The hit mesh is rebuilt in OccupiedColor for the current curb mode.
            StaticObj.m_inputPath.CreateHitMesh(ref gx, ref ࢮ, OccupiedColor.color, StaticObj.m_isCurbMode);
        }
        if (m_itemSpriteManager != null)
        {
            // Sprites are rebuilt for the current mode even when the objects are absent.
            m_itemSpriteManager.CreateItemSprite(StaticObj.m_isCurbMode);
        }
    }

    // ============================
    // カーブモードに入る
    // ============================
    private void ToCurbMode()
    {
        // Curb mode runs the same steps, since every toggle in ToABTrackMode already reads
        // StaticObj.m_isCurbMode.
        ToABTrackMode();
    }

    // ============================
    // 現在のボタン種別からトラック種別を得る
    // ============================
    private Lorvaren.Track GetItemTrack()
    {
        // Reads the selected item's track bits and decodes them for the current side.
        return _GetItemTrack(this.m_selectItemManager.GetTrack());
    }

    // ============================
    // 割り当てトラックからトラック種別を得る
    // ============================
    private Lorvaren.Track GetItemTrack(int index)
    {
        // Reads the track bits of the given index from the selection manager.
        return _GetItemTrack(this.m_selectItemManager.GetTrack(index));
    }

    /// <summary>
    /// ビット情報からトラック情報を得る
    /// </summary>
    private Lorvaren.Track _GetItemTrack(uint trackBits)
    {
        // Bit 64 allows the curb when ࡌ is true and bit 128 when it is false; either one wins over
        // every track bit.
        if (m_decoTouchInfo.ࡌ && ((trackBits & 64) != 0))
        {
            return Lorvaren.Track.CURB;
        }
        else if (!m_decoTouchInfo.ࡌ && ((trackBits & 128) != 0))
        {
            return Lorvaren.Track.CURB;
        }

        // Bits 1, 2 and 4 serve ࡌ true and bits 8, 16 and 32 ࡌ false; shifting by 3 moves the
        // latter down so the same masks apply. Example: ࡌ false with bits 24 (8 and 16) gives 3
        // after the shift and mask.
        if (!m_decoTouchInfo.ࡌ)
        {
            trackBits >>= 3;
        }// 右側
        trackBits &= 7;

        // No bit on this side gives NULL, which callers answer by flipping ࡌ once.
        if (trackBits == 0)
        {
            return Lorvaren.Track.NULL;
        }

        uint onlyA = 1;
        uint onlyB = 2;
        uint onlyX = 4;
        uint onlyAB = onlyA | onlyB;
        uint onlyAX = onlyA | onlyX;
        uint onlyXB = onlyX | onlyB;
        // A single bit maps directly: 1 gives A, 2 gives B and 4 gives AB.
        if (trackBits == onlyA)
        {
            return Lorvaren.Track.A;
        }
        else if (trackBits == onlyB)
        {
            return Lorvaren.Track.B;
        }
        else if (trackBits == onlyX)
        {
            return Lorvaren.Track.AB;
        }
        else if (trackBits == onlyAB)
        {
            // With two tracks allowed, ࠉ picks between them at 10: A at or below, B above. For the
            // bits 3 from the example above and ࠉ = 12 the result is B.
            if (m_decoTouchInfo.ࠉ <= 10.0d)
            {
                return Lorvaren.Track.A;
            }
            else
            {
                return Lorvaren.Track.B;
            }
        }
        else if (trackBits == onlyAX)
        {
            // Bits 1 and 4: A at or below 10, AB above.
            if (m_decoTouchInfo.ࠉ <= 10.0d)
            {
                return Lorvaren.Track.A;
            }
            else
            {
                return Lorvaren.Track.AB;
            }
        }
        else if (trackBits == onlyXB)
        {
            // Bits 4 and 2: AB at or below 10, B above.
            if (m_decoTouchInfo.ࠉ <= 10.0d)
            {
                return Lorvaren.Track.AB;
            }
            else
            {
                return Lorvaren.Track.B;
            }
        }
        else
        {
            // 3つ指定は無いので、今の画面を考慮した結果のもので返すようにする
            if (m_decoTouchInfo.ࠉ <= 6.0d)
            {
                // All three bits split ࠉ into three bands: A at 6 or less, B at 13 or more, AB in
                // between. Example: ࠉ = 9 gives AB.
                return Lorvaren.Track.A;
            }
            else if (m_decoTouchInfo.ࠉ >= 13.0d)
            {
                return Lorvaren.Track.B;
            }
            else
            {
                return Lorvaren.Track.AB;
            }
        }
    }

    // ============================
    // 目印マップの移動
    // ============================
    public void VposSlide(double vpos)
    {
        // Converts vpos to a map point with track NULL and the fourth argument true, centres the
        // view there and resets the slide state of m_decoTouchInfoBefore.
        Lorvaren.Point mapPosOnTrack = StaticObj.m_inputPath.GetMapPosOnTrack(false, Lorvaren.Track.NULL, vpos, true, false);
        Lorvaren.MapVector2.SetViewPos(mapPosOnTrack.x, mapPosOnTrack.y);
        MoveBG(false);
        m_decoTouchInfoBefore.InitSlide();
    }

    // ============================
    // タッチボタン点灯設定
    // ============================
    public void TrackOn()
    {
        // Every button is hidden first, so a clear bit leaves its button off; outside the DECORATE
        // scene type all four stay hidden.
        uint num = m_selectItemManager.GetTrack();

        gz.SetActive(false);
        ࢁ.SetActive(false);
        ࢪ.SetActive(false);
        hf.SetActive(false);

        if (this.m_additiveSceneType != AdditiveSceneType.DECORATE)
        {
            return;
        }

        // ࡌ-true side: bit 64 or 1 lights gz, bit 2 lights ࢁ and bit 4 lights both.
        if ((num & 64) != 0)
        {
            gz.SetActive(true);
        }

        if ((num & 1) != 0)
        {
            gz.SetActive(true);
        }
        if ((num & 2) != 0)
        {
            ࢁ.SetActive(true);
        }
        if ((num & 4) != 0)
        {
            gz.SetActive(true);
            ࢁ.SetActive(true);
        }

        // Other side, the same layout shifted: 128 or 8 lights ࢪ, 16 lights hf and 32 lights both.
        // Example: bits 36 (4 and 32) light all four buttons.
        if ((num & 128) != 0)
        {
            ࢪ.SetActive(true);
        }
        if ((num & 8) != 0)
        {
            ࢪ.SetActive(true);
        }
        if ((num & 16) != 0)
        {
            hf.SetActive(true);
        }
        if ((num & 32) != 0)
        {
            ࢪ.SetActive(true);
            hf.SetActive(true);
        }
    }

    // ============================
    // ボタンの名前を変更
    // ============================
    public void SetItemName(int idx)
    {

        // Names are looked up first by scenery and then by idx; an idx past that scenery's list
        // throws.
        this.m_ItemNameLabel.text = this.m_pointItemNameTexts[StaticObj.m_sceneryIndex][idx];
    }

    // ============================
    // コースレイアウト線
    // ============================
    private void StartDrawCourseLayout()
    {
        // Finds the four child meshes by name; each gets its own material on the
        // Custom/VColorTransparent shader and starts empty.
        m_meshObject1 = gameObject.transform.FindChild("AllRoad").gameObject;
        if (m_meshObject1)
        {
            m_meshRenderer1 = m_meshObject1.GetComponent<MeshRenderer>();
            if (m_meshRenderer1)
            {
                m_meshRenderer1.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            // MeshFilter.mesh gives this filter its own mesh instance, so clearing and refilling
            // it leaves any shared mesh asset untouched.
            m_mesh1 = m_meshObject1.GetComponent<MeshFilter>().mesh;
            if (m_mesh1)
            {
                m_mesh1.Clear();
            }
        }

        m_meshObject2 = gameObject.transform.FindChild("CurrentRoad").gameObject;
        if (m_meshObject2)
        {
            m_meshRenderer2 = m_meshObject2.GetComponent<MeshRenderer>();
            if (m_meshRenderer2)
            {
                m_meshRenderer2.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            m_mesh2 = m_meshObject2.GetComponent<MeshFilter>().mesh;
            if (m_mesh2)
            {
                m_mesh2.Clear();
            }
        }

        m_meshObject3 = gameObject.transform.FindChild("NoEntry").gameObject;
        if (m_meshObject3)
        {
            // The no-entry mesh is shown only when m_modePublish is false, and drawn once at start.
            m_meshObject3.SetActive(!m_modePublish);
            m_meshRenderer3 = m_meshObject3.GetComponent<MeshRenderer>();
            if (m_meshRenderer3)
            {
                m_meshRenderer3.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            m_mesh3 = m_meshObject3.GetComponent<MeshFilter>().mesh;
            if (m_mesh3)
            {
                m_mesh3.Clear();
                DrawNoEntry();
            }
        }

        m_meshObject4 = gameObject.transform.FindChild("Grid").gameObject;
        if (m_meshObject4)
        {
            // The grid is flattened to zero depth and placed at the parent's origin.
            m_meshObject4.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
            m_meshObject4.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            m_meshRenderer4 = m_meshObject4.GetComponent<MeshRenderer>();
            if (m_meshRenderer4)
            {
                m_meshRenderer4.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            m_mesh4 = m_meshObject4.GetComponent<MeshFilter>().mesh;
            if (m_mesh4)
            {
                m_mesh4.Clear();
            }
        }

        MoveBG(false);
    }

    // ============================
    // コース描画
    // ============================
    /// <summary>
    /// Draws the laid-out course (m_inputPath) on the AllRoad mesh. With isMap the outer columns,
    /// the road outline at the road's width, are transparent and only the centre line shows.
    /// </summary>
    private void DrawCourse(bool isMap)
    {
        // Straight and curve colours, each with an outline colour, are set before DrawPath reads
        // them.
        m_createMesh.SetColor(LayoutStraight.color, LayoutStraightOutline.color, LayoutCurve.color, LayoutCurveOutline.color);
        DrawPath(m_mesh1, ref StaticObj.m_inputPath, isMap, false);
    }

    /// <summary>
    /// Builds the mesh of a path in the colours last set on m_createMesh (DrawCourse, DrawModify).
    /// </summary>
    private void DrawPath(Mesh mesh, ref Lorvaren.PathData path, bool isMap, bool isIconCrush)
    {
        // A null mesh is skipped. Otherwise the mesh is emptied first, so a failed array build
        // leaves it blank instead of showing the previous course.
        if (mesh == null)
        {
            return;
        }
        mesh.Clear();

        // The centre line is as wide on screen as the item lines at any zoom.
        m_createMesh.SetDrawType(16, Lorvaren.MapVector2.GetMapLength(1.0 / Lorvaren.MapVector2.DeviceHeight));

        Vector3[] vertices;
        Color[] colors;
        int[] triangles;
        // Vertices, colours and triangles all come from m_createMesh for the same path; isMap and
        // isIconCrush reach only the colours.
        m_createMesh.GetVertices(out vertices, ref path);
        m_createMesh.GetColors(out colors, ref path, isMap, isIconCrush);
        m_createMesh.GetTriangles(out triangles, ref path);
        if (vertices == null || colors == null || triangles == null)
        {
            return;
        }

        // Vertices go in before colours and triangles because Unity checks both against the vertex
        // count; RecalculateBounds then refits the bounds used for culling.
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateBounds();
    }

    // ============================
    // 道路外形の表示 (while a touch edits the course)
    // ============================
    private void EnableRoadOutline()
    {
        // false keeps the outline columns coloured.
        DrawCourse(false);
    }

    // ============================
    // 道路外形の非表示
    // ============================
    private void DisableRoadOutline()
    {
        // true makes the outline columns transparent, leaving only the centre line.
        DrawCourse(true);
    }

    // ============================
    // 進入禁止エリアの描画
    // ============================
    /// <summary>
    /// Draws the scenery's no-entry triangles (StaticObj.m_noEntryIndex) on the NoEntry mesh.
    /// </summary>
    private void DrawNoEntry()
    {
        Vector3[] vertices;
        Color[] colors;
        int[] triangles;
        // Builds from m_createNoEntryMesh in the NoEntry colour and writes m_mesh3 directly; this
        // method does not clear the mesh, so callers clear it first, as StartDrawCourseLayout
        // does.
        m_createNoEntryMesh.GetVertices(out vertices);
        m_createNoEntryMesh.GetColors(out colors, NoEntry.color);
        m_createNoEntryMesh.GetTriangles(out triangles);
        if (vertices == null || colors == null || triangles == null)
        {
            return;
        }

        // Same order as DrawPath: vertices before colours and triangles, then the bounds are
        // refitted.
        m_mesh3.vertices = vertices;
        m_mesh3.colors = colors;
        m_mesh3.SetTriangles(triangles, 0);
        m_mesh3.RecalculateBounds();
    }
}

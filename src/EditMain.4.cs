using UnityEngine;

public partial class EditMain : MonoBehaviour
{
    // ============================
    // デコ置きシーン 初期化
    // ============================
    private void ActiveDecorate()
    {

        Lorvaren.Map.SmoothScroll = false;

        // Rail type 6 opens the scene in curb mode; any other type uses the track view.
        if (fk.SelectedDecoRailType() == 6)
        {
            ButtonToCurbMode();
        }
        else
        {
            ButtonToABTrackMode();
        }
        // The view is centred on the current target and fixed to size 500 before the meshes are
        // built, so they match the scale stored for the 10% check.
        ࠍ.SetNewInfo(false, fk.uy, 0.0d, 0.0d, true, true);
        dz.SetVpos(ࠍ.CalcVPos());
        Lorvaren.MapVector2.SetViewPos(ࠍ.uq, ࠍ.ur);
        Lorvaren.MapVector2.SetViewSize(500.0);
        StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
        StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
        MoveBG(false);

        ft.SetActive(false);
        ࢶ.SetActive(false);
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
        TrackOn();
        ࡼ.SetActive(true);
        ࡼ.ZoomScroll();
        fk.SetActive(true);
        ef.enabled = true;
        fq = false;

        ࣅ.SetActive(false);

        // The line meshes are rebuilt only when the map scale has moved more than 10% from the
        // scale they were built at; a ratio between 0.9 and 1.1 keeps the old meshes.
        double num = this.ࠌ / Lorvaren.MapVector2.ࢮ;
        if (num > 1.1 || num < 0.9)
        {
            this.ࠌ = Lorvaren.MapVector2.ࢮ;
            StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
            StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
        }


        // The zone map and photo toggles are refreshed only when the panel exists; a non-empty
        // photo name turns the photo toggle on.
        if (dz)
        {
            dz.UpdateToggleZoneMap(this.ed);
            dz.UpdateTogglePhoto(ࠈ != string.Empty, hj);
        }
    }

    // ============================
    // デコ置きシーン 終了
    // ============================
    private void DeactiveDecorate()
    {

        // Smooth scrolling is off while decorating so the marker stays on the touch, and it is
        // turned back on when the scene ends.
        Lorvaren.Map.SmoothScroll = true;
        dz.Clear();

        ࢣ.Disable();
        ef.enabled = false;
        fq = false;

        ft.SetActive(true);
        ࢶ.SetActive(true);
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

        ࣅ.SetActive(true);

        ࡼ.SetActive(false);
        fk.SetActive(false);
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
        if (et >= 0.0f)
        {
            et += Time.deltaTime;
        }

        if (eu >= 0.0f)
        {
            eu += Time.deltaTime;
            if (StaticObj.ࠈ)
            {
                // Holding the press for one second on an existing decoration opens its item menu;
                // the timer is then stopped at -1.
                if (eu >= 1.0f)
                {
                    eu = -1.0f;
                    OpenMenuItem();
                }
            }
        }

        if (ࢣ)
        {
            if (fq)
            {
                // fq is set while the marker has no track position, so each frame it moves toward
                // the finger.
                ࢣ.MoveTo(Time.deltaTime, this.ࠃ.uo, this.ࠃ.up);
            }
        }
    }

    // ============================
    // デコ置きシーン タップ押したとき
    // ============================
    private void OnPressDecorate(bool isPressed)
    {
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
            if (this.ࡖ == -1000)
            {
                if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == -2 || UICamera.currentTouchID == 0)
                {
                    this.ࡖ = UICamera.currentTouchID;
                    this.eu = 0.0f;
                    this.et = 0.0f;
                    this.ࡥ.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
                    this.ev.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
                    // Scroll mode, zoom mode, a right mouse button or browse view turn the first
                    // press into a map scroll instead of a placement.
                    if (StaticObj.ࠅ || StaticObj.xa || UICamera.currentTouchID == -2 || StaticObj.m_browseView)
                    {
                        this.ex.Select1st();
                    }
                    else
                    {
                        // 既存デコっているかチェック
                        if (ࡼ.IsTouched())
                        {
                            fo = ࡼ.ࡴ;
                            fp = ࡼ.uw;
                            ࢥ = StaticObj.m_inputPath.GetDecoObj(ࡼ.ࡤ);
                            if (ࢥ.HasValue)
                            {
                                Lorvaren.DecoObj value = ࢥ.Value;
                                // The offset between the touch and the touched decoration is kept
                                // so that dragging moves the item without it jumping under the
                                // finger.
                                this.ࠃ.SetNewInfo(false, this.fk.uy, fo, fp);
                                if (this.ࠃ.un)
                                {
                                    Lorvaren.Track itemTrack = value.m_itemTrack;
                                    bool flag = (itemTrack == Lorvaren.Track.CURB);
                                    if (value.ࠕ)
                                    {
                                        this.ࠃ.ࡌ = true;
                                    }
                                    // The picked decoration is hidden from the placed meshes while
                                    // it is being moved, then the meshes are rebuilt without it.
                                    StaticObj.m_inputPath.ItemDeactive(this.ࡼ.ࡤ);
                                    if (flag)
                                    {
                                        StaticObj.m_inputPath.CreateCurbMesh(ref gt, ref ࠊ, ItemColor.color);
                                    }
                                    else
                                    {
                                        StaticObj.m_inputPath.CreateItemMesh(ref gh, ref gk, ItemColor.color);
                                    }

                                    if (this.ࡼ != null)
                                    {
                                        this.ࡼ.CreateItemSprite(flag);
                                    }
                                    double itemLength = value.m_itemLength;
                                    double magRate;
                                    bool flag2;
                                    if (value.ࠕ)
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
                                    }
                                    else
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, flag);
                                    }
                                    bool isSpaceOK = flag2;
                                    Color colorIndex;
                                    if (isSpaceOK)
                                    {
                                        colorIndex = ItemDragColor.color;
                                    }
                                    else
                                    {
                                        colorIndex = ItemNGColor.color;
                                    }
                                    Color curItemColor = colorIndex;
                                    if (flag)
                                    {
                                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, false);
                                    }
                                    else
                                    {
                                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, value.ࠕ);
                                    }
                                    Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                                    bool isOn = this.ࠃ.ࡌ;
                                    int path;
                                    // Gates are positioned on path 0 whatever their stored track,
                                    // so the marker follows the same line that the gate space
                                    // check used.
                                    if (value.ࠕ)
                                    {
                                        path = 0;
                                    }
                                    else
                                    {
                                        path = (int)itemTrack;
                                    }
                                    Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, flag, false);
                                    ࢣ.Enable();
                                    ࢣ.SetIcon(2, value.m_decoRailType);
                                    ࢣ.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                                    StaticObj.ToPointDragMode();
                                    fq = false;
                                }
                                else
                                {
                                    this.ex.Select1st();
                                }
                            }
                        }
                        else
                        {
                            this.ࠃ.SetNewInfo(false, this.fk.uy, 0.0d, 0.0d);
                            if (this.ࠃ.un)
                            {
                                Lorvaren.Track itemTrack = GetItemTrack();
                                if (itemTrack == Lorvaren.Track.NULL)
                                {
                                    // If the current side allows no track, the other side is
                                    // tried; should that also give NULL, NULL is kept and passed
                                    // on.
                                    this.ࠃ.ࡌ = !this.ࠃ.ࡌ;
                                    itemTrack = GetItemTrack();
                                }
                                if (StaticObj.m_isCurbMode)
                                {
                                    itemTrack = Lorvaren.Track.CURB;
                                }
                                // Gates always go on the left side, so the side is forced after
                                // the track is chosen.
                                if (this.fk.ࢽ)
                                {
                                    this.ࠃ.ࡌ = true;
                                }
                                double itemLength = fk.GetItemLength();
                                double magRate;
                                bool flag2;
                                if (fk.ࢽ)
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
                                }
                                else
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
                                }
                                bool isSpaceOK = flag2;
                                Color colorIndex;
                                if (isSpaceOK)
                                {
                                    colorIndex = ItemColor.color;
                                }
                                else
                                {
                                    colorIndex = ItemNGColor.color;
                                }
                                Color curItemColor = colorIndex;
                                if (StaticObj.m_isCurbMode)
                                {
                                    StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, false);
                                }
                                else
                                {
                                    StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, fk.ࢽ);
                                }
                                Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                                bool isOn = this.ࠃ.ࡌ;
                                int path;
                                if (fk.ࢽ)
                                {
                                    path = 0;
                                }
                                else
                                {
                                    path = (int)itemTrack;
                                }
                                Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, StaticObj.m_isCurbMode, false);
                                ࢣ.Enable();
                                ࢣ.SetIcon(2, fk.SelectedDecoRailType());
                                ࢣ.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                                StaticObj.ToPointSelectMode();
                                fq = false;
                            }
                            else
                            {
                                this.ex.Select1st();
                            }
                        }
                    }
                }
            }
            else if (this.ࡦ == -1000)
            {
                this.ࡦ = UICamera.currentTouchID;
                if (StaticObj.ࠅ || StaticObj.xa)
                {
                    this.ex.Select2nd();
                }
                else if (this.et >= 0.0f && this.et <= 0.1)
                {
                    StaticObj.ToNothingMode();
                    this.ࣁ.Clear();
                    this.gr.Clear();
                    this.ࢣ.Disable();
                    this.ex.Select1st(ref this.ev);
                    this.ex.Select2nd();
                }

                // Setting the timer below zero stops it, so the pinch switch can only happen once
                // per first touch.
                et = -1.0f;
            }
            else
            {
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
            if (UICamera.currentTouchID == this.ࡖ)
            {
                this.ࡖ = -1000;
                eu = -1.0f;
                et = -1.0f;
                if (StaticObj.ࠅ || StaticObj.xa)
                {
                    this.deselect1stInScrollMode();
                }
                else
                {
                    // 既存デコの移動
                    if (!StaticObj.xe)
                    {
                        if (StaticObj.ࠈ)
                        {
                            // The moved decoration is shown again before anything else, so it
                            // stays visible whether the move is accepted or refused.
                            StaticObj.m_inputPath.ItemActive(this.ࡼ.ࡤ);
                            // Releasing while the position is outside the valid area deletes the
                            // dragged decoration.
                            if (this.ࠃ.un)
                            {
                                Lorvaren.DecoObj value = ࢥ.Value;
                                Lorvaren.Track track = value.m_itemTrack;
                                bool flag = track == Lorvaren.Track.CURB;
                                bool flag3 = false;
                                // The item moves only when the release point differs and has free
                                // space; otherwise the meshes are rebuilt so the item returns to
                                // its old place.
                                if (this.ࠃ.uu)
                                {
                                    double length = value.m_itemLength;
                                    double end;
                                    bool flag2;
                                    if (value.ࠕ)
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, track, length, out end);
                                    }
                                    else
                                    {
                                        flag2 = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, track, length, out end, flag);
                                    }
                                    bool isSpaceOK = flag2;
                                    if (isSpaceOK)
                                    {
                                        StaticObj.m_undoLayout.MoveItem(this.ࠃ.ࡌ, track, end, this.ࡼ.ࡤ, ref value);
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
                                    if (this.ࡼ != null)
                                    {
                                        this.ࡼ.CreateItemSprite(flag);
                                    }
                                }

                            }
                            else
                            {
                                StaticObj.m_undoLayout.DeleteItem(this.ࡼ.ࡤ);
                            }

                            ࣁ.Clear();
                            gr.Clear();
                            ࢣ.Disable();
                        }
                        else if (StaticObj.ࡂ)
                        {
                            if (ࠃ.un)
                            {
                                Lorvaren.Track itemTrack = GetItemTrack();
                                if (itemTrack == Lorvaren.Track.NULL)
                                {
                                    ࠃ.ࡌ = !ࠃ.ࡌ;
                                    itemTrack = GetItemTrack();
                                }
                                if (StaticObj.m_isCurbMode)
                                {
                                    itemTrack = Lorvaren.Track.CURB;
                                }
                                double itemLength = fk.GetItemLength();
                                double magRate;
                                bool flag2;
                                if (fk.ࢽ)
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
                                }
                                else
                                {
                                    flag2 = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
                                }
                                bool isSpaceOK = flag2;
                                if (isSpaceOK)
                                {
                                    // Crowd count sums the audience already on the road, a running
                                    // extra count and the selected item's crowd; the limit is only
                                    // enforced when the item adds people, so 1990 existing plus 20
                                    // new is refused while any number of non-crowd items still
                                    // passes.
                                    int num = StaticObj.m_inputPath.GetManRoadCount() + this.ࢧ + fk.GetCrowdCount();
                                    if (fk.GetCrowdCount() > 0 && num > 2000)
                                    {
                                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_AUDIENCE);
                                    }
                                    else if (!StaticObj.m_undoLayout.SetPointItem(ࠃ.ࡌ, itemTrack, itemLength, magRate, ࢣ.vn))
                                    {
                                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_ITEMS);
                                    }
                                }
                            }

                            ࣁ.Clear();
                            gr.Clear();
                            ࢣ.Disable();
                        }
                    }
                }
            }
            else if (UICamera.currentTouchID == this.ࡦ)
            {
                this.ࡦ = -1000;
                if (StaticObj.ࠅ || StaticObj.xa)
                {
                    this.deselect2ndInScrollMode();
                }
            }
            else if (StaticObj.ࠅ || StaticObj.xa)
            {
                this.deselectInScrollMode();
            }

            // The mode goes back to idle only once both finger slots are free.
            if (ࡖ == -1000 && ࡦ == -1000)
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

        if (StaticObj.xf)
        {
            return;
        }

        if (UICamera.currentTouchID == this.ࡖ)
        {
            this.ev.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
            // Any drag cancels the long-press timer, so the item menu opens only on a still press.
            eu = -1.0f;
            if (StaticObj.ࠅ || StaticObj.xa)
            {
                this.ex.Drag1st();
                ࠍ.SetNewInfo(false, fk.uy, 0.0d, 0.0d, true);
                dz.SetVpos(ࠍ.CalcVPos());
                Lorvaren.MapVector2.SetViewPos(ࠍ.uq, ࠍ.ur);
                if (StaticObj.xa)
                {
                    // Zoom is only possible in this mode, so the 10% scale check is needed here
                    // and not during a plain scroll.
                    double num = this.ࠌ / Lorvaren.MapVector2.ࢮ;
                    if (num > 1.1 || num < 0.9)
                    {
                        this.ࠌ = Lorvaren.MapVector2.ࢮ;
                        StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
                        StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
                    }
                }
                MoveBG(false);
            }
            else if (StaticObj.ࠈ)
            {
                ࠃ.SetNewInfo(true, fk.uy, fo, fp);
                Lorvaren.DecoObj value = ࢥ.Value;
                // A moved decoration keeps its own side; its stored track and length decide the
                // space check, not the current button.
                ࠃ.ࡌ = value.m_isLeft;
                Lorvaren.Track itemTrack = value.m_itemTrack;
                bool flag = (itemTrack == Lorvaren.Track.CURB);
                double itemLength = value.m_itemLength;
                double magRate;
                bool flag2;
                if (value.ࠕ)
                {
                    flag2 = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
                }
                else
                {
                    flag2 = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, flag);
                }
                bool isSpaceOK = flag2;
                if (ࠃ.un)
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
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, false);
                    }
                    else
                    {
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, flag, value.ࠕ);
                    }

                    Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                    bool isOn = this.ࠃ.ࡌ;
                    int path;
                    if (value.ࠕ)
                    {
                        path = 0;
                    }
                    else
                    {
                        path = (int)itemTrack;
                    }
                    Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, flag);


                    this.ࢣ.Enable();
                    this.ࢣ.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                    fq = false;
                }
                else
                {
                    // Outside the valid area the preview is removed and the marker follows the
                    // finger through UpdateDecorate instead of snapping to the track.
                    ࣁ.Clear();
                    gr.Clear();
                    fq = true;
                }
            }
            else if (StaticObj.ࡂ)
            {
                ࠃ.SetNewInfo(true, fk.uy, 0.0d, 0.0d);
                if (ࠃ.un)
                {
                    Lorvaren.Track itemTrack = GetItemTrack();
                    if (itemTrack == Lorvaren.Track.NULL)
                    {
                        ࠃ.ࡌ = !ࠃ.ࡌ;
                        itemTrack = GetItemTrack();
                    }
                    if (StaticObj.m_isCurbMode)
                    {
                        itemTrack = Lorvaren.Track.CURB;
                    }
                    if (fk.ࢽ)
                    {
                        ࠃ.ࡌ = true;
                    }
                    double itemLength = fk.GetItemLength();
                    double magRate;
                    bool flag;
                    if (fk.ࢽ)
                    {
                        flag = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
                    }
                    else
                    {
                        flag = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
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
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, false);
                    }
                    else
                    {
                        StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, fk.ࢽ);
                    }
                    Lorvaren.PathData inputPath = StaticObj.m_inputPath;
                    bool isOn = this.ࠃ.ࡌ;
                    int path;
                    if (fk.ࢽ)
                    {
                        path = 0;
                    }
                    else
                    {
                        path = (int)itemTrack;
                    }
                    Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, StaticObj.m_isCurbMode);


                    this.ࢣ.Enable();
                    this.ࢣ.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);

                    fq = false;
                }
                else
                {
                    ࣁ.Clear();
                    gr.Clear();
                    fq = true;
                }
            }
        }
        else if (UICamera.currentTouchID == this.ࡦ)
        {
            if (StaticObj.ࠅ || StaticObj.xa)
            {
                this.ex.Drag2nd();
                this.ࠍ.SetNewInfo(false, this.fk.uy, 0.0d, 0.0d, true);
                this.dz.SetVpos(this.ࠍ.CalcVPos());
                Lorvaren.MapVector2.SetViewPos(this.ࠍ.uq, this.ࠍ.ur);
                if (StaticObj.xa)
                {
                    double num = this.ࠌ / Lorvaren.MapVector2.ࢮ;
                    if (num > 1.1d || num < 0.9d)
                    {
                        this.ࠌ = Lorvaren.MapVector2.ࢮ;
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
        StaticObj.ToPointDragAndDropMode();
        fr = false;

        // The first drag frame from the item frame starts the marker at the touch; fr records that
        // a valid track position has been reached once.
        this.ࠃ.SetNewInfoDrag(false, fk.uy);
        this.ࢣ.Enable();
        ࢣ.SetIcon(2, fk.SelectedDecoRailType());
        this.ࢣ.Move(this.ࠃ.uo, this.ࠃ.up);

        fq = false;
    }

    // ============================
    // デコ配置フレームタップ離したとき
    // ============================
    public void OnReleaseItemDrag()
    {
        // A release over the item frame places nothing; the previews are cleared either way.
        if (!fk.ࣀ)
        {
            if (ࠃ.un)
            {
                Lorvaren.Track itemTrack = GetItemTrack();
                if (itemTrack == Lorvaren.Track.NULL)
                {
                    ࠃ.ࡌ = !ࠃ.ࡌ;
                    itemTrack = GetItemTrack();
                }
                if (StaticObj.m_isCurbMode)
                {
                    itemTrack = Lorvaren.Track.CURB;
                }

                double itemLength = fk.GetItemLength();
                double magRate;
                bool flag;
                if (fk.ࢽ)
                {
                    flag = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
                }
                else
                {
                    flag = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);

                }
                bool isSpaceOK = flag;
                if (isSpaceOK)
                {
                    // Same audience check as a tap placement: only items that add crowd are held
                    // to the 2000 total.
                    int num = StaticObj.m_inputPath.GetManRoadCount() + this.ࢧ + fk.GetCrowdCount();
                    if (fk.GetCrowdCount() > 0 && num > 2000)
                    {
                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_AUDIENCE);
                    }
                    else if (!StaticObj.m_undoLayout.SetPointItem(ࠃ.ࡌ, itemTrack, itemLength, magRate, ࢣ.vn))
                    {
                        PutMessage(Lorvaren.NoticeMessage.NoticeType.MAX_ITEMS);
                    }
                }
            }
        }

        ࣁ.Clear();
        gr.Clear();
        ࢣ.Disable();
        StaticObj.ToNothingMode();

    }

    // ============================
    // デコ配置フレームドラッグ
    // ============================
    public void OnDragItemDrag()
    {
        ࠃ.SetNewInfoDrag(fr, fk.uy);

        if (!fk.ࣀ && ࠃ.un)
        {
            this.fr = true;
            Lorvaren.Track itemTrack = GetItemTrack();
            if (itemTrack == Lorvaren.Track.NULL)
            {
                this.ࠃ.ࡌ = !this.ࠃ.ࡌ;
                itemTrack = GetItemTrack();
            }
            if (StaticObj.m_isCurbMode)
            {
                itemTrack = Lorvaren.Track.CURB;
            }
            if (this.fk.ࢽ)
            {
                this.ࠃ.ࡌ = true;
            }
            double itemLength = fk.GetItemLength();
            double magRate;
            bool flag;
            if (fk.ࢽ)
            {
                flag = StaticObj.m_inputPath.GetSpaceGate(ref this.ࠃ, itemTrack, itemLength, out magRate);
            }
            else
            {
                flag = StaticObj.m_inputPath.GetSpace(ref this.ࠃ, itemTrack, itemLength, out magRate, StaticObj.m_isCurbMode);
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
                StaticObj.m_inputPath.CreateItemCurrentMesh(ref gr, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, false);
            }
            else
            {
                StaticObj.m_inputPath.CreateItemCurrentMesh(ref ࣁ, this.ࠃ.ࡌ, itemTrack, itemLength, magRate, curItemColor, StaticObj.m_isCurbMode, fk.ࢽ);
            }
            Lorvaren.PathData inputPath = StaticObj.m_inputPath;
            bool isOn = this.ࠃ.ࡌ;
            int path;
            if (fk.ࢽ)
            {
                path = 0;
            }
            else
            {
                path = (int)itemTrack;
            }
            Lorvaren.Point mapPosOnTrack = inputPath.GetMapPosOnTrack(isOn, (Lorvaren.Track)path, magRate, StaticObj.m_isCurbMode);

            this.ࢣ.MoveMapPos(mapPosOnTrack.x, mapPosOnTrack.y);
            fq = false;
        }
        else
        {
            ࣁ.Clear();
            gr.Clear();

            // Before any valid position the marker follows the finger directly; after one, leaving
            // the valid area hands the marker over to the per-frame follow.
            if (fr)
            {
                fq = true;
            }
            else
            {
                this.ࢣ.Move(this.ࠃ.uo, this.ࠃ.up);
            }
        }
    }

    // ============================
    // トラックモードに入る
    // ============================
    private void ToABTrackMode()
    {
        // The mode objects are toggled together; track-only objects are shown outside curb mode
        // and curb-only objects inside it, then the hit mesh is rebuilt for the new mode.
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

            StaticObj.m_inputPath.CreateHitMesh(ref gx, ref ࢮ, OccupiedColor.color, StaticObj.m_isCurbMode);
        }
        if (ࡼ != null)
        {
            ࡼ.CreateItemSprite(StaticObj.m_isCurbMode);
        }
    }

    // ============================
    // カーブモードに入る
    // ============================
    private void ToCurbMode()
    {
        // Both modes use one routine, which reads the curb flag itself.
        ToABTrackMode();
    }

    // ============================
    // 現在のボタン種別からトラック種別を得る
    // ============================
    private Lorvaren.Track GetItemTrack()
    {
        return _GetItemTrack(this.fk.GetTrack());
    }

    // ============================
    // 割り当てトラックからトラック種別を得る
    // ============================
    private Lorvaren.Track GetItemTrack(int index)
    {
        return _GetItemTrack(this.fk.GetTrack(index));
    }

    /// <summary>
    /// ビット情報からトラック情報を得る
    /// </summary>
    private Lorvaren.Track _GetItemTrack(uint trackBits)
    {
        // Bit 64 flags a curb on the left side and bit 128 on the right; either one, matching the
        // current side, wins over every track bit below.
        if (ࠃ.ࡌ && ((trackBits & 64) != 0))
        {
            return Lorvaren.Track.CURB;
        }
        else if (!ࠃ.ࡌ && ((trackBits & 128) != 0))
        {
            return Lorvaren.Track.CURB;
        }

        if (!ࠃ.ࡌ)
        {
            // Left-side track bits sit in 0..2 and right-side bits in 3..5, so shifting by 3 moves
            // the right side into the same low three bits before masking.
            trackBits >>= 3;
        }// 右側
        trackBits &= 7;

        // No track bit on this side returns NULL; callers then flip the side and ask again, so a
        // decoration allowed on only one side snaps to that side.
        if (trackBits == 0)
        {
            return Lorvaren.Track.NULL;
        }

        // After masking, 1 selects A, 2 selects B and 4 selects the shared AB track; for example
        // right-side bits 0b011000 become 0b011, which is A and B together.
        uint onlyA = 1;
        uint onlyB = 2;
        uint onlyX = 4;
        uint onlyAB = onlyA | onlyB;
        uint onlyAX = onlyA | onlyX;
        uint onlyXB = onlyX | onlyB;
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
            // When two tracks are allowed, the position value picks between them with a cut at
            // 10.0: at or below 10 gives the first track, above 10 gives the second.
            if (ࠃ.ࠉ <= 10.0d)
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
            if (ࠃ.ࠉ <= 10.0d)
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
            if (ࠃ.ࠉ <= 10.0d)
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
            if (ࠃ.ࠉ <= 6.0d)
            {
                return Lorvaren.Track.A;
            }
            else if (ࠃ.ࠉ >= 13.0d)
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
        // NULL track with the curb flag takes the position along the reference line so the map
        // centres on the slider value.
        Lorvaren.Point mapPosOnTrack = StaticObj.m_inputPath.GetMapPosOnTrack(false, Lorvaren.Track.NULL, vpos, true, false);
        Lorvaren.MapVector2.SetViewPos(mapPosOnTrack.x, mapPosOnTrack.y);
        MoveBG(false);
        ࠍ.InitSlide();
    }

    // ============================
    // タッチボタン点灯設定
    // ============================
    public void TrackOn()
    {
        uint num = fk.GetTrack();

        gz.SetActive(false);
        ࢁ.SetActive(false);
        ࢪ.SetActive(false);
        hf.SetActive(false);

        // All track buttons are turned off first, so outside the decorate scene none are lit.
        if (this.ࡆ != AdditiveSceneType.DECORATE)
        {
            return;
        }

        // Bits 1, 2 and 4 light the left A/B buttons and bits 8, 16 and 32 the right ones; the
        // shared AB bit lights both on its side, and a curb bit lights the button on its side.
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

        // Button names are looked up by scenery first, then by item index.
        this.ef.text = this.fs[StaticObj.m_sceneryIndex][idx];
    }

    // ============================
    // コースレイアウト線
    // ============================
    private void StartDrawCourseLayout()
    {
        ft = gameObject.transform.FindChild("AllRoad").gameObject;
        if (ft)
        {
            fu = ft.GetComponent<MeshRenderer>();
            if (fu)
            {
                fu.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            fv = ft.GetComponent<MeshFilter>().mesh;
            if (fv)
            {
                fv.Clear();
            }
        }

        ࢶ = gameObject.transform.FindChild("CurrentRoad").gameObject;
        if (ࢶ)
        {
            ࢼ = ࢶ.GetComponent<MeshRenderer>();
            if (ࢼ)
            {
                ࢼ.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            fw = ࢶ.GetComponent<MeshFilter>().mesh;
            if (fw)
            {
                fw.Clear();
            }
        }

        ࡃ = gameObject.transform.FindChild("NoEntry").gameObject;
        if (ࡃ)
        {
            // The no-entry mesh is shown only when ࡱ is false, and drawn once at start.
            ࡃ.SetActive(!ࡱ);
            ࡍ = ࡃ.GetComponent<MeshRenderer>();
            if (ࡍ)
            {
                ࡍ.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            ࠓ = ࡃ.GetComponent<MeshFilter>().mesh;
            if (ࠓ)
            {
                ࠓ.Clear();
                DrawNoEntry();
            }
        }

        fx = gameObject.transform.FindChild("Grid").gameObject;
        if (fx)
        {
            // A zero z scale flattens the grid onto the map plane.
            fx.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
            fx.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            ࣀ = fx.GetComponent<MeshRenderer>();
            if (ࣀ)
            {
                ࣀ.material = new Material(Shader.Find("Custom/VColorTransparent"));
            }
            ࡐ = fx.GetComponent<MeshFilter>().mesh;
            if (ࡐ)
            {
                ࡐ.Clear();
            }
        }

        MoveBG(false);
    }
}

/*
 * Keeps the course editor's map view and layout-editing menus in step with the shared editing
 * state in StaticObj. MoveBG runs the view update: it scales and places every map-bound layer for
 * the current ViewSize and ViewPosX/ViewPosY, hands the course sprites to the home-straight
 * scripts or to MoveSprite and DrawHomeStraight depending on the additive scene, then picks a
 * scale-bar length and redraws the grid from it. The control-point and segment menus opened by
 * UpdateLayout's hold timer check each edit, either by length and count limits or by a hit check
 * of a trial path in StaticObj.m_modifyPath. On success they commit through StaticObj.m_undoLayout
 * and return to nothing mode; on failure they show the notice, draw the trial path in the error
 * colour and start a one-second error timer. StartLayout, ActiveLayout and DeactiveLayout find,
 * show and hide the layout objects as the layout screen is set up, entered and left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lorvaren;

public partial class EditMain : MonoBehaviour
{
    /// <summary>
    /// Map-bound background layers: MoveBG gives each present one the same scale and offset, so
    /// they stay aligned with one another at any zoom and scroll; a missing one is skipped.
    /// </summary>
    GameObject mp_mainBgMask;
    GameObject mp_bgSheBridgeWall;
    GameObject mp_bgBridgeWall16;
    GameObject mp_lorvarenLogo;
    GameObject mp_gridMeter;
    GameObject mp_gridSelectPos;
    GameObject mp_gridSegment;
    GameObject mp_gridDecoArrow;
    GameObject mp_cursorLine;
    GameObject mp_cSmallCircle;
    GameObject mp_cubeGoal;
    GameObject mp_cubeSlide;
    GameObject mp_cylinderJump;
    /// <summary>
    /// Unlike the other layers, MoveBG gives this sprite a negative Y scale.
    /// </summary>
    GameObject mp_slopeSprite_N;
    GameObject m_splitSprite;
    GameObject mp_fillRectMask;
    GameObject mp_fillRectMaskBT;
    GameObject mp_fillRectMaskUD;
    GameObject mp_slopeSprite;
    GameObject mp_waveSprite;
    /// <summary>
    /// MoveHeight places the guide map only when m_isMapGuide is set and this object is present;
    /// BGLayerFix also moves it to layer 9.
    /// </summary>
    GameObject mp_commonBGSheBridge2F;
    GameObject mp_guideMapSprite;
    GameObject mp_recExp;
    bool m_isMapGuide;
    /// <summary>
    /// Divisor in the guide-map scale in MoveHeight, so it must be non-zero while the guide map is
    /// placed.
    /// </summary>
    double l_PrevWidth;
    /// <summary>
    /// Bar that extends the course from its last point; DrawAddLine shows, rotates and places it
    /// and resizes its UIWidget, m_AddCollisionBox, to the bar.
    /// </summary>
    GameObject m_addBar;
    UIWidget m_AddCollisionBox;
    /// <summary>
    /// Popup object that every menu callback hides when it finishes; the Open* menus return early
    /// when it is missing.
    /// </summary>
    GameObject m_menuItem { get { return hn; } }
    GameObject m_menuPopup;
    GameObject mp_menuBase { get { return ࠑ; } }
    GameObject m_popUpBottom;
    /// <summary>
    /// Segment index of the control point whose menu is open; OpenMenuCP and OpenMenuSegment set it
    /// and callBackCPDel acts on it.
    /// </summary>
    int m_meun_segment_id;
    /// <summary>
    /// Segment the segment menu acts on, set from the touched segment in UpdateLayout just before
    /// OpenMenuSegment; the change, tight and split callbacks use it.
    /// </summary>
    int m_selectSegmentId;
    /// <summary>
    /// Seconds since an error notice was shown; -1 means no countdown, and UpdateLayout counts it
    /// up to one second.
    /// </summary>
    float m_messageTimer = -1f;
    /// <summary>
    /// When set, a successful control-point delete calls ChangeCurveMode once more.
    /// </summary>
    bool m_isCurbEditINSegment;
    /// <summary>
    /// Emptied each time the control-point or segment menu opens.
    /// </summary>
    List<double> m_beforeAngle = new List<double>();
    /// <summary>
    /// Item outline points; both lists are emptied when the item menu closes by delete or cancel.
    /// </summary>
    List<Vector3> m_pntsItemPolyLeft = new List<Vector3>();
    List<Vector3> m_pntsItemPolyRight = new List<Vector3>();
    /// <summary>
    /// ButtonExit ignores every press until this is true.
    /// </summary>
    bool m_over2sec;
    float m_over2secTimer;

    /// <summary>
    /// Moves and scales every map-bound layer for the current view, then the course sprites, then
    /// the scale bar and grid. a_reDraw marks a redraw request: while a rotate, move or add edit is
    /// active it keeps the course sprites and home straight where they are.
    /// </summary>
    private void MoveBG(bool a_reDraw = false)
    {
        // Heightに合わせる
        MoveHeight();

        // Both factors are 2 / ViewSize. With ViewSize 1000 and view centre (500, 200), every
        // layer gets scale 0.002 and position (-1.0, 0.4): X is negated, Y keeps its sign.
        double l_Scale = 2.0 / MapVector2.ViewSize;
        double l_WidthPx = 2.0 / MapVector2.ViewSize;

        double l_PosX = -MapVector2.ViewPosX * l_WidthPx;
        double l_PosY = MapVector2.ViewPosY * l_WidthPx;

        if (mp_mainBgMask)
        {
            mp_mainBgMask.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_mainBgMask.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_bgSheBridgeWall)
        {
            mp_bgSheBridgeWall.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_bgSheBridgeWall.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_bgBridgeWall16)
        {
            mp_bgBridgeWall16.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_bgBridgeWall16.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_lorvarenLogo)
        {
            mp_lorvarenLogo.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_lorvarenLogo.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_gridMeter)
        {
            mp_gridMeter.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_gridMeter.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_gridSelectPos)
        {
            mp_gridSelectPos.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_gridSelectPos.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_gridSegment)
        {
            mp_gridSegment.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_gridSegment.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_gridDecoArrow)
        {
            mp_gridDecoArrow.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_gridDecoArrow.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_cursorLine)
        {
            mp_cursorLine.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_cursorLine.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_cSmallCircle)
        {
            mp_cSmallCircle.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_cSmallCircle.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_cubeGoal)
        {
            mp_cubeGoal.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_cubeGoal.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_cubeSlide)
        {
            mp_cubeSlide.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_cubeSlide.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_cylinderJump)
        {
            mp_cylinderJump.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_cylinderJump.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_slopeSprite_N)
        {
            // The negative Y scale mirrors this sprite vertically at the same size as the other
            // layers.
            mp_slopeSprite_N.transform.localScale = new Vector3((float)l_Scale, (float)(-l_Scale), 0.0f);
            mp_slopeSprite_N.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (m_splitSprite)
        {
            m_splitSprite.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            m_splitSprite.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_fillRectMask)
        {
            mp_fillRectMask.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_fillRectMask.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_fillRectMaskBT)
        {
            mp_fillRectMaskBT.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_fillRectMaskBT.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_fillRectMaskUD)
        {
            mp_fillRectMaskUD.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_fillRectMaskUD.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_slopeSprite)
        {
            mp_slopeSprite.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_slopeSprite.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }
        if (mp_waveSprite)
        {
            mp_waveSprite.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            mp_waveSprite.transform.localPosition = new Vector3((float)l_PosX, (float)l_PosY, 0);
        }

        // HS編集時はここで処理を変える
        if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE && HomeCreateScript != null)
        {
            // While a rotate or move edit is active in home-straight creation, the home-straight
            // sprites are left where they are.
            if (!StaticObj.IsRotateMode && !StaticObj.IsMoveMode)
            {
                HomeCreateScript.MoveSprite();
            }
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT && HomeSelectScript != null)
        {
            HomeSelectScript.UpdatePos();
        }
        else
        {
            // Right after an edit starts, undo cannot yet refer to the new state, so a redraw
            // request while a rotate, move or add edit is active skips repositioning the sprites
            // and the home straight.
            if ((StaticObj.IsRotateMode || StaticObj.IsMoveMode || StaticObj.IsAddMode) && a_reDraw)
            {
                // 編集開始直後に、やり直しでは参照出来ないため
            }
            else
            {
                // Course sprites first, then the home-straight strip; both read
                // StaticObj.m_inputPath.
                MoveSprite();
                DrawHomeStraight();
            }
        }

        // Item sprites in the decorate screen and road labels in the layout screen are refreshed
        // for the new zoom and scroll.
        if ((m_additiveSceneType == AdditiveSceneType.DECORATE) && (m_itemSpriteManager != null))
        {
            m_itemSpriteManager.ZoomScroll();
        }

        if ((m_additiveSceneType == AdditiveSceneType.LAYOUT) && (m_roadInfoManager != null))
        {
            m_roadInfoManager.ZoomScroll();
        }

        // ラベル▼
        // 縮尺を計算
        double l_ScreenRatio = NGUITools.screenSize.y / (NGUITools.screenSize.x * 0.25);

        // 縮尺早見表
        double[] l_DrawMeter = {
			25, 50, 100, 200, 500, 1000, 2000, 4000
		};
        // デフォルトの縮尺は最大にしておく
        double l_ScalebarArrow = l_DrawMeter[l_DrawMeter.Length - 1];

        // LengthUnit 1 selects feet, and the view size is converted with UnitManager.getMeterFtNum
        // before the table lookup so the table values read as feet; any other value, including the
        // 0 PlayerPrefs returns for an unset key, means metres.
        int _LengthUnit = PlayerPrefs.GetInt("LengthUnit");

        double _TempBG_scalebar_nowRate;
        if (_LengthUnit == 1) //ft単位の処理
        {
            _TempBG_scalebar_nowRate = UnitManager.getMeterFtNum(MapVector2.ViewSize);

        }
        else
        {
            _TempBG_scalebar_nowRate = MapVector2.ViewSize;
        }
        double nowRate = _TempBG_scalebar_nowRate;

        // The first entry whose next entry, times the screen ratio y / (x * 0.25), exceeds the
        // view size becomes the bar. On a 1920x1080 screen the ratio is 1080 / 480 = 2.25; with
        // ViewSize 300 the test fails at 112.5 and 225 and passes at 450, so the bar is 200 and
        // the grid size 400. A view of 9000 or more keeps the default 4000. In feet the grid gets
        // the table value unconverted.
        for (int i = 0; i < (l_DrawMeter.Length - 1); i++)
        {
            if (nowRate < l_DrawMeter[i + 1] * l_ScreenRatio)
            {
                l_ScalebarArrow = l_DrawMeter[i];
                break;
            }
        }

        // メーター表示
        if (m_measureWidget)
        {
            // In feet the bar's map length is the table value over 3.2808, so 500 ft becomes about
            // 152.4; the label below still shows the table value in feet.
            double _TempBG_scalebar_value = l_ScalebarArrow;
            if (_LengthUnit == 1)
            { //ft単位の処理
                _TempBG_scalebar_value = l_ScalebarArrow / 3.2808;
            }
            double _TempBG_scalebar_setW = _TempBG_scalebar_value;
            // The bar width is the on-screen size of the metre value plus a fixed 14-pixel
            // allowance scaled by RootSize / m_baseHeight. The result is truncated to a
            // whole pixel.
            _TempBG_scalebar_setW = (int)(MapVector2.GetRootSize(_TempBG_scalebar_setW) + 14 * MapVector2.RootSize / m_baseHeight);
            int _TempBG_scalebar_setH = m_measureWidget.height;
            // The bar is right-aligned to m_measureStartPos.x and vertically centred on
            // m_measureStartPos.y.
            m_measureWidget.SetRect(m_measureStartPos.x - (int)_TempBG_scalebar_setW, m_measureStartPos.y - (int)_TempBG_scalebar_setH / 2, (int)_TempBG_scalebar_setW, (int)_TempBG_scalebar_setH);
        }

        // 蛍光帯を実メーターサイズでセット
        if (m_measureLabel)
        {
            // Feet labels print the table value through convertDecimalTousands with " ft"; metre
            // labels go through UnitManager.getMeterIntFt.
            m_measureLabel.text = (_LengthUnit == 1) ? UnitManager.convertDecimalTousands(l_ScalebarArrow.ToString()) + " ft" : UnitManager.getMeterIntFt(l_ScalebarArrow);
        }

        // 蛍光帯を実メーターサイズでセット
        DrawGrid(l_ScalebarArrow * 2);
    }

    /// <summary>
    /// Scales and places the four height-map layers and, when the map guide is on, the guide map.
    /// a_flg shows or hides each present height-map layer; MoveBG passes nothing, so they are
    /// switched on at every view update.
    /// </summary>
    private void MoveHeight(bool a_flg = true)
    {
        for (int i = 0; i < 4; i++)
        {
            if (BackGroundHeightMap[i])
            {
                BackGroundHeightMap[i].SetActive(a_flg);

                // The scale is 200 * m_mapHeight / (4096 * ViewSize), so doubling ViewSize halves
                // it.
                double l_BaseTextureSize = 4096.0f;

                // スプライトのスケール指定 200:指定方法が分からないが挙動が該当する ※2015/6/8 確認済み
                double l_Scale = 200 * StaticObj.m_mapHeight / (l_BaseTextureSize * MapVector2.ViewSize);

                // 壁を座標左上に持ってきて拡縮
                double l_PosWorldX = -2 * MapVector2.ViewPosX / MapVector2.ViewSize;
                // Same offset as the layers in MoveBG, -2 * ViewPosX / ViewSize and 2 * ViewPosY /
                // ViewSize, so the height map moves with them; it is placed at z 10 where they use
                // 0.
                double l_PosWorldY = 2 * MapVector2.ViewPosY / MapVector2.ViewSize;

                BackGroundHeightMap[i].transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
                BackGroundHeightMap[i].transform.localPosition = new Vector3((float)l_PosWorldX, (float)l_PosWorldY, 10);
            }
        }

        // The guide map uses RootSize / ViewSize per map unit rather than 2 / ViewSize. With
        // RootSize 1000, ViewSize 500 and view centre (100, 50) it sits at (-200, 100 + 2000) =
        // (-200, 2100).
        if ((m_isMapGuide == true) && (mp_commonBGSheBridge2F))
        {
            // 地図のスケール指定
            double l_Scale = (MapVector2.RootSize * StaticObj.m_mapHeight) / (l_PrevWidth * MapVector2.ViewSize);

            // 地図を座標左上に持ってきて拡縮
            double l_PosWorldX = MapVector2.RootSize / MapVector2.ViewSize;
            double l_PosWorldY = MapVector2.RootSize / MapVector2.ViewSize;
            double l_PosWorldX2 = -MapVector2.ViewPosX * l_PosWorldX;
            double l_PosWorldY2 = MapVector2.ViewPosY * l_PosWorldY;

            mp_guideMapSprite.transform.localScale = new Vector3((float)l_Scale, (float)l_Scale, 0.0f);
            // The guide map is lifted by two RootSize above the pan offset.
            mp_guideMapSprite.transform.localPosition = new Vector3((float)l_PosWorldX2, (float)(l_PosWorldY2 + MapVector2.RootSize * 2.0), 10);
        }
        return;
    }

    // スプライトの移動と拡縮
    private void MoveSprite()
    {
        // The empty, photo and home-straight scenes draw no course sprites here; MoveBG drives the
        // home-straight scenes through their own scripts.
        if (m_additiveSceneType == AdditiveSceneType.EMPTY)
        {
            return;
        }
        if (m_additiveSceneType == AdditiveSceneType.PHOTO)
        {
            return;
        }
        if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT)
        {
            return;
        }
        if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE)
        {
            return;
        }


        // スタートを移動
        if (m_homeArrowMarker)
        {
            // Both markers are placed on the track at the stored start and one-way goal positions
            // and turned by the path's map rotation; the goal marker is shown only on a one-way
            // course.
            Point l_StartPoint = StaticObj.m_inputPath.GetMapPosOnTrack(false, Track.NULL, StaticObj.m_startPos, true, false);
            m_homeArrowMarker.Move(l_StartPoint.x, l_StartPoint.y, StaticObj.m_inputPath.MapRotation);
        }

        // ゴールを移動
        if (m_goalArrowMarker)
        {
            Point l_GoalPoint = StaticObj.m_inputPath.GetMapPosOnTrack(false, Track.NULL, StaticObj.m_oneWayGoalPos, true, false);
            m_goalArrowMarker.Move(l_GoalPoint.x, l_GoalPoint.y, StaticObj.m_inputPath.MapRotation);
            m_goalArrowMarker.Disp = StaticObj.IsOneWay;
        }

        if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT)
        {
            return;
        }
        if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE)
        {
            return;
        }

        // Control points are moved for the view, then their angles are refreshed from
        // StaticObj.m_inputPath.
        m_controlPointManager.UpdatePos();
        m_controlPointManager.UpdateAngle(ref StaticObj.m_inputPath);

        if (m_addSprite != null)
        {
            // On a loop course the add pin is disabled; otherwise it is enabled and moved to the
            // course end.
            if (StaticObj.m_isLoop)
            {
                m_addSprite.Disabled();
            }
            else
            {
                m_addSprite.Enabled();
                m_addSprite.UpdatePos();
            }
        }

        // 追加ラインを描画
        DrawAddLine();
    }

    // メニュー：キャンセル
    private void callBackCancelLoop(int nouse)
    {
        // Every menu callback takes an unused int so it fits SprCell.CallBack. This one calls
        // ButtonLayoutCourseEnd(false) and closes the menu.
        ButtonLayoutCourseEnd(false);
        m_menuItem.SetActive(false);
    }

    // メニュー：制御点削除
    private void callBackCPDel(int nouse)
    {
        // 初期化
        NoticeMessage.NoticeType l_NoticeType = NoticeMessage.NoticeType.EMPTY;

        bool l_ofNormal = true;
        // Deleting a control point merges segment N with N+1 into one curve. That curve runs from
        // N's start pose to N+1's end pose and keeps N+1's tight flag. The last point has no
        // following segment: its segment is simply removed (CmdDelete), with no hit check.
        if (m_meun_segment_id + 1 < StaticObj.m_inputPath.m_numSegment)
        {
            // Example: with m_numSegment 5, deleting at id 3 merges segments 3 and 4 and
            // hit-checks the merged curve; at id 4 no curve is built, the notice stays EMPTY and
            // the delete goes straight to m_undoLayout.
            Segment? l_TargetSeg_0 = StaticObj.m_inputPath.GetSegment(m_meun_segment_id);
            Segment? l_TargetSeg_1 = StaticObj.m_inputPath.GetSegment(m_meun_segment_id + 1);
            Segment l_TempSeg;

            l_TempSeg = new Segment();
            l_TempSeg.SetCurve(
                l_TargetSeg_0.Value.beginPos.x,
                l_TargetSeg_0.Value.beginPos.y,
                l_TargetSeg_1.Value.endPos.x,
                l_TargetSeg_1.Value.endPos.y,
                l_TargetSeg_0.Value.beginAngle,
                l_TargetSeg_1.Value.endAngle);

            l_TempSeg.isTight = l_TargetSeg_1.Value.isTight;

            // A fresh StaticObj.m_idList names the two segments the merged curve stands for.
            StaticObj.m_idList = new List<int>();
            StaticObj.m_idList.Add(m_meun_segment_id);
            StaticObj.m_idList.Add(m_meun_segment_id + 1);

            // 制御点削除を行う
            StaticObj.m_modifyPath.Clear();
            StaticObj.m_modifyPath.SetBySegment(l_TempSeg);
            l_NoticeType = StaticObj.m_modifyPath.HitCheck();
        }
        else
        {
            l_ofNormal = false;
        }

        // エラー回避
        if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
        {
            // Failure keeps the rejected curve in m_modifyPath and draws it in the error colour;
            // m_messageTimer 0 starts the countdown in UpdateLayout that leaves error mode after
            // one second.
            PutMessage(l_NoticeType);

            DrawModify(true);

            StaticObj.ToPutErrorMode();
            m_messageTimer = 0.0f;
        }
        else
        {
            // 候補を一本化削除
            StaticObj.m_modifyPath.Clear();

            // 制御点削除を実行
            StaticObj.m_undoLayout.Delete(m_meun_segment_id);


            if (m_isCurbEditINSegment)
            {
                // 線画が通常モードに戻ってしまうので
                // 制御点削除をした時のみ
                // 通常モードに戻すために
                // もう一回呼び出す
                ChangeCurveMode();
            }

            StaticObj.ToNothingMode();
        }


        // The menu closes on both outcomes.
        m_menuItem.SetActive(false);
    }

    // メニュー：キャンセル
    private void callBackCPCancel(int nouse)
    {
        // Closes the menu and leaves the menu mode without touching the path or the trial path.
        m_menuItem.SetActive(false);
        StaticObj.ToNothingMode();
    }


    // メニュー：セグメント変更
    private void callBackSegmentChange(int nouse)
    {
        // 更新行確認
        // ラインが変化しないものはOFで処理する
        NoticeMessage.NoticeType l_NoticeType = NoticeMessage.NoticeType.EMPTY;
        // The id list and trial path start empty, so a straight-to-curve change, or a curve
        // IsChangeCtoS rejects, leaves nothing behind and ends on the OK branch.
        StaticObj.m_idList = new List<int>();
        StaticObj.m_modifyPath.Clear();

        // チェック
        Segment? l_CrrSeg = StaticObj.m_inputPath.GetSegment(m_selectSegmentId);
        if (l_CrrSeg.HasValue)
        {
            // A straight becomes a curve with no hit check; a curve becomes a straight only when
            // IsChangeCtoS allows it and the trial path passes its hit check.
            if (l_CrrSeg.Value.IsCurve)
            {
                // カーブ
                if (StaticObj.m_inputPath.IsChangeCtoS(m_selectSegmentId))
                {
                    Segment? l_BeforeSeg = StaticObj.m_inputPath.GetSegment(m_selectSegmentId - 1);
                    Segment? l_CrrCrrSeg = StaticObj.m_inputPath.GetSegment(m_selectSegmentId);
                    Segment? l_NextSeg = StaticObj.m_inputPath.GetSegment(m_selectSegmentId + 1);

                    // The new straight runs along the chord, so its angle is the chord direction:
                    // from (0, 0) to (10, 10) it is atan2(10, 10) = pi/4. The neighbours are
                    // re-curved to meet it: the previous keeps its begin angle and ends at the
                    // chord angle, the next starts at the chord angle and keeps its end angle.
                    double l_CrrEndAngle = Math.Atan2(
                        l_CrrCrrSeg.Value.endPos.y - l_CrrCrrSeg.Value.beginPos.y,
                        l_CrrCrrSeg.Value.endPos.x - l_CrrCrrSeg.Value.beginPos.x);

                    Segment l_BeforeSegBase = new Segment();

                    // カーブからカーブの場合
                    if (l_BeforeSeg.HasValue)
                    {
                        // A neighbour that GetSegment returns no value for is left out of both
                        // m_idList and the trial path, so the ids and trial segments stay in the
                        // same order.
                        l_BeforeSegBase.SetCurve(
                            l_BeforeSeg.Value.beginPos.x, l_BeforeSeg.Value.beginPos.y,
                            l_BeforeSeg.Value.endPos.x, l_BeforeSeg.Value.endPos.y,
                            l_BeforeSeg.Value.beginAngle, l_CrrEndAngle);

                        StaticObj.m_idList.Add(m_selectSegmentId - 1);
                        StaticObj.m_modifyPath.SetBySegment(l_BeforeSegBase);
                    }

                    Segment l_Mainsegbase = new Segment();
                    l_Mainsegbase.SetStraight(
                        l_CrrCrrSeg.Value.beginPos.x, l_CrrCrrSeg.Value.beginPos.y,
                        l_CrrCrrSeg.Value.endPos.x, l_CrrCrrSeg.Value.endPos.y,
                        l_CrrEndAngle);

                    StaticObj.m_idList.Add(m_selectSegmentId);
                    // レイアウト
                    StaticObj.m_modifyPath.SetBySegment(l_Mainsegbase);

                    // 後ろセグメント処理
                    Segment l_NextSegBase = new Segment();

                    // カーブからカーブの場合
                    if (l_NextSeg.HasValue)
                    {
                        l_NextSegBase.SetCurve(
                            l_NextSeg.Value.beginPos.x, l_NextSeg.Value.beginPos.y,
                            l_NextSeg.Value.endPos.x, l_NextSeg.Value.endPos.y,
                            l_CrrEndAngle, l_NextSeg.Value.endAngle);

                        StaticObj.m_idList.Add(m_selectSegmentId + 1);

                        // レイアウト
                        StaticObj.m_modifyPath.SetBySegment(l_NextSegBase);
                    }

                    // チェック
                    l_NoticeType = StaticObj.m_modifyPath.HitCheck();

                    // 処理
                    if (l_NoticeType == NoticeMessage.NoticeType.EMPTY)
                    {
                        // Only a clean hit check commits through m_undoLayout; on failure the up
                        // to three trial segments stay in m_modifyPath for the error drawing.
                        StaticObj.m_undoLayout.ChangeCtoS(m_selectSegmentId);
                    }
                }
            }
            else
            {
                // 直線
                StaticObj.m_undoLayout.ChangeStoC(m_selectSegmentId);
            }
        }
        // フィニッシュ
        if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
        {
            // NG
            PutMessage(l_NoticeType);

            DrawModify(true);

            StaticObj.ToPutErrorMode();
            m_messageTimer = 0.0f;
        }
        else
        {
            // OK
            StaticObj.m_modifyPath.Clear();

            // メニューモード終了
            StaticObj.ToNothingMode();
        }

        m_menuItem.SetActive(false);
    }


    // メニュー：セグメント分割
    private void callBackSegmentSplit(int nouse)
    {
        // 初期化
        NoticeMessage.NoticeType l_NoticeType = NoticeMessage.NoticeType.EMPTY;
        // A split piece must be longer than the minimum segment length plus 0.01. With a minimum
        // of 10, a one-part curve needs length1 above 20.02.
        double l_MinLengthMap = StaticObj.m_minSegmentLength + 0.01;

        Segment? l_CrrSeg = StaticObj.m_inputPath.GetSegment(m_selectSegmentId);

        if (l_CrrSeg.HasValue)
        {
            // A curve needs at least one remaining segment and a straight at least two before any
            // length check.
            if (l_CrrSeg.Value.IsCurve)
            {
                // 制御点数
                if (StaticObj.m_inputPath.GetSegmentRemains() < 1)
                {
                    l_NoticeType = NoticeMessage.NoticeType.SEGMENT_MAX;
                }
                // 長さは折半で決まるのでLen1、Len2共にチェック
                else if (l_CrrSeg.Value.length2 == 0.0)
                {
                    // A one-part curve (length2 0) is halved, so half of length1 must exceed the
                    // minimum; a two-part curve needs both lengths above it.
                    if ((l_CrrSeg.Value.length1 * 0.5) <= l_MinLengthMap)
                    {
                        // 長さ超過
                        l_NoticeType = NoticeMessage.NoticeType.SEGMENT_LENGTH;
                    }
                }
                else if (l_CrrSeg.Value.length1 <= l_MinLengthMap || l_CrrSeg.Value.length2 <= l_MinLengthMap)
                {
                    // 長さ超過
                    l_NoticeType = NoticeMessage.NoticeType.SEGMENT_LENGTH;
                }

                // エラー
                if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
                {
                    // 残りの候補を削除する
                    StaticObj.m_modifyPath.Clear();
                    // On error the trial path holds only the unchanged segment, so
                    // DrawModify(true) draws it in the error colour; m_idList is not touched here.
                    StaticObj.m_modifyPath.SetBySegment(l_CrrSeg.Value);
                }
                else
                {
                    // 分岐制御点追加を実行
                    StaticObj.m_undoLayout.SplitCurve(m_selectSegmentId);
                }
            }
            else
            {
                // 制御点数
                if (StaticObj.m_inputPath.GetSegmentRemains() < 2)
                {
                    // A straight also needs 30% of its length above the minimum: with minimum
                    // 10.01, length 34 gives 10.2 and passes, length 33 gives 9.9 and fails.
                    l_NoticeType = NoticeMessage.NoticeType.SEGMENT_MAX;
                }
                else if (l_CrrSeg.Value.length1 * 0.3 <= l_MinLengthMap)
                {
                    // 長さ超過
                    l_NoticeType = NoticeMessage.NoticeType.SEGMENT_LENGTH;
                }

                // エラー
                if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
                {
                    // 残りの候補を削除する
                    StaticObj.m_modifyPath.Clear();
                    StaticObj.m_modifyPath.SetBySegment(l_CrrSeg.Value);
                }
                else
                {
                    // 分岐制御点追加を実行
                    StaticObj.m_undoLayout.SplitStraight(m_selectSegmentId);
                }
            }
        }

        // エラー回避
        if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
        {
            PutMessage(l_NoticeType);

            DrawModify(true);

            StaticObj.ToPutErrorMode();
            m_messageTimer = 0.0f;
        }
        else
        {
            // Success clears any trial path and leaves menu mode.
            StaticObj.m_modifyPath.Clear();
            StaticObj.ToNothingMode();
        }

        m_menuItem.SetActive(false);
    }


    // メニュー：アイテム削除
    private void callBackItemDel(int nouse)
    {
        // ItemActive is called with the sprite manager's main key before the undo delete of the
        // same key; the outline lists and item cursor are then cleared so no selection remains.
        StaticObj.m_inputPath.ItemActive(m_itemSpriteManager.getMainKey);
        StaticObj.m_undoLayout.DeleteItem(m_itemSpriteManager.getMainKey);

        m_pntsItemPolyLeft.Clear();
        m_pntsItemPolyRight.Clear();
        m_itemCursor.Disable();

        m_menuItem.SetActive(false);
        StaticObj.ToNothingMode();
    }


    // メニュー：アイテムキャンセル
    private void callBackItemCancel(int nouse)
    {
        // 外した３Ｄアイテムを道に戻す
        StaticObj.m_inputPath.ItemActive( m_itemSpriteManager.getMainKey );

        // 追加アイテムとして戻す
        DecoObj l_FieldItemTemp = m_decoTouchBeforeDeco.Value;
        // Expects m_decoTouchBeforeDeco to hold a value. A curb item rebuilds the curb mesh and
        // any other track the item mesh; the same flag is passed to CreateItemSprite.
        Track l_ItemTrack = l_FieldItemTemp.m_itemTrack;

        // カーブか絨毯はクリアしない
        bool suppressCallClear = l_ItemTrack == Track.CURB;
        if (suppressCallClear)
        {
            StaticObj.m_inputPath.CreateCurbMesh(ref gt, ref ࠊ, ItemColor.color);
        }
        else
        {
            StaticObj.m_inputPath.CreateItemMesh(ref gh, ref gk, ItemColor.color );
        }

        // ３Ｄアイテムを元に戻す
        if (m_itemSpriteManager != null)
        {
            m_itemSpriteManager.CreateItemSprite(suppressCallClear);
        }

        m_pntsItemPolyLeft.Clear();
        m_pntsItemPolyRight.Clear();
        m_itemCursor.Disable();

        m_menuItem.SetActive(false);
        StaticObj.ToNothingMode();
    }

    private void callBackTightOff(int nouse)
    {
        // 初期化
        NoticeMessage.NoticeType l_NoticeType = NoticeMessage.NoticeType.EMPTY;

        // 候補のIDを配列に格納しておく
        StaticObj.m_idList = new List<int>();
        StaticObj.m_modifyPath.Clear();

        Segment? l_TargetSegment = StaticObj.m_inputPath.GetSegment(m_selectSegmentId);
        if (l_TargetSegment.HasValue)
        {
            // Segment is a value type (it is read as Segment?), so l_Current is a copy: clearing
            // isTight here only shapes the trial segment, and the path itself changes only through
            // m_undoLayout.TightOff.
            Segment l_Current = l_TargetSegment.Value;
            // A segment that is already not tight leaves the notice EMPTY, so the method takes the
            // OK branch and just closes the menu.
            if (l_Current.isTight)
            {
                l_Current.isTight = false;
                StaticObj.m_idList.Add(m_selectSegmentId);
                StaticObj.m_modifyPath.SetBySegment(l_Current);
                l_NoticeType = StaticObj.m_modifyPath.HitCheck();
                // フィニッシュ
                if (l_NoticeType == NoticeMessage.NoticeType.EMPTY)
                {
                    StaticObj.m_undoLayout.TightOff(m_selectSegmentId);
                }
            }
        }

        // フィニッシュ
        if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
        {
            // NG
            PutMessage(l_NoticeType);

            DrawModify(true);

            StaticObj.ToPutErrorMode();
            m_messageTimer = 0.0f;
        }
        else
        {
            // OK
            StaticObj.m_modifyPath.Clear();
            // メニューモード終了
            StaticObj.ToNothingMode();
        }
        m_menuItem.SetActive(false);
    }

    private void callBackTightOn(int nouse)
    {
        // 初期化
        NoticeMessage.NoticeType l_NoticeType = NoticeMessage.NoticeType.EMPTY;

        // 候補のIDを配列に格納しておく
        StaticObj.m_idList = new List<int>();
        StaticObj.m_modifyPath.Clear();

        Segment? l_TargetSegment = StaticObj.m_inputPath.GetSegment(m_selectSegmentId);
        if (l_TargetSegment.HasValue)
        {
            Segment l_Current = l_TargetSegment.Value;
            // Same flow as callBackTightOff with the flag set on the copy; an already tight
            // segment only closes the menu.
            if (!l_Current.isTight)
            {
                l_Current.isTight = true;

                // IDをメイン対応にする
                StaticObj.m_idList.Add(m_selectSegmentId);
                StaticObj.m_modifyPath.SetBySegment(l_Current);
                l_NoticeType = StaticObj.m_modifyPath.HitCheck();

                // フィニッシュ
                if (l_NoticeType == NoticeMessage.NoticeType.EMPTY)
                {
                    StaticObj.m_undoLayout.TightOn(m_selectSegmentId);
                }
            }
        }
        // フィニッシュ

        if (l_NoticeType != NoticeMessage.NoticeType.EMPTY)
        {
            // NG
            PutMessage(l_NoticeType);

            DrawModify(true);

            StaticObj.ToPutErrorMode();
            m_messageTimer = 0.0f;
        }
        else
        {
            // OK
            StaticObj.m_modifyPath.Clear();
            // メニューモード終了
            StaticObj.ToNothingMode();
        }
        m_menuItem.SetActive(false);
    }


    // アイテム用メニュー
    private void OpenMenuItem()
    {
        // The menu needs all four popup parts; with any missing, nothing opens and the edit mode
        // is unchanged.
        if (m_menuItem == null ||
            m_menuPopup == null ||
            mp_menuBase == null ||
            m_popUpBottom == null)
        {
            return;
        }


        // Cells appear in the order they are added between PopupInitBegin and PopupInitEnd;
        // PopupInitEnd also receives callBackItemCancel.
        PopupInitBegin();
        AddCell(new SprCell.CallBack(callBackItemDel), StaticText.CP_DELETE);
        AddCell(new SprCell.CallBack(callBackItemCancel), StaticText.CP_CANCEL);

        PopupInitEnd(new SprCell.CallBack(callBackItemCancel));

        StaticObj.ToMenuItemMode();
    }

    // 制御点用メニュー
    private void OpenMenuCP()
    {
        // Segment index 0 gets no control-point menu.
        if (m_controlPointManager.GetSegmentIndex() == 0)
        {
            return;
        }
        if (m_menuItem == null || 
            m_menuPopup == null ||
            mp_menuBase == null ||
            m_popUpBottom == null)
        {
            return;
        }

        // The index is read before Deselected is called, and any trial path and saved angles are
        // dropped, so the menu starts from the committed path.
        m_meun_segment_id = m_controlPointManager.GetSegmentIndex();
        m_controlPointManager.Deselected();
        StaticObj.m_modifyPath.Clear();
        m_beforeAngle.Clear();

        PopupInitBegin();
        AddCell(new SprCell.CallBack(callBackCPDel), StaticText.CP_DELETE);
        AddCell(new SprCell.CallBack(callBackCPCancel), StaticText.CP_CANCEL);

        PopupInitEnd(new SprCell.CallBack(callBackCPCancel));

        StaticObj.ToMenuCPMode();
    }

    // 直線状曲線用メニュー
    private void OpenMenuSegment()
    {
        if (m_controlPointManager.GetSegmentIndex() == 0)
        {
            return;
        }
        if (m_menuItem == null ||
            m_menuPopup == null ||
            mp_menuBase == null ||
            m_popUpBottom == null)
        {
            return;
        }

        m_meun_segment_id = m_controlPointManager.GetSegmentIndex();
        m_controlPointManager.Deselected();
        StaticObj.m_modifyPath.Clear();
        m_beforeAngle.Clear();

        PopupInitBegin();

        // ループキャンセル
        if ((StaticObj.m_isLoop) && m_selectSegmentId == (StaticObj.m_inputPath.m_numSegment - 1))
        {
            // Loop cancel is offered only on a loop course when the selected segment is the last
            // one.
            AddCell(new SprCell.CallBack(callBackCancelLoop), StaticText.LOOP_CANCEL);
        }

        // The change cell is offered for every straight and for a curve IsChangeCtoS accepts; its
        // label names the shape the segment would become.
        bool l_AddSegChange = true;
        bool l_IsCurrentCurve = false;

        // チェック
        Segment? l_TargetSegment = StaticObj.m_inputPath.GetSegment(m_selectSegmentId);
        if (l_TargetSegment.HasValue)
        {
            if (l_TargetSegment.Value.IsCurve)
            {
                l_IsCurrentCurve = true;
                if (!StaticObj.m_inputPath.IsChangeCtoS(m_selectSegmentId))
                {
                    l_AddSegChange = false;
                }
            }
        }

        // メニュー作成
        if (l_AddSegChange)
        {
            AddCell(
                new SprCell.CallBack(callBackSegmentChange),
                (l_IsCurrentCurve ? StaticText.SEG_TO_STRAIGHT : StaticText.SEG_TO_CURVE)
            );
        }

        // Exactly one tight cell is offered, the opposite of the segment's current flag.
        if (l_TargetSegment.Value.isTight)
        {
            AddCell(new SprCell.CallBack(callBackTightOff), StaticText.SEG_TIGHTSURFACE_OFF);
        }
        else
        {
            AddCell(new SprCell.CallBack(callBackTightOn), StaticText.SEG_TIGHTSURFACE_ON);
        }

        // 分割
        AddCell(new SprCell.CallBack(callBackSegmentSplit), StaticText.SEG_SPLIT);

        // キャンセル
        AddCell(new SprCell.CallBack(callBackCPCancel), StaticText.SEG_CANCEL);

        // PopupInitEnd receives callBackCPCancel, the same action as the cancel cell.
        PopupInitEnd(new SprCell.CallBack(callBackCPCancel));

        // The segment menu shares the control-point menu mode.
        StaticObj.ToMenuCPMode();
    }


    // ============================
    // レイアウトシーン 初期化
    // ============================
    /// <summary>
    /// Finds the layout objects of the editor screen: the add pin and its bar, the start and goal
    /// markers and the popup menu parts the menus check. The add pin and its bar start hidden; the
    /// layout screen shows them.
    /// </summary>
    private void StartLayout()
    {
        // 追加ピン
        GameObject l_AddObj = GameObject.Find("UI Root TrackEditor/RootContainer/Add");
        if (l_AddObj)
        {
            // Components are looked up by type name; a missing object or component leaves the
            // field null.
            m_addSprite = l_AddObj.GetComponent("AddSprite") as AddSprite;
            if (m_addSprite)
            {
                // Init puts the pin in START mode; ActiveLayout sets the line tool's mode.
                m_addSprite.Init(0.0, 0.0, StaticObj.CONTROL_POINT_VIEW_SIZE, StaticObj.CONTROL_POINT_HIT_SIZE);
            }
            l_AddObj.SetActive(false);
        }

        // 追加バー
        m_addBar = GameObject.Find("UI Root TrackEditor/RootContainer/AddBar");
        if (m_addBar)
        {
            m_AddCollisionBox = (UIWidget)m_addBar.GetComponent("UIWidget");
            m_addBar.SetActive(false);
        }

        // スタート、ゴール
        m_homeArrow = GameObject.Find("UI Root TrackEditor/RootContainer/Start");
        if (m_homeArrow)
        {
            m_homeArrowMarker = m_homeArrow.GetComponent("Marker") as Marker;
        }
        m_goalArrow = GameObject.Find("UI Root TrackEditor/RootContainer/Goal");
        if (m_goalArrow)
        {
            m_goalArrowMarker = m_goalArrow.GetComponent("Marker") as Marker;
        }

        // ポップアップメニュー (the menu and its container are found by StartPopupMenu)
        m_menuPopup = GameObject.Find("UI Root TrackEditor/PopupMenuPanel");
        m_popUpBottom = GameObject.Find("UI Root TrackEditor/PopupMenuPanel/PopupMenu/HitCancel");
    }

    // ============================
    // レイアウトシーン 開始
    // ============================
    private void ActiveLayout()
    {
        // Smooth scrolling is on in the layout screen; the decorate screen turns it off.
        Map.SmoothScroll = true;

        // The control points are rebuilt from the input path, which may have been loaded or
        // changed elsewhere. Hidden control points stay hidden, and the road labels follow them.
        m_controlPointManager.CreateSprite(ref StaticObj.m_inputPath);
        if (ey)
        {
            m_controlPointManager.Enabled();
        }
        else
        {
            m_controlPointManager.Disabled();
        }
        m_roadInfoManager.SetActive(ey);

        // The add pin follows the line tool; the home straight screens leave it in START mode.
        m_addSprite.gameObject.SetActive(true);
        if (m_lineToolStraight)
        {
            m_addSprite.ToStraightMode();
        }
        else
        {
            m_addSprite.ToCurveMode();
        }
        SetAddSprite();

        if (m_homeStraightObj)
        {
            m_homeStraightObj.SetActive(true);
        }

        // The positions follow in MoveBG, which the smooth scroll runs every frame in this screen;
        // the course may not be laid out yet at this point (a new home straight).
        DrawCourseLength(false);

        // The zone map button reports whether the zone map is on screen.
        if (m_ZoneMapObject)
        {
            ed = m_ZoneMapObject.activeSelf;
        }

        // The buttons of the layout window show the current tool, course end, tight, zone map and
        // photo state.
        if (LayoutScript)
        {
            LayoutScript.ApplyLineTool();
            LayoutScript.ApplyCourseEnd();
            LayoutScript.ApplyTight();
            LayoutScript.UpdateToggleZoneMap(ed);
            LayoutScript.UpdateTogglePhoto(strPhotoName != string.Empty, hj);
        }
    }

    // ============================
    // レイアウトシーン 終了
    // ============================
    private void DeactiveLayout()
    {
        // A selection, trial path or menu of the layout screen does not carry over to the next
        // screen. The control points are hidden, not destroyed, because MoveSprite still updates
        // them.
        m_controlPointManager.Deselected();
        m_controlPointManager.Disabled();
        m_roadInfoManager.SetActive(false);

        m_addSprite.gameObject.SetActive(false);
        if (m_addBar)
        {
            m_addBar.SetActive(false);
        }
        if (m_homeStraightObj)
        {
            m_homeStraightObj.SetActive(false);
        }
        if (m_menuItem)
        {
            m_menuItem.SetActive(false);
        }

        StaticObj.m_modifyPath.Clear();
        // m_mesh2 holds DrawModify's trial-path drawing, so clearing it removes a rejected path
        // still on screen; m_messageTimer -1 cancels any pending error countdown.
        m_mesh2.Clear();
        m_messageTimer = -1.0f;
        StaticObj.ToNothingMode();
    }

    // ============================
    // レイアウトシーン 更新
    // ============================
    private void UpdateLayout()
    {
        // The first press starts this timer; a second finger within 0.1 s turns the touch into a
        // map scroll (OnPressLayout).
        if (fTriggerResetBG >= 0.0f)
        {
            fTriggerResetBG += Time.deltaTime;
        }

        // Holding the first finger still for one second on a control point or a segment opens its
        // menu; a drag or a release stops the timer at -1.
        if (fTriggerUndoBG >= 0.0f)
        {
            fTriggerUndoBG += Time.deltaTime;
            if (fTriggerUndoBG >= 1.0f)
            {
                // Reset to -1 first, so one hold opens one menu.
                fTriggerUndoBG = -1.0f;
                // メニューはタッチ位置に開く
                m_guideLineSenterPos.SetDevicePos(av2CenterPivot.DeviceX, av2CenterPivot.DeviceY);
                // Segment mode opens the segment menu for the touched segment, move or rotate mode
                // the control-point menu; any other mode opens nothing.
                if (StaticObj.IsSegmentMode)
                {
                    m_selectSegmentId = iTouchedSegmentIndex;
                    OpenMenuSegment();
                }
                else if (StaticObj.IsMoveMode || StaticObj.IsRotateMode)
                {
                    OpenMenuCP();
                }
            }
        }

        // After an error is shown for as long as its notice (about one second), editing leaves the
        // error mode. The rejected trial path stays drawn until the next edit replaces it.
        if (m_messageTimer >= 0.0f)
        {
            m_messageTimer += Time.deltaTime;
            if (m_messageTimer >= 1.0f)
            {
                m_messageTimer = -1.0f;
                // The mode is reset only if it is still the error mode, so a mode entered
                // meanwhile is kept.
                if (StaticObj.IsPutErrorMode)
                {
                    StaticObj.ToNothingMode();
                }
            }
        }

        // バンク変更 (Layout sets the flag; the course heights depend on the bank, which is saved
        // with the course)
        if (StaticObj.isBankChanged)
        {
            // The flag is cleared before CalcLayout, so one bank change gives one recalculation,
            // and the course is marked for saving.
            StaticObj.isBankChanged = false;
            CalcLayout();
            StaticObj.m_needSave = true;
        }
    }

    public void SetLayoutWindowScript(Layout s)
    {
        // s must be non-null when strPhotoName is not empty, because its button text is set at
        // once.
        LayoutScript = s;

        // A non-empty photo name shows the photo button as already on.
        if (strPhotoName != string.Empty)
        {
            LayoutScript.EditLayoutButton.SetText(Localization.Get("HEADMENU_PHOTO_ON"));
        }
    }

    public void SetDecorateWindowScript(Decorate s)
    {
        DecorateScript = s;
    }

    /// <summary>
    /// MoveBG checks the home-straight scripts for null and ActiveLayout checks LayoutScript before
    /// use, so these can be registered at any time.
    /// </summary>
    public void SetHomeSelectScript(HomeSelect scr)
    {
        HomeSelectScript = scr;
    }

    public void SetHomeCreateScript(HomeCreate scr)
    {
        HomeCreateScript = scr;
    }

    public void SetPhotoScript(Photo s)
    {
        PhotoScript = s;
    }

    // コースの長さを描画
    private void DrawCourseLength(bool isModify = false)
    {
        // isModify shows the trial path's CoursePointLength during an edit; otherwise the
        // committed path's total length is shown.
        double l_CourseLength;
        if (isModify)
        {
            l_CourseLength = StaticObj.m_modifyPath.CoursePointLength;
        }
        else
        {
            l_CourseLength = StaticObj.m_inputPath.CourseTotalLength;
        }

        double l_IsOneLenght = l_CourseLength;

        // The remaining length is counted against 10000. On a one-way course the dummy length
        // comes off both the length and that limit: length 3200 with dummy 100 shows 3100 and 6800
        // remaining, the same remainder as a 3200 loop.
        double l_IsLoopLenght = 10000.0;
        if (!StaticObj.m_isLoop)
        {
            l_IsOneLenght -= StaticObj.m_oneWayDummyLength;
            l_IsLoopLenght -= StaticObj.m_oneWayDummyLength;
        }

        if (uilabelCourseLength)
        {
            if (!UnitManager.isMiles())
            {
                uilabelCourseLength.text = UnitManager.getMeterFt(l_IsOneLenght, 0);
            }
            else
            {
                uilabelCourseLength.text = UnitManager.getKMeterMiles(l_IsOneLenght);
            }
        }

        if (uilabelCourseRemains)
        {
            if (!UnitManager.isMiles())
            {
                uilabelCourseRemains.text = UnitManager.getMeterIntFt(l_IsLoopLenght - l_IsOneLenght);
            }
            else
            {
                uilabelCourseRemains.text = UnitManager.getKMeterMiles(l_IsLoopLenght - l_IsOneLenght);
            }
        }

        if (uilabelCornerCount)
        {
            // The control point count is printed as a plain integer with format D.
            uilabelCornerCount.text = StaticObj.m_inputPath.maxControlPointCount.ToString("D");
        }

        if (m_roadInfoManager != null)
        {
            // The road labels make the same choice: trial-path info during an edit, committed
            // labels otherwise.
            if (isModify)
            {
                m_roadInfoManager.CreateModifyInfo();
            }
            else
            {
                m_roadInfoManager.CreateLabel();
            }
        }
    }

    // 修正コースの描画
    /// <summary>
    /// Draws the trial path held in m_modifyPath on the current-road mesh: in the error colour when
    /// the hit check failed, otherwise in the colours of the running edit (add, move, rotate, or
    /// menu for the segment and menu modes).
    /// </summary>
    private void DrawModify(bool isError)
    {
        // SetColor takes the straight, straight outline, curve and curve outline colours; an error
        // paints all four in the same colour.
        if (isError)
        {
            m_createMesh.SetColor(HitError.color, HitError.color, HitError.color, HitError.color);
        }
        else if (StaticObj.IsAddMode)
        {
            m_createMesh.SetColor(AddStraight.color, AddStraightOutline.color, AddCurve.color, AddCurveOutline.color);
        }
        else if (StaticObj.IsMoveMode)
        {
            m_createMesh.SetColor(MoveStraight.color, MoveStraightOutline.color, MoveCurve.color, MoveCurveOutline.color);
        }
        else if (StaticObj.IsRotateMode)
        {
            m_createMesh.SetColor(RotateStraight.color, RotateStraightOutline.color, RotateCurve.color, RotateCurveOutline.color);
        }
        else
        {
            m_createMesh.SetColor(MenuStraight.color, MenuStraightOutline.color, MenuCurve.color, MenuCurveOutline.color);
        }

        // The trial path holds no home straight, so its first straight keeps its colour.
        DrawPath(m_mesh2, ref StaticObj.m_modifyPath, false, true);
    }

    // グリッドの描画
    /// <summary>
    /// Draws the grid mesh over the visible part of the map: a line every a_gridSize map units and a
    /// fainter one halfway between. The lines sit on multiples of the half size, so they stay in
    /// place while the map scrolls.
    /// </summary>
    private void DrawGrid(double a_gridSize)
    {
        // A missing mesh draws nothing; a non-positive size leaves the mesh cleared, so the grid
        // disappears.
        if (m_mesh4 == null)
        {
            return;
        }
        m_mesh4.Clear();
        if (a_gridSize <= 0.0)
        {
            return;
        }

        // The visible map rectangle is ViewSize high and ViewSize * DeviceAspect wide around the
        // view centre, widened to whole steps. Grid size 400 gives step 200; ViewSize 1000, aspect
        // 1.5 and centre (0, 0) give X from -750 to 750, indices -4 to 4, so nine vertical lines
        // from -800 to 800.
        double l_Step = a_gridSize * 0.5;
        double l_HalfHeight = MapVector2.ViewSize * 0.5;
        double l_HalfWidth = l_HalfHeight * MapVector2.DeviceAspect;
        double l_MinX = MapVector2.ViewPosX - l_HalfWidth;
        double l_MaxX = MapVector2.ViewPosX + l_HalfWidth;
        double l_MinY = MapVector2.ViewPosY - l_HalfHeight;
        double l_MaxY = MapVector2.ViewPosY + l_HalfHeight;
        int l_FirstX = (int)Math.Floor(l_MinX / l_Step);
        int l_LastX = (int)Math.Ceiling(l_MaxX / l_Step);
        int l_FirstY = (int)Math.Floor(l_MinY / l_Step);
        int l_LastY = (int)Math.Ceiling(l_MaxY / l_Step);
        // Four vertices a line must stay under the mesh vertex limit.
        if ((l_LastX - l_FirstX) + (l_LastY - l_FirstY) > 8000)
        {
            // Over the limit the grid stays empty, because the mesh is already cleared.
            return;
        }
        // Half a line width, 0.1% of the screen height.
        double l_Width = MapVector2.GetMapLength(0.001);

        List<Vector3> l_Vertices = new List<Vector3>();
        List<Color> l_Colors = new List<Color>();
        List<int> l_Triangles = new List<int>();
        for (int i = l_FirstX; i <= l_LastX; i++)
        {
            double l_X = i * l_Step;
            // Even indices give full lines every a_gridSize, odd ones the half lines between; i &
            // 1 is also 1 for odd negative ints, so the pattern holds on both sides of zero.
            AddGridLine(l_Vertices, l_Colors, l_Triangles, l_X - l_Width, l_MinY, l_X + l_Width, l_MaxY, ((i & 1) == 0) ? Grid.color : GridHalf.color);
        }
        for (int i = l_FirstY; i <= l_LastY; i++)
        {
            double l_Y = i * l_Step;
            AddGridLine(l_Vertices, l_Colors, l_Triangles, l_MinX, l_Y - l_Width, l_MaxX, l_Y + l_Width, ((i & 1) == 0) ? Grid.color : GridHalf.color);
        }

        // Vertices and colours are set before the triangles that index them.
        m_mesh4.vertices = l_Vertices.ToArray();
        m_mesh4.colors = l_Colors.ToArray();
        m_mesh4.SetTriangles(l_Triangles.ToArray(), 0);
        m_mesh4.RecalculateBounds();
    }

    // グリッド線を一本追加 (map rectangle; the mesh Y is the map Y turned over, as in the course meshes)
    private void AddGridLine(List<Vector3> a_vertices, List<Color> a_colors, List<int> a_triangles, double a_x0, double a_y0, double a_x1, double a_y1, Color a_color)
    {
        // Appends one axis-aligned quad: four corners with Y negated, one colour per corner, and
        // triangles (0, 2, 1) and (2, 3, 1) offset by the vertex count before the call.
        int l_Index = a_vertices.Count;
        a_vertices.Add(new Vector3((float)a_x0, (float)(-a_y0), 0.0f));
        a_vertices.Add(new Vector3((float)a_x1, (float)(-a_y0), 0.0f));
        a_vertices.Add(new Vector3((float)a_x0, (float)(-a_y1), 0.0f));
        a_vertices.Add(new Vector3((float)a_x1, (float)(-a_y1), 0.0f));
        for (int i = 0; i < 4; i++)
        {
            a_colors.Add(a_color);
        }
        a_triangles.Add(l_Index);
        a_triangles.Add(l_Index + 2);
        a_triangles.Add(l_Index + 1);
        a_triangles.Add(l_Index + 2);
        a_triangles.Add(l_Index + 3);
        a_triangles.Add(l_Index + 1);
    }

    private void DrawHomeStraight()
    {
        // The home straight is drawn from segment 0 as a widget 20 wide and length1 long, rotated
        // to its begin angle and placed at the segment's midpoint.
        Segment? l_SegBase = StaticObj.m_inputPath.GetSegment(0);

        if (l_SegBase.HasValue && m_homeStraightWidget != null)
        {
            m_homeStraightWidget.SetRect(0, 0, 20, (float)l_SegBase.Value.length1);

            // Radians to degrees, then -angle + 270: beginAngle 0 gives 270 degrees, pi/2 gives
            // 180.
            float l_Angle = (float)(l_SegBase.Value.beginAngle * 180.0 / Math.PI);
            m_homeStraightObj.transform.localEulerAngles = new Vector3(0, 0, -l_Angle + 90.0f + 180.0f);

            // Scale RootSize / ViewSize turns the map-unit widget size into root units at the
            // current zoom.
            float l_SizeX = (float)(MapVector2.RootSize / MapVector2.ViewSize);
            m_homeStraightObj.transform.localScale = new Vector3(l_SizeX, l_SizeX, 0);

            double l_PosWorldX = (l_SegBase.Value.beginPos.x + l_SegBase.Value.endPos.x) * 0.5;
            double l_PosWorldY = (l_SegBase.Value.beginPos.y + l_SegBase.Value.endPos.y) * 0.5;
            MapVector2 l_Point = new MapVector2();
            l_Point.SetMapPos(l_PosWorldX, l_PosWorldY);
            m_homeStraightObj.transform.localPosition = new Vector3((float)l_Point.RootX, (float)l_Point.RootY, 0);
        }
    }

    // 追加ラインの描画
    private void DrawAddLine()
    {
        if (m_addBar == null)
        {
            return;
        }

        // エディタモードで編集中で、かつ、ループしていない時のみ表示
        if ((m_additiveSceneType == AdditiveSceneType.LAYOUT) && ((StaticObj.m_isLoop == false)) && (m_addSprite.m_enabled == false))
        {
            // 情報取得
            m_addBar.SetActive(true);

            // The bar starts at the path's last point and points along its last angle.
            double l_AddAngle;
            double l_AddPosX;
            double l_AddPosY;

            // 追加するバーを描画する
            StaticObj.m_inputPath.GetLastPos(out l_AddPosX, out l_AddPosY);
            StaticObj.m_inputPath.GetLastAngle(out l_AddAngle);

            MapVector2 pntPos = new MapVector2();
            pntPos.SetMapPos(l_AddPosX, l_AddPosY);

            // The length comes from the sprite-rect size of AddSpriteOffset; the width is
            // AddSpriteWidth scaled by RootSize / ViewSize, and the collision box takes both.
            double l_AddLength = MapVector2.GetSpriteRectSize(StaticObj.AddSpriteOffset);
            double l_Mag = (float)(MapVector2.RootSize / MapVector2.ViewSize);
            double l_Width = StaticObj.AddSpriteWidth * l_Mag;

            m_AddCollisionBox.SetRect(0, 0, (float)l_Width, (float)l_AddLength);


            // 角度を算出
            float l_SizeX = (float)(l_AddAngle * 180.0f / Math.PI);
            // Same rotation rule as the home straight: -degrees + 270.
            m_addBar.transform.localEulerAngles = new Vector3(0, 0, -l_SizeX + 90.0f + 180.0f);

            // 位置を計算
            Point l_NewpntPos = Point.fromPolar(l_AddLength * 0.5, l_AddAngle);

            // 更新
            double l_PosWorldX = pntPos.RootX + l_NewpntPos.x;
            // The centre lies half the bar length along the angle, with the X offset added and the
            // Y offset subtracted: angle 0 and length 100 move it 50 along X, angle pi/2 moves it
            // 50 down in root Y.
            double l_PosWorldY = pntPos.RootY - l_NewpntPos.y;

            m_addBar.transform.localPosition = new Vector3((float)l_PosWorldX, (float)l_PosWorldY, 0);
        }
        else
        {
            // Hidden outside the layout scene, on a loop course, or while the add pin is enabled.
            m_addBar.SetActive(false);
        }
    }


    private void BGLayerFix()
    {
        if (mp_recExp)
        {
            mp_recExp.layer = 9;
        }

        if (mp_commonBGSheBridge2F)
        {
            mp_commonBGSheBridge2F.layer = 9;
        }
    }

    public void ButtonExit()
    {
        // 起動あて２秒は戻るボタンを押下不可とする
        if (m_over2sec == false)
        {
            // Each guard ignores the press: before m_over2sec, during initial creation, while the
            // map guide is up, or while a dialog is open.
            return;
        }
        if (StaticObj.IS_INITIAL_CREATE)
        {
            return;
        }
        if (IsMapGuideActive())
        {
            return;
        }
        if (StaticObj.m_dialogManager.isActive())
        {
            return;
        }

        //★保存がされていない状況で戻るボタンが押下されたらダイアログを表示する
        if (StaticObj.m_needSave)
        {
            // ダイアログ表示
            StaticObj.m_dialogManager.Open(DialogManager.DialogMode.YES_NO, Localization.Get("BUTTON_BACK"), Localization.Get("DIALOG_ATTENTION_SAVE"), ButtonExitCallback);
        }
        else
        {
            // With nothing unsaved the editor exits at once; otherwise a yes/no dialog decides.
            Exit(true);
        }
    }

    private void ButtonExitCallback(bool b)
    {
        // Yes saves first; either answer then exits, so No leaves without saving.
        if (b)
        {
            Save();
        }

        // 編集終了
        Exit(true);
    }
   
}

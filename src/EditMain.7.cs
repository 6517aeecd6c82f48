using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lorvaren;

public partial class EditMain : MonoBehaviour
{
    // 1本目の指(m_itemCursorBeforeX)がホームストレートの制御点をつかんでいる
    bool m_homeCreateGrab;

    // ============================
    // セーブデータ読み込み 開始
    // ============================
    private void StartLoading()
    {
        // 読み込んだコースはすぐに編集できる
        StaticObj.mLoadingData = true;

        // .Binからコース、デコレーション、写真の情報を読み込む
        Load();
    }

    // ============================
    // セーブデータ読み込み 更新(ロード完了後に1回)
    // ============================
    private void UpdateLoading()
    {
        // A course file that Load could not read leaves no home straight to edit: the error is
        // shown, and OK goes back to the list.
        if (StaticObj.m_inputPath.m_numSegment == 0)
        {
            StaticObj.m_dialogManager.Open(DialogManager.DialogMode.OK, Localization.Get("ERROR"),
                string.Format(Localization.Get("ERROR_UNKNOWN"), StaticObj.m_saveDataManager.GetCurrentUniqueID()), delegate(bool isOK) { Exit(true); });
            return;
        }

        // 保存されていた写真を背景に戻す
        if (strPhotoName != string.Empty && ReadTexture(strPhotoName, true))
        {
            // ReadTexture resets the photo's transform; the saved placement is put back and kept
            // as the values the next gesture starts from.
            hk = vLoadPath_Pos;
            ࡉ = vLaodPath_Angle;
            hl = vLoadPath_Scale;
            ApplyPhotoInfo();
        }

        // レイアウト画面へ
        ChangeModeSprite(true, false);
        ChangeScene(AdditiveSceneType.LAYOUT);

        // The course was built while the undo callback was off, so it is drawn here the way every
        // layout change is drawn. Drawing marks the course as changed, which loading is not.
        callBackUndo(UndoSys.CommandType.NULL, null);
        StaticObj.m_needSave = false;
        ButtonFit();
    }

    // ============================
    // ホームストレート選択シーン 開始
    // ============================
    private void StartHomeStraightSelect()
    {
        // ホームストレートが決まるまでは編集ボタンを受け付けない
        StaticObj.mLoadingData = false;
        ActiveHomeStraightSelect();
    }

    // ============================
    // ホームストレート選択シーン 初期化
    // ============================
    private void ActiveHomeStraightSelect()
    {
        // HomeSelect.Exit and Complete act only while this flag is set.
        StaticObj.tightwinding_add_flag = true;
        Lorvaren.Map.SmoothScroll = true;
        m_itemCursorBeforeX = -1000;
        m_itemCursorBeforeZ = -1000;
        if (HomeSelectScript)
        {
            HomeSelectScript.UpdatePos();
        }
    }

    // ============================
    // ホームストレート選択シーン 終了
    // ============================
    private void DeactiveHomeStraightSelect()
    {
        // つかんでいた地図を放す
        if (m_itemCursorBeforeX != -1000)
        {
            m_map.Deselect1st();
        }
        if (m_itemCursorBeforeZ != -1000)
        {
            m_map.Deselect2nd();
        }
        m_itemCursorBeforeX = -1000;
        m_itemCursorBeforeZ = -1000;
        StaticObj.ToNothingMode();
        if (HomeSelectScript)
        {
            HomeSelectScript.DestroySprite();
        }
    }

    // ============================
    // ホームストレート選択シーン 更新
    // ============================
    private void UpdateHomeStraightSelect()
    {
        // The back key belongs to HomeSelect.AndroidBackButtonPush on this screen, so the
        // editor's own exit request is dropped.
        StaticObj.m_android_backbutton = false;
    }

    // ============================
    // ホームストレート選択シーン タップ押したとき
    // ============================
    private void OnPressHomeStraightSelect(bool isPressed)
    {
        // 地図のスクロールと拡大縮小(ホームストレートはボタンで選ぶ)
        if (isPressed)
        {
            if (m_itemCursorBeforeX == -1000)
            {
                if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == -2 || UICamera.currentTouchID == 0)
                {
                    m_itemCursorBeforeX = UICamera.currentTouchID;
                    m_map.Select1st();
                }
            }
            else if (m_itemCursorBeforeZ == -1000)
            {
                m_itemCursorBeforeZ = UICamera.currentTouchID;
                m_map.Select2nd();
            }
        }
        else
        {
            if (UICamera.currentTouchID == m_itemCursorBeforeX)
            {
                m_itemCursorBeforeX = -1000;
                m_map.Deselect1st();
            }
            else if (UICamera.currentTouchID == m_itemCursorBeforeZ)
            {
                m_itemCursorBeforeZ = -1000;
                m_map.Deselect2nd();
            }

            if (m_itemCursorBeforeX == -1000 && m_itemCursorBeforeZ == -1000)
            {
                StaticObj.ToNothingMode();
            }
        }
    }

    // ============================
    // ホームストレート選択シーン ドラッグしたとき
    // ============================
    private void OnDragHomeStraightSelect(Vector2 delta)
    {
        if (UICamera.currentTouchID == m_itemCursorBeforeX)
        {
            m_map.Drag1st();
            MoveBG();
        }
        else if (UICamera.currentTouchID == m_itemCursorBeforeZ)
        {
            m_map.Drag2nd();
            MoveBG();
        }
    }

    /// <summary>
    /// One marker and straight per home straight of the scenery. Each entry's position is its
    /// centre (x, height, z: the map takes x and z) and its rotation the heading in map radians.
    /// </summary>
    public void CreateHomeStraight()
    {
        XmlScenery.HOMESTRAIGHT homeStraight = StaticObj.m_scenery.HomeStraight;
        for (int i = 0; i < homeStraight.Positions.Count; i++)
        {
            Point pos = new Point(homeStraight.Positions[i][0], homeStraight.Positions[i][2]);
            HomeSelectScript.CreateSprite(ref pos, homeStraight.Rotation[i], i, i + 1);
        }
    }

    // エラーポップアップ表示中はホームストレートを選べない
    public bool HasErrorHomeStraightSelected()
    {
        return StaticObj.m_dialogManager.isActive();
    }

    // 選ばれたホームストレートでコースを始める
    public void HomeStraightSelected(int index)
    {
        XmlScenery.HOMESTRAIGHT homeStraight = StaticObj.m_scenery.HomeStraight;
        SetNewHomeStraight(homeStraight.Positions[index][0], homeStraight.Positions[index][2], homeStraight.Rotation[index]);
    }

    // ============================
    // ホームストレート作成シーン 開始
    // ============================
    private void StartHomeStraightCreate()
    {
        // ホームストレートが決まるまでは編集ボタンを受け付けない
        StaticObj.mLoadingData = false;
        ActiveHomeStraightCreate();
    }

    // ============================
    // ホームストレート作成シーン 初期化(写真シーンからの戻りも)
    // ============================
    private void ActiveHomeStraightCreate()
    {
        // HomeCreate.Exit and Complete act only while this flag is set.
        StaticObj.tightwinding_add_flag = true;
        Lorvaren.Map.SmoothScroll = true;
        m_itemCursorBeforeX = -1000;
        m_itemCursorBeforeZ = -1000;
        m_homeCreateGrab = false;
        if (HomeCreateScript)
        {
            HomeCreateScript.MoveSprite();
        }
    }

    // ============================
    // ホームストレート作成シーン 終了
    // ============================
    private void DeactiveHomeStraightCreate()
    {
        // つかんでいた制御点は元の位置に戻す
        if (m_homeCreateGrab)
        {
            HomeCreateScript.Deselected();
            HomeCreateScript.MoveSprite();
        }
        else if (m_itemCursorBeforeX != -1000)
        {
            m_map.Deselect1st();
        }
        if (m_itemCursorBeforeZ != -1000)
        {
            m_map.Deselect2nd();
        }
        m_itemCursorBeforeX = -1000;
        m_itemCursorBeforeZ = -1000;
        m_homeCreateGrab = false;
        StaticObj.ToNothingMode();
    }

    // ============================
    // ホームストレート作成シーン 更新
    // ============================
    private void UpdateHomeStraightCreate()
    {
        // The back key belongs to HomeCreate.AndroidBackButtonPush on this screen, so the
        // editor's own exit request is dropped.
        StaticObj.m_android_backbutton = false;
    }

    // ============================
    // ホームストレート作成シーン タップ押したとき
    // ============================
    private void OnPressHomeStraightCreate(bool isPressed)
    {
        // 制御点をつかんだら移動・回転、それ以外は選択シーンと同じ地図のスクロールと拡大縮小
        if (isPressed && m_itemCursorBeforeX == -1000 && (UICamera.currentTouchID == -1 || UICamera.currentTouchID == 0)
            && HomeCreateScript && HomeCreateScript.IsTouched())
        {
            m_itemCursorBeforeX = UICamera.currentTouchID;
            m_homeCreateGrab = true;
            HomeCreateScript.Selected();
        }
        else if (!isPressed && m_homeCreateGrab && UICamera.currentTouchID == m_itemCursorBeforeX)
        {
            m_itemCursorBeforeX = -1000;
            m_homeCreateGrab = false;
            // A press without a drag keeps the straight where it was.
            if (HomeCreateScript.IsSpriteMoved)
            {
                HomeCreateScript.UpdatePos();
            }
            HomeCreateScript.Deselected();
            HomeCreateScript.MoveSprite();
            if (m_itemCursorBeforeZ == -1000)
            {
                StaticObj.ToNothingMode();
            }
        }
        else if (!m_homeCreateGrab)
        {
            OnPressHomeStraightSelect(isPressed);
        }
    }

    // ============================
    // ホームストレート作成シーン ドラッグしたとき
    // ============================
    private void OnDragHomeStraightCreate(Vector2 delta)
    {
        if (m_homeCreateGrab && UICamera.currentTouchID == m_itemCursorBeforeX)
        {
            HomeCreateScript.Drag();
        }
        else
        {
            OnDragHomeStraightSelect(delta);
        }
    }

    // HomeCreateの開始時に呼ばれる: 地図全体を表示してタッチを初期化
    public void InitHomeStraightCreate()
    {
        m_map.Clear();
        m_itemCursorBeforeX = -1000;
        m_itemCursorBeforeZ = -1000;
        m_homeCreateGrab = false;
        StaticObj.ToNothingMode();
    }

    // 作成したホームストレートでコースを始める
    public void CreateNewHomeStraight(double x, double y, double angle)
    {
        // The top controls hidden on the create screen come back for the layout.
        m_getHeightMap.SetActive(true);
        m_measureRootObj.SetActive(true);

        SetNewHomeStraight(x, y, angle);
    }

    /// <summary>
    /// The course's first segment: a main straight of the scenery's home straight length centred
    /// on (x, y) and heading along angle, laid with the road width just chosen
    /// (StaticObj.TrackWidth_AB). The editor then moves to the layout screen.
    /// </summary>
    private void SetNewHomeStraight(double x, double y, double angle)
    {
        // ホームストレート画面のExit/Completeはもう受け付けない
        StaticObj.tightwinding_add_flag = false;
        StaticObj.mLoadingData = true;

        Point half = Point.fromPolar(StaticObj.m_homeStraightLength * 0.5, angle);
        StaticObj.m_undoLayout.SetMainStraight(x - half.x, y - half.y, x + half.x, y + half.y, false);

        // レイアウト画面へ
        ChangeModeSprite(true, false);
        ChangeScene(AdditiveSceneType.LAYOUT);

        // The home straight cannot be undone. Clearing the history also sends the reset to
        // callBackUndo, which now draws the course on the layout screen.
        StaticObj.m_undoLayout.Clear();
        ButtonFit();

        // 初めてのレイアウトではマップガイドを表示する
        if ((StaticObj.INITIAL_EDIT_MASK & 4) > 0)
        {
            PlayerPrefs.SetInt("InitialEdit", StaticObj.INITIAL_EDIT_MASK - 4);
            StaticObj.Initialize();
            StaticObj.SceneLoadDone();
            ActiveMapGuide(0);
        }
    }
}

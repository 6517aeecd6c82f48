/*
 * Drives the scene where a new home straight is placed: the user drags or rotates a control point,
 * the straight follows, and a width window then commits the layout to EditMain. Awake hides the
 * width, photo and touch-mask windows and reads the stored track width, and Start registers this
 * object with EditMain and shows the straight at map coordinate (0, 0) facing -π/2. Drag only
 * moves the sprites to a clamped preview, while UpdatePos writes the clamped position or rotated
 * angle into m_mapX, m_mapY and m_angle. Complete opens the width slider, and WidthOK stores the
 * width, asks EditMain to create the straight and deactivates this object.
 */
using System;
using UnityEngine;
using Lorvaren;

/*
*
* HomeStraight Createシーン用 HomeCreateスクリプト
*
*/

public class HomeCreate : MonoBehaviour
{
    private GameObject m_chObj;
    private EditMain m_chScript;
    private HomeStraightSprite m_chScriptHomeStraight;
    private GameObject m_chControlPointObj;
    private ControlPointSprite m_chScriptControlPoint;
    /// <summary>
    /// Committed map position of the control point; both start at 0, the middle of the symmetric
    /// range that UpdatePos allows.
    /// </summary>
    private double m_mapX;
    private double m_mapY;
    /// <summary>
    /// Committed heading in radians; it starts at -π/2 and is changed only by the rotate branch of
    /// UpdatePos.
    /// </summary>
    private double m_angle = Math.PI * -0.5;

    //--------------------「コースの道幅選択」画面用
    private GameObject m_widthWindow;
    private GameObject m_touchMask;
    private GameObject m_photoWindow;
    private UILabel m_widthText;
    private UISliderColors m_widthSlider;
    /// <summary>
    /// Width chosen on the slider; it is seeded from StaticObj.TrackWidth_AB and written back there
    /// only by WidthOK.
    /// </summary>
    private double m_width;
    //--------------------

    private bool m_dragFlg = false;
    /// <summary>
    /// True once Drag has moved the sprites; Selected and Deselected reset it, so it reports
    /// movement within the current selection only.
    /// </summary>
    public bool IsSpriteMoved { get { return m_dragFlg; } }

    private void Awake()
    {
        // Unity calls Awake before Start, so the windows are hidden and the width label filled
        // before Init reaches EditMain.
        InitWindows();
    }

    private void Start()
    {
        Init();
    }

    public void Update()
    {
        // Polled every frame because the back key is read through Input.GetKeyDown rather than
        // through an event.
        AndroidBackButtonPush();
    }

    private void InitWindows()
    {
        // 「コースの道幅選択」画面用
        m_widthWindow = GameObject.Find("UI Root HomeStraight Create/RootContainer/WidthWindow");
        if (m_widthWindow)
        {
            m_widthWindow.SetActive(false);
        }
        m_photoWindow = GameObject.Find("UI Root HomeStraight Create/RootContainer/PhotoWindow");
        if (m_photoWindow)
        {
            m_photoWindow.SetActive(false);
        }
        m_touchMask = GameObject.Find("UI Root HomeStraight Create/RootContainer/TouchMask");
        if (m_touchMask)
        {
            m_touchMask.SetActive(false);
        }

        // Labelの親のGameObjectを先に取得。
        // The width window is inactive by now, so its children are found through it, not by GameObject.Find.
        var label = m_widthWindow.transform.FindChild("Control - Colored Slider/Label").gameObject;
        // Labelを指定して、テキスト取得。
        m_widthText = label.GetComponent<UILabel>();
        var obj = m_widthWindow.transform.FindChild("Control - Colored Slider").gameObject;
        m_widthSlider = obj.GetComponent<UISliderColors>();
        m_width = StaticObj.TrackWidth_AB;
        // Labelにテキストを設定。
        if (m_widthText)
        {
            m_widthText.text = UnitManager.getMeterFt(m_width, 1);
        }
    }

    private void Init()
    {
        m_chObj = GameObject.Find("EditMain");
        if (m_chObj)
        {
            m_chScript = m_chObj.GetComponent("EditMain") as EditMain;
            if (m_chScript)
            {
                // Registration comes before InitHomeStraightCreate; swapping the two would run
                // that initialisation before EditMain holds this script.
                m_chScript.SetHomeCreateScript(this);
                m_chScript.InitHomeStraightCreate();
            }
        }

        // EditMain hid the straight in its Awake, so it is found through its active parent.
        var obj = GameObject.Find("UI Root TrackEditor/RootContainer").transform.FindChild("HomeStraight").gameObject;
        if (obj)
        {
            obj.SetActive(true);
            m_chScriptHomeStraight = obj.GetComponent("HomeStraightSprite") as HomeStraightSprite;
            if (m_chScriptHomeStraight)
            {
                // m_mapX, m_mapY and m_angle still hold their initial values here, so the straight
                // appears at (0, 0) facing -π/2.
                m_chScriptHomeStraight.Move(m_mapX, m_mapY, m_angle);
            }
        }

        m_chControlPointObj = GameObject.Find("UI Root HomeStraight Create/RootContainer/ControlPoint");
        if (m_chControlPointObj)
        {
            m_chScriptControlPoint = m_chControlPointObj.GetComponent("ControlPointSprite") as ControlPointSprite;
            if (m_chScriptControlPoint)
            {
                // MapVector2 turns map coordinates into RootX/RootY for the UI control point; the
                // straight sprite itself is moved with map coordinates.
                MapVector2 mv2 = new MapVector2();
                mv2.SetMapPos(m_mapX, m_mapY);
                // Passes index 0 and, as the sixth argument, 72% of CONTROL_POINT_VIEW_SIZE (a
                // size of 50 gives 36).
                m_chScriptControlPoint.Init(0, mv2.RootX, mv2.RootY, StaticObj.CONTROL_POINT_VIEW_SIZE, StaticObj.CONTROL_POINT_HIT_SIZE, StaticObj.CONTROL_POINT_VIEW_SIZE * 72d / 100d, true, m_angle);
            }
        }
    }

    /// <summary>
    /// Reads only the committed fields, so it shows whatever UpdatePos last stored and discards any
    /// preview drawn by Drag.
    /// </summary>
    public void MoveSprite()
    {
        m_chScriptHomeStraight.Move(m_mapX, m_mapY, m_angle);

        MapVector2 mv2 = new MapVector2();
        mv2.SetMapPos(m_mapX, m_mapY);
        m_chScriptControlPoint.Move(mv2.RootX, mv2.RootY);
        m_chScriptControlPoint.UpdateAngle(m_angle);
    }

    public bool IsTouched()
    {
        return m_chScriptControlPoint.IsTouched();
    }

    public void Selected()
    {
        m_dragFlg = false;
        m_chScriptControlPoint.Selected();
    }

    public void Deselected()
    {
        m_chScriptControlPoint.Deselected();
        m_dragFlg = false;
    }

    /// <summary>
    /// Preview step while dragging: reads the control point's map position, clamps it and moves
    /// both sprites, but leaves m_mapX, m_mapY and m_angle unchanged.
    /// </summary>
    public void Drag()
    {
        m_chScriptControlPoint.DragHomeStraight();

        // Rotation goes into a copy, so m_angle keeps the committed heading until UpdatePos stores
        // a new one.
        var tmpAngle = m_angle;

        var x = m_chScriptControlPoint.GetMapX();
        var y = m_chScriptControlPoint.GetMapY();

        // 置ける場所を修正
        // 置ける場所(座標) ＝ 地図の端から2000mmの場所 - 直線セグメントの1/2の長さ - マージン
        double margin = StaticObj.m_railSideLength + 0.01; // 小数点の違いでマーカーが載ることを避けて、0.01を足しておく。
        // Half the map minus the 2000 mm border, half the straight and the margin; e.g. map width
        // 10000, straight length 1000 and rail side 100 give 5000 - 2000 - 500 - 100.01 = 2399.99,
        // so x is clamped to [-2399.99, 2399.99].
        var xPlus = (StaticObj.m_mapWidth  * 0.5f - 2000f - StaticObj.m_homeStraightLength * 0.5f) - margin;
        var xMinus = -xPlus;
        var yPlus = (StaticObj.m_mapHeight * 0.5f - 2000f - StaticObj.m_homeStraightLength * 0.5f) - margin;
        var yMinus = -yPlus;
        if (x < xMinus)
        {
            x = xMinus;
        }
        else if (x > xPlus)
        {
            x = xPlus;
        }
        if (y < yMinus)
        {
            y = yMinus;
        }
        else if (y > yPlus)
        {
            y = yPlus;
        }

        // In rotate mode the preview still clamps and applies the position too, unlike UpdatePos,
        // which changes either the angle or the position.
        if (m_chScriptControlPoint.GetIsRotate)
        {
            var diffAngle = m_chScriptControlPoint.GetDiffAngle();
            tmpAngle -= diffAngle;
            m_chScriptControlPoint.UpdateAngle(tmpAngle);
        }
        m_chScriptHomeStraight.Move(x, y, tmpAngle);
        MapVector2 mv2 = new MapVector2();
        mv2.SetMapPos(x, y);
        // The control point is set by its transform in root coordinates, so it stays inside the
        // clamped area even when the finger goes past it.
        m_chControlPointObj.transform.localPosition = new Vector3((float)(mv2.RootX), (float)(mv2.RootY), 0);

        m_dragFlg = true;
    }

    // 端末の「戻る」ボタン操作
    public void AndroidBackButtonPush()
    {
        // One back press is handled in priority order: an open photo window closes first, then an
        // open width window, and only with neither open does the scene exit.
        if ((Application.platform == RuntimePlatform.Android) && Input.GetKeyDown(KeyCode.Escape))
        {
            StaticObj.m_android_backbutton = false;

            if (m_photoWindow.activeInHierarchy == true)
            {
                StaticObj.m_android_backbutton = false;
                ClosePhotoWindow();  // 作画ファイル読込ウィンドウを閉じる
            }
            else if (m_widthWindow.activeInHierarchy == true)
            {
                m_widthWindow.SetActive(false);
                m_touchMask.SetActive(false);
            }
            else
            {
                Exit();
            }
        }
    }

    //ドラッグでここに来るのは、コントロールポイント
    public void UpdatePos()
    {
        // Commits a drag only when the touch is over the object named EditMain and the device
        // position lies strictly inside the screen (0 < x < width, 0 < y < height); otherwise
        // nothing is stored.
        var x = m_chScriptControlPoint.GetDeviceX();
        var y = m_chScriptControlPoint.GetDeviceY();
        if (UICamera.currentTouch.current.name != "EditMain")
        {
            return;//EditMain以外でmoveしない
        }
        if (x <= 0)
        {
            return;
        }
        if (x >= NGUITools.screenSize.x)
        {
            return;
        }
        if (y <= 0)
        {
            return;
        }
        if (y >= NGUITools.screenSize.y)
        {
            return;
        }
        else
        {
            // Rotate mode updates only m_angle and pushes it to the control point; move mode
            // updates only the position, so one call never changes both.
            if (m_chScriptControlPoint.GetIsRotate)
            {
                // 角度を修正
                var diffAngle = m_chScriptControlPoint.GetDiffAngle();
                m_angle -= diffAngle;
                m_chScriptControlPoint.SetRotate = m_angle;
            }
            else
            {
                m_mapX = m_chScriptControlPoint.GetMapX();
                m_mapY = m_chScriptControlPoint.GetMapY();

                // 置ける場所を修正
                // 置ける場所(座標) ＝ 地図の端から2000mmの場所 - 直線セグメントの1/2の長さ - マージン
                double margin = StaticObj.m_railSideLength + 0.01; // 小数点の違いでマーカーが載ることを避けて、0.01を足しておく。
                var xPlus  = (StaticObj.m_mapWidth  * 0.5f - 2000f - StaticObj.m_homeStraightLength * 0.5f) - margin;
                var xMinus = -xPlus;
                var yPlus  = (StaticObj.m_mapHeight * 0.5f - 2000f - StaticObj.m_homeStraightLength * 0.5f) - margin;
                var yMinus = -yPlus;
                // Same limits as in Drag, so the stored position matches the last preview for the
                // same control point position.
                if (m_mapX < xMinus)
                {
                    m_mapX = xMinus;
                }
                else if (m_mapX > xPlus)
                {
                    m_mapX = xPlus;
                }
                if (m_mapY < yMinus)
                {
                    m_mapY = yMinus;
                }
                else if (m_mapY > yPlus)
                {
                    m_mapY = yPlus;
                }
            }
        }
    }

    //「決定」ボタンが押されるとここへ来る
    public void Complete()
    {
        // Does nothing unless StaticObj.tightwinding_add_flag is set; Exit checks the same flag.
        if (!StaticObj.tightwinding_add_flag)      // 作成キャンセルフラグ値
        {
            return;//上書き保存せずにシーンを移行した場合。(前のシーンから戻ることをした場合)
        }

        if (m_widthWindow && m_touchMask)
        {
            m_widthWindow.SetActive(true);
            m_touchMask.SetActive(true);
            // スライダー位置を調整。
            if (m_widthSlider != null)
            {
                // Maps the width into the slider's 0..1 range; e.g. min 300, max 500 and width 400
                // give 0.5, and WidthChanged applies the inverse.
                double value = (m_width - StaticObj.m_rail.railDetail.minWidth) / (StaticObj.m_rail.railDetail.maxWidth - StaticObj.m_rail.railDetail.minWidth);
                m_widthSlider.SetValue((float)value);
            }
        }
    }

    // OnValueChanged
    public void WidthChanged()
    {
        // Acts only when NGUI reports a current progress bar; m_width = (max - min) * value + min,
        // so value 0.5 with min 300 and max 500 gives 400.
        if (UIProgressBar.current != null)
        {
            // スライダー操作
            m_width = (StaticObj.m_rail.railDetail.maxWidth - StaticObj.m_rail.railDetail.minWidth) * UIProgressBar.current.value + StaticObj.m_rail.railDetail.minWidth;
            // Labelを指定して、テキスト取得。
            if (m_widthText)
            {
                m_widthText.text = UnitManager.getMeterFt(m_width, 1);
            }
        }
    }

    // 道幅選択決定ボタン
    public void WidthOK()
    {
        // ウィンドウを消す。
        if (m_widthWindow && m_touchMask)
        {
            m_widthWindow.SetActive(false);
            m_touchMask.SetActive(false);
        }

        // 道幅Out
        StaticObj.TrackWidth_AB = m_width;

        // HomeStraightを編集
        if (m_chScript)
        {
            // TrackWidth_AB already holds the chosen width when EditMain creates the straight from
            // the committed position and angle; this object is deactivated only if EditMain was
            // found.
            m_chScript.CreateNewHomeStraight(m_mapX, m_mapY, m_angle);
            m_chScript.UpdateRoadWidthInfo();

            // スクリプトを終了
            this.gameObject.SetActive(false);
        }
    }

    // 道幅選択キャンセルボタン
    public void WidthCancel()
    {
        // ウィンドウを消す。
        if (m_widthWindow && m_touchMask)
        {
            // Only hides the windows; m_width keeps the slider value, so reopening through
            // Complete shows the last value rather than the stored track width.
            m_widthWindow.SetActive(false);
            m_touchMask.SetActive(false);
        }
    }

    // Home画面へ
    public void Exit()
    {
        // Before switching to the scenery-select scene, the callbacks of the undo layout, notice
        // message and plugin sign-in and upload are cleared.
        if (!StaticObj.tightwinding_add_flag)      // 作成キャンセルフラグ値
        {
            return;//上書き保存せずにシーンを移行した場合。(前のシーンから戻ることをした場合)
        }

        StaticObj.m_undoLayout.SetCallBack(null);
        StaticObj.m_noticeMessage.SetCallBack(null);
        CompanionPlugin.Instance.SetCallBackSignin(null, null, null);
        CompanionPlugin.Instance.SetCallBackUpload(null, null, null);

        // シーン切替
        StaticObj.SceneLoadStart(SceneType.SCENERY_SELECT);
    }

    //--------------------アプリケーション（コースファイルの読込）--------------------
    public void OpenPhotoWindow()
    {
        if (m_photoWindow && m_touchMask)
        {
            // The touch mask is shown and hidden with the photo window, and the width window uses
            // the same mask.
            m_photoWindow.SetActive(true);
            m_touchMask.SetActive(true);
        }
    }
    
    public void ClosePhotoWindow()
    {
        if (m_photoWindow && m_touchMask)
        {
            m_photoWindow.SetActive(false);
            m_touchMask.SetActive(false);
        }
    }

    public void LoadImage()
    {
        // 静止画像を読込む

        // コース作画ファイル読込用ウィンドウを閉じる
        ClosePhotoWindow();
        // The calling scene is recorded before the native gallery opens, and EditMain is passed to
        // the plugin.
        StaticObj.m_prevScene = AdditiveSceneType.HOME_STRAIGHT_CREATE; // 呼出し元シーンを保存しておく
        CompanionPlugin.Instance.openNativeGallary(m_chScript);
    }

    public void LoadPathData()
    {
        // データファイルを読込む

        // コース作画ファイル読込用ウィンドウを閉じる
        ClosePhotoWindow();
        StaticObj.m_prevScene = AdditiveSceneType.HOME_STRAIGHT_CREATE; // 呼出し元シーンを保存しておく
        // Same sequence as LoadImage, but opens openNativeFiler instead of the gallery.
        CompanionPlugin.Instance.openNativeFiler(m_chScript);
    }
    //--------------------*********************************--------------------
}

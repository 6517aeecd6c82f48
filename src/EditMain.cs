/*
 * Runs the track editor scene. Awake finds the NGUI objects, builds the map, control point, item
 * sprite, road info and selected item managers, and picks the starting mode: home straight create
 * or select, or saved-course loading in publish mode. It then calls LoadScene, which starts
 * asynchronous additive loads of the background and of every sub-screen scene. Update polls those
 * loads through LoadSceneCheck and does nothing else until all have finished. From then on it
 * hands each frame to the update handler of the current sub-screen, scrolls the map and
 * background, and handles the back key. ChangeScene moves between sub-screens by running the old
 * screen's deactivate hook, swapping which scene is active, and then running the new screen's
 * activate hook. OnPress and OnDrag forward touch input to the current sub-screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lorvaren;

public partial class EditMain : MonoBehaviour
{
    private const byte VisibleRenderQueue = 100;
    GameObject m_UIRootEditor;
    UIRoot m_UIRoot;
    GameObject m_ModeLockSprite;
    int m_beforeTouchEvent = -1;
    Layout LayoutScript;
    Decorate DecorateScript;
    HomeSelect HomeSelectScript;
    HomeCreate HomeCreateScript;
    Photo PhotoScript;
    GameObject m_ModeLSprite;
    AddSprite m_addSprite;
    GameObject m_ModeASprite;
    GameObject m_ZoneBalloonObject;
    bool m_isActiveHandleZoneBalloon;
    GameObject m_ZoneMapObject;
    UILabel m_ItemNameLabel;
    GameObject m_ModeSSprite;
    UILabel m_ModeSLabel;
    GameObject m_ModeDSprite;
    UILabel m_ModeDLabel;
    GameObject m_ModeHSSprite;
	UILabel m_ModeHSLabel;
    GameObject m_ModeHCSprite;
    UILabel m_ModeHCLabel;
    GameObject m_ModePSprite;
    UILabel m_ModePLabel;
    GameObject m_lineSpline;
    UILabel m_lineText;
    GameObject m_ModeXButtonObject;
    UILabel m_ModeXButtonLabel;
    double m_endButtonCheck;
    GameObject m_guidelinesContainer;
    UIWidget m_guidelinesContainerWidget;
    GameObject m_guidelinesLinesContainer;
    UIWidget m_guidelinesLinesContainerWidget;
    float m_guidelinesAlphaValue = -1f;
    float m_guidelinesAlphaMaxTime = -1f;
    MapVector2 m_guideLineStartPos = new MapVector2();
    MapVector2 m_guideLineSenterPos = new MapVector2();
    int m_guideLineIndex;
    int m_itemCursorIndex;
    ControlPointManager m_controlPointManager;
    Map m_map;
    /// <summary>
    /// Filled by Update once the background scene has loaded, and cleared to null in Awake before
    /// that. Any entry can stay null when its named object is not found, so every use checks it
    /// first.
    /// </summary>
    GameObject[] BackGroundHeightMap = new GameObject[4];
    /// <summary>
    /// TouchEventOff puts both coordinates back to this same -1000 start value.
    /// </summary>
    int m_itemCursorBeforeX = -1000;
    int m_itemCursorBeforeZ = -1000;
    bool m_requestCourseCheck = true;
    GameObject m_measureRootObj;
    UIWidget m_measureWidget;
    Vector3 m_measureStartPos;
    GameObject m_measureObj;
    UILabel m_measureLabel;
    GameObject m_homeStraightObj;
    UIWidget m_homeStraightWidget;
    GameObject m_homeArrow;
    Marker m_homeArrowMarker;
    GameObject m_goalArrow;
    Marker m_goalArrowMarker;
    GameObject m_storyGoalArrow;
    UIWidget m_storyGoalWidget;
    GameObject m_getHeightMap;
    GameObject m_ModeCButtonSprite;
    UIButton m_ModeCButtonBtn;
    GameObject m_ModeOButtonSprite;
    UIButton m_ModeOButtonBtn;
    GameObject m_ModeTButtonSprite;
    UIButton m_ModeTButtonBtn;
    bool m_modePublish;
    bool m_disableBGMovie;
    GameObject m_EditSprite;
    GameObject m_DeleteSprite;
    ItemCursor m_itemCursor;
    ItemSpriteManager m_itemSpriteManager;
    RoadInfoManager m_roadInfoManager;
    SelectItemManager m_selectItemManager;
    public GameObject m_helpCommon;
    public GameObject m_helpLayout;
    public GameObject m_helpDeco;

    /// <summary>
    /// Loading state in two steps. Both false means scenes are still loading. LoadSceneCheck sets
    /// m_isEndScene once every load is done. The next Update handles it, clears it and sets
    /// m_isEndScene2, which then stays true.
    /// </summary>
    bool m_isEndScene;
    bool m_isEndScene2;
    /// <summary>
    /// Only LoadScene fills this dictionary. The home straight entries and the map guide entry are
    /// registered only in some cases, so ActiveScene, DeactiveScene and IsMapGuideActive check
    /// ContainsKey before reading.
    /// </summary>
    Dictionary<AdditiveSceneType, AdditiveScene> m_additiveSceneDict = new Dictionary<AdditiveSceneType, AdditiveScene>();
    /// <summary>
    /// Uses the same keys as m_additiveSceneDict, because LoadScene stores each scene's Load()
    /// result under that scene's own key. LoadSceneCheck indexes the scene dictionary with these
    /// keys.
    /// </summary>
    Dictionary<AdditiveSceneType, AsyncOperation> m_additiveSceneLoadAsyncRequest = new Dictionary<AdditiveSceneType, AsyncOperation>();
    /// <summary>
    /// Update sets this back to null after handling the finished load, so the height map lookup
    /// runs only once.
    /// </summary>
    AsyncOperation m_bgLoadAsyncRequest;
    /// <summary>
    /// Starts as EMPTY, which is never a key in m_additiveSceneDict. While it is EMPTY, Update,
    /// OnPress and OnDrag run no sub-screen handler. Awake assigns a home straight type directly in
    /// non-publish mode.
    /// </summary>
    AdditiveSceneType m_additiveSceneType = AdditiveSceneType.EMPTY;
    bool m_beforeCursorEditLeftSide;

    CreateDecoTouchMesh m_createDecoTouchMesh = new CreateDecoTouchMesh();
    DecoTouchInfo m_decoTouchInfo = new DecoTouchInfo();
    DecoTouchInfo m_decoTouchInfoBefore = new DecoTouchInfo();
    double m_decoTouchEndPosition;
    Nullable<DecoObj> m_decoTouchBeforeDeco;

    double m_waitUnloadBGTimer;
    double m_beforeUnloadBGPosition;

    bool m_beforeCursorEditZoneCurb;
    bool m_requestCourseCheckDecoTouch;

    /// <summary>
    /// Has seven rows. Rows 0, 4 and 6 each hold only an empty string, so only column 0 is valid in
    /// them. The other rows list point item texts, and three of them end with the curbstone zone
    /// item.
    /// </summary>
    private string[][] m_pointItemNameTexts = new string[][]
    {
        new string[] { string.Empty },
        new string[] { StaticText.POINTITEM_GRASS, StaticText.POINTITEM_CACTUS, StaticText.POINTITEM_CACTUSGROUP, StaticText.POINTITEM_BANNER, StaticText.POINTITEM_ELECTRICWIRE, StaticText.POINTITEM_TENT, StaticText.POINTITEM_ROCK },
        new string[] { StaticText.POINTITEM_WOOD, StaticText.POINTITEM_WOODS, StaticText.POINTITEM_MUSTARD, StaticText.POINTITEM_BILLBOARD, StaticText.POINTITEM_MARSHALLPOST, StaticText.POINTITEM_TENT, StaticText.POINTITEM_STAND, StaticText.POINTITEM_GATE_BOTHSIDES, StaticText.POINTITEM_CLIFF, StaticText.ZONEITEM_CURBSTONE },
        new string[] { StaticText.POINTITEM_WOOD, StaticText.POINTITEM_WOODS, StaticText.POINTITEM_BOARD, StaticText.POINTITEM_MARSHALLPOST, StaticText.POINTITEM_HOUSE, StaticText.POINTITEM_AUDIENCE, StaticText.POINTITEM_STAND, StaticText.POINTITEM_GATE_BOTHSIDES, StaticText.POINTITEM_GATE, StaticText.POINTITEM_RALLYGATE, StaticText.POINTITEM_ROCK, StaticText.ZONEITEM_CURBSTONE },
        new string[] { string.Empty },
        new string[] { StaticText.POINTITEM_WOOD, StaticText.POINTITEM_WOODS, StaticText.POINTITEM_MUSTARD, StaticText.POINTITEM_BILLBOARD, StaticText.POINTITEM_MARSHALLPOST, StaticText.POINTITEM_TENT, StaticText.POINTITEM_STAND, StaticText.POINTITEM_GATE_BOTHSIDES, StaticText.POINTITEM_CLIFF, StaticText.ZONEITEM_CURBSTONE },
        new string[] { string.Empty }
    };

    /// <summary>
    /// Each colour takes four components. Layout fill is 255 in the fourth component, while add,
    /// move and rotate fill use 100. All outlines use 100, and the straight and curve outlines
    /// differ only in their first three values.
    /// </summary>
    public RoadColor LayoutStraight = new RoadColor(60, 60, 60, 255);
    public RoadColor LayoutStraightOutline = new RoadColor(68, 114, 149, 100);
    public RoadColor LayoutCurve = new RoadColor(60, 60, 60, 255);
    public RoadColor LayoutCurveOutline = new RoadColor(69, 166, 231, 100);
    public RoadColor AddStraight = new RoadColor(60, 60, 60, 100);
    public RoadColor AddStraightOutline = new RoadColor(68, 114, 149, 100);
    public RoadColor AddCurve = new RoadColor(60, 60, 60, 100);
    public RoadColor AddCurveOutline = new RoadColor(69, 166, 231, 100);
    public RoadColor MoveStraight = new RoadColor(60, 60, 60, 100);
    public RoadColor MoveStraightOutline = new RoadColor(68, 114, 149, 100);
    public RoadColor MoveCurve = new RoadColor(60, 60, 60, 100);
    public RoadColor MoveCurveOutline = new RoadColor(69, 166, 231, 100);
    public RoadColor RotateStraight = new RoadColor(60, 60, 60, 100);
    public RoadColor RotateStraightOutline = new RoadColor(68, 114, 149, 100);
    public RoadColor RotateCurve = new RoadColor(60, 60, 60, 100);
    public RoadColor RotateCurveOutline = new RoadColor(69, 166, 231, 100);
    public RoadColor MenuStraight = new RoadColor(255, 255, 255, 255);
    public RoadColor MenuStraightOutline = new RoadColor(122, 231, 69, 100);
    public RoadColor MenuCurve = new RoadColor(255, 255, 255, 255);
    public RoadColor MenuCurveOutline = new RoadColor(122, 231, 69, 100);
    public RoadColor HitError = new RoadColor(255, 0, 0, 100);
    public RoadColor NoEntry = new RoadColor(50, 50, 50, 200);
    public RoadColor Grid = new RoadColor(55, 55, 55, 220);
    public RoadColor GridHalf = new RoadColor(55, 55, 55, 200);
    public RoadColor TrackColor = new RoadColor(120, 120, 120, 255);
    public RoadColor CenterColor = new RoadColor(60, 60, 60, 255);
    public RoadColor OccupiedColor = new RoadColor(255, 255, 255, 255);
    public RoadColor ItemColor = new RoadColor(255, 255, 255, 255);
    public RoadColor ItemNGColor = new RoadColor(255, 128, 128, 255);
    public RoadColor ItemDragColor = new RoadColor(194, 255, 156, 255);
    public RoadColor TrackEnableColor = new RoadColor(10, 10, 10, 50);

    /// <summary>
    /// Update turns on m_meshObject3 when m_disableBGMovie is set, and waits until it is non-null.
    /// </summary>
    GameObject m_meshObject1;
    MeshRenderer m_meshRenderer1;
    Mesh m_mesh1;
    GameObject m_meshObject2;
    MeshRenderer m_meshRenderer2;
    Mesh m_mesh2;
    GameObject m_meshObject3;
    MeshRenderer m_meshRenderer3;
    Mesh m_mesh3;
    GameObject m_meshObject4;
    MeshRenderer m_meshRenderer4;
    Mesh m_mesh4;
    double m_meshTimer;
    CreateMesh m_createMesh = new CreateMesh();
    CreateNoEntryMesh m_createNoEntryMesh = new CreateNoEntryMesh();
    bool m_isUploading;
    float m_uploadWaitTime = -1f;
    EventDelegate m_uploadCallback;
    Queue<UploadState> m_uploadStateQueue = new Queue<UploadState>();
    UploadState m_uploadState;

    GameObject m_overlayObject1;
    MeshRenderer m_overlayRenderer1;
    Mesh m_overlayMesh1;
    GameObject m_overlayObject2;
    MeshRenderer m_overlayRenderer2;
    Mesh m_overlayMesh2;
    GameObject m_overlayObject3;
    MeshRenderer m_overlayRenderer3;
    Mesh m_overlayMesh3;
    GameObject m_overlayObject4;
    MeshRenderer m_overlayRenderer4;
    Mesh m_overlayMesh4;
    GameObject m_overlayObject5;
    MeshRenderer m_overlayRenderer5;
    Mesh m_overlayMesh5;
    GameObject m_overlayObject6;
    MeshRenderer m_overlayRenderer6;
    Mesh m_overlayMesh6;
    GameObject m_overlayObject7;
    MeshRenderer m_overlayRenderer7;
    Mesh m_overlayMesh7;
    GameObject m_overlayObject8;
    MeshRenderer m_overlayRenderer8;
    Mesh m_overlayMesh8;
    GameObject m_overlayObject9;
    MeshRenderer m_overlayRenderer9;
    Mesh m_overlayMesh9;
    GameObject m_overlayObject10;
    MeshRenderer m_overlayRenderer10;
    Mesh m_overlayMesh10;
    GameObject m_overlayObject11;
    MeshRenderer m_overlayRenderer11;
    Mesh m_overlayMesh11;
    GameObject m_overlayObject12;
    MeshRenderer m_overlayRenderer12;
    Mesh m_overlayMesh12;
    GameObject m_overlayObject13;
    MeshRenderer m_overlayRenderer13;
    Mesh m_overlayMesh13;
    int m_overlayIndex;

    GameObject m_panelObject;
    UIWidget m_panelWidget;
    UILabel m_panelLabel;
    GameObject m_panelSubObject1;
    GameObject m_panelSubObject2;
    GameObject m_getBGActGameObject;
    int m_baseWidth = 960;
    int m_baseHeight = 720;
    bool m_isCaptured;
    string m_captureText = string.Empty;
    Vector3 m_dragStartPosition;
    Vector3 m_dragCurrentPosition;
    Vector3 m_dragOffset;
    bool m_isDragging;
    GameObject m_dragObject;
    Vector2 m_touchStart;
    Vector2 m_touchCurrent;
    Vector2 m_touchStart2;
    Vector2 m_touchCurrent2;
    bool m_isPinch;
    bool m_isPinchBefore;
    GameObject m_frameObject;
    UIWidget m_frameWidget;
    GameObject m_frameButton1;
    GameObject m_frameButton2;
    GameObject m_frameButton3;
    UISprite m_frameSprite;
    SprCell.CallBack m_sprCellCallBack;
    int m_frameIndex;
    byte[] m_frameData;

    /// <summary>
    /// These are public static and not readonly, so any assignment changes the extension for every
    /// user of EditMain.
    /// </summary>
    public static string EXTENSION_META = ".Meta";
    public static string EXTENSION_RAW = ".Bin";
    public static string EXTENSION_THUMB = ".png";

    /// <summary>
    /// Shows the debug container only on desktop editor and standalone platforms and hides it
    /// everywhere else. It then switches StaticObj to nothing mode, whether or not the container
    /// was found.
    /// </summary>
    void DebugMenuOff()
    {
        // GameObject.Find returns null for an inactive object. A debug container that is already
        // inactive is therefore not found, and this method cannot turn it back on.
        GameObject debugMenu = GameObject.Find("UI Root TrackEditor/RootContainer/Debug");
        if (debugMenu)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                    debugMenu.SetActive(true);
                    break;
                default:
                    debugMenu.SetActive(false);
                    break;
            }
        }
        // Runs on every call, even when no debug menu exists.
        StaticObj.ToNothingMode();
    }
    private void LoadScene()
    {
        // The background scene name is built from the scenery index formatted with "D". For an
        // index of 3 this gives "21" + "3" + "_BG" + "3", which is "213_BG3". Update checks this
        // request separately from the sub-screen loads.
        m_bgLoadAsyncRequest = Application.LoadLevelAdditiveAsync("21" + StaticObj.m_sceneryIndex.ToString("D") + "_BG" + StaticObj.m_sceneryIndex.ToString("D"));

        // In publish mode neither home straight scene is registered. Outside publish mode only one
        // is registered, chosen by m_isCourseCreate, which matches the start mode Awake chose.
        if (!m_modePublish)
        {
            if (StaticObj.m_isCourseCreate)
            {
                AdditiveScene additiveScene = new AdditiveScene("207_HomeStraightCreate");
                additiveScene.AddUIRoot("UI Root HomeStraight Create");
                m_additiveSceneDict[AdditiveSceneType.HOME_STRAIGHT_CREATE] = additiveScene;
            }
            else
            {
                AdditiveScene additiveScene = new AdditiveScene("206_HomeStraightSelect");
                additiveScene.AddUIRoot("UI Root HomeStraight Select");
                m_additiveSceneDict[AdditiveSceneType.HOME_STRAIGHT_SELECT] = additiveScene;
            }
        }
        {
            // Layout, decorate, message box and photo are registered in every mode.
            AdditiveScene additiveScene = new AdditiveScene("203_Layout");
            additiveScene.AddUIRoot("UI Root Layout");
            m_additiveSceneDict[AdditiveSceneType.LAYOUT] = additiveScene;
        }
        {
            AdditiveScene additiveScene = new AdditiveScene("204_Decorate");
            additiveScene.AddUIRoot("UI Root Decorate");
            m_additiveSceneDict[AdditiveSceneType.DECORATE] = additiveScene;
        }
        {
            AdditiveScene additiveScene = new AdditiveScene("231_MessageBox");
            additiveScene.AddUIRoot("UI Root MessageBox");
            m_additiveSceneDict[AdditiveSceneType.MESSAGE_BOX] = additiveScene;
        }
        {
            AdditiveScene additiveScene = new AdditiveScene("208_Photo");
            additiveScene.AddUIRoot("UI Root Photo");
            m_additiveSceneDict[AdditiveSceneType.PHOTO] = additiveScene;
        }
        // The map guide scene exists only while a first-time guide is left in INITIAL_EDIT_MASK.
        // Code that uses it must allow for it being absent.
        if (StaticObj.INITIAL_EDIT_MASK > 0)
        {
            AdditiveScene additiveScene = new AdditiveScene("220_MapGuide");
            additiveScene.AddUIRoot("UI Root MapGuide");
            m_additiveSceneDict[AdditiveSceneType.MAPGUIDE] = additiveScene;
        }

        // All registered scenes start loading together. LoadSceneCheck then waits until every
        // request stored here reports isDone.
        foreach (KeyValuePair<AdditiveSceneType, AdditiveScene> kvp in m_additiveSceneDict)
        {
            m_additiveSceneLoadAsyncRequest[kvp.Key] = kvp.Value.Load();
        }

        // Found by absolute path and hidden at once. The reference is kept, so the Escape handling
        // in Update can still read activeInHierarchy after the object is hidden.
        m_helpCommon = GameObject.Find("/UI Root TrackEditor/Help");
        if (m_helpCommon)
        {
            m_helpCommon.SetActive(false);
        }
    }

    /// <summary>
    /// Update calls this every frame until loading ends. Each scene whose request has finished is
    /// marked loaded and, unless it is the starting scene, deactivated. Scenes still loading are
    /// counted, and a count of zero ends loading.
    /// </summary>
    private void LoadSceneCheck()
    {
        int count = 0;

        foreach (KeyValuePair<AdditiveSceneType, AsyncOperation> kvp in m_additiveSceneLoadAsyncRequest)
        {
            // isLoaded makes sure each scene is finished only once. The count includes only
            // requests that are still loading.
            if (!m_additiveSceneDict[kvp.Key].isLoaded)
            {
                if (kvp.Value.isDone)
                {
                    m_additiveSceneDict[kvp.Key].LoadingDone();
                    // Matches the starting mode from Awake: layout in publish mode, otherwise the
                    // create or select home straight scene. That scene stays active and every
                    // other scene is deactivated when its load finishes.
                    var activeSceneType = m_modePublish ? AdditiveSceneType.LAYOUT :
                        (StaticObj.m_isCourseCreate ? AdditiveSceneType.HOME_STRAIGHT_CREATE : AdditiveSceneType.HOME_STRAIGHT_SELECT);
                    if (kvp.Key != activeSceneType)
                    {
                        DeactiveScene(kvp.Key);
                    }
                }
                else
                {
                    count++;
                }
            }
        }

        // For example, in create mode with a non-zero INITIAL_EDIT_MASK there are six requests.
        // The count stays above zero until all six have finished, and only then are SceneLoadDone
        // and m_isEndScene set. This branch is reached only while Update still calls this method.
        if (count == 0)
        {
            StaticObj.SceneLoadDone();
            m_isEndScene = true;
        }
    }


    /// <summary>
    /// Returns false, doing nothing, for a type that was never registered or has not finished
    /// loading. ChangeScene ignores this result.
    /// </summary>
    private bool ActiveScene(AdditiveSceneType type)
    {
        if (!m_additiveSceneDict.ContainsKey(type))
        {
            return false;
        }
        if (!m_additiveSceneDict[type].isLoaded)
        {
            return false;
        }
        m_additiveSceneDict[type].Active();

        return true;
    }

    /// <summary>
    /// Returns false for EMPTY, because EMPTY is never registered. The first ChangeScene away from
    /// EMPTY therefore only activates the target scene.
    /// </summary>
    private bool DeactiveScene(AdditiveSceneType type)
    {
        if (!m_additiveSceneDict.ContainsKey(type))
        {
            return false;
        }
        if (!m_additiveSceneDict[type].isLoaded)
        {
            return false;
        }
        m_additiveSceneDict[type].Deactive();

        return true;
    }

    /// <summary>
    /// False when INITIAL_EDIT_MASK was zero at load time, when the guide scene is still loading,
    /// or when it is inactive.
    /// </summary>
    private bool IsMapGuideActive()
    {
        AdditiveSceneType type = AdditiveSceneType.MAPGUIDE;
        
        if (!m_additiveSceneDict.ContainsKey(type))
        {
            return false;
        }
        if (!m_additiveSceneDict[type].isLoaded)
        {
            return false;
        }
        return m_additiveSceneDict[type].isActivated;
    }
    /// <summary>
    /// Marks the current edit mode, layout or decorate, on the mode buttons. The first call finds
    /// the buttons' selected marks.
    /// </summary>
    private void ChangeModeSprite(bool isLayout, bool isInit)
    {
        // Awake is the caller that passes true. Calls made before that find both fields null and
        // change nothing.
        if (isInit)
        {
            m_ModeLSprite = GameObject.Find("UI Root TrackEditor/RootContainer/Mode/Layout/Selected");
            m_ModeDSprite = GameObject.Find("UI Root TrackEditor/RootContainer/Mode/Decorate/Selected");
        }

        if (m_ModeLSprite)
        {
            // When both marks are found, exactly one of them is shown: layout when isLayout is
            // true, decorate otherwise.
            m_ModeLSprite.SetActive(isLayout);
        }
        if (m_ModeDSprite)
        {
            m_ModeDSprite.SetActive(!isLayout);
        }
    }

    /// <summary>
    /// Returns false and runs no hooks when the requested type is already current. Otherwise the
    /// old screen's deactivate hook runs first, while m_additiveSceneType still names the old
    /// screen and its scene is still active. The field is updated before the new screen's activate
    /// hook, so the hook and later Update calls see the new type. For example, going from LAYOUT to
    /// DECORATE runs DeactiveLayout, hides the layout scene, shows the decorate scene, sets
    /// DECORATE and runs ActiveDecorate.
    /// </summary>
    public bool ChangeScene(AdditiveSceneType changeAdditiveSceneType)
    {
        if (m_additiveSceneType == changeAdditiveSceneType)
        {
            return (false);
        }

        // EMPTY and MAPGUIDE have no hook here, so leaving them only deactivates the scene.
        switch (m_additiveSceneType)
        {
            case AdditiveSceneType.LAYOUT:
                DeactiveLayout();
                break;
            case AdditiveSceneType.DECORATE:
                DeactiveDecorate();
                break;
            case AdditiveSceneType.HOME_STRAIGHT_SELECT:
                DeactiveHomeStraightSelect();
                break;
            case AdditiveSceneType.HOME_STRAIGHT_CREATE:
                DeactiveHomeStraightCreate();
                break;
            case AdditiveSceneType.PHOTO:
                DeactivePhoto();
                break;
            case AdditiveSceneType.MESSAGE_BOX:
                DeactiveMessageBox();
                break;
        }
        DeactiveScene(m_additiveSceneType);
        // If the target scene is not registered or not loaded, this does nothing, but the type
        // still changes and the activate hook still runs.
        ActiveScene(changeAdditiveSceneType);
        m_additiveSceneType = changeAdditiveSceneType;
        switch (m_additiveSceneType)
        {
            case AdditiveSceneType.LAYOUT:
                ActiveLayout();
                break;
            case AdditiveSceneType.DECORATE:
                ActiveDecorate();
                break;
            case AdditiveSceneType.HOME_STRAIGHT_SELECT:
                ActiveHomeStraightSelect();
                break;
            case AdditiveSceneType.HOME_STRAIGHT_CREATE:
                ActiveHomeStraightCreate();
                break;
            case AdditiveSceneType.PHOTO:
                ActivePhoto();
                break;
            case AdditiveSceneType.MESSAGE_BOX:
                ActiveMessageBox();
                break;
        }

        return (true);
    }

    /// <summary>
    /// Sets up the editor in a fixed order. The counter i records the last step reached, so an
    /// exception is logged as "Error &lt;i&gt; &lt;message&gt;" and the remaining steps are
    /// skipped. For example, "Error 7" means the failure happened between setting i to 7 and
    /// setting it to 8, which covers the item name label lookup and the selected item manager.
    /// </summary>
    void Awake()
    {
        int i = 0;
        // Read first because much of Awake, LoadScene and Update branches on publish mode.
        m_modePublish = StaticObj.m_saveDataManager.m_modePublish;
        // Keeps the smooth scroll branch of Update running on every frame after loading.
        Map.SmoothScroll = true;
        try
        {
            m_UIRootEditor = GameObject.Find("UI Root TrackEditor");
            if (m_UIRootEditor)
            {
                m_UIRoot = (UIRoot)m_UIRootEditor.GetComponent("UIRoot");
                if (m_UIRoot)
                {
                    // MapVector2's root height, device screen size and DPI are set before
                    // StartLayout and the managers below are created.
                    MapVector2.SetRootSize(m_UIRoot.activeHeight);
                    MapVector2.SetDeviceSize(NGUITools.screenSize.x, NGUITools.screenSize.y);
                    MapVector2.SetDPI(Screen.dpi);
                }
            }
            i = 1;
            StartLayout();
            i = 2;
            StartPopupMenu();
            i = 3;

            // These fields start null, so each manager is created on the first Awake. A non-null
            // field is kept as it is.
            if (m_map == null)
            {
                m_map = new Map();
            }
            i = 4;

            if (m_controlPointManager == null)
            {
                m_controlPointManager = new ControlPointManager();
            }
            i = 5;

            if (m_itemSpriteManager == null)
            {
                m_itemSpriteManager = new ItemSpriteManager();
                m_itemSpriteManager.SetActive(false);

            }
            i = 6;

            if (m_roadInfoManager == null)
            {
                m_roadInfoManager = new RoadInfoManager();
                m_roadInfoManager.SetActive(false);
            }
            i = 7;

            // The ItemName object must exist. If Find returns null, GetComponent throws, and the
            // catch logs the exception as step 7.
            m_ItemNameLabel = GameObject.Find("UI Root TrackEditor/RootContainer/ItemName").GetComponent<UILabel>();
            m_ItemNameLabel.enabled = false;

            if (m_selectItemManager == null)
            {
                m_selectItemManager = new SelectItemManager(this);
                m_selectItemManager.SetActive(false);
                // The input path draws random rail units through the selected item manager created
                // on the line above.
                StaticObj.m_inputPath.SetItemRandFunc(m_selectItemManager.GetRandomRailUnit);

                // The mode marks are looked up only when the selected item manager is first
                // created. They start with layout selected.
                ChangeModeSprite(true, true);
            }
            i = 8;

            m_measureRootObj = GameObject.Find("UI Root TrackEditor/RootContainer/Measure");
            if (m_measureRootObj)
            {
                m_measureWidget = (UIWidget)m_measureRootObj.GetComponent("UIWidget");
                if (m_measureWidget)
                {
                    // Keeps the measure widget's starting local position.
                    m_measureStartPos = m_measureWidget.transform.localPosition;
                }
            }
            i = 9;

            m_measureObj = GameObject.Find("UI Root TrackEditor/RootContainer/Measure/Label");
            if (m_measureObj)
            {
                m_measureLabel = (UILabel)m_measureObj.GetComponent("UILabel");
            }
            i = 10;

            m_homeStraightObj = GameObject.Find("UI Root TrackEditor/RootContainer/HomeStraight");
            if (m_homeStraightObj)
            {
                m_homeStraightObj.SetActive(false);
                m_homeStraightWidget = (UIWidget)m_homeStraightObj.GetComponent("UIWidget");
            }
            i = 11;

            StartDecorate();
            i = 12;

            StartDrawCourseLayout();
            i = 13;

            StartPhoto();
            i = 14;

            ButtonInitCourse();
            i = 15;

            // The Background object must exist and be active when Awake runs, because a null
            // result here throws and is logged as step 15. After this line it is hidden.
            m_getBGActGameObject = GameObject.Find("UI Root TrackEditor/Panel/Container/Container/Background");
            m_getBGActGameObject.SetActive(false);
            i = 16;

            // シーナリー表示
            ChangeSceneryName();
         
            m_ZoneMapObject = GameObject.Find("UI Root TrackEditor/RootContainer/ZoneMap");
            if (m_ZoneMapObject)
            {
                // エンドレスモードとヘルプマップはゾーンマップ表示なし
                if (StaticObj.m_sceneryIndex == 5 || m_modePublish)
                {
                    m_ZoneMapObject.SetActive(false);
                }
            }

	        // 縁石モード=他からのリセットはここで(2014/10/28)
			StaticObj.m_isCurbMode = false;

            // ホームストレートから描画済みのコース設計図を開く
            if (!m_modePublish)
            {
                // PDIDATETIME32 is filled from the local current time.
                PDIDATETIME32 date;
                date = new PDIDATETIME32();
                date.SetDateTime(System.DateTime.Now);

                // A new course takes the packed current time from PDIDATETIME32 as its random seed.
                StaticObj.m_randSeed = (int)date.GetRawData();

                // The start type is assigned directly instead of through ChangeScene, so no
                // deactivate or activate hook runs. The matching Start method sets up the screen
                // instead.
                if (StaticObj.m_isCourseCreate)
                {
                    m_additiveSceneType = AdditiveSceneType.HOME_STRAIGHT_CREATE;
                    StartHomeStraightCreate();
                }
                else
                {
                    m_additiveSceneType = AdditiveSceneType.HOME_STRAIGHT_SELECT;
                    StartHomeStraightSelect();
                }
            }
            else
            {
                // セーブデータ読み込みのため設定していたコールバックを設定解除
                StaticObj.m_undoLayout.SetCallBack(null);

                // セーブデータ読み込み→モード変更
                StartLoading();

                // マウス、決定ボタンでピースをつかめるように現在のコースを解除する処理
                StaticObj.m_inputPath.m_GrabDrawCourse = false;
                // Both the input path and the modify path release the grabbed course.
                StaticObj.m_modifyPath.m_GrabDrawCourse = false;

                //セーブデータがあるのでアップデート
                UpdateRoadWidthInfo();
            }
            // Set after both branches. In publish mode StartLoading therefore runs with the undo
            // callback cleared, and callBackUndo is attached only afterwards.
            StaticObj.m_undoLayout.SetCallBack(callBackUndo);

            // BGフィールド初期化
            MoveBG(false);

            i = 17;

            // The sign-in and upload result callbacks are registered on the singleton before any
            // upload can start.
            SingletonMonoBehaviour<CompanionPlugin>.Instance.SetCallBackSignin(SigninSuccess, SigninFailed, SigninTimeout);
            SingletonMonoBehaviour<CompanionPlugin>.Instance.SetCallBackUpload(UploadSuccess, UploadFailed, UploadTimeout);

            m_getHeightMap = GameObject.Find("UI Root TrackEditor/RootContainer/Information");
            //ホームストレート作成ではTop操作を表示しない。
            bool isTopActive = !m_modePublish && StaticObj.m_isCourseCreate;
            // isTopActive is true only outside publish mode when creating a course. For example,
            // in create mode it is true, so both the Information object and the measure root are
            // hidden.
            m_getHeightMap.SetActive(!isTopActive);
            // m_measureRootObj must be non-null here, because SetActive is called on it without a
            // check.
            m_measureRootObj.SetActive(!isTopActive);

            // 縁石吹き出し選択
            m_ZoneBalloonObject = GameObject.Find("UI Root TrackEditor/RootContainer/ZoneBalloon");
            // The zone balloon starts hidden, with its handling flag cleared.
            m_isActiveHandleZoneBalloon = false;
            if (m_ZoneBalloonObject)
            {
                m_ZoneBalloonObject.SetActive(false);
            }

            for (int cnt = 0; cnt < 4; cnt++)
            {
                BackGroundHeightMap[cnt] = null;
            }

            i = 18;
            // Scene loading starts last, after every manager and UI lookup above is ready.
            LoadScene();
            i = 19;
            // Starts cleared, so Update calls ButtonExit only after a new Escape press sets the
            // flag.
            StaticObj.m_android_backbutton = false;
        }
        catch (Exception e)
        {
            // エラーチェック用
            NGUIDebug.Log("Error " + i + " " + e.Message);
            // Returning here leaves the later steps undone, including LoadScene when the failure
            // came before step 18.
            return;
        }
    }

    public void Update()
    {
        // Runs once, when the background scene finishes loading, even while the sub-screen scenes
        // are still loading.
        if (m_bgLoadAsyncRequest != null && m_bgLoadAsyncRequest.isDone)
        {
            for (int i = 0; i < 4; i++)
            {
                // Looks for four height maps named by scenery index and part number. For index 2
                // the first is "BG/Panel/bg2_1_heightmap". Height maps are shown outside publish
                // mode and hidden in it.
                BackGroundHeightMap[i] = GameObject.Find("BG/Panel/bg" + StaticObj.m_sceneryIndex.ToString("D") + "_" + (i + 1).ToString("D") + "_heightmap");
                if (BackGroundHeightMap[i])
                {
                    BackGroundHeightMap[i].SetActive(!m_modePublish);
                }
            }
            // If the first part-numbered height map is missing, a single height map named
            // "bg<index>_heightmap" is looked up instead, found from anywhere in the scene.
            if (BackGroundHeightMap[0] == null)
            {
                BackGroundHeightMap[0] = GameObject.Find("bg" + StaticObj.m_sceneryIndex.ToString("D") + "_heightmap");
                if (BackGroundHeightMap[0])
                {
                    BackGroundHeightMap[0].SetActive(!m_modePublish);
                }
            }
            
            if (!m_modePublish)
            {
                // The height display is updated immediately outside publish mode. Publish mode
                // waits for m_disableBGMovie further down.
                MoveHeight(true);
            }
            m_bgLoadAsyncRequest = null;

        }

        // Until LoadSceneCheck finishes, nothing below runs, so no input, timers or scrolling are
        // handled during loading.
        if (!m_isEndScene2 && !m_isEndScene)
        {
            LoadSceneCheck();
            return;
        }

        // NextSceneボタン
        if (m_endButtonCheck > 0)
        {
            // Counts down by frame time. On the frame it reaches zero or below, the NextScene
            // button's TweenAlpha is reset to 1 and faded to 0 over 0.3 seconds. The button object
            // must carry a TweenAlpha.
            m_endButtonCheck -= Time.deltaTime;
            if (m_endButtonCheck <= 0)
            {
                if (m_ModeXButtonLabel)
                {
                    TweenAlpha tweenAlpha = m_ModeXButtonObject.GetComponent<TweenAlpha>();
                    tweenAlpha.enabled = true;
                    tweenAlpha.value = 1;
                    TweenAlpha.Begin(m_ModeXButtonObject, 0.3f, 0);
                }
            }
        }

        // True for exactly one frame after loading ends. In publish mode that frame loads the
        // saved course.
        if (m_isEndScene)
        {
            if (m_modePublish)
            {
                UpdateLoading();
                // Makes the block further down show the height maps and the third mesh once both
                // exist.
                m_disableBGMovie = true;
            }
            m_isEndScene = false;
            m_isEndScene2 = true;
        }

        // 起動から２秒経過で戻るボタンを有効にする
        if (!m_over2sec)
        {
            // Once the total reaches 2 seconds, the flag is set and this block no longer runs.
            m_over2secTimer += Time.deltaTime;
            if (m_over2secTimer >= 2.0f)
            {
                m_over2sec = true;
            }
        }

        // 呼び出し画面ごとの処理
        if (m_additiveSceneType == AdditiveSceneType.LAYOUT)
        {
            // EMPTY and MAPGUIDE call no per-screen update.
            UpdateLayout();
        }
        else if (m_additiveSceneType == AdditiveSceneType.DECORATE)
        {
            UpdateDecorate();
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT)
        {
            UpdateHomeStraightSelect();
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE)
        {
            UpdateHomeStraightCreate();
        }
        else if (m_additiveSceneType == AdditiveSceneType.PHOTO)
        {
            UpdatePhoto();
        }
        else if (m_additiveSceneType == AdditiveSceneType.MESSAGE_BOX)
        {
            UpdateMessageBox();
        }

        // Runs again on later frames until both the first height map and the third mesh exist. It
        // then shows every found height map and the mesh, updates the height display and clears
        // the flag.
        if (m_disableBGMovie && BackGroundHeightMap[0] != null && m_meshObject3 != null)
        {
            for (int i = 0; i < 4; i++)
            {
                if (BackGroundHeightMap[i] && !BackGroundHeightMap[i].activeSelf)
                {
                    BackGroundHeightMap[i].SetActive(true);
                }
            }

            if (!m_meshObject3.activeSelf)
            {
                m_meshObject3.SetActive(true);
            }
            MoveHeight(true);
            m_disableBGMovie = false;
        }

        // スムーズスクロール（常時）
        if (Map.SmoothScroll)
        {
            if (m_map != null)
            {
                m_map.updateViewPosition();        // 移動中座標補正
            }
            // BG移動
            MoveBG(true);
        }
        // Runs every frame after loading, whether or not smooth scrolling is on.
        BGLayerFix();
        // The flag is read before this frame's Escape check. An Escape press that sets it
        // therefore leads to ButtonExit on the next frame.
        if (StaticObj.m_android_backbutton == true)
        {
            StaticObj.m_android_backbutton = false;
            ButtonExit();
        }
        // Android:戻るボタン(Escキー)
        if (Application.platform == RuntimePlatform.Android
            && Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is handled in priority order: close the map guide, then the dialog, then the
            // help, and otherwise request exit. A dialog that has a callback is left open, and
            // that press does nothing else.
            if (IsMapGuideActive())
            {
                DeactiveMapGuide();
            }
            else if (StaticObj.m_dialogManager.isActive())
            {
                if (!StaticObj.m_dialogManager.existCallBack())
                {
                    StaticObj.m_dialogManager.Close();
                }
            }
            else if (m_helpCommon.activeInHierarchy || m_helpDeco.activeInHierarchy)
            {
                // Both help objects must be non-null here, because this condition reads them
                // without a check.
                ButtonHelpClose();
            }
            else
            {
                StaticObj.m_android_backbutton = true;
            }
        }
    }

    void PutMessage(Lorvaren.NoticeMessage.NoticeType noticeType)
    {
        StaticObj.m_noticeMessage.PutMessage(noticeType);
    }

    /// <summary>
    /// NGUI's UICamera sends touches that hit no widget to its fallThrough object. Setting it to
    /// this object routes those touches to OnPress and OnDrag.
    /// </summary>
    void TouchEventOn()
    {
        UICamera.fallThrough = this.gameObject;
    }

    void TouchEventOff()
    {
        // Removing the fall-through target stops touches that hit no widget from reaching OnPress
        // and OnDrag. The item cursor memory is reset at the same time.
        UICamera.fallThrough = null;

        m_itemCursorBeforeX = -1000;
        m_itemCursorBeforeZ = -1000;

    }

    /// <summary>
    /// Forwards the press to the handler of the current sub-screen. MESSAGE_BOX, MAPGUIDE and EMPTY
    /// ignore presses.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (m_additiveSceneType == AdditiveSceneType.LAYOUT)
        {
            OnPressLayout(isPressed);
        }
        else if (m_additiveSceneType == AdditiveSceneType.DECORATE)
        {
            OnPressDecorate(isPressed);
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT)
        {
            OnPressHomeStraightSelect(isPressed);
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE)
        {
            OnPressHomeStraightCreate(isPressed);
        }
        else if (m_additiveSceneType == AdditiveSceneType.PHOTO)
        {
            OnPressPhoto(isPressed);
        }
    }

    /// <summary>
    /// Forwards the drag delta in the same way as OnPress. MESSAGE_BOX, MAPGUIDE and EMPTY ignore
    /// drags.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (m_additiveSceneType == AdditiveSceneType.LAYOUT)
        {
            OnDragLayout(delta);
        }
        else if (m_additiveSceneType == AdditiveSceneType.DECORATE)
        {
            OnDragDecorate(delta);
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT)
        {
            OnDragHomeStraightSelect(delta);
        }
        else if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE)
        {
            OnDragHomeStraightCreate(delta);
        }
        else if (m_additiveSceneType == AdditiveSceneType.PHOTO)
        {
            OnDragPhoto(delta);
        }
    }
}

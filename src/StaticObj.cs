/*
 * Holds state that scenes share through static members: the scene-load gate, rail editing data,
 * track widths and the curvature limits derived from them, touch and view sizes, UI flags and the
 * current edit mode. A scene change is a two-step handshake. SceneLoadStart runs only while
 * m_currentSceneType is EMPTY and records the scene it starts loading. SceneLoadDone, called from
 * the new scene's Start, resets m_currentSceneType to EMPTY and closes the loading manager.
 * Setting TrackWidth_AB pushes the width into both paths and recomputes the limits from m_rail, so
 * m_rail must be assigned first.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorvaren;
using XmlRail;
using XmlScenery;

public static class StaticObj
{
    public static string AppVersion = "0.07";
//--- Scene管理 ---
    private static SceneType m_currentSceneType = SceneType.EMPTY;
    
//--- レール編集データ ---
    public static Rail m_rail = null;
    /// <summary>
    /// The height map and both paths are created when the class initializes. m_rail and m_scenery
    /// start null and must be assigned before any code that reads them, such as the TrackWidth_AB
    /// setter.
    /// </summary>
    public static HeightMap m_heightMap = new HeightMap();
    public static Scenery m_scenery = null;
    /// <summary>
    /// Both paths are built with the same arguments. Their Width follows TrackWidth_AB through its
    /// setter, which skips a path that is null.
    /// </summary>
    public static PathData m_inputPath = new PathData(16, 15.0);
    public static PathData m_modifyPath = new PathData(16, 15.0);
    public static List<int> m_idList = null;
    public static Dictionary<int,int[]> m_hitEdge = null;
    public static List<int> m_noEntryIndex = null;

//--- コマンド編集データ ---
    public static UndoLayout        m_undoLayout = new UndoLayout();
    public static LinkedList<GroupInfo> m_before_groupList = null;

//--- Android ---
    public static bool      m_android_backbutton = false;

	/// <summary>
	/// Backing fields for IsDebugTouchVisible and IsBundleAB; they are private, so they change only
	/// through those properties.
	/// </summary>
	static bool				m_isDebugTouchVisible = false;
	static bool				m_isBundleAB = false;
//--- レール情報 ---
// ※リセットしないデータ
    static int              m_maxRailcount = 1;
	/// <summary>
	/// These are doubles set from float literals; values such as 4000.0f and 8.0f widen exactly, so
	/// nothing is lost.
	/// </summary>
	public static double	m_mapHeight = 4000.0f;
	public static double	m_mapWidth = 4000.0f;
    public static double    m_TrackWidth_A = 8.0f;
    public static double    m_TrackWidth_B = 12.0f;
	/// <summary>
	/// This field is private, so every write goes through TrackWidth_AB. With the defaults,
	/// m_railSideLength is 10 * 0.5 + 8 + 12 = 25.
	/// </summary>
	static double			m_TrackWidth_AB = 10.0f;
    public static bool      m_isTight = false;
    public static bool      m_isLoop = false;       // コースが閉じている(CmdFinishで閉じ、CmdDeleteで開く)
    /// <summary>
    /// This is computed from m_isLoop on each read and has no state of its own, so closing the loop
    /// makes it false at once.
    /// </summary>
    public static bool      IsOneWay { get { return !m_isLoop; } }
    public static double    m_minSegmentLength = 10.0;
    public static double    WHEEL_WIDTH = 1.0;
    public static int       m_startTimeOfDay = 0;   // RawDataに32bitで保存
    public static int       m_randSeed = 0;         // レイアウト計算の乱数種
    public static bool      m_saloonMode = false;   // レイアウト固定(追加不可)
    /// <summary>
    /// The home straight is kept this far inside the map: half the road plus both track widths.
    /// </summary>
    public static double    m_railSideLength { get { return TrackWidth_AB * 0.5 + m_TrackWidth_A + m_TrackWidth_B; } }
// ※条件を満たしたら配置（１回以上操作したので　リセットしない）
	public static double	m_homeStraightLength = 0.0f;
	public static double	m_oneWayStartLength = 0.0f;
	public static double	m_oneWayGoalLength = 0.0f;
	public static double	m_oneWayDummyLength = 0.0f;
	public static double	m_oneWayGoalPos = 0.0f;
	public static double	m_oneWayGoalOffset = 0.0f;
	public static double	m_oneWayStartOffset = 0.0f;
	public static double	m_loopStartOffset = 0.0f;
	public static double	m_startPos = 0.0f;
    /// <summary>
    /// Each array holds exactly three entries, all zero until written, so valid indexes are 0 to 2.
    /// </summary>
    public static ulong[]   m_arrUuidCliffLeft = new ulong[3];
    public static ulong[]   m_arrUuidCliffRight = new ulong[3];
    public static int       m_autoCliffTrack = 4;

    /// <summary>
    /// All three limits start at 0 and get values only in the TrackWidth_AB setter. Until that
    /// runs, LIMIT_CURVATURE_A, LIMIT_CURVATURE_TIGHT, HIT_TEST_CURVATURE and GAME_LIMIT_CURVATURE
    /// all read 0.
    /// </summary>
    static double m_limitCurvature_A = 0.0f;
    static double m_limitCurvature_Wide = 0.0f;
    static double m_limitCurvature_Tight = 0.0f;
    public static double LIMIT_CURVATURE_WIDE
    {
        get
        {
            // This is a fixed value. It does not read m_limitCurvature_Wide and does not change
            // with track width.
            return 	720.0;
        }
    }
    public static bool IsDebugTouchVisible
    {
        get 
        {
        	return m_isDebugTouchVisible;
        }

        set 
        {
        	m_isDebugTouchVisible = value;
        }
    }

    public static bool IsBundleAB
    {
        get 
        {
            return m_isBundleAB;
        }

        set 
        {
            m_isBundleAB = value;
        }
    }

    /// <summary>
    /// A plain get and set with no range check; it starts at 1.
    /// </summary>
    public static int MaxRailCount
    {
		get
		{
			return m_maxRailcount;
		}
		set
		{
            m_maxRailcount = value;
		}
    }
//----------------------------------------------------------
    /// <summary>
    /// Track width AB; updates the curvature limits.
    /// 
    /// </summary>
    public static double    TrackWidth_AB
    {
        get 
		{
			return m_TrackWidth_AB;
		}

		set
		{
			// The order is: store the width, push it into both paths, then raise ResetRailCP. That
			// flag stays true until something writes false.
			m_TrackWidth_AB = value;
            if( m_inputPath != null ) m_inputPath.Width = value;
            if( m_modifyPath != null ) m_modifyPath.Width = value;
            ResetRailCP = true;

            // For example, with defaultWidth 10 and a new value of 12, delta is 2, so each limit
            // becomes its railDetail base plus 2. A narrower width gives a negative delta and
            // lowers the limits. This step dereferences m_rail.railDetail.
            double delta = value - m_rail.railDetail.defaultWidth;
            m_limitCurvature_Wide = m_rail.railDetail.maxCurvature + delta;
            m_limitCurvature_Tight = m_rail.railDetail.limitCurvature + delta;
            // m_limitCurvature_A is based on limitContinuousTurn rather than on a curvature field.
            // LIMIT_CONTINUOUS_TURN reads that same base without the width delta.
            m_limitCurvature_A = m_rail.railDetail.limitContinuousTurn + delta;
		}
    }

    //--- トラックの本数が変わると最大カーブ半径が変わる ---
    /// <summary>
    /// Gets the curvature limit.
    /// </summary>

    public static double    LIMIT_CURVATURE_TIGHT
    {
        // This changes only when TrackWidth_AB is set.
        get { return m_limitCurvature_Tight; }
    }
	public static bool		IS_TIGHT
	{
        get 
		{
			// This is a read-only view of m_isTight, which is public and can also be written
			// directly.
			return m_isTight;
		}
    }

    //--- トラック幅が変わった時の連続急カーブの許容限度 ---
    /// <summary>
    /// Gets the limit continuous turn.
    /// </summary>
    public static double LIMIT_CONTINUOUS_TURN
    {
        get 
		{
			// This is recomputed from m_rail on every read, with no width adjustment. For example,
			// a base of 30 gives 120.
			return m_rail.railDetail.limitContinuousTurn * 4;
		}
    }
    /// <summary>
    /// Gets the curvature a.
    /// </summary>
    public static double    LIMIT_CURVATURE_A
    {
        get { return m_limitCurvature_A; }
    }
    /// <summary>
    /// あたり判定の為に使用（直線と緩和曲線を分ける半径値）
    /// 
    /// </summary>
    public static double    HIT_TEST_CURVATURE
    {
        // HIT_TEST_CURVATURE and GAME_LIMIT_CURVATURE both return m_limitCurvature_Wide, so they
        // are always equal.
        get { return m_limitCurvature_Wide; }
    }
    /// <summary>
    /// Games the limit curvature.
    /// </summary>
    public static double    GAME_LIMIT_CURVATURE
    {
        get 
        {
			return m_limitCurvature_Wide;
		}
    }

//----------------------------------------------------------
	public static double	DecoSpaceWidth = 10.0f;
	public static double	DecoTouchWidth = 0.07;
	public static double	AddSpriteOffset = 0.15;
	public static double	AddSpriteWidth = 20.0;
	public static double	DECO_ADDSPR_RANGE = 20.0;
	public static double	m_decoSideSize = 10.0;
	public static double	ZOOM_RATIO = 1.0;
	
//--- 流れきったフリックを押した時に、座標入れ替えをする為に使用する ---
	public static int		m_isFlipCP = 0;		// (0:保存、1:逆さま)
	
	/// <summary>
	/// For control points the hit size (0.1) is larger than the drawn size (0.07). For items the
	/// hit size (0.09) is slightly smaller than the view size (0.0911), and for item buttons the
	/// two match (0.0755).
	/// </summary>
	public static double	m_controlPointViewSize = 0.07;
	public static double	m_controlPointHitSize = 0.1;
    public static double    CONTROL_POINT_VIEW_SIZE
    {
        get 
		{
			return m_controlPointViewSize;
		}
    }
    public static double    CONTROL_POINT_HIT_SIZE
    {
        get 
		{
			return m_controlPointHitSize;
		}
    }

	public static double	m_itemViewSize = 0.0911;
	public static double	m_itemHitSize = 0.09;
    public static double    ITEM_VIEW_SIZE
    {
        get { return m_itemViewSize; }
    }
    public static double    ITEM_HIT_SIZE
    {
        get { return m_itemHitSize; }
    }

	public static double	m_itemButtonViewSize = 0.0755;
	public static double	m_itemButtonHitSize = 0.0755;
    public static double    ITEM_BUTTON_VIEW_SIZE
    {
        get { return m_itemButtonViewSize; }
    }
    public static double    ITEM_BUTTON_HIT_SIZE
    {
        get { return m_itemButtonHitSize; }
    }

//--- upside_down ---
    public static bool IS_UPSIDE_DOWN
    {
        get
        {
            // This is true only when m_sceneryIndex equals 5. It is derived on each read, so only
            // the index needs updating.
            return m_sceneryIndex == 5;
        }
    }

//--- browse_view ---
    public static int m_sceneryIndex = 0;
	public static bool      m_browseView = false;
	public static AdditiveSceneType m_prevScene = AdditiveSceneType.LAYOUT;
	/// <summary>
	/// These managers are created once and shared across scenes. SceneLoadDone closes
	/// m_loadingManager.
	/// </summary>
	public static SaveDataManager   m_saveDataManager = new SaveDataManager();
    public static DialogManager     m_dialogManager = new DialogManager();
    public static LoadingManager    m_loadingManager = new LoadingManager();

//--- ダイアログ表示情報 ---
    static bool m_initialBoot = false;
    /// <summary>
    /// Gets a value indicating whether this instance is initial boot.
    /// </summary>
    /// <value><c>true</c> if this instance is initial boot; otherwise, <c>false</c>.</value>
    public static bool  IS_INITIAL_BOOT
    {
        get { return m_initialBoot; }
    }

    static bool m_initialCreate = false;
    /// <summary>
    /// Gets a value indicating whether this instance is initial create.
    /// </summary>
    /// <value><c>true</c> if this instance is initial create; otherwise, <c>false</c>.</value>
    public static bool  IS_INITIAL_CREATE
    {
        get 
        {
            return m_initialCreate;
        }
    }
	
	static int m_initialEditMask = 0;
    public static int   INITIAL_EDIT_MASK
    {
        get { return m_initialEditMask; }
    }

	static SceneType m_selectedSceneType = SceneType.EMPTY;
	public static SceneType selectedSceneType
	{
		get
		{
			return m_selectedSceneType;
		}
		
		set
		{
			m_selectedSceneType = value;
		}
	}
	
	static bool 	m_resetRailCP = false;
	public static bool ResetRailCP
	{
		get
		{
			return m_resetRailCP;
		}
		
		set
		{
			m_resetRailCP = value;
		}
	}

	public static bool		m_isCurbMode = false;
	public static bool		mLoadingData = false;		// 編集ボタンを受け付ける
	public static bool		isConvert = false;			// ゾーンマップ切替不可
	public static bool		m_needSave = false;			// 未保存の変更あり
	public static bool		m_isCourseCreate = false;	// ホームストレートを作成する(false:選択)
	public static bool		m_isLaunch = false;
	public static bool		m_bEnablePhotoScene = false;
	public static bool		tightwinding_add_flag = false;	// ホームストレート画面のExit/Completeを受け付ける
	public static bool		isBankChanged = false;		// Layoutでバンクを変えた(EditMainが再計算する)
	public static bool		xe = false;
	public static bool		xf = false;
	public static NoticeMessage		m_noticeMessage = new NoticeMessage();

//--- Scene位置　Enum ---
	static EditType m_editMode = EditType.NOTHING;

    /// <summary>
    /// Initialize this instance.
    /// 
    /// </summary>
	public static void Initialize()
	{
//--- 初回起動 ---
        m_initialBoot = (PlayerPrefs.GetInt("InitialBoot", 1) != 0);
        // A missing key reads as 1, so on a first run both IS_INITIAL_BOOT and IS_INITIAL_CREATE
        // are true. Any nonzero stored value is also true; only 0 gives false.
        m_initialCreate = (PlayerPrefs.GetInt("InitialCreate", 1) != 0);
        // A missing key yields 7; the value is kept as an int mask.
        m_initialEditMask =  PlayerPrefs.GetInt("InitialEdit", 7);// 0/2/4/7
        // This marks a scene as loading, so SceneLoadStart returns false until SceneLoadDone is
        // called.
        m_currentSceneType = SceneType.COURSE_LIST;
	}

    /// <summary>
    /// シーン（SceneType.EMPTY）を破棄して、指定されたシーン（SceneType.x）をロードする
    /// 
    /// </summary>
    /// <returns><c>true</c>, if load start turn scene was scened, <c>false</c> otherwise.</returns>
    /// <param name="scene">Scene.</param>
	public static bool SceneLoadStart( SceneType scene)
	{
		// While a load is pending, the call returns false and changes nothing, not even the
		// callbacks.
		if( SceneType.EMPTY != m_currentSceneType)
			return false;

        // These two objects live as long as the process. Dropping their callbacks here keeps them
        // from calling into the scene being left.
        m_undoLayout.SetCallBack(null);
        m_noticeMessage.SetCallBack(null);

//--- Scene位置に属すEnum を元に、各シーンをロールさせる ---
		switch( scene)
		{
		// Each case starts loading by scene name. The method returns before loading finishes, and
		// the new scene finishes the handshake with SceneLoadDone.
		case SceneType.SCENERY_SELECT:	Application.LoadLevelAsync("110_ScenerySelect");		break;

		case SceneType.WELCOME:	Application.LoadLevelAsync("130_Welcome");		break;
		case SceneType.TUTORIAL:	Application.LoadLevelAsync("131_Tutorial");		break;

		case SceneType.SCENERY_SELECT_TEST: Application.LoadLevelAsync("120_ScenerySelectTest");	break;
		case SceneType.TRACK_EDITOR:	Application.LoadLevelAsync("201_TrackEditor");		break;

        case SceneType.OPTIONS: Application.LoadLevelAsync("300_Options"); break;
        case SceneType.LICENSE: Application.LoadLevelAsync("301_License"); break;
        
		case SceneType.COURSE_LIST:		Application.LoadLevelAsync("400_CourseList");	break;

		// EMPTY or an unlisted value returns false and leaves m_currentSceneType EMPTY. The
		// callbacks above have already been cleared at that point.
		default:	return false;
		}
		
		// Recording the scene makes any further SceneLoadStart call fail until the new scene calls
		// SceneLoadDone.
		m_currentSceneType = scene;
		return true;
	}

    /// <summary>
    /// 直前にロードした（シーン（SceneType.EMPTY）以外の）シーンを破棄する
    /// </summary>
    /// <returns><c>true</c>, if load done was scened, <c>false</c> otherwise.</returns>
    public static bool SceneLoadDone()
	{
        // With no load pending this returns false, so a repeat call does not close the loading
        // manager again.
        if (SceneType.EMPTY == m_currentSceneType)
            return false;

		m_currentSceneType = SceneType.EMPTY;
		m_loadingManager.Close();

		return true;
	}
	

#region マップ編集のタスク遷移
	/// <summary>
	/// Each method overwrites the single m_editMode field, so entering one mode leaves whatever
	/// mode was active before.
	/// </summary>
	public static void ToNothingMode()				{	m_editMode = EditType.NOTHING;		}
	public static void ToAddMode()					{	m_editMode = EditType.ADD;		}
	public static void ToMoveMode()					{	m_editMode = EditType.MOVE;		}
	public static void ToRotateMode()				{	m_editMode = EditType.ROTATE;		}
	public static void ToMapScrollMode()			{	m_editMode = EditType.MAP_SCROLL;		}
	public static void ToMapZoomMode()				{	m_editMode = EditType.MAP_ZOOM;		}
	public static void ToSegmentMode()				{	m_editMode = EditType.SEGMENT;		}
	public static void ToMenuCPMode()				{	m_editMode = EditType.MENU_CP;		}
	public static void ToMenuSegmentMode()			{	m_editMode = EditType.MENU_SEGMENT;		}
	public static void ToDecorateMode()				{	m_editMode = EditType.MENU_DECORATE;		}
	public static void ToMenuItemMode()				{	m_editMode = EditType.MENU_ITEM;		}
	public static void ToPointSelectMode()			{	m_editMode = EditType.POINT_SELECT;		}
	public static void ToPointDragMode()			{	m_editMode = EditType.POINT_DRAG;		}
	public static void ToPointDragAndDropMode()		{	m_editMode = EditType.POINT_D_N_D;		}
	public static void ToPutErrorMode()				{	m_editMode = EditType.PUT_ERROR;		}

	/// <summary>
	/// Each Is*Mode property compares m_editMode with one EditType value, and every EditType value
	/// has one such property, so exactly one of them is true at any time. ToDecorateMode and
	/// IsDecorateMode both use MENU_DECORATE.
	/// </summary>
	public static bool IsNothingMode
	{
		get
		{
			return (EditType.NOTHING == m_editMode);
		}
	}
	public static bool IsAddMode
	{
		get
		{
			return (EditType.ADD == m_editMode);
		}
	}
	public static bool IsMoveMode
	{
		get
		{
			return (EditType.MOVE == m_editMode);
		}
	}
	public static bool IsRotateMode
	{
		get
		{
			return (EditType.ROTATE == m_editMode);
		}
	}
	public static bool IsMapScrollMode
	{
		get
		{
			return (EditType.MAP_SCROLL == m_editMode);
		}
	}
	public static bool IsMapZoomMode
	{
		get
		{
			return (EditType.MAP_ZOOM == m_editMode);
		}
	}
	public static bool IsSegmentMode
	{
		get
		{
			return (EditType.SEGMENT == m_editMode);
		}
	}
	public static bool IsMenuCPMode
	{
		get
		{
			return (EditType.MENU_CP == m_editMode);
		}
	}
	public static bool IsMenuSegmentMode
	{
		get
		{
			return (EditType.MENU_SEGMENT == m_editMode);
		}
	}
	public static bool IsDecorateMode
	{
		get
		{
			return (EditType.MENU_DECORATE == m_editMode);
		}
	}
	public static bool IsMenuItemMode
	{
		get
		{
			return (EditType.MENU_ITEM == m_editMode);
		}
	}
	public static bool IsPointSelectMode
	{
		get
		{
			return (EditType.POINT_SELECT == m_editMode);
		}
	}
	public static bool IsPointDragMode
	{
		get
		{
			return (EditType.POINT_DRAG == m_editMode);
		}
	}
	public static bool IsPointDragAndDropMode
	{
		get
		{
			return (EditType.POINT_D_N_D == m_editMode);
		}
	}
	public static bool IsPutErrorMode
	{
		get
		{
			return (EditType.PUT_ERROR == m_editMode);
		}
	}
#endregion
}

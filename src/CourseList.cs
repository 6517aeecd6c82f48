/*
 * Runs the course list screen. On startup it sets the UI language and length unit, picks a wide or
 * normal row prefab by screen aspect, and builds a grid of rows from the metadata files that the
 * save-data manager lists. The list has four modes (browse, duplicate, delete, rename), all
 * switched through SetListMode, which swaps the footer buttons and tells each row to enter or
 * leave selection. Row taps go through OnClickUpper and OnClickFileName, which act according to
 * the current mode. Duplicate and delete work on the rows marked selected, then Refresh rebuilds
 * the grid and the mode returns to browse. The static TouchDisabled flag is shared with the row
 * class so that a tap cannot start a second scene load while one is starting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Lorvaren;

public class CourseList : MonoBehaviour {

	public static readonly string GT6_SERVER_MANUAL
		= "http://www.manual-site.example/manual/coursemaker/application01.html";
	
	/// <summary>
	/// Set when NewCourse or a row's Edit begins a scene change and checked first by both, so
	/// repeated taps do nothing. Awake clears it, and NewCourse clears it when the save list is
	/// full.
	/// </summary>
	public static bool TouchDisabled;

	private GameObject m_windowCover;
	private GameObject m_help;
	private GameObject m_scrollView;
	private GameObject m_prefab;
	/// <summary>
	/// Lets Init's lookups and first sort setup run only once per component.
	/// </summary>
	private bool m_initialized = false;
	/// <summary>
	/// Stored in the SortType pref as the enum's int value, 0 for NEWEST through 3 for SHORTEST.
	/// </summary>
	private SORT_TYPE m_sortType;
	/// <summary>
	/// Decides what row taps, the execute button and the Android back key do.
	/// </summary>
	private LIST_MODE m_listMode;

	private GameObject m_buttonCreate;
	private GameObject m_buttonOptions;
	private GameObject m_buttonCancel;
	private GameObject m_buttonExecute;
	private GameObject m_labelOnSelection;
	private GameObject m_buildTime;
	/// <summary>
	/// Update checks whether this popup is active before it lets back quit the app.
	/// </summary>
	GameObject m_sortPopup;

	private static string getSystemLanguage()
	{
		// Only works on Android, where the Java plugin class exists; Awake calls it only there.
		using (AndroidJavaObject sysPlugin = new AndroidJavaObject("jp.co.lorvaren.systemplugin.SystemPlugin")) {
			return sysPlugin.Call<string> ("GetSystemLanguage");
		}
	}

	// Use this for initialization
	void Awake () {
        StaticObj.Initialize();

        // A missing "DefaultLanguage" key counts as 1, so on Android the device language is used
        // until the pref is set otherwise; other platforms keep Localization's own language.
        if (Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt("DefaultLanguage", 1) == 1)
        {
		    Localization.language = getSystemLanguage();
            // The device name for English is mapped to the "US" key before it reaches UnitManager
            // below.
            if(Localization.language == "English")
            {
                Localization.language = "US";
            }
        }

		UnitManager.setLanguage(Localization.language);
		UnitManager.setLengthUnit();

		// The same test appears in SetListMode and CourseListItem.Edit: macOS and Windows players
		// and editors count as PC.
		bool isPC = Application.platform == RuntimePlatform.OSXEditor
			|| Application.platform == RuntimePlatform.OSXPlayer
			|| Application.platform == RuntimePlatform.WindowsEditor
			|| Application.platform == RuntimePlatform.WindowsPlayer;

		TouchDisabled = false;

		// The field is assigned only in Init, which Start calls, so this guard skips the call
		// while the field is still unset. SetListMode(NONE) sets the same visibility later.
		if (m_buttonOptions) {
			m_buttonOptions.SetActive (isPC);
		}
		
		// The Blocker is found before it is hidden because GameObject.Find returns only active
		// objects. After that, the cached reference is what gets toggled. The same applies to
		// m_help below.
		m_windowCover = GameObject.Find ("/UI Root CourseList/Window/Header/Blocker");
		m_windowCover.SetActive (false);

		m_help = GameObject.Find ("/UI Root CourseList/Window/Help");
		CloseButtonHelp ();
	}

	// Use this for initialization
	void Start () {
        StaticObj.SceneLoadDone();
        if (StaticObj.IS_INITIAL_BOOT)
        {
            // On first launch the InitialBoot pref is set to 0 and StaticObj setup runs again.
            // Then the welcome scene loads additively, so it appears over this list.
            PlayerPrefs.SetInt("InitialBoot", 0);

            StaticObj.Initialize();
            StaticObj.SceneLoadDone();
            Application.LoadLevelAdditiveAsync("130_Welcome");
        }

		// The float casts keep this from being integer division. For example, 1024x768 gives 1.333
		// and uses the normal prefab, while 1920x1080 gives 1.78 and uses the wide one.
		float ratio = (float)Screen.width / (float)Screen.height;
		if (ratio >= 1.34) {
			m_prefab = (GameObject)Resources.Load("Prefabs/CourseFileWide", typeof(GameObject));
			m_scrollView = GameObject.Find("/UI Root CourseList/Window/Scroll View Wide");
		} else {
			m_prefab = (GameObject)Resources.Load("Prefabs/CourseFile", typeof(GameObject));
			m_scrollView = GameObject.Find("/UI Root CourseList/Window/Scroll View");

		}
		m_scrollView.SetActive (true);

		// The save list is refreshed before Init because Init calls SetSortType, whose Refresh
		// reads that list.
		StaticObj.m_saveDataManager.Refresh ();
		Init ();
	}
	
	public void Manual() {
		Application.OpenURL(GT6_SERVER_MANUAL);
	}

	public void Options() {
		StaticObj.SceneLoadStart(SceneType.OPTIONS);
	}

	public void NewCourse() 
	{
		if (TouchDisabled) {
			return;
		}
		TouchDisabled = true;
		
		if (StaticObj.m_saveDataManager.IsFull ()) {
			StaticObj.m_dialogManager.Open (DialogManager.DialogMode.OK,
			                                Localization.Get("ERROR"),
			                                Localization.Get("ERROR_SAVE_MAX"),
			                                null);
						// The flag is cleared here because this path stays on the list screen. On
						// the scene-change path it stays set.
						TouchDisabled = false;
			return;
		}

		StaticObj.m_loadingManager.Open ();

		// An empty id is selected where Edit would pass an existing course's UniqueId.
		StaticObj.m_saveDataManager.Select (string.Empty);
		StaticObj.SceneLoadStart(SceneType.SCENERY_SELECT);
	}
	
	public void ChangeToScenerySelectTest()
	{
		StaticObj.SceneLoadStart(SceneType.SCENERY_SELECT_TEST);
	}

	public void DeletePlayerPrefs () {
		// This clears every pref, including SortType, DefaultLanguage and InitialBoot, which other
		// code reads.
		PlayerPrefs.DeleteAll ();
	}

	void Update() 
	{
		// Each back press closes only the topmost layer, in this order: help, dialog, any
		// non-browse mode, sort popup. The app quits only when none of these is open and the back
		// flag is unset.
		if (Application.platform == RuntimePlatform.Android 
			&& Input.GetKeyDown (KeyCode.Escape)) {
			if(m_help.activeInHierarchy)
			{
				CloseButtonHelp();
				return;
			}
			if (StaticObj.m_dialogManager.isActive ()) {
				StaticObj.m_dialogManager.Close ();
			} else {
				if(m_listMode != LIST_MODE.NONE) {
					CancelSelection();
					return;
				}
				if(m_sortPopup.activeInHierarchy) {
					CloseSortPopup();
					return;
				}
				if (!StaticObj.m_android_backbutton) {
					Application.Quit ();
				}
			}
			// The early returns above skip this line, so the back flag is cleared only after a
			// dialog close or the quit check.
			StaticObj.m_android_backbutton = false;
		}
	}

	void Init()
	{
		if (!m_initialized) {
			// This runs before SetSortType below, whose Refresh fills each row's theme label from
			// StaticText.
			StaticText.UpdateText ();

			m_buttonCreate = GameObject.Find ("/UI Root CourseList/Window/Footer/Create1");
			m_buttonOptions = GameObject.Find ("/UI Root CourseList/Window/Footer/Create2");
			m_buttonCancel = GameObject.Find ("/UI Root CourseList/Window/Footer/Cancel");
			m_buttonExecute = GameObject.Find ("/UI Root CourseList/Window/Footer/Execute");
			m_labelOnSelection = GameObject.Find ("/UI Root CourseList/Window/Footer/Message");
			m_buildTime = GameObject.Find ("/UI Root CourseList/__BuildTime");
			m_sortPopup = GameObject.Find ("/UI Root CourseList/Window/SortPopup");

			// An unset pref reads as 0, which is NEWEST. SetSortType also calls Refresh, so the
			// first grid is built here.
			SetSortType ((SORT_TYPE)PlayerPrefs.GetInt ("SortType", 0));
			// This runs after the grid exists, so every new row starts unselected with its rename
			// field closed.
			SetListMode (LIST_MODE.NONE);
			
			UILabel sortLabel = GameObject.Find ("/UI Root CourseList/Window/Sort/Label").GetComponent<UILabel> ();
			// SetSortType has just copied the chosen popup item's text into this label, and that
			// text is now used as the localization key.
			sortLabel.text = Localization.Get (sortLabel.text);

			m_initialized = true;
		}
	}

	public void Refresh() 
	{
		UIPanel panel 			= m_scrollView.GetComponent<UIPanel> ();
		UIGrid grid 			= m_scrollView.transform.FindChild("Grid").GetComponent<UIGrid> ();

		// Each row is detached before Destroy because Destroy takes effect only at the end of the
		// frame. Without detaching, GetCourseListItems would still count the old rows when
		// SetListMode runs right after a Refresh.
		foreach (Transform child in grid.GetChildList()) {
			child.parent = null;
			Destroy (child.gameObject);
		}

		List<MetaData> metaDataList = GetMetaDataList ();
		
		Resources.UnloadUnusedAssets ();
		GC.Collect ();

		// A comparator returns -1 when the first item should come first. For NEWEST, stamps 200
		// and 100 give sub 100 > 0 and so -1, which puts the later stamp first. OLDEST and
		// SHORTEST reverse the sign.
		switch (m_sortType) {
		case SORT_TYPE.NEWEST:
			metaDataList.Sort (delegate(MetaData m1, MetaData m2) {
				long sub = m1.m_stampTime - m2.m_stampTime;
				if (sub == 0) {
					return 0;
				} else if (sub > 0) {
					return -1;
				} else {
					return 1;
				}
			});
			break;
		case SORT_TYPE.OLDEST:
			metaDataList.Sort (delegate(MetaData m1, MetaData m2) {
				long sub = m1.m_stampTime - m2.m_stampTime;
				if (sub == 0) {
					return 0;
				} else if (sub > 0) {
					return 1;
				} else {
					return -1;
				}
			});
			break;
		case SORT_TYPE.LONGEST:
			metaDataList.Sort (delegate(MetaData m1, MetaData m2) {
				// m_courseLength is compared as a double, so lengths that differ only by a fraction still
				// order correctly.
				double sub = m1.m_courseLength - m2.m_courseLength; 
				if (sub == 0) {
					return 0;
				} else if (sub > 0) {
					return -1;
				} else {
					return 1;
				}
			});
			break;
		case SORT_TYPE.SHORTEST:
			metaDataList.Sort (delegate(MetaData m1, MetaData m2) {
				double sub = m1.m_courseLength - m2.m_courseLength; 
				if (sub == 0) {
					return 0;
				} else if (sub > 0) {
					return 1;
				} else {
					return -1;
				}
			});
			break;
		}
		
		// This is the uploaded course's id, which is matched against each row below to show its
		// Uploaded marker.
		string uploadedName = StaticObj.m_saveDataManager.GetUploaded ();
		
		// The index i is the row's position after sorting, so GetIndex follows display order, not
		// save order.
		for (var i = 0; i < metaDataList.Count; i++) 
		{
			GameObject instance = Instantiate (m_prefab) as GameObject;

			grid.AddChild (instance.transform);
			instance.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			
			CourseListItem courseListItem = instance.GetComponent<CourseListItem> ();
			courseListItem.SetData (i, metaDataList [i]);
			// Length sorts show each course's length in the row, and date sorts show its
			// timestamp.
			courseListItem.SetInfo (m_sortType == SORT_TYPE.LONGEST || m_sortType == SORT_TYPE.SHORTEST);
			// Compared by UniqueId, the same key used for thumbnail paths and save-manager calls.
			if (metaDataList[i].UniqueId == uploadedName) {
				courseListItem.SetUploaded();
			}

			GameObject upper = instance.transform.FindChild ("Upper").gameObject;
			// Handlers are attached to freshly made rows only. Rows are recreated on every
			// Refresh, so handlers never pile up on one object.
			UIEventListener.Get (upper).onClick += OnClickUpper;

			GameObject label = instance.transform.FindChild ("FileName").gameObject;
			UIEventListener.Get (label).onClick += OnClickFileName;
			
			Resources.UnloadUnusedAssets ();
			GC.Collect ();
		}

		grid.Reposition ();
		// The Empty placeholder shows only when no metadata loaded, which also covers files
		// skipped after read errors.
		GameObject.Find ("/UI Root CourseList/Window/Empty").SetActive (metaDataList.Count == 0);

		UIScrollView scrollView = m_scrollView.GetComponent<UIScrollView> ();
		// After rebuilding, the view scrolls back to the first row.
		scrollView.ResetPosition ();
	}

	/// <summary>
	/// Collects the row component of each grid child, in child order. Duplicate reverses this
	/// order.
	/// </summary>
	private List<CourseListItem> GetCourseListItems () {
		Transform grid = m_scrollView.transform.FindChild ("Grid");

		List<CourseListItem> list = new List<CourseListItem> ();

		for (int i = 0; i < grid.childCount; i++) {
			list.Add (grid.GetChild (i).GetComponent<CourseListItem> ());
		}

		return list;
	}

	public void SetListMode (LIST_MODE value) {
		m_listMode = value;

		bool isPC = Application.platform == RuntimePlatform.OSXEditor
			|| Application.platform == RuntimePlatform.OSXPlayer
			|| Application.platform == RuntimePlatform.WindowsEditor
			|| Application.platform == RuntimePlatform.WindowsPlayer;

		List<CourseListItem> list = GetCourseListItems ();

		// EDIT only closes open rename fields and leaves the buttons and selection as they are.
		// OnClickFileName opens one row's input right after this.
		switch (value) {
		case LIST_MODE.NONE :
			m_windowCover.SetActive(false);

			m_buttonCreate.SetActive (true);
			m_buttonOptions.SetActive (isPC);
			m_buttonCancel.SetActive (false);
			m_buttonExecute.SetActive (false);
			m_labelOnSelection.SetActive (false);
			m_buildTime.SetActive (true);

			// Every row is unselected and every rename field is closed.
			foreach (CourseListItem item in list) {
				item.ExitSelection ();
				item.CancelRename();
			}

			break;
		case LIST_MODE.DUPLICATE:
		case LIST_MODE.DELETE :
			m_windowCover.SetActive(true);
			
			m_buttonCreate.SetActive (false);
			m_buttonOptions.SetActive (false);
			m_buttonCancel.SetActive (true);
			m_buttonExecute.SetActive (true);
			m_labelOnSelection.SetActive (true);
			m_buildTime.SetActive (false);

			// StartSelection clears each row's selection and dims it, so a mode always starts with
			// nothing chosen.
			foreach (CourseListItem item in list) {
				item.StartSelection ();
			}

			// The execute button's first child label names the pending action.
			if(value == LIST_MODE.DELETE) {
				((UILabel)m_buttonExecute.transform.GetChild(0).GetComponent<UILabel>()).text = Localization.Get("COURSE_DETAIL_DELETE");
			} else {
				((UILabel)m_buttonExecute.transform.GetChild(0).GetComponent<UILabel>()).text = Localization.Get("COURSE_DETAIL_DUPLICATE");
			}

			break;
		case LIST_MODE.EDIT :
			foreach (CourseListItem item in list) {
				item.CancelRename();
			}
			break;
		}
	}

	public void ExecuteSelection() {
		// Only duplicate and delete have an action; in other modes the button does nothing.
		switch(m_listMode) {
		case LIST_MODE.DUPLICATE :
			Duplicate ();
			break;
		case LIST_MODE.DELETE :
			Delete();
			break;
		}
	}

	public void CancelSelection() {
		SetListMode (LIST_MODE.NONE);
	}

	public void EnterDuplicateMode() {
		SetListMode (LIST_MODE.DUPLICATE);
	}

	public void EnterDeleteMode() {
		SetListMode (LIST_MODE.DELETE);
	}

	public void OpenSortPopup() {
		m_sortPopup.SetActive(true);
	}

	public void CloseSortPopup() {
		m_sortPopup.SetActive(false);
	}
	
	/// <summary>
	/// These four parameterless wrappers for the popup buttons follow the enum order.
	/// </summary>
	public void SetSortType1() {
		SetSortType (SORT_TYPE.NEWEST);
	}

	public void SetSortType2() {
		SetSortType (SORT_TYPE.OLDEST);
	}
	
	public void SetSortType3() {
		SetSortType (SORT_TYPE.LONGEST);
	}

	public void SetSortType4() {
		SetSortType (SORT_TYPE.SHORTEST);
	}
	
	public void SetSortType(SORT_TYPE sortType) {
		m_sortType = sortType;
		
		UILabel sortLabel = GameObject.Find ("/UI Root CourseList/Window/Sort/Label").GetComponent<UILabel>();
		GameObject item1 = GameObject.Find ("/UI Root CourseList/Window/SortPopup/List/Item1");
		GameObject item2 = GameObject.Find ("/UI Root CourseList/Window/SortPopup/List/Item2");
		GameObject item3 = GameObject.Find ("/UI Root CourseList/Window/SortPopup/List/Item3");
		GameObject item4 = GameObject.Find ("/UI Root CourseList/Window/SortPopup/List/Item4");
		
		// All four items are reset to black before the chosen one is turned grey, so exactly one
		// shows as current.
		item1.GetComponent<UIButton> ().defaultColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
		item2.GetComponent<UIButton> ().defaultColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
		item3.GetComponent<UIButton> ().defaultColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
		item4.GetComponent<UIButton> ().defaultColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
		
		switch(m_sortType) {
		case SORT_TYPE.NEWEST :
			item1.GetComponent<UIButton> ().defaultColor = new Color (0.41f, 0.41f, 0.41f, 1.0f);
			sortLabel.text = item1.transform.FindChild ("Label").GetComponent<UILabel> ().text;
			break;
		case SORT_TYPE.OLDEST :
			item2.GetComponent<UIButton> ().defaultColor = new Color (0.41f, 0.41f, 0.41f, 1.0f);
			sortLabel.text = item2.transform.FindChild ("Label").GetComponent<UILabel> ().text;
			break;
		case SORT_TYPE.LONGEST :
			item3.GetComponent<UIButton> ().defaultColor = new Color (0.41f, 0.41f, 0.41f, 1.0f);
			sortLabel.text = item3.transform.FindChild ("Label").GetComponent<UILabel> ().text;
			break;
		case SORT_TYPE.SHORTEST :
			item4.GetComponent<UIButton> ().defaultColor = new Color (0.41f, 0.41f, 0.41f, 1.0f);
			sortLabel.text = item4.transform.FindChild ("Label").GetComponent<UILabel> ().text;
			break;
		}
		
		// Saving the choice, closing the popup and rebuilding happen on every call, including the
		// first call from Init.
		PlayerPrefs.SetInt ("SortType", (int)m_sortType);
		
		CloseSortPopup ();
		Refresh ();
	}

	public List<MetaData> GetMetaDataList() {
		SaveDataManager.SaveData[] list = StaticObj.m_saveDataManager.GetList ();
		List<MetaData> result = new List<MetaData> ();
		
		// Null entries are skipped, and an entry whose file throws IOException is logged and left
		// out. The result can therefore be shorter than the save list.
		foreach (SaveDataManager.SaveData s in list) {
			if (s == null) {
				continue;
			}

			FileStream filestream = null;
			try {
				MetaData metaData = new MetaData (string.Empty, -1);
                filestream = new FileStream(s.metaPath, FileMode.Open, FileAccess.Read);
				metaData.Load (ref filestream);
				filestream.Close ();
				
				result.Add (metaData);
			} catch (IOException e) {
				NGUIDebug.Log (e.Message);
			} finally {
				// This closes the stream when an exception came before the Close above. Closing a
				// FileStream that is already closed has no effect.
				if(filestream != null) filestream.Close();
			}
		}
		return result;
	}

	void OnClickUpper(GameObject button) {
		CourseListItem courseListItem = button.GetComponentInParent<CourseListItem> ();

		// In browse mode a tap opens the course in the editor, and in selection modes it toggles
		// the row. In EDIT a tap leaves rename mode through CancelRename, without saving the typed
		// name.
		switch (m_listMode) {
		case LIST_MODE.NONE :
			courseListItem.Edit();
			break;
		case LIST_MODE.DUPLICATE:
		case LIST_MODE.DELETE:
			courseListItem.ToggleSelection();
			break;
		case LIST_MODE.EDIT:
			SetListMode(LIST_MODE.NONE);
			break;
		}
	}

	void OnClickFileName(GameObject button) {
		// Taps are ignored in selection modes. Otherwise every row's rename is closed through EDIT
		// before this row opens its input, so only one rename is open at a time.
		if (m_listMode == LIST_MODE.DUPLICATE || m_listMode == LIST_MODE.DELETE) {
			
			return;
		}

		SetListMode (LIST_MODE.EDIT);
		
		CourseListItem courseListItem = button.GetComponentInParent<CourseListItem> ();
		courseListItem.StartRename ();
	}
	
	public void Duplicate() {
		StaticObj.m_loadingManager.Open();
		
		int duplicated = 0;
		
		List<CourseListItem> list = GetCourseListItems ();
		// Selected rows are duplicated starting from the bottom of the grid.
		list.Reverse ();
		foreach (CourseListItem item in list) {
			if(item.selected) {
				// The first failure sets the count to -1 and stops the loop, while copies already
				// made are kept. For example, with three selected rows and the second failing, the
				// count goes 1 and then -1, so the failure dialog shows after the refresh.
				if (!item.Duplicate()) {
					duplicated = -1;
					break;
				}
				duplicated++;
			}
		}

		// With nothing selected, the loading overlay closes and the list stays in duplicate mode.
		if (duplicated == 0) {
			StaticObj.m_loadingManager.Close ();
			return;
		}

		Refresh ();
		SetListMode (LIST_MODE.NONE);
		StaticObj.m_loadingManager.Close ();

		if (duplicated == -1) {
			StaticObj.m_dialogManager.Open (
				DialogManager.DialogMode.OK,
				Localization.Get ("COURSE_DETAIL_DUPLICATE"),
				Localization.Get ("DIALOG_DUPLICATE_FAILED"),
				null
			);
		} else {
			StaticObj.m_dialogManager.Open (
				DialogManager.DialogMode.OK, 
				Localization.Get ("COURSE_DETAIL_DUPLICATE"),
				Localization.Get ("DIALOG_DUPLICATE_FINISHED"), 
				null
			);
		}
	}

	public void Delete() {
		List<CourseListItem> list = GetCourseListItems ();
		// This only checks that at least one row is selected before asking for confirmation;
		// DeleteCallback does the deleting. With nothing selected, nothing happens and the mode
		// stays.
		foreach (CourseListItem item in list) {
			if(item.selected) {
				StaticObj.m_dialogManager.Open (
					DialogManager.DialogMode.YES_NO,
					Localization.Get("CONFIRM"),
					Localization.Get("COURSE_LIST_DELETE_CONFIRM"), 
					DeleteCallback
					);
				return;
			}
		}
	}

	public void DeleteCallback(bool confirm) {
		if(!confirm) {
			return;
		}

		// Rows are read again when the answer comes back, so the selection at that moment decides
		// what gets deleted.
		List<CourseListItem> list = GetCourseListItems ();
		foreach (CourseListItem item in list) {
			if(item.selected) {
				item.Delete ();
			}
		}
		Refresh ();
		SetListMode (LIST_MODE.NONE);
		
		StaticObj.m_dialogManager.Open (
			DialogManager.DialogMode.OK, 
			Localization.Get ("COURSE_DETAIL_DELETE"),
			Localization.Get ("DIALOG_DELETE_FINISHED"), 
			null
			);
	}
	
	public void OpenButtonHelp()
	{
		m_help.SetActive (true);
	}
	
	public void CloseButtonHelp()
	{
		m_help.SetActive (false);
	}

	/// <summary>
	/// The order matters because the int values are stored in the SortType pref.
	/// </summary>
	public enum SORT_TYPE {
		NEWEST,OLDEST,LONGEST,SHORTEST
	};

	public enum LIST_MODE {
		NONE,DUPLICATE,DELETE,EDIT
	};
}

/*
 * Runs the scenery selection screen. Start wires click handlers on the scroll grid items, and
 * initializeScrollNavi links centering to the page toggles, names and descriptions. Centering an
 * item activates its image fade, button and start tween and disables those of the others.
 * Selecting scenery n opens the loading view and loads it, and the next Update switches to the
 * track editor if the load succeeded. The Android back key closes the description popup or returns
 * to the course list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScenerySelectMain : MonoBehaviour
{
	protected bool m_toTrackEditor = false;
	protected bool m_loadResult = false;	
	protected Action<string> m_scrollToCenter;
	protected GameObject m_popup;
	protected LoadScenery m_loadScenery = new LoadScenery();
	protected List<GameObject> m_names = new List<GameObject>();
	protected List<GameObject> m_descriptions = new List<GameObject>();
	
	// Use this for initialization
	public virtual void Start ()
	{
		StaticObj.SceneLoadDone();
		m_toTrackEditor = false;
		m_loadResult = false;
		m_loadScenery.Init(false, false);
		m_popup = GameObject.Find("/UI Root ScenerySelect/Popup");
		CloseDescription();

		// Sets the InitialCreate preference, which Options.ResetTutorialStatus sets to 1, back to
		// 0 and loads the tutorial scene on top of this one.
		if (StaticObj.IS_INITIAL_CREATE) {
			PlayerPrefs.SetInt("InitialCreate", 0);
			StaticObj.Initialize();
			StaticObj.SceneLoadDone();
			StaticObj.m_android_backbutton = true;
			Application.LoadLevelAdditiveAsync("131_Tutorial");
		}

		var ScenerySelect = GameObject.Find("/UI Root ScenerySelect/Scroll View/Grid").transform;
		foreach (Transform propItem in ScenerySelect) {
			UIEventListener.Get(propItem.gameObject).onClick += OnClickScene;
		}
		initializeScrollNavi();
    }
	
	void OnClickScene(GameObject Obj){
		// Index 1 is the item's second UIPlayTween, which onCenter enables only on the centered
		// item, so clicks on the other items return here.
		var startTween = Obj.GetComponents<UIPlayTween>()[1];
		if (!startTween.enabled) {
			return;
		}		
		var ScenerySelect = GameObject.Find("/UI Root ScenerySelect/Scroll View/Grid").transform;
		foreach (Transform propItem in ScenerySelect) {
			if(propItem.gameObject == Obj) 	continue;
			var otherTween = propItem.GetComponents<UIPlayTween>()[1];
			otherTween.tweenGroup = 99;
		}
	}
	public virtual void Update ()
	{
		// The scene switch waits for the Update after SelectScenery and happens only when Load
		// returned true.
		if (m_toTrackEditor) {
			m_toTrackEditor = false;
			if (m_loadResult) {
				NGUIDebug.Clear();
       			StaticObj.SceneLoadStart(SceneType.TRACK_EDITOR);
			}
		}
		
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				if (m_popup.activeInHierarchy) {
					CloseDescription();
				}
				else if (!StaticObj.m_android_backbutton) {
					GoBackTopMemu();
				}
			}
		}
			
	}
	
	IEnumerator Sample(){
		int c = 0;
		while(c < 10){
			Debug.Log("i:" + c);
			c++;
		}
		yield return null;
	}
	public void initializeScrollNavi(){
		GameObject naviParent = GameObject.Find("UI Root ScenerySelect/Grid");
		Dictionary<int, UIToggle> toggles = new Dictionary<int, UIToggle>();

		// Toggle i belongs to the grid item whose name ends in the digit i+1.
		for(int i = 0; i < naviParent.gameObject.transform.childCount; ++i){
			GameObject navi = naviParent.gameObject.transform.GetChild(i).gameObject;
			toggles.Add(i, navi.GetComponent<UIToggle>());
		}				
		GameObject parent = GameObject.Find("UI Root ScenerySelect/Scroll View/Grid");
		UICenterOnChild objCenter = parent.GetComponent<UICenterOnChild>();

		List<GameObject> sceneryObjs = new List<GameObject>();
		foreach (Transform propItem in parent.transform) {
			sceneryObjs.Add(propItem.gameObject);
		}		
		
		var sceneName = GameObject.Find("/UI Root ScenerySelect/SceneryName").transform;
		Transform sceneDescriptions = m_popup.transform.FindChild("Text/Scroll View");
		// Names and descriptions are collected by the same child index, and SwitchInformation then
		// shows the ones whose object name matches the centered item.
		for(var i = 0; i < sceneName.childCount; ++i)
		{
			m_names.Add(sceneName.GetChild(i).gameObject);
			m_descriptions.Add(sceneDescriptions.GetChild(i).gameObject);
		}
		
		// Raised when a child of the grid becomes centered.
objCenter.onCenter = delegate(GameObject centeredObject){
			// Example: centering Scenery3 reads its last character '3' and turns on toggles[2].
			UIToggle nextToggle = toggles[(Convert.ToInt32(centeredObject.name.Substring(centeredObject.name.Length-1)))-1];
			nextToggle.value = true;
			foreach(var obj in sceneryObjs){
				if(obj == centeredObject){
					obj.GetComponent<SceneImageFade>().OnActivate();
					obj.GetComponent<UIButton>().enabled = true;
					obj.GetComponents<UIPlayTween>()[1].enabled = true;
					continue;
				}
				obj.GetComponent<SceneImageFade>().OnDeactivate();
				obj.GetComponent<UIButton>().enabled = false;
				obj.GetComponents<UIPlayTween>()[1].enabled = false;
			}
			SwitchInformation(centeredObject.name);
		};
		// Used by the ScrollScenery buttons; the name must match a child of the grid.
		m_scrollToCenter = delegate(string naviName){
			GameObject obj = GameObject.Find("UI Root ScenerySelect/Scroll View/Grid/" + naviName);
			objCenter.CenterOn(obj.transform);
		};
	}
	
	private void SwitchInformation(string sceneryName){
		foreach(var obj in m_names){
			obj.SetActive(obj.name == sceneryName);
		}
		
		foreach(var obj in m_descriptions){
			obj.SetActive(obj.name == sceneryName);
		}
	}

	public void ScrollScenery1(){
		m_scrollToCenter("Scenery1");
	}	
	public void ScrollScenery2(){
		m_scrollToCenter("Scenery2");
	}	
	public void ScrollScenery3(){
		m_scrollToCenter("Scenery3");
	}	
	public void ScrollScenery4(){
		m_scrollToCenter("Scenery4");
	}	
	public void ScrollScenery5(){
		m_scrollToCenter("Scenery5");
	}	
	public void ScrollScenery6(){
		m_scrollToCenter("Scenery6");
	}
	
	public void SelectScenery1 () {
		SelectScenery(1);
	}
	
	public void SelectScenery2 () {
		SelectScenery(2);
	}
	
	public void SelectScenery3 () {
		SelectScenery(3);
	}
	
	public void SelectScenery4 () {
		SelectScenery(4);
	}
	
	public void SelectScenery5 () {
		SelectScenery(5);
	}
	
	public void SelectScenery6 () {
		SelectScenery(6);
	}
	
	/// <summary>
	/// Only records the load result; Update performs the scene change on the next frame.
	/// </summary>
	void SelectScenery (int no) {
		StaticObj.m_loadingManager.Open();

		NGUIDebug.Clear();
		m_loadResult = m_loadScenery.Load(no);
		m_toTrackEditor = true;
	}
	

	public virtual void GoBackTopMemu () {
   		StaticObj.SceneLoadStart(SceneType.COURSE_LIST);
	}

	public void OpenDescription()
	{
		m_popup.SetActive(true);
	}

	public void CloseDescription()
	{
		m_popup.SetActive(false);
	}
}

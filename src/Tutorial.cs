/*
 * Shows tutorial pages one at a time. Start ends the scene-load handshake and builds two parallel
 * lists: page objects found by name, and toggles taken from the children of Grid. It then shows
 * page 0. SetCurrentPage shows one page, sets its toggle and updates the title. OnNext advances
 * the page and hides the whole tutorial on the last one. Update checks the Android back key, which
 * loads scenery select.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {
	int m_current;
	List<GameObject>    m_contentLists = new List<GameObject>();
    List<UIToggle> m_uiTogllesLists = new List<UIToggle>();

    void Start () {initialize();}
    void Update () {changeScenes();}

    void initialize()
    {
        StaticObj.SceneLoadDone();
        // The child count of Grid sets the page count. Page i is looked up as Tutorial{i+1}, so
        // four children give Tutorial1 to Tutorial4, and toggle i matches page i.
        for( int i = 0; i < UnityEngine.GameObject.Find("/UI Root Tutorial/Container/Body/Grid").transform.childCount; ++i)
        {
            m_contentLists.Add( UnityEngine.GameObject.Find(string.Format("/UI Root Tutorial/Container/Body/Tutorial{0}", i+1)));
            m_uiTogllesLists.Add(UnityEngine.GameObject.Find("/UI Root Tutorial/Container/Body/Grid").transform.GetChild(i).GetComponent<UIToggle>() as UIToggle);
        }
        SetCurrentPage( 0);
    }

    /// <summary>
    /// Called when on next.
    /// </summary>
    public void OnNext() 
    {
        // On the last page, Next hides the tutorial instead of moving to another page and gives the
        // back key back to the scenery select.
        if( m_current == m_contentLists.Count-1) {
            StaticObj.m_android_backbutton = false;
            gameObject.SetActive( false);
            return;
        }
		SetCurrentPage( m_current+1);
	}  

    void changeScenes()
    {
        // The back key is checked only on Android. SceneLoadStart returns false while another load
        // is pending.
        if (RuntimePlatform.Android == Application.platform)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                StaticObj.m_android_backbutton = false;
                StaticObj.SceneLoadStart(SceneType.SCENERY_SELECT);
            }
        }
    }


    void SetCurrentPage(int index) {
		m_current = index;

		// UI -------------------------
		if( m_current == m_contentLists.Count-1)
		{
            UILabel uiLabel = UnityEngine.GameObject.Find("/UI Root Tutorial/Container/Footer/Button/Label").GetComponent<UILabel>();
            uiLabel.text = Localization.Get("BUTTON_CONTINUE");
		}
		// ----------------------------
		for( int i = 0; i < m_contentLists.Count; i++)
		{
			if( i == m_current)
			{
				m_contentLists[i].SetActive( true);
				// Only the current page's toggle is set here; the others are left as they are.
				m_uiTogllesLists[i].value = true;
			}
			else
			{
				m_contentLists[i].SetActive( false);
			}
		}
		UILabel content = UnityEngine.GameObject.Find("/UI Root Tutorial/Container/Header/Title").GetComponent<UILabel>();
		// Titles exist only for indexes 0 to 3. Any other index leaves the title text unchanged.
		switch(index)
		{
		    case 0: content.text = Localization.Get("TUTORIAL_B_TITLE"); break;
		    case 1: content.text = Localization.Get("TUTORIAL_C2_TITLE"); break;
		    case 2: content.text = Localization.Get("TUTORIAL_C3_TITLE"); break;
		    case 3: content.text = Localization.Get("TUTORIAL_C4_TITLE"); break;
		}
	}
	/// <summary>
	/// Sets the current page1.
	/// </summary>
	public void SetCurrentPage1() {SetCurrentPage(0);}
	/// <summary>
	/// Sets the current page2.
	/// </summary>
    public void SetCurrentPage2() { SetCurrentPage(1); }
	/// <summary>
	/// Sets the current page3.
	/// </summary>
    public void SetCurrentPage3() { SetCurrentPage(2); }
	/// <summary>
	/// Sets the current page4.
	/// </summary>
    public void SetCurrentPage4() { SetCurrentPage(3); }
}

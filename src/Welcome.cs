using UnityEngine;

public class Welcome : MonoBehaviour {

	// Use this for initialization
    void Start()
    {
        StaticObj.SceneLoadDone();
    }
	
	// Update is called once per frame
    void Update()
    {
        if (RuntimePlatform.Android == Application.platform)
        {
            // Set on every Android frame while this screen is active.
            StaticObj.m_android_backbutton = true;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Back closes the screen the same way OK does.
                SelectOK();
                return;
            }
        }
	}

    /// <summary>
    /// Callback to click the OK button.
    /// </summary>
    public void SelectOK()
    {
        gameObject.SetActive(false);
    }
}

/*
 * License screen: reports its scene load done on Start, goes back to the options scene on Exit or
 * the Android back key, and opens the policy or terms pages externally.
 */
using UnityEngine;
public class License : MonoBehaviour {
	
	// Use this for initialization
	public void Start () {
		StaticObj.SceneLoadDone();
	}
	
	// Update is called once per frame
	void Update () {
		if (( Application.platform == RuntimePlatform.Android )&&( Input.GetKeyDown( KeyCode.Escape ) )) {
			Exit();
		}
	}

	public void Exit () {
		StaticObj.SceneLoadStart(SceneType.OPTIONS);
	}
	
	public void OpenPolicy () {
		Application.OpenURL("http://legal.example/support/privacypolicy/mobile.htm");
	}

	public void OpenLicense () {
		Application.OpenURL("http://legal.example/support/terms/mobile.htm");
	}
}

using UnityEngine;
using Ionic.Zlib;

public class LoadingManager : MonoBehaviour {

	private GameObject m_prefab;
	private GameObject m_instance;
	private bool m_is_opened;

	/// <summary>
	/// m_is_opened makes extra Open or Close calls do nothing, so the native view is shown or
	/// hidden once per pair. Off Android there is no native view: Open does nothing, and so does Close.
	/// </summary>
	void Awake() {
		m_prefab = Resources.Load("Prefabs/Loading", typeof(GameObject)) as GameObject;
	}

	public void Open() {
		if ( m_is_opened || Application.platform != RuntimePlatform.Android ) {
			return;
		}

		m_is_opened = true;

		// A new Java object of the Android plugin is made for each call and released by the using
		// block.
		using(AndroidJavaObject jo = new AndroidJavaObject("jp.co.lorvaren.systemplugin.SystemPlugin"))
		{
			jo.Call("OpenLoadingView");
		}
	}

	public void Close() {
		if ( !m_is_opened ) {
			return;
		}

		m_is_opened = false;

		using(AndroidJavaObject jo = new AndroidJavaObject("jp.co.lorvaren.systemplugin.SystemPlugin"))
		{
			jo.Call("CloseLoadingView");
		}
	}
}

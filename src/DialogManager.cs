/*
 * Wraps one instance of the Dialog prefab. Open clones it, scales it and hangs it under the root
 * object of the scene's UIRoot. SetMode, SetTitle, SetMessage and SetCallback then fill in
 * children found by fixed paths, and OpenOrReplace rewrites the held instance when there is one. A
 * button click destroys the instance and passes true for OK or YES, or false for NO, to the stored
 * onResult, while m_mode and m_existCallBack keep the last settings for callers to query.
 */
using UnityEngine;
public class DialogManager
{
	public enum DialogMode
	{
		NO_BUTTON,
		NO_BUTTON_WITH_ANIMATION,
		OK,
		YES_NO
	}

	/// <summary>
	/// Receives true when OK or YES was clicked and false when NO was clicked.
	/// </summary>
	public delegate void onResult( bool yes );

	private GameObject m_prefab;
	/// <summary>
	/// The one dialog this manager holds; each Open overwrites it, so only the latest dialog is
	/// reachable through this manager.
	/// </summary>
	private GameObject m_instance;
	private DialogMode m_mode;
	private bool m_existCallBack;

	/// <summary>
	/// Loads the prefab once; every Open clones it again.
	/// </summary>
	public DialogManager() {
		m_prefab = Resources.Load("Prefabs/Dialog", typeof(GameObject)) as GameObject;
		m_existCallBack = false;
	}

	//ダイアログ表示
	public void Open( DialogMode dialogMode, string title="", string message="", onResult func=null ) {
		m_instance = MonoBehaviour.Instantiate(m_prefab) as GameObject;
		m_instance.GetComponent<UIPanel>().transform.localScale = new Vector3(0.0027777778f, 0.0027777778f, 0.0027777778f); 
		GameObject UIRoot = ( GameObject.FindObjectOfType( typeof(UIRoot) ) as UIRoot ).gameObject;
		GameObject parent = UIRoot.transform.root.gameObject;
		// SetMode must run before SetMessage, because SetMessage picks its label from m_mode.
		SetMode( dialogMode );
		SetTitle( title );
		SetMessage( message );
		SetCallback( func );
		m_instance.transform.parent = parent.transform;
	}
	//開いていれば置き換え
	public void OpenOrReplace( DialogMode dialogMode, string title, string message, onResult func ) {
		// When a dialog is held, its children are rewritten in place instead of cloning a second
		// one.
		if( m_instance != null ) {
			SetMode( dialogMode );
			SetTitle( title );
			SetMessage( message );
			// A null func keeps the shown dialog's callback (a sign-in error over the editor's
			// upload dialog still returns from the message box).
			if( func != null ) {
				SetCallback( func );
			}
		}
		else {
			Open( dialogMode, title, message, func );
		}
	}

	//モード変更
	public void SetMode( DialogMode dialogMode ) {
		GameObject message = m_instance.transform.FindChild( "Dialog/Dialog/Message" ).gameObject;
		GameObject messageWithAnimation = m_instance.transform.FindChild( "Dialog/Dialog/MessageWithAnimation" ).gameObject;
		GameObject ok = m_instance.transform.FindChild( "Dialog/Dialog/Button_OK" ).gameObject;
		GameObject yes = m_instance.transform.FindChild( "Dialog/Dialog/Button_YES" ).gameObject;
		GameObject no = m_instance.transform.FindChild( "Dialog/Dialog/Button_NO" ).gameObject;
		// Exactly one of the two message holders is active, the animated one only for
		// NO_BUTTON_WITH_ANIMATION; NO_BUTTON and NO_BUTTON_WITH_ANIMATION leave every button
		// hidden.
		message.SetActive(!(dialogMode == DialogMode.NO_BUTTON_WITH_ANIMATION));
		messageWithAnimation.SetActive(dialogMode == DialogMode.NO_BUTTON_WITH_ANIMATION);
		ok.SetActive(dialogMode == DialogMode.OK);
		yes.SetActive(dialogMode == DialogMode.YES_NO);
		no.SetActive(dialogMode == DialogMode.YES_NO);
		m_mode = dialogMode;
	}
	public void SetTitle( string title ) {
		UILabel title_label = m_instance.transform.FindChild( "Dialog/Dialog/Title" ).GetComponent<UILabel>();
		title_label.text = title;
	}
	public void SetMessage( string message ) {
		// Writes into the label SetMode made visible; for example, after
		// SetMode(NO_BUTTON_WITH_ANIMATION) the text goes to MessageWithAnimation/Message.
		if (m_mode == DialogMode.NO_BUTTON_WITH_ANIMATION) {
			UILabel message_label = m_instance.transform.FindChild( "Dialog/Dialog/MessageWithAnimation/Message" ).GetComponent<UILabel>();
			message_label.text = message;
		}
		else {
			UILabel message_label = m_instance.transform.FindChild( "Dialog/Dialog/Message" ).GetComponent<UILabel>();
			message_label.text = message;
		}

	}
	public void SetCallback( onResult func ) {
		// The click lambdas capture this local, so each click calls the delegate passed to this
		// call.
		onResult Func = func;
		GameObject ok = m_instance.transform.FindChild( "Dialog/Dialog/Button_OK" ).gameObject;
		GameObject yes = m_instance.transform.FindChild( "Dialog/Dialog/Button_YES" ).gameObject;
		GameObject no = m_instance.transform.FindChild( "Dialog/Dialog/Button_NO" ).gameObject;
		// The handlers are set with =, so a later SetCallback on the same instance replaces them.
		UIEventListener.Get(ok).onClick = ( g ) => { Close( Func, true ); };
		UIEventListener.Get(yes).onClick = ( g ) => { Close( Func, true ); };
		UIEventListener.Get(no).onClick = ( g ) => { Close( Func, false ); };
		// A null func still installs handlers that only close the dialog; this flag records
		// whether a real callback was given.
		m_existCallBack = !(Func == null);
	}
	
	//close
	public void Close( onResult result, bool is_yes ) {
		// The instance is destroyed before the callback runs, so a callback that opens a new
		// dialog sets m_instance to that new one.
		GameObject.Destroy( m_instance );
		if (result != null) {
			result( is_yes );
		}
	}
	/// <summary>
	/// Closes without any callback and clears m_instance, so a later OpenOrReplace opens a fresh
	/// dialog.
	/// </summary>
	public void Close() {
		GameObject.Destroy( m_instance );
		m_instance = null;
	}

	/// <summary>
	/// False when no dialog is held; otherwise reports whether the instance is active in the
	/// hierarchy.
	/// </summary>
	public bool isActive() {
		if (m_instance != null) {
			return m_instance.activeInHierarchy;
		}
		return false;
	}
	
	//Mode取得
	public DialogMode getCurrentMode() { return m_mode; }
	
	//コールバック関数の有無
	public bool existCallBack() { return m_existCallBack; }
}

/*
 * Runs the options screen. Start reads the saved length unit and sign-in state into fixed UI
 * paths, builds one language button per country code and hooks up the meter and mile buttons.
 * Update polls Localization.language and the LengthUnit preference every frame and redraws when
 * either changes. It also handles the Android back key and steps the language popup through a
 * three-frame sequence. Language, length unit and tutorial flags are stored in PlayerPrefs, and
 * sign-in goes through the CompanionPlugin object.
 */
using UnityEngine;

public class Options : MonoBehaviour {

	/// <summary>
	/// Each code is both the name of a popup button and the suffix of its OPTIONS_LANGUAGE_
	/// localization key; OnClickLanguage sets Localization.language to the clicked button's name.
	/// </summary>
	private static string[] m_countryList = new string[]{"US","GB","FR","DE","IT","ES","PT","NL","RU","PL","TR","EL","CZ","HU","JP","TW","KR","BP","MS"};

	/// <summary>
	/// Last language seen by Update; because it starts empty, the first Update redraws the language
	/// label and the sign-in text.
	/// </summary>
	private string language = string.Empty;

	private UIButton t_meter;
	private UIButton t_mile;

	private UILabel m_meter;
	private UILabel m_mile;

	/// <summary>
	/// Unit last drawn by LoadLengthUnit, 0 for meters and 1 for miles; Update compares it with
	/// PlayerPrefs to catch changes made elsewhere.
	/// </summary>
	private int length_mode = -1;

	private GameObject m_popup;

	/// <summary>
	/// Step of the popup sequence: -1 means idle, and ShowPopup sets 0, after which Update advances
	/// it once per frame.
	/// </summary>
	private int m_language_popup_timer = -1;

	//初期化
	void Start () {
		//シーン読み終わりを告げる
		StaticObj.SceneLoadDone();


		length_mode = PlayerPrefs.GetInt( "LengthUnit", 0 );

		//Language関連
		UILabel language = GameObject.Find ("/UI Root Options/Window/Language/ChangeLanguage/Label").GetComponent<UILabel>();
		language.text = Localization.Get( "OPTIONS_LANGUAGE_" + Localization.language );

		//LengthUnit関連
		t_meter = GameObject.Find("/UI Root Options/Window/LengthUnit/Container/Meter").GetComponent<UIButton>();
		t_mile  = GameObject.Find("/UI Root Options/Window/LengthUnit/Container/Mile").GetComponent<UIButton>();

		m_meter = GameObject.Find("/UI Root Options/Window/LengthUnit/Container/Meter/Label").GetComponent<UILabel>();
		m_mile  = GameObject.Find("/UI Root Options/Window/LengthUnit/Container/Mile/Label").GetComponent<UILabel>();

		LoadLengthUnit();

		//Language関連
		m_popup = GameObject.Find("/UI Root Options/Popup");
		m_language_popup_timer = -1;
		InitPopup();
		// The popup starts hidden until ShowPopup runs the sequence in Update.
		HidePopup();

		// The handlers are added with +=, so they join any handlers already on the buttons; 0
		// selects meters and 1 selects miles.
		UIEventListener.Get(t_meter.gameObject).onClick += ( obj ) => 
		{
			ChangeLengthUnit( 0 );
		};
		UIEventListener.Get(t_mile.gameObject).onClick += ( obj ) => 
		{
			ChangeLengthUnit( 1 );
		};

		ApplySigninStatus();
	}
	
	void Update () {


		//国選択切り替え
		if( language != Localization.language )
		{
			language = Localization.language;
			UILabel country_text = GameObject.Find ("/UI Root Options/Window/Language/ChangeLanguage/Label").GetComponent<UILabel>();
			country_text.text = Localization.Get(  "OPTIONS_LANGUAGE_" + language );
			ApplySigninStatus();
		}

		// The back key closes the topmost layer first: the language popup, then an open dialog,
		// and only after those does it leave for the course list.
		if (( Application.platform == RuntimePlatform.Android )&&( Input.GetKeyDown( KeyCode.Escape ) )) {
			if( m_popup.activeSelf ) {
				HidePopup();
			}
			else if( StaticObj.m_dialogManager.isActive() ) {
				StaticObj.m_dialogManager.Close();
			}
			else {
				ButtonClose();
			}
			return;
		}
		else {
			// Catches unit changes made without LoadLengthUnit, such as the one in
			// OnClickLanguage, and redraws them on the next frame.
			if (length_mode != PlayerPrefs.GetInt( "LengthUnit", 0 )) {
				LoadLengthUnit();
			}
		}

		// Example: ShowPopup sets 0. The next Update opens the loading view, the one after fills
		// in and shows the popup, and the third closes the loading view and returns the step to
		// -1.
		switch( m_language_popup_timer )
		{
		case 0:
			m_language_popup_timer ++;
			StaticObj.m_loadingManager.Open();
			break;
		case 1:
			m_language_popup_timer ++;
			RefreshPopup();
			m_popup.SetActive( true );
			break;
		case 2:
			m_language_popup_timer = -1;
			StaticObj.m_loadingManager.Close();
			break;
		}

	}

	public void ButtonClose() {
		StaticObj.m_loadingManager.Open();
   		StaticObj.SceneLoadStart(SceneType.COURSE_LIST);
	}

	//Length Unit 関連
	//表示を設定値に反映する
	private void LoadLengthUnit() {
		// Any stored value other than 1 is drawn as meters; the chosen unit's button gets the
		// light color and its label turns black.
		int unit = PlayerPrefs.GetInt("LengthUnit", 0);
		Color act = new Color32(220, 220, 220, 255);
		Color inact = new Color32(30, 30, 30, 255);
		Color bad = new Color32(120, 120, 120, 255);
		if (unit == 1) {
			t_meter.defaultColor = inact;
			t_mile.defaultColor = act;
			m_meter.color = bad;
			m_mile.color = Color.black;
		}
		else {
			t_meter.defaultColor = act;
			t_mile.defaultColor = inact;
			m_meter.color = Color.black;
			m_mile.color = bad;
		}
		// After redrawing, UnitManager rereads the unit, and length_mode is synced so that Update
		// stops reloading.
		UnitManager.setLengthUnit();
		length_mode = PlayerPrefs.GetInt( "LengthUnit", 0 );
	}

	//長さ単位の変更を行なう
	//0:メートル 1:マイル
	public void ChangeLengthUnit(int unit) {
		// Any value other than 1 is stored as 0; for example, 5 becomes meters.
		PlayerPrefs.SetInt( "LengthUnit", (unit == 1 ? 1 : 0) );
		LoadLengthUnit();
	}

	public void ButtonTutorial() {

		ResetTutorialStatus();
		
		
		StaticObj.m_dialogManager.Open( DialogManager.DialogMode.OK, Localization.Get("OPTION_TUTORIAL_TITLE"), Localization.Get("OPTION_TUTORIAL_DONE"));
	}

	// ResetTutorialStatus()を呼び出した時に、各画面で変数の値をチュトリアル用に変更する
	public void ResetTutorialStatus() {
		// 次のシーンはタイトル画面ではないので0以外にしておく
		PlayerPrefs.SetInt("InitialBoot", 1);
		// ScenerySelectMain sets InitialCreate back to 0 once it has started its tutorial.
		PlayerPrefs.SetInt("InitialCreate", 1);
		PlayerPrefs.SetInt("InitialEdit", 7);
	}

	public void ButtonSignin() {
 		CompanionPlugin plugin = GameObject.Find("/Companion Plugin").GetComponent<CompanionPlugin>();
		
		// When signed in, the button signs out at once; otherwise a buttonless dialog stays open
		// until one of the sign-in callbacks closes it.
		if( plugin.IsSignin() ) {
			plugin.Signout();
			ApplySigninStatus();
		}
		else {
			StaticObj.m_dialogManager.Open( DialogManager.DialogMode.NO_BUTTON, Localization.Get("OPTION_SEN"), Lorvaren.StaticText.SIGNIN );
			
			// Both failure slots share SigninFailedCallback, which only closes the dialog.
			plugin.SetCallBackSignin( SigninSuccessCallback, SigninFailedCallback, SigninFailedCallback );
			plugin.Signin();
		}
	}
	
	public void SigninSuccessCallback() {
		// The plugin's callbacks are cleared first, so later sign-in results no longer reach this
		// screen.
		CompanionPlugin.Instance.SetCallBackSignin( null, null, null );
		ApplySigninStatus();
		StaticObj.m_dialogManager.Close();
	}

	public void SigninFailedCallback() {
		StaticObj.m_dialogManager.Close();
	}
	
	public void ApplySigninStatus() {
		CompanionPlugin plugin = GameObject.Find("/Companion Plugin").GetComponent<CompanionPlugin>();
		

		UILabel sigin_label = GameObject.Find("/UI Root Options/Window/Signin/Signin/Label").GetComponent<UILabel>();
		UILabel login_label = GameObject.Find("/UI Root Options/Window/LoginUser").GetComponent<UILabel>();
		
		if( plugin.IsSignin() ) {
			sigin_label.text = Localization.Get("OPTION_BUTTON_SIGNOUT");
			
			// SIGNED_IN_AS is used as a format string, and its first placeholder receives the
			// online ID.
			login_label.text = string.Format( Localization.Get("SIGNED_IN_AS"), plugin.GetOnlineID() );
		}
		else {
			sigin_label.text = Localization.Get("OPTION_BUTTON_SIGNIN"); 
			login_label.text = string.Empty;
		}
	}
	
	public void ButtonLicense() {
		StaticObj.SceneLoadStart(SceneType.LICENSE);
	}

	//言語メニュー
	private void InitPopup() {
		UIGrid grid = GameObject.Find("/UI Root Options/Popup/Grid").GetComponent<UIGrid>();
		GameObject item = GameObject.Find("/UI Root Options/Popup/Item");

		//各リストの生成
		foreach( string c_str in m_countryList ) {
			//プレハブからのクローン
			GameObject instance = (GameObject)GameObject.Instantiate( item );
			// Child 0 of each clone holds both the label and the UILocalize that fills it from the
			// key set below.
			UILabel instance_text = instance.transform.GetChild(0).gameObject.GetComponent<UILabel>();
			UILocalize localize = instance.transform.GetChild(0).gameObject.GetComponent<UILocalize>();
			//親にする
			grid.AddChild( instance.transform );
			instance.transform.localScale = new Vector3(1,1,1);
			// RefreshPopup reads this name back to highlight the current language, and
			// OnClickLanguage uses it to set the language.
			instance.name = c_str;
			
			localize.key = "OPTIONS_LANGUAGE_" + c_str;
		}

		// The template is hidden so that only the clones show in the grid.
		item.SetActive(false);
	}

	public void ShowPopup() {
		m_language_popup_timer = 0;
	}

	public void HidePopup() {
		m_popup.SetActive( false );
	}

	//表示を現在の設定に合わせる
	private void RefreshPopup() {
		Transform grid = m_popup.transform.FindChild("Grid");

		foreach( Transform t in grid ) {
			// The button named after the current language turns orange and every other button
			// turns white.
			if( t.gameObject.name == Localization.language ) {
				t.GetComponent<UIButton>().defaultColor = new Color32( 255, 107, 26, 255 );
			}
			else {
				t.GetComponent<UIButton>().defaultColor = new Color32( 255, 255, 255, 255 );
			}
		}
	}

	//言語メニューで言語ボタンがクリックされたら
	public void OnClickLanguage( GameObject obj ) {
		Localization.language = obj.name;
		PlayerPrefs.SetInt( "DefaultLanguage", 0 );
		Lorvaren.StaticText.UpdateText();
		UnitManager.setLanguage( Localization.language );
		//英語圏の言語ならマイル、それ以外はメートルに切り替える
		if ( Localization.language == "US" || Localization.language == "GB" ) {
			PlayerPrefs.SetInt( "LengthUnit" , 1 );
			UnitManager.setLengthUnit();
		}
		else {
			PlayerPrefs.SetInt( "LengthUnit" , 0 );
			UnitManager.setLengthUnit();
		}

		HidePopup();
	}
}

/*
 * Binds the layout menu's buttons and pop-up windows to EditMain and keeps their labels in step
 * with editor state. Awake finds the resolution-dependent buttons, windows and bank slider and
 * hides the windows. Start then finds EditMain, registers this script with it and calls
 * SetCurrent, which uses the objects Awake found. Button handlers check that data has loaded and
 * EditMain exists, and most also check that no dialog is open; then they open a window or forward
 * the call to EditMain. Update checks the Android back key each frame so it can close whichever
 * window is open.
 */
using UnityEngine;
using Lorvaren;

public class Layout : MonoBehaviour
{
    private GameObject    m_editMain          	= null;
    private EditMain      m_editMainClass         = null;
	private GameObject    m_bankWindowUI          = null;
	private GameObject    m_photoWindowUI         = null;
	private GameObject    m_touchMaskUI           = null;

	// Switches
    private UILabel       m_labelBank             = null;
    private UISliderColors m_sliderBank           = null;
	/// <summary>
	/// Bank level picked in the bank window, 0 to 4, used as an index into m_arrBankLevel.
	/// </summary>
	private int           m_nCurrentBank          = 0;
	/// <summary>
	/// Level when the bank window opened; BankOK compares against it to decide whether anything
	/// changed.
	/// </summary>
	private int           m_nBankBackup           = 0;
	private LayoutButton  m_buttonLineTool        = null;
	private LayoutButton  m_buttonBank            = null;
	private LayoutButton  m_buttonCourseEnd       = null;
    private LayoutButton  m_buttonPhoto           = null;
    private LayoutButton  m_buttonTight           = null;
    private UIButton      m_zoneButton            = null;
    private UIButton      m_photoButton           = null;

	// Language
	private string[] m_arrBankLevel = { Lorvaren.StaticText.BANK_LV0,
                                        Lorvaren.StaticText.BANK_LV1,
                                        Lorvaren.StaticText.BANK_LV2,
                                        Lorvaren.StaticText.BANK_LV3,
                                        Lorvaren.StaticText.BANK_LV4};

    //　写真ボタンを返す
    public LayoutButton EditLayoutButton
    {
        get
        {
            // Returns the photo LayoutButton, which stays null until SetWindowResolution has found
            // it.
            return m_buttonPhoto;
        }
    }

	// スクリプト代入
	void FindWindow()
    {
        m_editMain = GameObject.Find("EditMain");
        if(m_editMain) 
        {
            m_editMainClass = m_editMain.GetComponent("EditMain") as EditMain;
            if(m_editMainClass) 
            {
                // Hands EditMain a reference to this script. SetCurrent runs only once EditMain is
                // found, because ApplyLineTool reads its m_lineToolStraight.
                m_editMainClass.SetLayoutWindowScript(this);

                SetCurrent();
            }
        }
        
        // ヘルプ
	    if(m_editMainClass)
	    {
	        m_editMainClass.m_helpLayout = GameObject.Find("/UI Root Layout/Help");
	        // The help panel starts hidden.
	        m_editMainClass.m_helpLayout.SetActive(false);
        }
        
        // 制御点再配置ボタン
		GameObject hideCP = GameObject.Find("UI Root Layout/Menu_Left/Hide_CP");
		if(hideCP)
        {
            HideCP button = hideCP.GetComponent("HideCP") as HideCP;
            if(button)
            {
                // 制御点再配置ボタンの処理を登録
                button.SetCallBack(OnPressHideCP, OnReleaseHideCP, OnPressHideCP, OnReleaseHideCP );
            }
        }
        
        // ゾーンマップON/OFFボタン
        GameObject toggleZone = GameObject.Find("UI Root Layout/Menu_Left/Zone");
        if(toggleZone)
        {
            m_zoneButton = toggleZone.GetComponent<UIButton>();
            // The zone map button is disabled whenever StaticObj.isConvert is set;
            // ButtonToggleZoneMap checks the same flag.
            m_zoneButton.isEnabled = !StaticObj.isConvert;
        }
        
        // 写真アップロードボタン
        GameObject togglePhoto = GameObject.Find("UI Root Layout/Menu_Left/Photo");
        m_photoButton = togglePhoto.GetComponent<UIButton>();
        // The photo button starts disabled; UpdateTogglePhoto sets it from its photoOn argument.
        m_photoButton.isEnabled = false;
    }
    
    // デバイスの解像度依存オブジェクト代入
    void SetWindowResolution()
    {
        // LayoutButton取得
        if(m_buttonLineTool == null) m_buttonLineTool = GameObject.Find("UI Root Layout/RootContainer/LineTool").GetComponent("LayoutButton") as LayoutButton;
        // Like the line tool lookup above, each lookup runs only while its field is null, so
        // repeated calls keep the first reference.
        if(m_buttonBank == null) m_buttonBank = GameObject.Find("UI Root Layout/RootContainer/Bank").GetComponent("LayoutButton") as LayoutButton;
        if(m_buttonCourseEnd == null) m_buttonCourseEnd = GameObject.Find("UI Root Layout/RootContainer/CourseEnd").GetComponent("LayoutButton") as LayoutButton;
        if(m_buttonPhoto == null) m_buttonPhoto = GameObject.Find("UI Root Layout/RootContainer/Photo").GetComponent("LayoutButton") as LayoutButton;
        if(m_buttonTight == null) m_buttonTight = GameObject.Find("UI Root Layout/RootContainer/Tight").GetComponent("LayoutButton") as LayoutButton;
        
        // The windows and touch mask start hidden; the handlers show each window together with the
        // mask and hide them together.
        m_bankWindowUI = GameObject.Find("UI Root Layout/RootContainer/BankWindow");
        if(m_bankWindowUI)
        {
			m_bankWindowUI.SetActive(false);
		}
		m_photoWindowUI = GameObject.Find("UI Root Layout/RootContainer/PhotoWindow");
        if(m_photoWindowUI)
        {
			m_photoWindowUI.SetActive(false);
		}
		m_touchMaskUI = GameObject.Find("UI Root Layout/RootContainer/TouchMask");
        if(m_touchMaskUI)
        {
			m_touchMaskUI.SetActive(false);
		}
		m_labelBank = GameObject.Find("UI Root Layout/RootContainer/BankWindow/Control - Colored Slider/Label").GetComponent<UILabel>();
		m_sliderBank = GameObject.Find("UI Root Layout/RootContainer/BankWindow/Control - Colored Slider").GetComponent<UISliderColors>();
	}

    // Escapeキー処理
    public void CheckEscapeKey()
    {
        // Only Android back presses are handled. The bank window is checked first, so if both
        // windows were open, only the bank window closes on this press.
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            // ウィンドウを閉じる
            if(m_bankWindowUI.activeInHierarchy==true)
            {
                // バナー広告関連フラグをOFFにする
                StaticObj.m_android_backbutton = false;
            
                // UIを消す
    			m_bankWindowUI.SetActive(false);
    	        // Hides the mask with the bank window, as BankOK does, but without committing the
    	        // level.
    	        m_touchMaskUI.SetActive(false);
    	    }else if(m_photoWindowUI.activeInHierarchy==true)
    	    {
    	        // バナー広告関連フラグをOFFにする
                StaticObj.m_android_backbutton = false;
    	        
			    ClosePhotoWindow();
			}
        }
    }
	
	// ウィンドウオブジェクトの値を現在画面にあわせて設定する
	private void SetCurrent()
	{
		// Refreshes every label from current state: line tool, bank, course end, photo and tight.
		ApplyLineTool();

        // Bank
		m_nCurrentBank = StaticObj.m_inputPath.m_cornerSpeedLevel;
		// m_cornerSpeedLevel indexes the five-entry text array, so it must be 0 to 4.
		if(m_buttonBank) m_buttonBank.SetText(m_arrBankLevel[m_nCurrentBank]);
		if(m_labelBank)  m_labelBank.text = m_arrBankLevel[m_nCurrentBank];

		ApplyCourseEnd();

		if(m_buttonPhoto) 
		{
			m_buttonPhoto.SetText( Lorvaren.StaticText.PHOTO_OFF );
			// The inactive background is used only when StaticObj.isConvert is false.
			if(StaticObj.isConvert==false) m_buttonPhoto.SetInactiveBg();
		}
		
		ApplyTight();
	}

	// LineTool
	public void ButtonLayoutLineTool()
	{
        // Ignores input until data has loaded, until EditMain is known, and while a dialog is
        // open; the other handlers follow the same order.
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        if(StaticObj.m_dialogManager.isActive())
        {
            // ダイアログがアクティブな時は無反応
            return;
        }
		m_editMainClass.ButtonLayoutLineTool();
	}
	public void ApplyLineTool()
	{
		if(m_buttonLineTool) 
        {
			m_buttonLineTool.SetText( m_editMainClass.m_lineToolStraight? Lorvaren.StaticText.LINETOOL_STRAIGHT : Lorvaren.StaticText.LINETOOL_CURVE );
		}
    }

    // Tight
	public void ButtonLayoutTight()
	{
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        
		// Unlike most handlers, tight does not check for an open dialog.
		m_editMainClass.ButtonLayoutTight();
	}
	public void ApplyTight()
	{
		if(m_buttonTight) 
        {
			m_buttonTight.SetText( StaticObj.m_isTight? "On" : "Off" );
		}
    }
    
    // Bank
	public void ButtonLayoutBank()
	{
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        if(StaticObj.m_dialogManager.isActive())
        {
            // ダイアログがアクティブな時は無反応
            return;
        }
        
        if(m_bankWindowUI && m_touchMaskUI)
        {
			// The backup and current values both start at the stored level, so BankOK sees no
			// change unless the slider moves.
			m_nBankBackup = StaticObj.m_inputPath.m_cornerSpeedLevel;
			m_nCurrentBank = StaticObj.m_inputPath.m_cornerSpeedLevel;
			m_bankWindowUI.SetActive(true);
			m_touchMaskUI.SetActive(true);
			// The slider runs from 0 to 1 across the five levels, so level 3 becomes 0.75.
			if(m_sliderBank) m_sliderBank.SetValue((float)m_nCurrentBank/4);
	    }
		
	}
	public void BankChanged()
    {
		// Reads the slider that raised the change; with no current slider, the level is left as it
		// is.
		if(UIProgressBar.current!=null)
		{
            // Turns the slider value back into a level: 0.6 * 4 = 2.4 rounds to 2, 0.9 * 4 = 3.6
            // rounds to 4, and a midpoint like 2.5 rounds to the even 2.
            m_nCurrentBank = Mathf.RoundToInt(UIProgressBar.current.value * 4.0f);
            if(m_labelBank) m_labelBank.text = m_arrBankLevel[m_nCurrentBank];
		}
	}
	public void BankOK()
	{
        if(m_bankWindowUI && m_touchMaskUI)
        {
			m_bankWindowUI.SetActive(false);
			m_touchMaskUI.SetActive(false);
		}
		// The level is written back only if it changed and EditMain.ButtonLayoutBank returns true;
		// otherwise the stored level and button text stay as they were.
		if(m_nBankBackup != m_nCurrentBank)
		{
			if(m_editMainClass && m_editMainClass.ButtonLayoutBank())
			{
				if(m_buttonBank) m_buttonBank.SetText(m_arrBankLevel[m_nCurrentBank]);
				StaticObj.m_inputPath.m_cornerSpeedLevel = m_nCurrentBank;
				StaticObj.isBankChanged = true;
	        }
		}
	}
		
    // Course Loop
	public void ButtonLayoutCourseEnd()
	{
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        if(StaticObj.m_dialogManager.isActive())
        {
            // ダイアログがアクティブな時は無反応
            return;
        }
		// Passes false to EditMain.ButtonLayoutCourseEnd; ApplyCourseEnd shows loop or one-way
		// from StaticObj.m_isLoop.
		m_editMainClass.ButtonLayoutCourseEnd(false);
	}
	public void ApplyCourseEnd()
	{
		if(m_buttonCourseEnd) 
        {
			m_buttonCourseEnd.SetText( StaticObj.m_isLoop? Lorvaren.StaticText.COURSEEND_LOOP : Lorvaren.StaticText.COURSEEND_ONEWAY );
		}
    }

    // Photo
	public void ButtonLayoutPhoto()
	{
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        if(StaticObj.m_dialogManager.isActive())
        {
            // ダイアログがアクティブな時は無反応
            return;
        }
        
        // Opens the photo window over the touch mask; ClosePhotoWindow hides both.
        if(m_photoWindowUI && m_touchMaskUI)
        {
			m_photoWindowUI.SetActive(true);
			m_touchMaskUI.SetActive(true);
	    }
	}
	public void ClosePhotoWindow()
	{
		if(m_photoWindowUI && m_touchMaskUI)
		{
			m_photoWindowUI.SetActive(false);
			m_touchMaskUI.SetActive(false);
		}
	}
	public void ButtonLoadPhoto()
	{
		// Both load buttons close the window first and then call EditMain.ButtonLayoutPhoto,
		// ButtonLoadPhoto with false and ButtonLoadPath with true.
		ClosePhotoWindow();
		m_editMainClass.ButtonLayoutPhoto(false);
	}
	public void ButtonLoadPath()
	{
		ClosePhotoWindow();
		m_editMainClass.ButtonLayoutPhoto(true);
	}
	public void ButtonFit()
	{
        // Fit has no dialog check either.
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
		m_editMainClass.ButtonFit();
	}
    
    public void OnPressHideCP()
	{
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
		// Reached through HideCP for both press and drag-over.
		m_editMainClass.ButtonCPOff();
    }
    
    public void OnReleaseHideCP()
	{
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        // Reached through HideCP for both release and drag-out.
        m_editMainClass.ButtonCPOn();
    }
    
    // 制御点の回転を切り替えるボタン
    public void ButtonFlipCP()
    {
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        
        m_editMainClass.ButtonFlipCP();
    }
    
    // ゾーンマップON/OFF
    public void UpdateToggleZoneMap(bool toggle)
    {
        Color zoneColor;

        // True sets the button to (233, 100, 59) and false to gray (180, 180, 180).
        if(toggle)
        {
            zoneColor = new Color32(233, 100, 59, 255);
        }
        else
        {
            zoneColor = new Color32(180, 180, 180, 255);
        }

        m_zoneButton.defaultColor = zoneColor;
    }
    public void ButtonToggleZoneMap()
    {
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        // Also blocked in convert mode, matching the disabled button set in FindWindow.
        if(StaticObj.isConvert) return;
        
        // The bool that EditMain.ButtonToggleZoneMap returns picks the colour.
        UpdateToggleZoneMap(m_editMainClass.ButtonToggleZoneMap());
    }
    
    // 写真ON/OFF
    public void UpdateTogglePhoto(bool photoOn, bool colorBtn)
    {
        // Enabling and colour are set separately: photoOn controls whether the button can be
        // clicked, and colorBtn true gives gray, false (233, 100, 59), the reverse of
        // UpdateToggleZoneMap.
        m_photoButton.isEnabled = photoOn;

        Color photoColor;
        if(colorBtn)
        {
            photoColor = new Color32(180, 180, 180, 255);
        }
        else
        {
            photoColor = new Color32(233, 100, 59, 255);
        }
        m_photoButton.defaultColor = photoColor;
    }
    public void ButtonTogglePhoto()
    {
        if(StaticObj.mLoadingData==false) return;
        if(m_editMainClass==null) return;
        
        // Same mapping as colorBtn: true from EditMain.ButtonTogglePhoto gives gray.
        if(m_editMainClass.ButtonTogglePhoto())
        {
            m_photoButton.defaultColor = new Color32(180, 180, 180, 255);
        }
        else
        {
            m_photoButton.defaultColor = new Color32(233, 100, 59, 255);
        }
    }

        // MonoBehaviour
    // 起動時
	void Start()
	{
		// Start runs after the Awake calls of the scene's objects, so the buttons
		// SetWindowResolution found are ready for SetCurrent.
		FindWindow();
    }
    // 解像度依存版オブジェクト注入
    void Awake()
    {
        SetWindowResolution();
    }
    
    // 毎フレームの処理
    public void Update()
    {
        CheckEscapeKey();
    }
}

/*
 * Drives the distance slider of the decoration screen by mapping a course distance (vpos) to a
 * cursor X between two inset ends of the course widget and to a text label. Init finds the scene
 * objects, hands this script to EditMain, and wires callbacks from the course strip and the left
 * and right move buttons. A touch or drag on the strip sets the distance directly. Holding a move
 * button advances it each frame in Update, wrapping on loop courses and clamping on open ones. The
 * m_isSlide and m_isSlideMove flags are shared between the touch callbacks and Update, and every
 * new distance is passed on through m_editMain.VposSlide.
 */
using System.Xml.Serialization;
using UnityEngine;
using Lorvaren;

public class Decorate : MonoBehaviour
{
	// 他ウィンドウ
	private GameObject m_editMainObj;
	private EditMain m_editMain;

	// オブジェクト
	private GameObject m_courseObj;
	private UIWidget m_courseWidget;
	private GameObject m_cursorObj;

	// 変数
	private float m_startX = 0.0f;
	/// <summary>
	/// Each end sits inward from the widget edge by 7 * MAP_BASE_SIZE / MAP_SCALE_SIZE, so vpos 0
	/// maps to m_startX and the full course length maps to m_endX.
	/// </summary>
	private float m_endX = 0.0f;
	private float m_posY = 0.0f;
	/// <summary>
	/// Only SetVpos writes this, and the position label always shows it.
	/// </summary>
	private double m_vpos;

	// ポジションラベル
	private GameObject m_positionObj;						// ポジションラベルオブジェクト
	private UILabel m_positionLabel;						// ポジションラベルコンポーネント

	/// <summary>
	/// While this is set, UpdateSlide ignores the move buttons, so a touch on the strip takes
	/// precedence.
	/// </summary>
	private bool m_isSlide = false;							// スライド処理中か？
	private bool m_isSlideMove = false;						// スライド移動ボタン処理中か？
	private bool m_isSlideMoveLeft = false;					// スライド移動ボタン左か？

	/// <summary>
	/// Reused by OnPress to turn the device touch position into the RootX value that is compared
	/// with the cursor range.
	/// </summary>
	private MapVector2 mapPos = new MapVector2();

	// ズーム切り替えボタン
	private UIButton m_buttonZoneMap;

	// 写真切り替えボタン
	private UIButton m_buttonPhoto;


	// 開始
	void Start()
	{
		Init();
	}

	void Init()
	{
		// カーブオブジェクトの取得
		m_courseObj = GameObject.Find("UI Root Decorate/RootContainer/Container/Course");

		if (m_courseObj)
		{
			m_courseWidget = m_courseObj.GetComponent("UIWidget") as UIWidget;

			if (m_courseWidget)
			{
				// Example: a widget centred at x 0 and 400 wide with inset d gives a range from
				// -200 + d to 200 - d.
				m_startX = m_courseWidget.transform.localPosition.x - m_courseWidget.width / 2 + (float)(7.0 * MapVector2.MAP_BASE_SIZE / MapVector2.MAP_SCALE_SIZE);
				m_endX = m_courseWidget.transform.localPosition.x + m_courseWidget.width / 2 - (float)(7.0 * MapVector2.MAP_BASE_SIZE / MapVector2.MAP_SCALE_SIZE);
			}
		}

		// カーソルオブジェクトの取得
		m_cursorObj = GameObject.Find("UI Root Decorate/RootContainer/Container/Cursor");

		if (m_cursorObj)
		{
			m_posY = m_cursorObj.transform.localPosition.y;
			m_cursorObj.transform.localPosition = new Vector3(m_startX, m_posY, 0.0f);
		}

		// ポジションラベルオブジェクトの取得
		m_positionObj = GameObject.Find("UI Root Decorate/RootContainer/Container/Position");

		if (m_positionObj)
		{
			m_positionLabel = m_positionObj.GetComponent("UILabel") as UILabel;
			// m_vpos is still 0 at this point, so the label shows the start position.
			SetVposLabel();
		}

		// 編集画面に自分の情報を登録
		m_editMainObj = GameObject.Find("EditMain");

		if (m_editMainObj)
		{
			m_editMain = m_editMainObj.GetComponent("EditMain") as EditMain;

			if (m_editMain)
			{
				// UpdateSlide, OnPress and the zoom and photo handlers all return early while
				// m_editMain is null.
				m_editMain.SetDecorateWindowScript(this);
			}
		}

		// スライドコンポーネント設定（コースオブジェクト付近）
		GameObject slideObj = GameObject.Find("UI Root Decorate/RootContainer/Container/Back");

		if (slideObj)
		{
			VposSlider vposSlider = slideObj.GetComponent("VposSlider") as VposSlider;

			if (vposSlider)
			{
				// OnDrag repeats OnPress, so the cursor follows the finger until OnRelease clears
				// m_isSlide.
				vposSlider.SetCallBack(OnPress, OnRelease, OnDrag);
			}
		}

		// スライドコンポーネント設定（スライド移動ボタン左）
		slideObj = GameObject.Find("UI Root Decorate/RootContainer/Container/Left");

		if (slideObj)
		{
			VposMove vposMove = slideObj.GetComponent("VposMove") as VposMove;

			if (vposMove)
			{
				// true is registered for the left button and false for the right, and the move
				// handlers below read their bool as left.
				vposMove.SetCallBack(true, OnPressMove, OnReleaseMove, OnDragOverMove, OnDragOutMove);
			}
		}

		// スライドコンポーネント設定（スライド移動ボタン右）
		slideObj = GameObject.Find("UI Root Decorate/RootContainer/Container/Right");

		if (slideObj)
		{
			VposMove vposMove = slideObj.GetComponent("VposMove") as VposMove;

			if (vposMove)
			{
				vposMove.SetCallBack(false, OnPressMove, OnReleaseMove, OnDragOverMove, OnDragOutMove);
			}
		}

		if(m_editMain)
		{
			// ヘルプ画面オブジェクト取得
			m_editMain.m_helpDeco = GameObject.Find("/UI Root Decorate/Help");
			m_editMain.m_helpDeco.SetActive(false);
		}
		
		// ズーム切り替えボタン初期化
		GameObject obj = GameObject.Find("UI Root Decorate/Menu_Left/Zone");
		if (obj)
		{
			m_buttonZoneMap = obj.GetComponent<UIButton>();
			// The zoom toggle is disabled while isConvert is set, and ButtonToggleZoneMap also
			// refuses input in that state.
			m_buttonZoneMap.isEnabled = !StaticObj.isConvert;
		}
		// 写真切り替えボタン初期化
		m_buttonPhoto = GameObject.Find("UI Root Decorate/Menu_Left/Photo").GetComponent<UIButton>();

		// 写真はない状態に
		m_buttonPhoto.isEnabled = false;

	}

	// 更新
	public void Update()
	{
		UpdateSlide();
	}

	public void UpdateSlide()
	{
		if( ! StaticObj.mLoadingData ) { return; }
		if (m_editMain == null) { return; }
		if (m_isSlide) { return; }

		if (m_isSlideMove == true)
		{
			// The step is scaled by frame time, so speed does not depend on frame rate. Capping it
			// at the course length means a single wrap or clamp is enough.
			double dis = Time.deltaTime * MapVector2.MOVE_SPEED;

			// 動いた距離が入力された軌跡の距離より大きかったら制限する
			if (dis > StaticObj.m_inputPath.CourseTotalLength)
			{
				dis = StaticObj.m_inputPath.CourseTotalLength;
			}
			double vpos = m_vpos;

			double vposPlus;

			if( m_isSlideMoveLeft ) {
				vposPlus = -dis;
			} else {
				vposPlus = dis;
			}

			vpos = vpos + vposPlus;

			// Example on a loop of length 1000 with vpos 10 and a left step of 30: -20 becomes
			// 980. On an open course it clamps to 0 instead.
			if ( StaticObj.m_isLoop )
			{
				if (vpos < 0)
				{
					vpos += StaticObj.m_inputPath.CourseTotalLength;
				}
				else if(vpos > StaticObj.m_inputPath.CourseTotalLength)
				{
					vpos -= StaticObj.m_inputPath.CourseTotalLength;
				}
			}
			else
			{
				if (vpos < 0)
				{
					vpos = 0;
				}
				else if (vpos > StaticObj.m_inputPath.CourseTotalLength)
				{
					vpos = StaticObj.m_inputPath.CourseTotalLength;
				}
			}

			SetVpos(vpos);

			m_editMain.VposSlide(vpos);

		}
	}

	// ズーム切替ボタンの状態を更新する
	public void UpdateToggleZoneMap(bool s_isVitState)
	{
		// Orange-red when the state is on, grey when it is off.
		if (s_isVitState == true)
		{
			m_buttonZoneMap.defaultColor = new Color32(233, 100, 59, 255);
		}
		else
		{
			m_buttonZoneMap.defaultColor = new Color32(180, 180, 180, 255);
		}
	}

	// ズーム切替ボタンを押した
	public void ButtonToggleZoneMap()
	{
		if( ! StaticObj.mLoadingData ) { return; }
		if (m_editMain == null) { return; }
		if (StaticObj.isConvert) { return; }

		UpdateToggleZoneMap(m_editMain.ButtonToggleZoneMap());
	}

    // 写真ボタンの状態を更新する
    public void UpdateTogglePhoto(bool s_photoExist, bool s_isPhotoState)
	{
		// Enabled only when a photo exists. The colours are the reverse of the zoom button: grey
		// when the state is true.
		m_buttonPhoto.isEnabled = s_photoExist;
		if (s_isPhotoState)
		{
			m_buttonPhoto.defaultColor = new Color32(180, 180, 180, 255);
		}
		else
		{
			m_buttonPhoto.defaultColor = new Color32(233, 100, 59, 255);
		}
	}

	// 写真ボタンを押した
	public void ButtonTogglePhoto()
	{
		if( ! StaticObj.mLoadingData ) { return; }
		if (m_editMain == null) { return; }

		if (m_editMain.ButtonTogglePhoto())
		{
			m_buttonPhoto.defaultColor = new Color32(180, 180, 180, 255);
		}
		else
		{
			m_buttonPhoto.defaultColor = new Color32(233, 100, 59, 255);
		}
	}

	// 距離を設定する
    public void SetVpos(double vpos)
	{
		// 取得
		m_vpos = vpos;

		// Example: m_startX -150, m_endX 150, a course of 2000 and vpos 500 give per 0.25 and
		// cursor X -75.
		double per = vpos / StaticObj.m_inputPath.CourseTotalLength;
		
		m_cursorObj.transform.localPosition = new Vector3((float)(((m_endX - m_startX) * per) + m_startX), m_posY, 0.0f);

		SetVposLabel();
	}

	private void SetVposLabel()
	{
		// ポジションラベルが取得できていたら
		if (m_positionLabel)
		{
			// 単位系切り替え
			if (UnitManager.isMiles())
			{
				m_positionLabel.text = UnitManager.getKMeterMiles(m_vpos);
			}
			else
			{
				m_positionLabel.text = UnitManager.getMeterIntFt(m_vpos);
			}
		}
	}

	// コース画像に触れた
	public void OnPress()
	{
		if( ! StaticObj.mLoadingData ) { return; }
		if (m_editMain == null) { return; }

		// This is set before the range check, so even an ignored touch blocks button movement
		// until OnRelease.
		m_isSlide = true;

		// タッチ状態にする
		float posX = UICamera.currentTouch.pos.x;
		float posY = UICamera.currentTouch.pos.y;
		mapPos.SetDevicePos(posX, posY);

		// ポジションの割合を求める
		double dis = (mapPos.RootX - m_startX) / (m_endX - m_startX);

		// A fraction above 1.03 is ignored, a fraction between 1 and 1.03 snaps to the end, and a
		// negative one snaps to 0. Example: start 0, end 200 and RootX 204 give 1.02, which
		// becomes the full length.
		if (dis > 1.03)
		{
			return;
		}
		else
		{
			if (dis < 0)
			{
				dis = 0;
			}
			else if (dis > 1)
			{
				dis = 1;
			}

			double vpos = dis * StaticObj.m_inputPath.CourseTotalLength;

			// VPOSを設定する
			SetVpos(vpos);

			// 編集画面に伝える
			m_editMain.VposSlide(dis * StaticObj.m_inputPath.CourseTotalLength);

		}
	}

	// コース画像から指を離した
	public void OnRelease()
	{
		// スライド終了
		m_isSlide = false;
	}

	// コース画像から指を引っ張った
	public void OnDrag()
	{
		OnPress();
	}

	// スライド移動ボタンを押した
	public void OnPressMove(bool left)
	{
		m_isSlideMoveLeft = left;
		m_isSlideMove = true;
	}

	// スライド移動ボタンから指を離した
	public void OnReleaseMove(bool left)
	{
		// Release stops movement only for the button currently driving it. So if the finger slides
		// onto the other button and the first one is released, the second keeps moving.
		if (m_isSlideMoveLeft == left)
		{
			m_isSlideMove = false;
		}
	}

	// スライド移動ボタンの上に指が入った
	public void OnDragOverMove(bool left)
	{
		m_isSlideMoveLeft = left;
		m_isSlideMove = true;
	}

	// スライド移動ボタンがから離れた
	public void OnDragOutMove(bool left)
	{
		if (m_isSlideMoveLeft == left)
		{
			m_isSlideMove = false;
		}
	}

	// クリア
	public void Clear()
	{
		// Resets both movement flags. m_vpos and the cursor keep their position.
		m_isSlide = false;
		m_isSlideMove = false;
	}

	//写真ヘルプでOKを押した
	public void ButtonHelpClose()
	{
		m_editMain.ButtonHelpClose();
	}
}

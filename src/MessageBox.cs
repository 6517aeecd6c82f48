using UnityEngine;


/// <summary>
/// メッセージボックスクラス
/// </summary>
public class MessageBox : MonoBehaviour
{
	/// <summary>
	///  シーン情報
	///  シーン、オブジェクト情報
	/// </summary>
	private GameObject m_nowScene;
	private EditMain m_EditMain;

	private GameObject m_messageBoxLabel;		//MessageBoxLabel
	private UILabel m_label;					//ラベル
	
	private float m_messageTime;				//メッセージが表示される時間



	// Use this for initialization
	void Start ()
	{
		InitWindow();  
	}


	/// <summary>
	/// ウィンドウを初期化（Message　Box）
	/// </summary>
	void InitWindow()
	{
		m_messageBoxLabel = GameObject.Find("UI Root MessageBox/RootContainer/Back/Label");

		if (m_messageBoxLabel)
		{
			m_label = m_messageBoxLabel.GetComponent("UILabel") as UILabel;

			if (m_label)
			{
				SetText(string.Empty);
			}
		}
	}


	/// <summary>
	/// テキスト表示
	/// text:表示テキスト, deleyTime:遅れ時間（正で表示後遅れて消える）
	/// </summary>
	public void SetText(string text, float deleyTime = 0.0f)
	{
		// Sets the delay even when no label was found, so the scene change below can still happen.
		if (m_label){ m_label.text = text; }

		m_messageTime = deleyTime;
	}


	/// <summary>
	/// シーンを変更
	/// </summary>
	public void Update()
	{
		// A delay of 0 means the message stays until replaced; a positive delay counts down each
		// frame. A negative delay also counts down and triggers on the next frame.
		if (m_messageTime != 0.0f)
		{
			m_messageTime -= Time.deltaTime;

			if( m_messageTime <= 0.0f )
			{
				m_messageTime = 0.0f;

				// When the delay runs out, returns to the previous scene.
				m_EditMain.ChangeScene(StaticObj.m_prevScene);
			}
		}
	}
}

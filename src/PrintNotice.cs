/*
 * Shows notices in a panel that slides in, scrolls text wider than the panel to the left, then
 * slides out. init registers callBackNotice with the notice system and records the show and hide
 * positions; the callback starts a notice, and moveLabel runs each frame through three phases: a
 * wait, the scroll, and an erase countdown that closes the panel and clears the text.
 */
using UnityEngine;

public class PrintNotice : MonoBehaviour
{
	public float WaitSec = 0.5f;
	public float EraseSec = 0.5f;
	public float Speed = 200.0f;

	GameObject m_messageLabel;
	UILabel m_uiLabel = null;
	float m_waitTime;
	float m_eraseTime;
	int m_uiLabelWidth;

	Vector3 m_initPos;

	int m_labelWidth;
	float m_moveWidth;

	GameObject m_uiNoticeRoot;
	UIWidget  m_noticeWidget;
	Lorvaren.NoticeMessage.NoticeType m_currentNoticeType;

	TweenPosition m_tPos;
	bool m_isOpen;

	Vector3 m_ShowPosition;
	Vector3 m_HidePosition;

	void init()
	{
		// noticeリスナー設定
		StaticObj.m_noticeMessage.SetCallBack(new Lorvaren.NoticeMessage.CallBack(callBackNotice));

		m_uiNoticeRoot = GameObject.Find ("UI Root TrackEditor/RootContainer/ScrollNotice");
		if(m_uiNoticeRoot)
		{
			m_noticeWidget = m_uiNoticeRoot.GetComponent ("UIWidget") as UIWidget;
			m_ShowPosition = m_noticeWidget.transform.localPosition 
					+ new Vector3(0.0f, 0.0f, 0.0f);
				
			// The hidden position is one widget height below the shown one.
			m_HidePosition = new Vector3(m_ShowPosition.x, m_ShowPosition.y - m_noticeWidget.height, m_ShowPosition.z);

			m_tPos = m_uiNoticeRoot.GetComponent<TweenPosition>();
			m_tPos.value = m_HidePosition;

			m_uiLabelWidth = m_noticeWidget.width;
			m_messageLabel = m_uiNoticeRoot.transform.FindChild("Label").gameObject;
			m_uiLabel = m_messageLabel.GetComponent<UILabel>();
			if(m_uiLabel)
			{
				m_initPos = m_uiLabel.transform.localPosition;
				// The label starts at the panel's left edge, half the panel width left of its
				// center.
				m_initPos.x = m_uiLabelWidth * -0.5f;
				m_uiLabel.text = string.Empty;
			}
		}
	}

	bool callBackNotice(Lorvaren.NoticeMessage.NoticeType type, string message)
	{
		// 前と同じパターンであれば処理は行わない
		if(m_currentNoticeType == type)
		{
			// Returning true means a notice of the same type is ignored while it is current.
			return true;
		}

		// パネルを引き出す TweenPoisionを利用して対応する
		if(m_tPos)
		{
			m_tPos.enabled = true;
			m_tPos.value = m_HidePosition;
			// The tween is restarted from the hidden position each time, so the panel always
			// slides in over 0.2 s.
			TweenPosition.Begin (m_uiNoticeRoot, 0.2f, m_ShowPosition);
		}

		if(m_uiLabel)
		{
			m_uiLabel.text = message;
			m_labelWidth = m_messageLabel.GetComponent<UIWidget>().width;
			m_waitTime = WaitSec;
			m_eraseTime = EraseSec;
			m_isOpen = true;
			m_moveWidth = 0;
			m_messageLabel.transform.localPosition = m_initPos;
		}

		m_currentNoticeType = type;
		return false;
	}

	public void moveLabel()
	{
		// The timers are clamped to exactly 0, which is what the inequality checks rely on.
		if(m_waitTime != 0.0f)
		{
			m_waitTime -= Time.deltaTime;
			if(m_waitTime <= 0.0f)
			{
				m_waitTime = 0.0f;
			}

			return;
		}
		else
		if(m_labelWidth - m_moveWidth > m_uiLabelWidth)
		{
			// Scrolls at Speed units per second until the hidden remainder fits; a 600-wide label
			// in a 400-wide panel at 200 takes 1 s.
			m_moveWidth += Time.deltaTime * Speed;
			m_messageLabel.transform.localPosition = new Vector3(m_initPos.x - m_moveWidth, m_initPos.y, m_initPos.z);
			return;
		}
		else
		if(m_eraseTime != 0.0f)
		{
			m_eraseTime -= Time.deltaTime;
			// The close starts with 0.25 s left, so it is under way before the text clears.
			if(m_eraseTime <= 0.25f && m_isOpen == true)
			{
				// パネルを閉じる
				if(m_tPos)
				{
					m_isOpen = false;
					m_tPos.enabled = true;
					m_tPos.value = m_ShowPosition;
					TweenPosition.Begin (m_uiNoticeRoot, 0.2f, m_HidePosition);
				}
			}
			
			if(m_eraseTime <= 0.0f)
			{
				m_eraseTime = 0.0f;
				if(m_uiLabel)
				{
					m_uiLabel.text = string.Empty;
					// Resetting the type lets a notice of the same type show again.
					m_currentNoticeType = Lorvaren.NoticeMessage.NoticeType.EMPTY;
				}
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		init();
	}
	
	// Update is called once per frame
	public void Update()
	{
		moveLabel();
	}
}

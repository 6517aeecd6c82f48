/*
 * Marks a list item as selected or not. Init finds the child objects "On" and "Label", caches
 * their UISprite and UILabel, and sets the starting state. SetOn/SetOff and their On/Off aliases
 * then show or hide the "On" sprite, optionally replacing the label text, so Init must run first.
 */
using UnityEngine;

public class ItemButton : MonoBehaviour 
{
	UISprite	m_sprOn;
	UILabel		m_label;
	
	public void Init(bool on, string str)
	{
		m_sprOn  = transform.FindChild( "On").GetComponent<UISprite>();
		m_label = transform.FindChild( "Label").GetComponent<UILabel>();
		
		m_sprOn.enabled = on;
		m_label.text = str;
	}
	public void Init(bool on)
	{
		m_sprOn  = transform.FindChild( "On").GetComponent<UISprite>();
		m_label = transform.FindChild( "Label").GetComponent<UILabel>();
		
		m_sprOn.enabled = on;
	}
	public void SetOff()
	{
		m_sprOn.enabled = false;
	}
	public void SetOn(string str)
	{
		m_sprOn.enabled = true;
		m_label.text = str;
	}
	public void SetOn()
	{
		m_sprOn.enabled = true;
	}
	public void Off()
	{
		SetOff();
	}
	public void On(string str)
	{
		SetOn(str);
	}
	public void On()
	{
		SetOn();
	}
}

/*
 * A two-state button. Init caches this object's UISprite and the UIButton on the child
 * "Container/Sprite", and stores the on/off sprite names and colors. SetOn/SetOff, also called as
 * On/Off, swap the sprite name and the button's default color, skipping any part whose component
 * was not found.
 */
using UnityEngine;
using Lorvaren;

namespace Lorvaren
{
	public class SprButton : SpriteBase {
	
		private string m_on_sprite_name;
		private string m_off_sprite_name;
		
		private GameObject m_InputMatch_Button;
		private UIButton m_ParentButton;
		
		private Color m_defaltColor = new Color(1.0f,1.0f,1.0f,1.0f);
		private Color m_offColor = new Color(1.0f,1.0f,1.0f,1.0f);
		
		public SprButton(){}
		public void Init( string on ,string off, Color color ,Color offColor)
		{
			// Awake in SpriteBase may have set this already, so it is looked up only when missing.
			if(m_UISprite  == null)
			{
				this.m_UISprite = base.GetComponent("UISprite") as UISprite;
			}
			if(m_InputMatch_Button == null)
			{
				// The lookup happens only once, so later Init calls keep the first UIButton found.
				Transform container = base.gameObject.transform.FindChild("Container");
				if(container)
				{
					Transform sprite = base.gameObject.transform.FindChild("Container/Sprite");
					if(sprite)
					{
						m_InputMatch_Button = sprite.gameObject;
						if(m_InputMatch_Button)
						{
							m_ParentButton = m_InputMatch_Button.GetComponent("UIButton") as UIButton;
						}
					}
				}
			}
			
			m_on_sprite_name = on;
			m_off_sprite_name = off;
			
			m_defaltColor = color;
			m_offColor = offColor;
			
		}
		
		public void SetOn()
		{
			if(m_UISprite)
			{
				m_UISprite.spriteName = m_on_sprite_name;
			}
			if(m_ParentButton)
			{
				m_ParentButton.defaultColor = m_defaltColor;
			}
		}
		
		public void SetOff()
		{
			if(m_UISprite)
			{
				m_UISprite.spriteName = m_off_sprite_name;
			}
			if(m_ParentButton)
			{
				m_ParentButton.defaultColor = m_offColor;
			}
		}
			
		public void On()
		{
			SetOn();
		}
		
		public void Off()
		{
			SetOff();
		}
	}
}

/*
 * One row of a vertical list. Init places the cell according to its index, adds a collider, hides
 * the "Line" separator on the first row and sets the label. Selected reports the index through the
 * stored callback.
 */
using UnityEngine;
using Lorvaren;

namespace Lorvaren
{
	public class SprCell : SpriteBase {
	
		public delegate void CallBack(int index);
	
		
		private int m_Index;
		private GameObject m_Label_obj;
		private UILabel m_Label;
		
		private GameObject m_Line_obj;
		private UISprite m_Line;
		
		private CallBack m_callBack = null;
		
		public SprCell(){}
		
		
		/// <summary>
		/// Replaces the base behavior and does not clear m_drag. Without a callback it does
		/// nothing.
		/// </summary>
		public override void Selected() 
		{
		
			if(m_callBack != null)
			{
				m_callBack( m_Index);
			}
		}
		
		public void Init(int index, CallBack callBack , string text)
		{	
			

			m_Index = index;
			m_callBack = callBack;
			
			
			double spriteRectSize = MapVector2.GetSpriteRectSize(0.065);

			
			double rootX = 0.0;
			// Rows stack downward from -1.0, one row height each, so index 2 sits at -1.0 -
			// 2·size.
			double rootY = -1.0 - spriteRectSize*index;

			
			// This works out to 0.32. The hit size passed below is 0.
			double width = 0.3 + ( 0.01) * 2;
			double height = 0.065;

					
			base.Init(rootX,rootY,width,height,0.0);
			
			NGUITools.AddWidgetCollider(base.gameObject); 
			
			m_Line_obj = base.gameObject.transform.FindChild("Line").gameObject;
			if(m_Line_obj)
			{
				m_Line = m_Line_obj.GetComponent("UISprite") as UISprite;
				if(m_Line && index == 0)
				{
					m_Line.enabled = false;
				}
			}
			
			
		
			
			m_Label_obj = base.gameObject.transform.FindChild("Label").gameObject;
			if(m_Label_obj)
			{
				m_Label = m_Label_obj.GetComponent("UILabel") as UILabel;
				if(m_Label)
				{
					m_Label.text = " " + text;
				}
			}
		}
	}
}

/*
 * Provides a palette button identified by a type (column) and an ID (row) given to Put. Its NGUI
 * event handlers forward those two numbers to the callbacks set with SetCallBack, and a callback
 * left null is skipped. A child sprite named Back marks the button as selected.
 */
namespace Lorvaren
{
	using UnityEngine;

	public class ItemButtonSprite : SpriteBase
	{
		private CallBack		m_onClick;
		private CallBack		m_onRelease;
		private CallBack		m_onDrag;
		private CallBack		m_onDragOver;
		private CallBack		m_onDragOut;
		private int				m_objectType;
		private int				m_objectID;
		private UISprite		m_UISpriteSelected;

		public delegate void CallBack(int type, int value);

		/**
         *	メンバ変数の値取得FUNC.
         */
		public int ObjectType {
			get {
				return m_objectType;
			}
		}
		public int ObjectID {
			get {
				return m_objectID;
			}
		}

		public void SetCallBack(CallBack cb, CallBack cbRelease, CallBack cbDrag, CallBack cbDragOver, CallBack cbDragOut) {
			m_onClick = cb;
			m_onRelease = cbRelease;
			m_onDrag = cbDrag;
			m_onDragOver = cbDragOver;
			m_onDragOut = cbDragOut;
		}

		protected override void Awake() {
			base.Awake();
			m_UISpriteSelected = (UISprite)this.gameObject.transform.FindChild("Back").GetComponent<UISprite>();
			m_UISpriteSelected.enabled = false;
		}

		public void Put(int columnNum, int rowNum, string sprName, bool leftBottom) {
			m_objectType = columnNum;
			m_objectID = rowNum;
			
			double spriteSize = MapVector2.GetSpriteRectSize(StaticObj.ITEM_BUTTON_VIEW_SIZE);
			double colOffset = spriteSize * 0.15;
			double rowOffset = spriteSize * 0.07;
			double ofsPosX = spriteSize + rowOffset;
			int columnValue;
			if (leftBottom) {
				columnValue = 0;
			} else {
				columnValue = columnNum;
			}
			// x = 1.07s × column slot + 0.65s and y = -0.65s for sprite size s; for example slot 2
			// gives 2.79s. leftBottom forces slot 0 while the type keeps the column.
			Init(ofsPosX * columnValue + spriteSize * 0.5 + colOffset, -spriteSize * 0.5 - colOffset, StaticObj.ITEM_BUTTON_VIEW_SIZE, StaticObj.ITEM_BUTTON_HIT_SIZE);

          	//Sprite name change.
 			if (m_UISprite) {
 				// The atlas sprite name is "icon_sc" + sprName + "_sq".
 				m_UISprite.spriteName = "icon_sc" + sprName + "_sq";
 			}
		}
		
		public void OnPress(bool pressed) {
			// Forwarded only on press-down and when at most one touch is active.
			if (pressed && m_onClick != null && Input.touchCount <= 1) {
				m_onClick(m_objectType, m_objectID);
			}
		}

		public void OnRelease() {
			if (m_onRelease != null) {
				m_onRelease(m_objectType, m_objectID);
			}
		}

		public void OnDrag(Vector2 delta) {
			if (m_onDrag != null) {
				// Drag events with a zero delta are ignored.
				if (delta.x != 0 || delta.y != 0) {
					m_onDrag(m_objectType, m_objectID);
				}
			}
  		}

		public void OnDragOver(GameObject draggedObject) {
			if (m_onDragOver != null) {
				m_onDragOver(m_objectType, m_objectID);
			}
		}

		public void OnDragOut(GameObject draggedObject) {
			if (m_onDragOut != null) {
				m_onDragOut(m_objectType, m_objectID);
			}
		}

		public void Selected() {
			if (m_UISpriteSelected != null) {
				m_UISpriteSelected.enabled = true;
			}
		}
		
		public void Deselected() {
			if (m_UISpriteSelected != null) {
				m_UISpriteSelected.enabled = false;
			}
		}
		
		public void Enable() {
			m_UISprite.enabled = true;
		}
		
		public void Disable() {
			m_UISprite.enabled = false;
			// Disable hides the selection marker too, but Enable restores only the main sprite.
			m_UISpriteSelected.enabled = false;
		}
	}
}

/*
 * Provides a selectable home entry. Init stores its column as the GameObject name and shows the
 * row as two digits, and Press parses that name back to report the column to the HomeSelect.
 */
using UnityEngine;

namespace Lorvaren
{
	public class HomeSprite : SpriteBase
	{
		private HomeSelect	m_homeSelect;
		private UILabel		m_label;
  
		public void Init(int column, int row, double posX, double posY, double angle, HomeSelect homeSelect) {
			m_homeSelect = homeSelect;

			this.gameObject.name = column.ToString();
			
			// Rect size is the sprite's pixel size divided by 720, and the hit size is the average
			// of the two.
			double spriteRectX = m_UISprite.localSize.x / 720f;
			double spriteRectY = m_UISprite.localSize.y / 720f;
			
			Init(posX, posY, spriteRectX, spriteRectY, (spriteRectX + spriteRectY) * 0.5);
			m_label = (UILabel)this.transform.FindChild("Label").GetComponent<UILabel>();
			m_label.text = row.ToString("D2");
		}

		public void Press() {
			// The GameObject name must remain the column number, otherwise int.Parse throws.
			m_homeSelect.Selected(int.Parse(this.gameObject.name));
		}
	}
}

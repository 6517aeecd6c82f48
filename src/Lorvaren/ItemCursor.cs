/*
 * Cursor sprite whose image is chosen from the scenery index and icon number, and which jumps to a
 * map position or eases toward a target point. MoveTo eases from the position last stored by
 * MoveMapPos or MoveTo.
 */
using UnityEngine;

namespace Lorvaren
{
	public class ItemCursor : SpriteBase	// 項目カーソル
	{
		private int m_iconIndex;		// アイコンインデックス
		private int m_iconNumber;	// アイコン番号
		private double m_posX, m_posY;

		// 外部参照用プロパティ
		public int IconNumber { get { return m_iconNumber; } }

		// 初期化
		protected override void Awake ()
		{
			base.Awake ();
		}

		public void Disable ()
		{
			gameObject.SetActive (false);
		}

		public void Enable ()
		{
			gameObject.SetActive (true);
		}

		public void SetIcon (int iconIndex, int iconNumber)
		{
			m_iconIndex = iconIndex; m_iconNumber = iconNumber;

			int sceneryIndex = StaticObj.m_sceneryIndex;
			// Indexes above 3 drop by three once, so scenery 5 with icon 7 gives "icon_sc02_007".
			if (sceneryIndex > 3) sceneryIndex -= 3;

			string sname = "icon_sc" + sceneryIndex.ToString("D2") + "_" + iconNumber.ToString("D3");

			if (m_UISprite)
			{
				m_UISprite.spriteName = sname;
			}
		}

		public void MoveMapPos (double mx, double my)
		{
			m_viewPos.SetMapPos (mx, my);
			m_posX = m_viewPos.RootX;
			m_posY = m_viewPos.RootY;
			Move (m_viewPos.RootX, m_viewPos.RootY);
		}

		public void MoveTo (double ratio, double tx, double ty)
		{
			// Ratio is scaled by ten and capped at 1: 0.05 covers half the remaining distance, and
			// 0.1 or more lands on the target.
			if ((ratio *= 10) > 1) ratio = 1;

			double offsetX = tx - m_posX;
			double offsetY = ty - m_posY;

			m_posX += (offsetX * ratio);
			m_posY += (offsetY * ratio);

			Move (m_posX, m_posY);
		}
	}
}

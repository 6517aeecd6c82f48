/*
 * Draws the home straight as a strip 20 wide and StaticObj.m_homeStraightLength long, turned to
 * the given angle and placed at the given map point. It is scaled by the current root width over
 * the default root width. The last arguments are stored so that Move() can redraw it after the
 * view scale changes.
 */
using UnityEngine;

namespace Lorvaren
{
	public class HomeStraightSprite : SpriteBase
	{
		private HomeCreate	m_homeCreate;
		private double		m_y;
		private double		m_length;
		private double		m_angle;

		/// <summary>
		/// Home Straight Spriteの初期化
		/// </summary>
		/// <param name="x">Home Line端点 X pos</param>
		/// <param name="y">Home Line端点 Y pos</param>
		/// <param name="angle">Home Lineの角度</param>
		/// <param name="homeCreate">呼出元のホームクラスへのポインタ</param>
		public void Init(double x, double y, double angle, HomeCreate homeCreate) {
			m_homeCreate = homeCreate;
			
			//Masterdata作成.
			base.Init(0, 0, 0, 0);			//仮作成

			//位置作成.
			Move(x, y, angle);
		}

		public void Move(double x, double y, double angle) {
			m_y = y;
			// m_length holds the x argument, which Move() passes back as x.
			m_length = x;
			m_angle = angle;

			m_UISprite.SetRect(0, 0, 20, (float)StaticObj.m_homeStraightLength);

			float angle2 = (float)(angle * 180.0f / System.Math.PI);
			// Same mapping as the control point: z = 270 minus the angle in degrees.
			this.gameObject.transform.localEulerAngles = new Vector3(0, 0, -angle2 + 90.0f + 180.0f);

			//拡大係数を計算する.
      		float expandRate = (float)(MapVector2.RootWidth/MapVector2.DefaultRootWidth);
    		// For example, a root width twice the default gives a scale of 2 on X and Y; Z is set
    		// to 0.
    		this.gameObject.transform.localScale = new Vector3(expandRate, expandRate, 0);
			
			MapVector2 pos = new MapVector2();
			pos.SetMapPos(x, y);
			this.gameObject.transform.localPosition = new Vector3((float)pos.RootX, (float)pos.RootY, 0);
		}

		public void Move() {
			Move(m_length, m_y, m_angle);
		}
	}
}

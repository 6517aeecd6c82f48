/*
 * Positions and turns a map sprite from a course point and a heading in radians. The heading
 * becomes a Z rotation of 270° minus its degrees, so rotY 0 gives 270°. Disp shows or hides the
 * sprite.
 */
using System;

namespace Lorvaren
{
	/// <summary>
	/// Start/Goal Markerクラス
	/// </summary>
	public class Marker : SpriteBase
	{
	 	/// <summary>
		/// ﾃﾞｰﾀを移動
	  	/// </summary>
	  	public void Move(double cax, double caz, double rotY)
	  	{
			//Degree変換
			float angle = (float)((rotY * 180.0) / Math.PI);
			
			//回転の更新
			gameObject.transform.localEulerAngles = new UnityEngine.Vector3(0.0f, 0.0f, -angle + 90.0f + 180.0f);
			
			//位置更新
			var v = new MapVector2();
			v.SetMapPos(cax, caz);
			gameObject.transform.localPosition = new UnityEngine.Vector3((float)v.RootX, (float)v.RootY, 0);
	  	}

		/// <summary>
		/// 表示、非表示
		/// </summary>
		public bool Disp
		{
			set{m_UISprite.enabled = value;}
		}
		

	}
}

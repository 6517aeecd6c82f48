/*
 * An arrow sprite placed next to a map point. Move sets its position and rotation, and
 * Enable/Disable switch it on and off when a UISprite is present.
 */
using UnityEngine;
using Lorvaren;

namespace Lorvaren
{
	public class ArrowSprite : SpriteBase {
	
		public	  ArrowSprite(){}
				
		public void Enable()
		{
			if(m_UISprite)
			{
				m_UISprite.enabled = true;
			}
		}
		public void Disable()
		{
			if(m_UISprite)
			{
				m_UISprite.enabled = false;
			}
		}
		
		public void Move(Point _pos , double _degree )
		{
			// The polar offset has length half of m_decoSideSize plus DecoSpaceWidth at angle
			// _degree. Subtracting it from _pos puts the arrow that far behind the point.
			Point p = Point.fromPolar(StaticObj.m_decoSideSize*0.5 + StaticObj.DecoSpaceWidth , _degree );
			
			MapVector2 v = new MapVector2();
			v.SetMapPos(_pos.x - p.x , _pos.y - p.y);
			
			base.Move(v.RootX , v.RootY);
			ApplyRotation(_degree);
		}

	}
}

/*
 * Base class for NGUI sprites placed on the map. Awake caches the UISprite, Init sizes it and sets
 * a circular hit radius, Move and UpdatePos place it, and IsTouched, Drag, Selected and Deselected
 * let it be dragged. Positions are kept in root coordinates and converted to view coordinates
 * through MapVector2. m_rootX/Y holds the committed position and m_dragRootX/Y the live one; they
 * differ only between a drag and Deselected, and the GetDevice/GetMap methods read the live one.
 */
using UnityEngine;
using Lorvaren;

namespace Lorvaren
{
	public class SpriteBase : MonoBehaviour {
	
		protected UISprite m_UISprite = null;
	
		/// <summary>
		/// Sprite width and height after MapVector2.GetSpriteRectSize, set by Init.
		/// </summary>
		protected Point	 m_spriteRectSize = new Point();
	
		protected MapVector2 m_viewPos = new MapVector2();
	
		/// <summary>
		/// Touch radius used by IsTouched, taken from half of the _hit passed to Init.
		/// </summary>
		protected double m_spriteHitSize;
		
		protected double m_rootX = 0.0f;
		protected double m_rootY = 0.0f;
		
		protected double m_dragRootX = 0.0f;
		protected double m_dragRootY = 0.0f;
		
		protected double m_diffX = 0.0f;
		protected double m_diffY = 0.0f;
				
		/// <summary>
		/// Distance measured by the last IsTouched call; double.MaxValue until the first test.
		/// </summary>
		protected double m_touchLen = double.MaxValue;
		
		/// <summary>
		/// Touch position at the start of a drag; Drag measures every move from here.
		/// </summary>
		protected double m_beginDeviceX = 0;
		protected double m_beginDeviceY = 0;
		
		protected bool m_drag = false;
		public double DiffX{ get { return m_diffX;} }
		public double DiffY{ get { return m_diffY;} }
		public bool IsDragging{ get { return m_drag;} }
		public double TouchLength{ get { return m_touchLen;} }
		
		

		
		/// <summary>
		/// 基底クラスでの初期化
		/// </summary>
		protected virtual void InitBase()
		{
		
			this.m_UISprite = base.GetComponent("UISprite") as UISprite;

			if(this.m_UISprite)
			{
				this.m_UISprite.enabled = true;
				this.m_UISprite.alpha = 1.0f;
			}					
		}

		/// <summary>
		/// そのマップのスプライトのサイズに合わせて更新
		/// </summary>
		/// <param name="_rootX">Root x.</param>
		/// <param name="_rootY">Root y.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="_hit">Hit.</param>
		public void Init(double _rootX,double _rootY, double width,double height, double _hit)
		{
			this.m_spriteRectSize.x = MapVector2.GetSpriteRectSize(width);
			this.m_spriteRectSize.y = MapVector2.GetSpriteRectSize(height);

			//当たり判定のサイズベースクラスのサイズを参照しない。

			this.m_spriteHitSize = MapVector2.GetSpriteHitSize(_hit * 0.5);

			// Requires m_UISprite, which is found in Awake.
			this.m_UISprite.SetRect(0f,0f,(float)m_spriteRectSize.x , (float)m_spriteRectSize.y);
			
			m_drag = false;
			
			// Root and drag root both get the start position, so no drag offset is left over.
			Move(_rootX,_rootY);
			
		}

		/// <summary>
		/// 正方形のスプライトサイズと当たり判定を設定
		/// </summary>
		/// <param name="_rootX">Root x.</param>
		/// <param name="_rootY">Root y.</param>
		/// <param name="size">Size.</param>
		/// <param name="_hit">Hit.</param>
		public virtual void Init(double _rootX,double _rootY, double size, double _hit)
		{
			this.m_spriteRectSize.x = MapVector2.GetSpriteRectSize(size);
			this.m_spriteRectSize.y = MapVector2.GetSpriteRectSize(size);
			
			//当たり判定のサイズベースクラスのサイズを参照しない。
			
			this.m_spriteHitSize = MapVector2.GetSpriteHitSize(_hit * 0.5);


			this.m_UISprite.SetRect(0f,0f,(float)m_spriteRectSize.x , (float)m_spriteRectSize.y);
			
			m_drag = false;
			
			Move(_rootX,_rootY);
			
		}
		
		public void Move( double _rootX , double _rootY)
		{
			
			this.m_rootX = _rootX;
			this.m_rootY = _rootY;
			
			this.m_dragRootX = _rootX;
			this.m_dragRootY = _rootY;
			
			m_viewPos.SetRootPos(m_rootX,m_rootY);
			
			gameObject.transform.localPosition = new Vector3((float)m_viewPos.RootX,(float)m_viewPos.RootY,0.0f);
		}
		
		public virtual void ApplyRotation(double _degree)
		{
			// _degree is treated as radians and converted to degrees; z is then 270 minus that
			// value. For example, π/2 gives 90°, so z = 180.
			float degree = (float)(_degree*180/System.Math.PI);
			
			gameObject.transform.localEulerAngles = new Vector3(0,0,-degree+90+180);
		}
		
		public virtual void Rotate(double _degree)
		{
			ApplyRotation(_degree);
		}
		
		public virtual void UpdatePos()
		{			
			// Recomputes the view position from the stored MapVector2 and takes its root back,
			// which drops any drag not yet committed.
			m_viewPos.ReCalc();
			
			m_rootX = m_viewPos.RootX;
			m_rootY = m_viewPos.RootY;
			
			m_dragRootX = m_rootX;
			m_dragRootY = m_rootY;
			
			gameObject.transform.localPosition = new Vector3((float)m_viewPos.RootX,(float)m_viewPos.RootY,0.0f);
			
		}
		
		public virtual bool IsTouched ()
		{
			// Measures the distance from the sprite's device position to the current touch. With
			// diffs of 3 and 4 the length is 5, which counts as a hit when m_spriteHitSize is at
			// least 5.
			m_diffX = m_viewPos.DeviceX - UICamera.currentTouch.pos.x;
			m_diffY = m_viewPos.DeviceY - UICamera.currentTouch.pos.y;
			
			double hyp = System.Math.Sqrt( m_diffX * m_diffX + m_diffY * m_diffY );

			m_touchLen = hyp;

			if(hyp <= m_spriteHitSize)
			{
				return true;
			}
			
			return false;
		}
		
		public virtual void Selected()
		{
			// Starts a fresh gesture, so the next Drag call records a new start point.
			m_drag = false;
		}
		
		public virtual void Deselected()
		{
			// Commits the dragged position only if a drag happened. m_drag stays set until the
			// next Selected.
			if(m_drag == true)
			{
				m_rootX = m_dragRootX;
				m_rootY = m_dragRootY;
			}
		}
		
		public virtual void Drag()
		{
			// The first call only records the starting touch and moves nothing.
			if(m_drag == false)
			{
				m_drag = true;
				m_beginDeviceX = UICamera.currentTouch.pos.x;
				m_beginDeviceY = UICamera.currentTouch.pos.y;
			}
			else
			{
				double diffX = UICamera.currentTouch.pos.x - m_beginDeviceX;
				double diffY = UICamera.currentTouch.pos.y - m_beginDeviceY;
	
				double rootx = 0;
				double rooty = 0;	
				MapVector2.GetRootDrag(diffX , diffY , out rootx , out rooty);
				
				// The offset is added to the committed root, not the last drag root, because the
				// diff is measured from the start of the gesture.
				m_dragRootX = m_rootX + rootx;
				m_dragRootY = m_rootY + rooty;
				
				double offset_y = MapVector2.RootSize * 0.5;
				double offset_x = MapVector2.RootWidth * 0.5;
				
				// Clamps to a box of RootWidth by RootSize centred on 0; with RootWidth 2, x stays
				// within -1..1.
				if( m_dragRootX > offset_x)
				{
					m_dragRootX = offset_x;
				}
				
				if( m_dragRootX < -offset_x)
				{
					m_dragRootX = -offset_x;
				}
				
				if( m_dragRootY > offset_y)
				{
					m_dragRootY = offset_y;
				}
				
				if( m_dragRootY < -offset_y)
				{
					m_dragRootY = -offset_y;
				}				

				m_viewPos.SetRootPos(m_dragRootX,m_dragRootY);

				gameObject.transform.localPosition = new Vector3((float)m_viewPos.RootX,(float)m_viewPos.RootY,0.0f);
			}
		} 
		
		public double GetDeviceX()
		{
			// Uses a fresh MapVector2 so m_viewPos is left alone. The result follows the drag
			// position, which equals the root when no drag is active.
			MapVector2 _v = new MapVector2();
			_v.SetRootPos(m_dragRootX , m_dragRootY);	
		
			return _v.DeviceX;
		}
		
		public double GetDeviceY()
		{
			MapVector2 _v = new MapVector2();
			_v.SetRootPos(m_dragRootX , m_dragRootY);	
			
			return _v.DeviceY;	
		}
		
		public double GetMapX()
		{
			MapVector2 _v = new MapVector2();
			_v.SetRootPos(m_dragRootX , m_dragRootY);	
			
			return _v.MapX;	
		}
		
		public double GetMapY()
		{
			MapVector2 _v = new MapVector2();
			_v.SetRootPos(m_dragRootX , m_dragRootY);	
			
			return _v.MapY;	
		}
				

		// Use this for initialization
		protected virtual void Awake () 
		{
			InitBase();
		}
	}
}

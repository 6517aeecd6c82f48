/*
 * Passes press, release and drag events on a sprite to the callbacks stored by SetCallBack, which
 * take no arguments; any callback left unset is skipped.
 */
using UnityEngine ;

namespace Lorvaren
{
	public class VposSlider : SpriteBase
	{
		public delegate void	CallBack( ) ;

		private CallBack		m_callBackPress			= null ;
		private CallBack		m_callBackRelease		= null ;
		private CallBack		m_callBackDrag			= null ;

		public VposSlider()
		{
		}

		public void SetCallBack( CallBack CallBackPress, CallBack CallBackRelease, CallBack CallBackDrag )
		{
			m_callBackPress		= CallBackPress ;
			m_callBackRelease	= CallBackRelease ;
			m_callBackDrag		= CallBackDrag ;
		}

		public void Pressed( bool bPress )
		{
			// Only a press-down with at most one touch is passed on.
			if( bPress && m_callBackPress != null && Input.touchCount <= 1 )
			{
				m_callBackPress() ;
			}
		}

		public void OnRelease()
		{
			if( m_callBackRelease != null )
			{
				m_callBackRelease() ;
			}
		}

		public void Dragged( Vector2 delta )
		{
			if( m_callBackDrag != null )
			{
				// A drag step with no movement on either axis does not reach the callback.
				if( delta.x != 0.0f || delta.y != 0.0f )
				{
					m_callBackDrag() ;
				}
			}
		}

		public void OnPress( bool bPress ){ Pressed( bPress ) ; }
		public void OnDrag( Vector2 delta ){ Dragged( delta ) ; }
	}
}

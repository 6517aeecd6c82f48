/*
 * Passes press, release, drag-over and drag-out events on a sprite to the callbacks stored by
 * SetCallBack. Each callback receives the bool that was stored with it.
 */
using UnityEngine ;

namespace Lorvaren
{
	public class VposMove : SpriteBase
	{
		public delegate void	CallBack( bool bPress ) ;

		private CallBack		m_callBackPress			= null ;
		private CallBack		m_callBackRelease		= null ;
		private CallBack		m_callBackDragOver		= null ;
		private CallBack		m_callBackDragOut		= null ;

		private bool			m_bParam			= false ;

		public VposMove()
		{
		}

		public void SetCallBack( bool i, CallBack CallBackPress, CallBack CallBackRelease, CallBack CallBackDragOver, CallBack CallBackDragOut )
		{
			m_bParam			= i ;
			m_callBackPress		= CallBackPress ;
			m_callBackRelease	= CallBackRelease ;
			m_callBackDragOver	= CallBackDragOver ;
			m_callBackDragOut	= CallBackDragOut ;
		}

		public void Pressed( bool bPress )
		{
			// Only a press-down with at most one touch is passed on; lifting the press does not
			// call the press callback.
			if( bPress && m_callBackPress != null && Input.touchCount <= 1 )
			{
				m_callBackPress( m_bParam ) ;
			}
		}

		public void OnRelease()
		{
			if( m_callBackRelease != null )
			{
				m_callBackRelease( m_bParam ) ;
			}
		}

		public void DragOver( GameObject obj )
		{
			if( m_callBackDragOver != null )
			{
				m_callBackDragOver( m_bParam ) ;
			}
		}

		public void DragOut( GameObject obj )
		{
			if( m_callBackDragOut != null )
			{
				m_callBackDragOut( m_bParam ) ;
			}
		}

		/// <summary>
		/// Same-named entry points for the handlers above; release needs none, as OnRelease handles
		/// it directly.
		/// </summary>
		public void OnPress( bool bPress ){ Pressed( bPress ) ; }
		public void OnDragOver( GameObject obj ){ DragOver( obj ) ; }
		public void OnDragOut( GameObject obj ){ DragOut( obj ) ; }
	}
}

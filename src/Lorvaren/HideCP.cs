/*
 * Passes NGUI press and drag events from one button to the four callbacks set by SetCallBack, and
 * skips any callback that is unset.
 */
using UnityEngine;

namespace Lorvaren
{
    public class HideCP : MonoBehaviour
    {
        public delegate void CallBack();
        private CallBack _OnPress = null;
        private CallBack _OnRelease = null;
        private CallBack _OnDragOver = null;
        private CallBack _OnDragOut = null;
    
        public void SetCallBack(CallBack OnPress, CallBack OnRelease, CallBack OnDragOver, CallBack OnDragOut)
        {
            _OnPress = OnPress;
            _OnRelease = OnRelease;
            _OnDragOver = OnDragOver;
            _OnDragOut = OnDragOut;
        }
        
        public void OnPress(bool isPressed)
        {
	        // Fires only on press with at most one touch. A release delivered as OnPress(false)
	        // reaches no callback; _OnRelease runs only when OnRelease itself is called.
	        if(isPressed && _OnPress != null && Input.touchCount <= 1)
	        {
	            _OnPress();
	        }
        }
        
        public void OnRelease()
	    {
	        if(_OnRelease != null)
	        {
	            _OnRelease();
	        }
	    }

        public void OnDragOver (GameObject go)
    	{
    	    if(_OnDragOver != null)
	        {
	            _OnDragOver();
	        }
    	}

    	public void OnDragOut (GameObject go)
    	{
    	    if(_OnDragOut != null)
	        {
	            _OnDragOut();
	        }
    	}
    }
}

// Stands in for NGUI 3.x: UICamera, here only the touch state the scripts read (no raycasts).
//
// Host-facing: UICamera.SetTouch(int id, Vector2 pos, bool pressed, GameObject target = null) records
// touch `id` (NGUI's ids: -1 the left mouse button, 0 and up the fingers) at screen position `pos` and
// makes it the current touch (currentTouch, currentTouchID), as NGUI does while it sends OnPress /
// OnDrag to an object. pressed = true for the press and each move, false for the release.
// `current` is the object
// under the touch: `target`, or fallThrough when no target is given. The host then sends the event
// (OnPress / OnDrag) to that object itself.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public bool pressStarted = false;
	}

	// Receives the events of touches that hit no widget.
	static public GameObject fallThrough;

	static public MouseOrTouch currentTouch = null;
	static public int currentTouchID = -100;

	static Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	// The state of touch `id`, made on first use.
	static public MouseOrTouch GetTouch (int id)
	{
		MouseOrTouch touch;
		if (!mTouches.TryGetValue(id, out touch))
		{
			touch = new MouseOrTouch();
			mTouches.Add(id, touch);
		}
		return touch;
	}

	// The number of touches held down.
	static public int CountInputSources ()
	{
		int count = 0;
		foreach (MouseOrTouch touch in mTouches.Values)
			if (touch.pressStarted) ++count;
		return count;
	}

	static public void SetTouch (int id, Vector2 pos, bool pressed, GameObject target = null)
	{
		MouseOrTouch touch = GetTouch(id);
		touch.pos = pos;
		touch.pressStarted = pressed;
		touch.current = target != null ? target : fallThrough;
		currentTouch = touch;
		currentTouchID = id;
	}
}

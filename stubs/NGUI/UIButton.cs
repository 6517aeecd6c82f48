// Stands in for NGUI 3.x: UIButton. Its onClick list runs when the object is clicked
// (UIEventListener.Click is the host's way to click).
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// NGUI switches the button's collider; with it off the object cannot be clicked at all.
	internal bool mColliderEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mColliderEnabled; }
		set { mColliderEnabled = value; }
	}
}

// Stands in for NGUI 3.x: UIEventListener, delegates for the events NGUI sends to an object.
//
// Host-facing: UIEventListener.Click(go) is a tap on the object as NGUI's UICamera would deliver it:
// the object's UIEventListener.onClick and its UIButton.onClick list run (in component order). A button
// whose isEnabled is false has no collider in NGUI, so nothing on that object runs; a disabled
// (enabled = false) UIButton skips only its own list.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);

	public VoidDelegate onClick;

	static public UIEventListener Get (GameObject go)
	{
		return go.GetComponent<UIEventListener>();
	}

	static public void Click (GameObject go)
	{
		foreach (UIButton button in go.GetComponents<UIButton>())
			if (!button.mColliderEnabled) return;

		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			UIEventListener listener = mb as UIEventListener;
			if (listener != null && listener.onClick != null) listener.onClick(go);
			UIButton button = mb as UIButton;
			if (button != null && button.isEnabled) EventDelegate.Execute(button.onClick);
		}
	}
}

// Stands in for NGUI 3.x: UIProgressBar (the base of UISlider), a value from 0 to 1.
//
// Host-facing: onChange holds what the scene wires to the slider (e.g. HomeSelect.WidthChanged); it
// runs whenever the value changes, with `current` set to this bar, as in NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	// The bar whose onChange is running.
	static public UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}
}

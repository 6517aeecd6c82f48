// Stands in for NGUI 3.x: UILocalize, which shows the localized text of `key` in the UILabel on its
// object: on Start, on each later OnEnable, and whenever Localization.language changes.
using System.Collections.Generic;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	// The enabled ones on active objects: Localization tells them when the language changes.
	static internal List<UILocalize> mActive = new List<UILocalize>();

	public string key;

	bool mStarted = false;

	void OnEnable ()
	{
		mActive.Add(this);
		if (mStarted) OnLocalize();
	}

	void OnDisable () { mActive.Remove(this); }

	void Start ()
	{
		mStarted = true;
		OnLocalize();
	}

	// With no key the label's own text is taken as the key, as NGUI does.
	void OnLocalize ()
	{
		UILabel label = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key)) key = label.text;
		if (!string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}

	static internal void LocalizeAll ()
	{
		mActive.RemoveAll(loc => !loc);
		foreach (UILocalize loc in mActive.ToArray()) loc.OnLocalize();
	}
}

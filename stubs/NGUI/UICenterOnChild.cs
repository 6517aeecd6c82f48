// Stands in for NGUI 3.x: UICenterOnChild, which centres a scroll view on one child of its grid and
// reports it through onCenter. On Start it centres on the grid's first active child, as the view starts there.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback (GameObject centeredObject);

	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	void Start ()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeInHierarchy) { CenterOn(child); return; }
		}
	}

	public void CenterOn (Transform target)
	{
		if (target == null) return;
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

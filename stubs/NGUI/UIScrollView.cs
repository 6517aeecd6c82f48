// Stands in for NGUI 3.x: UIScrollView. ResetPosition scrolls back to where the view started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	Vector3 mStartPosition;

	void Awake () { mStartPosition = transform.localPosition; }

	public void ResetPosition () { transform.localPosition = mStartPosition; }
}

// Stands in for NGUI 3.x: UIToggle, a checkbox / radio button keeping its state.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	bool mIsActive = false;

	public bool value { get { return mIsActive; } set { mIsActive = value; } }
}

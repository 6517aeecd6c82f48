// Stands in for NGUI 3.x: UIButtonColor, the color a button shows in its normal state.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	Color mDefaultColor = Color.white;

	public Color defaultColor { get { return mDefaultColor; } set { mDefaultColor = value; } }
}

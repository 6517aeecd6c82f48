// Stands in for the NGUI 3.x example script UISliderColors on a slider; SetValue moves the slider it sits on.
using UnityEngine;

public class UISliderColors : MonoBehaviour
{
	public void SetValue (float value)
	{
		GetComponent<UIProgressBar>().value = value;
	}
}

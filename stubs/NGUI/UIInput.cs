// Stands in for NGUI 3.x: UIInput, a text field. A value set on it passes through onValidate one
// character at a time, as typed text does in NGUI; a character the validator turns into 0 is dropped.
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate (string text, int charIndex, char addedChar);

	public OnValidate onValidate;

	// Hides the phone's own input box above the keyboard.
	public bool hideInput = false;

	string mValue = "";

	public string value { get { return mValue; } set { mValue = Validate(value); } }

	string Validate (string val)
	{
		if (string.IsNullOrEmpty(val)) return "";
		StringBuilder sb = new StringBuilder(val.Length);
		for (int i = 0; i < val.Length; ++i)
		{
			char c = val[i];
			if (onValidate != null) c = onValidate(sb.ToString(), sb.Length, c);
			if (c != 0) sb.Append(c);
		}
		return sb.ToString();
	}
}

// Stands in for NGUI 3.x: UILabel, a text widget. Keeps its text, font and font size.
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";
	int mFontSize = 16;
	// The scene's labels carry a dynamic font; a label set to a bitmap font has none (null).
	Font mTrueTypeFont = new Font();

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
}

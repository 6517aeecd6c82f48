// Stands in for NGUI 3.x: UIWidget, the base of the kit's drawn elements. Nothing is drawn here; the
// widget keeps its color, size and depth so a run can read them.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;
	int mDepth = 0;

	public Color color { set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }

	// Size in the widget's own space (the transform's scale is not applied).
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// Places the widget's rectangle as NGUI does for the default centre pivot: the position moves to the
	// rectangle's centre, the size is rounded to an even number of pixels.
	public void SetRect (float x, float y, float width, float height)
	{
		float fx = x + width * 0.5f;
		float fy = y + height * 0.5f;
		int finalWidth = Mathf.FloorToInt(width + 0.5f);
		int finalHeight = Mathf.FloorToInt(height + 0.5f);
		finalWidth = (finalWidth >> 1) << 1;
		finalHeight = (finalHeight >> 1) << 1;

		Vector3 pos = transform.localPosition;
		pos.x = Mathf.FloorToInt(fx + 0.5f);
		pos.y = Mathf.FloorToInt(fy + 0.5f);
		transform.localPosition = pos;
		mWidth = finalWidth;
		mHeight = finalHeight;
	}
}

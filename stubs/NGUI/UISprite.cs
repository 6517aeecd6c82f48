// Stands in for NGUI 3.x: UISprite, a widget showing one sprite of an atlas by name.
public class UISprite : UIWidget
{
	string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

/*
 * Holds one serializable color built from byte RGBA channels, defaulting to opaque white.
 */
using UnityEngine;


[System.Serializable]
public class RoadColor
{
    public Color color;
	public RoadColor( byte r = 0xFF, byte g = 0xFF, byte b = 0xFF, byte a = 0xFF )
	{
        color = new Color32( r, g, b, a );
	}
}

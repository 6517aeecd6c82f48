/*
 * Reuses the zone balloon layout for a different UI object, shifting the back up by half its
 * height instead of down.
 */
using UnityEngine;

namespace Lorvaren {
public class ZoneMap : ZoneInfo
{
//-------------------------------------------------------------
	protected override string GetPath()
	{
		return "UI Root TrackEditor/RootContainer/ZoneMap";
	}

	protected override float Voffset()
	{
		return m_rectH * 0.5f;
	}
}
}

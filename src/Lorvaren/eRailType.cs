namespace Lorvaren
{
	// Rail kinds that are not decorations; numbered after SelectItemManager.DECO_RAIL_TYPE so that
	// no decoration rail type matches them.
	public enum eRailType
	{
		FlexibleTrack = (int)SelectItemManager.DECO_RAIL_TYPE.LIMIT,
		AntiGravity,
	}
}

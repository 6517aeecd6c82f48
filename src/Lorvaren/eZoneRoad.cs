namespace Lorvaren
{
	// Zone of a road; ZoneInfo indexes its colour table { City, Desert, Forest, Mountain } with it.
	public enum eZoneRoad
	{
		City = 0,
		Desert,
		Forest,
		Mountain,
	}
}

/*
 * Groups one scenery's terrain attributes, terrain bounds and home straight.
 */
namespace XmlScenery
{
	public class Scenery
	{
		public TERRAINATTR TerrainAttr;
		public TERRAIN Terrain;
		public HOMESTRAIGHT HomeStraight;
	}
}

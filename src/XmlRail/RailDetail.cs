/*
 * Six float values for rail width and curvature settings; a plain data holder.
 */
namespace XmlRail
{
	public class RailDetail
	{
		public float minWidth;
		public float maxWidth;
		public float defaultWidth;
		public float maxCurvature;
		public float limitCurvature;
		public float limitContinuousTurn;
		
		public RailDetail()
		{
			
		}
	}
}

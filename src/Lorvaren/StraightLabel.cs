namespace Lorvaren
{
	/// <summary>
  	/// オートトレースレールの距離メータ
	/// </summary>
	public class StraightLabel
	{
	}
}

/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
namespace Lorvaren
{
  using UnityEngine;
  
  public class CornerLabel
  {
	public CornerLabel()
	{
	}
  }
}

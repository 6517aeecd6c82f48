/*
 * A hit result. triangleIndex -1 together with hitPos all at float.MaxValue means no hit.
 */
using UnityEngine;

namespace XmlScenery
{
	public class Result
	{
		public  int triangleIndex;
		public	float[] hitPos;
		
		
		public	Result()
		{
			triangleIndex = -1;
			hitPos = new float[3];
			hitPos[0] = hitPos[1] = hitPos[2] = float.MaxValue;
		}
		/// <summary>
		/// _hitPos is copied element by element, so it needs at least three entries and later
		/// changes to it do not affect this object. Passing null gives the no-hit position.
		/// </summary>
		public Result( int _triangleIndex , float[] _hitPos = null)
		{
			triangleIndex = _triangleIndex;
			hitPos = new float[3];
			if (_hitPos != null)
			{
				this.hitPos[0] = _hitPos[0];
				this.hitPos[1] = _hitPos[1];
				this.hitPos[2] = _hitPos[2];
			}
			else
			{
				this.hitPos[0] = this.hitPos[1] = this.hitPos[2] = float.MaxValue;
			}
		}
	}
}

/*
 * A search hit with an attr value; -1 fields mean none. hitPos holds float.MaxValue in doubles, so
 * compare against float.MaxValue.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace XmlScenery
{
	public class SearchResult
	{
		public  int triangleIndex;
		public	int attr;
		public	double[] hitPos;

		public SearchResult()
		{	
			triangleIndex = -1;
			attr = -1;
			this.hitPos = new double[3];
			this.hitPos[0] = this.hitPos[1] = this.hitPos[2] = float.MaxValue;
		}
	}
}

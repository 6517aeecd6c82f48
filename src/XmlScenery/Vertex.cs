/*
 * One vertex stored as an array of three floats, zero by default.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace XmlScenery
{
	public class Vertex
	{
		public float[]	data;

		public	Vertex() 
		{ 
			data = new float[3]; 
		}		
	}
}

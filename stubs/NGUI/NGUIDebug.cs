// Stands in for NGUI 3.x: NGUIDebug, the on-screen debug log. Here each line is printed to the console.
using System.Collections.Generic;
using UnityEngine;

public class NGUIDebug : MonoBehaviour
{
	static List<string> mLines = new List<string>();

	// The values are joined with ", " as NGUI does.
	static public void Log (params object[] objs)
	{
		string text = "";
		for (int i = 0; i < objs.Length; ++i)
			text += (i == 0 ? "" : ", ") + objs[i];
		if (mLines.Count > 20) mLines.RemoveAt(0);
		mLines.Add(text);
		Debug.Log(text);
	}

	static public void Clear () { mLines.Clear(); }
}

// Stands in for NGUI 3.x: NGUITools, the kit's helper functions the scripts call.
using UnityEngine;

static public class NGUITools
{
	static public Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	// A copy of the prefab under the parent, at the parent's origin, unrotated, unscaled, on its layer.
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// NGUI adds a BoxCollider fitted to the widget so touches can hit it. There is no physics here:
	// the host sends touches to their objects itself, so there is nothing to add.
	static public void AddWidgetCollider (GameObject go) { }
}

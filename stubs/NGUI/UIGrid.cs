// Stands in for NGUI 3.x: UIGrid, which lines up the children of its transform (sorted by name).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	// The children of the grid's transform, sorted by name (same names keep their order).
	public List<Transform> GetChildList ()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) list.Add(transform.GetChild(i));
		return list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
	}

	public void AddChild (Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	// One row, cellWidth apart, in GetChildList order.
	public void Reposition ()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; ++i)
		{
			Vector3 pos = list[i].localPosition;
			list[i].localPosition = new Vector3(cellWidth * i, 0f, pos.z);
		}
	}
}

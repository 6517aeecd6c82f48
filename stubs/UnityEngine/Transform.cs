// Stands in for the Unity engine: Transform (hierarchy, local position/scale/rotation, path lookup).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		/// <summary>
		/// This property can only be set, and it is stored as Euler angles; Unity's localRotation
		/// can also be read.
		/// </summary>
		public Quaternion localRotation
		{
			set { localEulerAngles = value.eulerAngles; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParentRaw(value); }
		}

		internal void SetParentRaw(Transform p)
		{
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
		}

		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// The scene is not written: a child the path names is made on first lookup.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.m_children) if (c.gameObject.name == part) { found = c; break; }
				if (found == null)
				{
					var go = new GameObject(part, false);
					go.m_isAsset = t.gameObject.m_isAsset;
					go.transform.SetParentRaw(t);
					go.Register();
					found = go.transform;
				}
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}
}

// Stands in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return !la && !lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>
		/// The delay t is ignored: the object is queued and destroyed at the end of the current
		/// Player.Frame, while Unity waits t seconds.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj) && !Player.s_destroyQueue.Contains(obj)) Player.s_destroyQueue.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!Alive(obj)) return;
			// A Transform passed here takes its whole GameObject with it. Unity refuses to destroy
			// a Transform component.
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Transform tr) tr.gameObject.DestroyTree();
			else if (obj is Component c) c.DestroyComponent();
			else obj.m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Player.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_components) if (Alive(c) && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		// Copies an object tree: new objects, components as new instances with their fields copied member-wise,
		// references into the copied tree pointed at the copies.
		static Object Clone(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = src.CopyTree(null, map);
			foreach (Object o in map.Values)
				if (o is Component c && !(c is Transform)) RemapFields(c, map);
			root.name = src.name + "(Clone)";
			root.Register();
			root.Activate();
			return original is GameObject ? root : map[original];
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object v && map.TryGetValue(v, out Object n))
						f.SetValue(c, n);
					else if (f.GetValue(c) is System.Collections.IList list && f.FieldType.IsGenericType && !f.FieldType.IsArray)
						f.SetValue(c, Activator.CreateInstance(f.FieldType, list));  // each copy its own list, as Unity's serialised copy
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		Transform m_transform;
		bool m_activeSelf = true;
		internal bool m_isAsset;        // a prefab from Resources: not in the scene
		internal bool m_dontDestroy;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false) { Register(); }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_isAsset && !m_destroyed && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		internal void Register()
		{
			if (m_isAsset) return;
			Player.s_objects.Add(this);
			foreach (Transform child in m_transform.m_children) child.gameObject.Register();
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in m_transform.m_children.ToArray())
				foreach (GameObject go in child.gameObject.Tree()) yield return go;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			var before = Tree().Select(go => new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy)).ToList();
			m_activeSelf = value;
			foreach (var pair in before)
			{
				bool now = pair.Key.activeInHierarchy;
				if (now == pair.Value) continue;
				foreach (Component c in pair.Key.m_components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || !Alive(mb)) continue;
					if (now) mb.Wake();
					else { Player.StopCoroutines(mb); if (mb.enabled) Player.Call(mb, "OnDisable"); }
				}
			}
		}

		// Awake/OnEnable for the scripts of this tree that are now active.
		internal void Activate()
		{
			foreach (GameObject go in Tree())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components.ToArray())
						if (c is MonoBehaviour mb && Alive(mb)) mb.Wake();
		}

		internal GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(name, false);
			map[this] = copy;
			map[m_transform] = copy.m_transform;
			copy.tag = tag;
			copy.layer = layer;
			copy.m_activeSelf = m_activeSelf;
			copy.m_transform.localPosition = m_transform.localPosition;
			copy.m_transform.localScale = m_transform.localScale;
			copy.m_transform.localEulerAngles = m_transform.localEulerAngles;
			if (parent != null) { copy.m_transform.m_parent = parent; parent.m_children.Add(copy.m_transform); }
			foreach (Component c in m_components)
			{
				if (c is Transform || !Alive(c)) continue;
				Component n = c.CloneComponent(copy);
				map[c] = n;
			}
			foreach (Transform child in m_transform.m_children) child.gameObject.CopyTree(copy.m_transform, map);
			return copy;
		}

		internal void DestroyTree()
		{
			if (m_destroyed) return;
			foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.DestroyTree();
			bool active = activeInHierarchy;
			foreach (Component c in m_components.ToArray())
				if (Alive(c)) c.Destroyed(active);
			m_destroyed = true;
			m_transform.SetParentRaw(null);
			Player.s_objects.Remove(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_transform;
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy) mb.Wake();
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (Alive(c) && type.IsInstanceOfType(c)) return c;
			// When no match is found, the component is added and woken, where Unity returns null.
			return Attach(type);
		}
		// A script the scene or prefab would hold: it has had its Awake, even under an inactive parent.
		Component Attach(Type type)
		{
			Component c = AddComponent(type);
			if (c is MonoBehaviour mb && !mb.m_awoken) { mb.m_awoken = true; Player.Call(mb, "Awake"); }
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		/// <summary>
		/// The same holds for a name: if none is attached, a Component type of that simple name
		/// from any loaded assembly is added. Unity returns null.
		/// </summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				for (Type ct = c.GetType(); Alive(c) && ct != null; ct = ct.BaseType) if (ct.Name == type) return c;
			Type t = Player.FindComponentType(type);
			return t == null ? null : Attach(t);
		}
		public T[] GetComponents<T>() { return m_components.Where(c => Alive(c) && c is T).Cast<T>().ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.m_components) if (Alive(c) && c is T found) return found;
			// Inactive objects are searched too, and with no match the component is added to this
			// object. Unity's default skips inactive objects and returns null.
			return GetComponent<T>();
		}

		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
				if (!(c is Transform) && Alive(c) && Player.Call(c, methodName, value, true)) received = true;
			if (!received)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		/// <summary>
		/// Unity returns null when no active object matches. Here an inactive match may be
		/// returned, and a missing one is created.
		/// </summary>
		public static GameObject Find(string name) { return Player.FindPath(name); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, unlike Unity, which throws.
			return Player.AllObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }

		internal virtual Component CloneComponent(GameObject owner)
		{
			// Every field is copied, private and non-serialised ones too. Unity's Instantiate
			// copies only serialised fields.
			var c = (Component)MemberwiseClone();
			c.m_gameObject = owner;
			owner.m_components.Add(c);
			return c;
		}

		internal void DestroyComponent()
		{
			Destroyed(m_gameObject.activeInHierarchy);
			m_gameObject.m_components.Remove(this);
		}

		// A script's coroutines stop, OnDisable if it was running (`active`: its object was), OnDestroy if it had woken.
		internal void Destroyed(bool active)
		{
			if (this is MonoBehaviour mb)
			{
				Player.StopCoroutines(mb);
				if (active && mb.enabled && mb.m_awoken) Player.Call(mb, "OnDisable");
				if (mb.m_awoken) Player.Call(mb, "OnDestroy");
			}
			m_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && mb.m_awoken && gameObject.activeInHierarchy)
					Player.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		internal override Component CloneComponent(GameObject owner)
		{
			var c = (MonoBehaviour)base.CloneComponent(owner);
			c.m_awoken = c.m_started = false;
			return c;
		}

		// Awake the first time the object is active, then OnEnable if enabled.
		internal void Wake()
		{
			if (!m_awoken) { m_awoken = true; Player.Call(this, "Awake"); }
			if (m_enabled && Alive(this) && gameObject.activeInHierarchy) Player.Call(this, "OnEnable");
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_waitFrame;
		internal bool m_done;
	}
}

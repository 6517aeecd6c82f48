// Stands in for the Unity engine: the player loop (scenes, frames, script messages, coroutines) the host drives.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static string CurrentScene;
		public static List<string> AdditiveScenes = new List<string>();
		public static bool QuitRequested;

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Object> s_destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<AsyncOperation> s_pendingLoads = new List<AsyncOperation>();
		static readonly ConcurrentQueue<(string, string, string)> s_messages = new ConcurrentQueue<(string, string, string)>();
		static int s_mainThread;
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

		public static IEnumerable<GameObject> AllObjects() { return s_objects.Where(go => !go.m_destroyed).ToArray(); }

		/// <summary>
		/// The old scene is torn down and the new one built within this call. Unity's
		/// SceneManager.LoadScene completes only at the next frame.
		/// </summary>
		public static void LoadScene(string name)
		{
			s_mainThread = Environment.CurrentManagedThreadId;
			foreach (GameObject go in AllObjects())
				if (go.transform.parent == null && !go.m_dontDestroy) go.DestroyTree();
			CurrentScene = name;
			AdditiveScenes.Clear();
			BuildScene(name);
		}

		static void BuildScene(string name)
		{
			if (Scenes.TryGetValue(name, out Action build)) build();
			else Debug.LogError("Level '" + name + "' couldn't be loaded: not in the scene table");
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			var op = new AsyncOperation { m_scene = name, m_additive = additive };
			s_pendingLoads.Add(op);
			return op;
		}

		public static void Frame()
		{
			s_mainThread = Environment.CurrentManagedThreadId;
			while (s_messages.TryDequeue(out var msg)) UnitySendMessage(msg.Item1, msg.Item2, msg.Item3);
			Time.frameCount++;
			foreach (AsyncOperation op in s_pendingLoads.ToArray())
			{
				s_pendingLoads.Remove(op);
				// Every queued load completes on the first frame after it is queued, however large
				// the scene. In Unity an asynchronous load may take several frames.
				if (op.m_scene != null)
				{
					if (op.m_additive) { BuildScene(op.m_scene); AdditiveScenes.Add(op.m_scene); }
					else LoadScene(op.m_scene);
				}
				op.isDone = true;
			}
			foreach (MonoBehaviour mb in Scripts())
				if (!mb.m_started && Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy) { mb.m_started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in Scripts())
				if (mb.m_started && Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "Update");
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && Ready(co)) Step(co);
			foreach (MonoBehaviour mb in Scripts())
				if (mb.m_started && Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "LateUpdate");
			foreach (Object o in s_destroyQueue.ToArray()) Object.DestroyImmediate(o);
			s_destroyQueue.Clear();
			Input.EndFrame();
		}

		// Sends OnApplicationPause(paused) to every script, as the player does when the app goes to the background.
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Scripts()) Call(mb, "OnApplicationPause", paused, true);
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }  // references kept in statics are gone, as in a new run
			s_objects.Clear();
			s_destroyQueue.Clear();
			s_coroutines.Clear();
			s_pendingLoads.Clear();
			s_messages.Clear();
			s_mainThread = 0;
			CurrentScene = null;
			AdditiveScenes.Clear();
			QuitRequested = false;
			Time.frameCount = 0;
			Input.Reset();
			UICamera.currentTouch = null;
			Resources.Reset();
			PlayerPrefs.Reset();
		}

		// A call from another thread (a plug-in's background work) is delivered on the player's thread at the next frame.
		public static void UnitySendMessage(string obj, string method, string arg)
		{
			if (s_mainThread != 0 && s_mainThread != Environment.CurrentManagedThreadId) { s_messages.Enqueue((obj, method, arg)); return; }
			GameObject.Find(obj)?.SendMessage(method, arg);
		}

		static MonoBehaviour[] Scripts()
		{
			return AllObjects().SelectMany(go => go.m_components.OfType<MonoBehaviour>()).ToArray();
		}

		// GameObject.Find: "/A/B" from a root, "A/B" from any object named A; what is missing is made.
		internal static GameObject FindPath(string path)
		{
			bool fromRoot = path.StartsWith("/");
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			var candidates = AllObjects().Where(go => go.name == parts[0] && (!fromRoot || go.transform.parent == null)).ToList();
			GameObject first = candidates.FirstOrDefault(go => go.activeInHierarchy) ?? candidates.FirstOrDefault();
			if (first == null) first = new GameObject(parts[0]);
			return parts.Length == 1 ? first : first.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
		}

		internal static Type FindComponentType(string name)
		{
			if (s_types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				found = types.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
				if (found != null) break;
			}
			if (found != null) s_types[name] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).ToList();
				m = (withArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1) : null) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			}
			s_methods[key] = m;
			return m;
		}

		// Calls a script message by reflection (public or private, no argument or one); errors are logged as the player does.
		internal static bool Call(Component target, string method, object arg = null, bool withArg = false)
		{
			MethodInfo m = FindMethod(target.GetType(), method, withArg);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
				object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				// Any message returning IEnumerator, Update included, starts a coroutine here.
				// Unity runs only some messages, such as Start, as coroutines.
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (Exception e) { Console.Error.WriteLine(e); }
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { m_owner = owner };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.m_owner == (object)owner) { co.m_done = true; s_coroutines.Remove(co); }
		}

		static bool Ready(Coroutine co)
		{
			switch (co.m_wait)
			{
				case WWW w: return w.isDone;
				case AsyncOperation op: return op.isDone;
				case Coroutine c: return c.m_done;
				default: return Time.frameCount > co.m_waitFrame;
			}
		}

		static void Step(Coroutine co)
		{
			while (co.m_stack.Count > 0)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Console.Error.WriteLine(e); moved = false; co.m_stack.Clear(); break; }
				if (!moved) { co.m_stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				co.m_wait = cur;
				co.m_waitFrame = Time.frameCount;
				return;
			}
			co.m_done = true;
			s_coroutines.Remove(co);
		}
	}
}

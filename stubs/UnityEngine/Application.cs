// Stands in for the Unity engine: Application, AsyncOperation, Time, Screen, Debug, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>
		/// A settable field set to Android, unlike Unity's read-only property naming the running
		/// platform.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		/// <summary>
		/// The working directory, unlike Unity's per-app user data folder.
		/// </summary>
		public static string persistentDataPath = Directory.GetCurrentDirectory();
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');

		public static AsyncOperation LoadLevelAsync(string levelName) { return Player.QueueLoad(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Player.QueueLoad(levelName, true); }
		public static void Quit() { Player.QuitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string m_scene;
		internal bool m_additive;
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/30 s, where Unity gives each frame's measured time.
		/// </summary>
		public static float deltaTime = 1f / 30f;
		public static int frameCount;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	// Kept as JSON (key -> [type, value]) in PlayerPrefs.json in the persistent data folder.
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> s_prefs;
		static string s_loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Prefs
		{
			get
			{
				if (s_prefs == null || s_loadedFrom != FilePath)
				{
					s_loadedFrom = FilePath;
					s_prefs = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string[]>();
				}
				return s_prefs;
			}
		}

		internal static void Reset() { s_prefs = null; }

		static string Get(string key, string type)
		{
			return Prefs.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
		}
		/// <summary>
		/// Writes the file on every set, where Unity writes on Save or quit.
		/// </summary>
		static void Set(string key, string type, string value) { Prefs[key] = new[] { type, value }; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v); }
		public static void SetInt(string key, int value) { Set(key, "int", value.ToString()); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
		public static void SetString(string key, string value) { Set(key, "string", value); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}

	// Loads from the program's Resources/ folder; art that is not shipped is a blank placeholder.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_imageExt = { ".png", ".jpg", ".jpeg" };

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
		internal static void Reset() { s_cache.Clear(); }

		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance;
			if (s_cache.TryGetValue(key, out Object cached) && Object.Alive(cached)) return cached;
			Object o = LoadAsset(path, systemTypeInstance);
			if (o != null) s_cache[key] = o;
			return o;
		}

		/// <summary>
		/// A missing file still gives a blank texture, GameObject, material or font when that type
		/// (or none) is asked for, where Unity's Resources.Load gives null.
		/// </summary>
		static Object LoadAsset(string path, Type type)
		{
			string file = FindFile(path);
			string leaf = Path.GetFileName(path);
			bool image = file != null && s_imageExt.Contains(Path.GetExtension(file).ToLowerInvariant());
			if (type == null || type == typeof(Object)) type = file == null || image ? typeof(Texture2D) : typeof(TextAsset);
			if (type == typeof(TextAsset))
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = leaf };
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				var tex = new Texture2D(4, 4) { name = leaf };
				if (image) tex.LoadImage(File.ReadAllBytes(file));
				return tex;
			}
			if (type == typeof(GameObject)) return new GameObject(leaf, true);
			if (type == typeof(Material)) return new Material((Shader)null) { name = leaf };
			if (type == typeof(Font)) return new Font(leaf);
			if (type == typeof(Shader)) return Shader.Find(leaf);
			return null;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), leaf = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == leaf).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		}

		/// <summary>
		/// Frees nothing and is done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}

// Stands in for the Unity engine: Input (touches and the Android back key, set by the host), Touch, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public Vector2 position;
		public int fingerId;
	}

	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		// The Android back key: GetKeyDown(KeyCode.Escape) is true during the next frame only.
		public static void SetBackKey() { s_keysDown.Add(KeyCode.Escape); }
		public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }

		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }

		internal static void EndFrame() { s_keysDown.Clear(); }
		internal static void Reset() { s_keysDown.Clear(); s_touches = new Touch[0]; }
	}
}

// Stands in for the Unity engine: Input (touches and the Android back key, set by the host), Touch, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public int fingerId;
		public TouchPhase phase;
		public int tapCount;
		public Touch(Vector2 position, int fingerId, TouchPhase phase)
		{
			this.position = position; this.fingerId = fingerId; this.phase = phase;
			deltaPosition = Vector2.zero; tapCount = 1;
		}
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
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

		internal static void EndFrame() { s_keysDown.Clear(); }
		internal static void Reset() { s_keysDown.Clear(); s_touches = new Touch[0]; }
	}
}

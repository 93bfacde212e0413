// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode. The host sets the sim* members; the code reads
// them through Unity's own members.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		public static Vector3 simMousePosition;
		// Whether the left button is down; a change between frames makes GetMouseButtonDown/Up.
		public static bool simMouseHeld;
		public static Touch[] simTouches;
		// Keys pressed for this frame; cleared after the frame.
		public static HashSet<KeyCode> simKeysDown = new HashSet<KeyCode>();

		static bool s_Held, s_PrevHeld;

		internal static void BeginFrame()
		{
			s_PrevHeld = s_Held;
			s_Held = simMouseHeld;
		}

		internal static void EndFrame() { simKeysDown.Clear(); }

		internal static void Reset()
		{
			simMousePosition = Vector3.zero;
			simMouseHeld = false;
			simTouches = null;
			simKeysDown.Clear();
			s_Held = s_PrevHeld = false;
		}

		public static Vector3 mousePosition { get { return simMousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Held && !s_PrevHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Held && s_PrevHeld; }

		// "Fire1": the left mouse button.
		public static bool GetButton(string buttonName) { return buttonName == "Fire1" && s_Held; }

		public static bool GetKeyDown(KeyCode key) { return simKeysDown.Contains(key); }

		public static int touchCount { get { return simTouches == null ? 0 : simTouches.Length; } }
		public static Touch GetTouch(int index) { return simTouches[index]; }
	}
}

// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUILayoutOption) and Gizmos: nothing is
// drawn; the texts of labels and buttons drawn in the last frame's OnGUI are recorded, and a button whose
// text the host names in simClick reports one click.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public static List<string> simRecorded = new List<string>();
		public static string simClick;

		internal static bool Press(string text)
		{
			simRecorded.Add(text);
			if (simClick == null || simClick != text) return false;
			simClick = null;
			return true;
		}

		public static void Label(Rect position, string text) { simRecorded.Add(text); }

		// A picture button is known by its texture's name.
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Press(image != null ? image.name : ""); }
	}

	public class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.simRecorded.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press(text); }
	}

	public sealed class GUILayoutOption { }

	public class GUIStyle
	{
		static readonly GUIStyle s_None = new GUIStyle();
		public static GUIStyle none { get { return s_None; } }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}

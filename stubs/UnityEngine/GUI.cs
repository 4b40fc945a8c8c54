// Stand-in for the game engine (UnityEngine): the immediate-mode GUI. It records what each frame draws,
// answers the host's button presses and typing, and keeps skins and styles; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public enum EventType { Layout, Repaint }

	/// <summary>The event OnGUI handles: the host calls OnGUI once a frame, as the frame's repaint.</summary>
	public sealed class Event
	{
		public static Event current { get; } = new Event();
		/// <summary>
		/// Always Repaint here, unlike Unity, which also calls OnGUI with Layout and input events,
		/// often several times a frame.
		/// </summary>
		public EventType type { get { return EventType.Repaint; } }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.white;
	}

	public sealed class GUIStyle
	{
		public GUIStyle() { }
		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public bool stretchHeight { get; set; }
		public bool stretchWidth { get; set; }
		/// <summary>The height of the text wrapped to that width, lines of 1.2 × the font size (13 when unset).</summary>
		public float CalcHeight(GUIContent content, float width)
		{
			float size = fontSize > 0 ? fontSize : 13;
			int perLine = System.Math.Max(1, (int)(width / (size * 0.5f)));
			int lines = 0;
			foreach (string line in (content.text ?? "").Split('\n'))
				lines += System.Math.Max(1, (line.Length + perLine - 1) / perLine);
			return lines * size * 1.2f;
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { label, button })
				if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle { name = styleName };
		}
	}

	public class GUI
	{
		static GUISkin defaultSkin = new GUISkin { name = "Default" };
		static GUISkin current;
		internal static string pressed, typed;
		internal static List<string> drawing = new List<string>();
		internal static List<string> lastFrame = new List<string>();

		internal static void Reset()
		{
			defaultSkin = new GUISkin { name = "Default" };
			current = null; pressed = typed = null;
			drawing = new List<string>(); lastFrame = new List<string>();
			color = Color.white;
		}
		internal static void BeginFrame() { drawing = new List<string>(); }
		internal static void EndFrame()
		{
			lastFrame = drawing;
			pressed = null;
			typed = null;
		}

		public static GUISkin skin { get { return current ?? defaultSkin; } set { current = value; } }
		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text) { drawing.Add("label: " + text); }
		public static bool Button(Rect position, string text)
		{
			drawing.Add("button: " + text);
			return Press(text);
		}
		public static bool Button(Rect position, Texture image)
		{
			string n = image != null ? image.name : "";
			drawing.Add("button: [" + n + "]");
			return Press(n) || Press("[" + n + "]");
		}
		static bool Press(string text)
		{
			if (pressed == null || pressed != text) return false;
			pressed = null;
			return true;
		}
		public static string TextField(Rect position, string text, int maxLength)
		{
			if (typed != null)
			{
				text = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
				typed = null;
			}
			drawing.Add("field: " + text);
			return text;
		}
		public static void DrawTexture(Rect position, Texture image) { drawing.Add("texture: " + (image != null ? image.name : "")); }
		/// <summary>
		/// Scale mode and alpha blending are ignored here, while Unity applies both when it draws
		/// the texture.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }
		/// <summary>
		/// Nothing is clipped or offset here, while Unity clips the group's contents to the
		/// rectangle and offsets them by its position.
		/// </summary>
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		/// <summary>
		/// Gives back the scroll position unchanged and clips nothing, unlike Unity, which moves
		/// the position as the user scrolls.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}

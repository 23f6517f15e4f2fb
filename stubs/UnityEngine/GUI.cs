// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI, GUILayout): records what a frame
// draws (labels, boxes, buttons, textures, with their rects where the call gives one) and returns
// true for the button the player clicked, picked on the frame before by its text or a point.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUILayoutOption { }

	public class GUI
	{
		public class Drawn
		{
			public string kind, text;
			public Texture image;
			public Rect? rect;

			public override string ToString()
			{
				return kind + " \"" + (text ?? string.Empty).Replace("\n", " ").Trim() + "\"" + (image ? " [" + image.name + "]" : string.Empty) + (rect.HasValue ? " " + rect.Value : string.Empty);
			}
		}

		public static List<Drawn> drawn = new List<Drawn>();
		static List<Drawn> frame = new List<Drawn>();
		static int clickIndex = -1, buttons;
		public static GUISkin skin;

		internal static void Clear() { drawn.Clear(); frame.Clear(); clickIndex = -1; }
		internal static void BeginFrame() { frame = new List<Drawn>(); buttons = 0; }
		internal static void EndFrame() { drawn = frame; clickIndex = -1; }

		// Host: picks the button drawn on the last frame whose text (or picture) is the given one,
		// else the first that holds it; it answers true on the next frame.
		public static bool Click(string text)
		{
			List<Drawn> list = drawn.FindAll(d => d.kind == "button");
			int i = list.FindIndex(d => Named(d, text, true));
			clickIndex = i >= 0 ? i : list.FindIndex(d => Named(d, text, false));
			return clickIndex >= 0;
		}

		public static bool Click(float x, float y)
		{
			clickIndex = drawn.FindAll(d => d.kind == "button").FindIndex(d => d.rect.HasValue && d.rect.Value.Contains(new Vector2(x, y)));
			return clickIndex >= 0;
		}

		static bool Named(Drawn d, string text, bool exact)
		{
			string own = (d.text ?? string.Empty).Trim();
			string picture = d.image ? d.image.name : string.Empty;
			return exact ? string.Equals(own, text, StringComparison.OrdinalIgnoreCase) || picture == text
				: own.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		internal static void Record(string kind, GUIContent content, Rect? rect)
		{
			frame.Add(new Drawn { kind = kind, text = content.text, image = content.image, rect = rect });
		}

		internal static bool Pressed(GUIContent content, Rect? rect)
		{
			Record("button", content, rect);
			return buttons++ == clickIndex;
		}

		public static void Label(Rect position, GUIContent content) { Record("label", content, position); }
		/// <summary>
		/// A button here reports true only when it is the one picked through Click on the frame
		/// before; it ignores the mouse and the style, while the engine's GUI.Button returns true
		/// when the user clicks it.
		/// </summary>
		public static bool Button(Rect position, GUIContent content) { return Pressed(content, position); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Pressed(content, position); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", new GUIContent(image), position); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("texture", new GUIContent(image), position); }
	}

	public class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		/// <summary>
		/// The position comes back unchanged and the options are ignored, while the engine's scroll
		/// view returns the position after the user scrolls.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(GUIContent content, GUIStyle style) { GUI.Record("label", content, null); }
		public static void Box(GUIContent content, GUIStyle style) { GUI.Record("box", content, null); }
		public static void Box(string text, GUIStyle style) { GUI.Record("box", new GUIContent(text), null); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(content, null); }
		/// <summary>
		/// The width is ignored here, while the engine's option carries it into layout.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption(); }
	}
}

// Stand-in for the game engine's API: immediate-mode GUI, styles, skins, events and GUI elements.
// Nothing is drawn: every control adds a line to the frame's screen, which the host can read, and
// a click or text queued by the host is answered by the control that carries that text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's immediate-mode GUI without drawing: controls only append text lines to
	/// a per-frame list, layout calls do nothing, and a click reaches a control by its text rather
	/// than by its position.
	/// </summary>
	public enum EventType { MouseDown, MouseUp, KeyDown, KeyUp, Repaint, Layout, Used }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
		public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp;
		public void Use() => type = EventType.Used;
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public RectOffset margin = new RectOffset();
		public Font font;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
			active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			font = other.font;
		}

		public static implicit operator GUIStyle(string name) => GUI.skin.GetStyle(name);
	}

	/// <summary>A skin of this stand-in holds no art: a style it lacks is made blank on first look-up.</summary>
	public class GUISkin : ScriptableObject
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
		public GUIStyle box => GetStyle("box");
		public GUIStyle GetStyle(string styleName) => FindStyle(styleName);
		/// <summary>
		/// Unlike the engine, whose FindStyle gives null for a style the skin lacks, a missing name
		/// here adds a blank style and returns it.
		/// </summary>
		public GUIStyle FindStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out var style)) styles[styleName] = style = new GUIStyle { name = styleName };
			return style;
		}
	}

	public class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		static readonly GUISkin defaultSkin = ScriptableObject.CreateInstance<GUISkin>();
		static GUISkin currentSkin = defaultSkin;
		internal static List<string> lines = new List<string>();
		internal static string click;
		internal static (int field, string text)? typed;
		internal static bool clicked;
		static int fieldCount;

		public static GUISkin skin { get => currentSkin; set => currentSkin = value ?? defaultSkin; }
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		internal static void Add(string line) => lines.Add(line);
		static string Quote(string text) => "\"" + (text ?? "").Trim() + "\"";
		internal static string Name(Texture t) => t ? t.name : "(none)";

		/// <summary>Whether the queued click is for the control with this text; it is used once.</summary>
		internal static bool Clicked(string text)
		{
			if (click == null || clicked || Event.current.type == EventType.Used || (text ?? "").Trim() != click) return false;
			clicked = true;
			return true;
		}

		internal static string Field(string text, int maxLength)
		{
			fieldCount++;
			if (typed is var (field, value) && field == fieldCount)
			{
				text = value.Length > maxLength ? value.Substring(0, maxLength) : value;
				typed = null;
			}
			Add("Field #" + fieldCount + " " + Quote(text));
			return text;
		}

		/// <summary>Calls every OnGUI and lists the active GUI elements: the frame's screen.</summary>
		internal static void Draw()
		{
			// Every OnGUI runs once per frame with a single event, whereas the engine calls OnGUI
			// several times a frame, at least once for layout and once for repaint.
			lines = new List<string>();
			fieldCount = 0;
			clicked = false;
			Event.current = new Event
			{
				type = click != null ? EventType.MouseDown : Input.FirstDown is KeyCode ? EventType.KeyDown : EventType.Repaint,
				keyCode = Input.FirstDown ?? KeyCode.None
			};
			// As the engine hands events to the GUI on top first, the lowest depth (of each script's
			// last OnGUI) goes first, and a click that one uses reaches none below it.
			foreach (var b in Scene.behaviours.OrderBy(b => b.guiDepth).ToList())
				if (!b.destroyed && b.gameObject.active && b.enabled && b.started)
				{
					color = Color.white;
					depth = 0;
					Messages.Call(b, "OnGUI");
					b.guiDepth = depth;
				}
			foreach (var go in Scene.objects.Where(g => g.active).ToList())
				foreach (var c in go.components)
				{
					if (c is GUIText text && text.enabled) Add("GUIText " + Quote(text.text));
					if (c is GUITexture texture && texture.enabled) Add("GUITexture " + Name(texture.texture));
				}
			foreach (var go in Scene.objects.Where(g => g.active && g.renderer && g.renderer.enabled).ToList())
				foreach (var mesh in go.components.OfType<TextMesh>()) Add("Text " + Quote(mesh.text));
			if (click != null && !clicked)
				StandIn.Output.WriteLine(Event.current.type == EventType.Used ? "note: the GUI on top took the click on \"" + click + "\""
					: "note: no control \"" + click + "\" on the screen");
			click = null;
			typed = null;
		}

		public static void Label(Rect position, string text) => Add("Label " + Quote(text));
		/// <summary>The texture's line carries the drawn rect in whole pixels: size, then place.</summary>
		public static void DrawTexture(Rect position, Texture image) =>
			Add("Texture " + Name(image) + " " + Mathf.RoundToInt(position.width) + "x" + Mathf.RoundToInt(position.height)
				+ " at " + Mathf.RoundToInt(position.x) + "," + Mathf.RoundToInt(position.y));
	}

	public static class GUILayout
	{
		static readonly GUILayoutOption option = new GUILayoutOption();
		/// <summary>
		/// Width and Height ignore their argument and share one option, so sizes given to layout
		/// calls have no effect here.
		/// </summary>
		public static GUILayoutOption Width(float width) => option;
		public static GUILayoutOption Height(float height) => option;

		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }

		public static void Label(string text, params GUILayoutOption[] options) => GUI.Add("Label \"" + (text ?? "").Trim() + "\"");
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Label(text);
		public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Add("Texture " + GUI.Name(image));

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Add("Button \"" + (text ?? "").Trim() + "\"");
			return GUI.Clicked(text);
		}
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => Button(GUI.Name(image));

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			if (GUI.Clicked(text)) value = !value;
			GUI.Add("Toggle [" + (value ? "x" : " ") + "] \"" + text.Trim() + "\"");
			return value;
		}

		public static string TextField(string text, params GUILayoutOption[] options) => GUI.Field(text, int.MaxValue);
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => GUI.Field(text, maxLength);

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Clicked(texts[i])) selected = i;
			GUI.Add("Grid " + string.Join(" ", texts.Select((t, i) => i == selected ? "[" + t + "]" : "\"" + t + "\"")));
			return selected;
		}
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) =>
			SelectionGrid(selected, texts, xCount, options);

		/// <summary>
		/// Calls the window function at once and hands back screenRect unchanged, where the
		/// engine's layout may resize the window to fit its contents.
		/// </summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.Add("Window \"" + text + "\"");
			func(id);
			return screenRect;
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Font font;
		public Vector2 pixelOffset;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public class GUILayer : Behaviour
	{
		/// <summary>The GUITexture whose pixel inset holds the point, else null.</summary>
		public GUITexture HitTest(Vector3 screenPosition) =>
			Scene.objects.Where(g => g.active).SelectMany(g => g.components.OfType<GUITexture>())
				.FirstOrDefault(t => t.enabled && t.pixelInset.Contains(screenPosition));
	}
}

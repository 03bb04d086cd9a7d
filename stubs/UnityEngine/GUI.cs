// Part of the engine stand-in (UnityEngine is not rebuilt here): the immediate-mode GUI. Nothing is
// rendered: each control drawn in the Repaint pass is recorded (GUI.drawn) for the Player's `screen`,
// buttons and toggles answer a click that the Player put inside their rect, text fields take the
// text the Player types while they have the focus.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public static Event current { get; set; }
		public EventType type;
		public Vector2 mousePosition;
		public int button;
		public KeyCode keyCode;
		public void Use() { type = EventType.Used; }
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	// One control as the last Repaint pass drew it, in screen coordinates.
	public class DrawnControl
	{
		public string kind, text, tooltip, style, texture;
		public Rect rect;
		public float alpha = 1;

		public override string ToString()
		{
			string line = kind + " (" + rect.x + "," + rect.y + "," + rect.width + "," + rect.height + ")";
			if (!string.IsNullOrEmpty(text)) line += " \"" + text.Replace("\n", "\\n") + "\"";
			if (!string.IsNullOrEmpty(tooltip)) line += " tooltip=\"" + tooltip + "\"";
			if (!string.IsNullOrEmpty(style)) line += " style=" + style;
			if (!string.IsNullOrEmpty(texture)) line += " texture=" + texture;
			if (alpha < 1) line += " alpha=" + alpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
			return line;
		}
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent() { }
		public GUIContent(string text) : this(text, null, "") { }
		public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
		public GUIContent(Texture image) : this("", image, "") { }
		public GUIContent(Texture image, string tooltip) : this("", image, tooltip) { }
		public GUIContent(string text, Texture image) : this(text, image, "") { }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }
		public GUIContent(GUIContent src) : this(src.text, src.image, src.tooltip) { }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		/// <summary>
		/// Each read gives a new style, so changes made to it are not kept; Unity's GUIStyle.none
		/// hands back one shared instance.
		/// </summary>
		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
		public int fontSize;

		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

		// No fonts are rendered: a character is 8 px wide and a line fontSize (or 16) px high.
		public Vector2 CalcSize(GUIContent content)
		{
			return new Vector2(8 * (content.text ?? "").Length, fontSize > 0 ? fontSize : 16);
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" }, toggle = new GUIStyle { name = "toggle" };
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A name the skin does not have gets a new style of that name, kept for later calls; in
		/// Unity FindStyle gives null for it and GetStyle reports it and returns the skin's error
		/// style.
		/// </summary>
		public GUIStyle FindStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out GUIStyle style))
				styles[styleName] = style = new GUIStyle { name = styleName };
			return style;
		}

		public GUIStyle GetStyle(string styleName) { return FindStyle(styleName); }
	}

	public static class GUI
	{
		public static readonly List<DrawnControl> drawn = new List<DrawnControl>();
		static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
		static GUISkin currentSkin;
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static string nextControlName, focused, hot;
		internal static string typed;

		public static Color color = Color.white;
		public static bool enabled = true;
		public static string tooltip = "";
		public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }

		// Called by the player loop before each behaviour's OnGUI, as the engine resets its GUI state.
		internal static void BeginOnGUI()
		{
			currentSkin = null;
			enabled = true;
			color = Color.white;
			groups.Clear();
			tooltip = "";
			nextControlName = null;
		}

		static Rect Absolute(Rect r)
		{
			Vector2 o = groups.Count > 0 ? groups.Peek() : new Vector2(0, 0);
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		// Records the control on Repaint, sets the tooltip under the mouse; returns its screen rect.
		static Rect Draw(string kind, Rect r, string text, string tip, GUIStyle style, Texture image)
		{
			Rect abs = Absolute(r);
			if (!string.IsNullOrEmpty(tip) && abs.Contains(Input.guiMouse))
				tooltip = tip;
			if (Event.current != null && Event.current.type == EventType.Repaint)
				drawn.Add(new DrawnControl { kind = kind, rect = abs, text = text, tooltip = tip, style = style == null ? null : style.name, texture = image == null ? null : image.name, alpha = color.a });
			return abs;
		}

		// A press and a release inside the rect make one click.
		static bool Clicked(Rect abs, string id)
		{
			Event e = Event.current;
			if (!enabled || e == null)
				return false;
			if (e.type == EventType.MouseDown && abs.Contains(e.mousePosition))
			{
				hot = id;
				e.Use();
			}
			else if (e.type == EventType.MouseUp && hot == id)
			{
				hot = null;
				e.Use();
				return abs.Contains(e.mousePosition);
			}
			return false;
		}

		static bool DoButton(string kind, Rect r, GUIContent c, GUIStyle style)
		{
			nextControlName = null;
			Rect abs = Draw(kind, r, c.text, c.tooltip, style, c.image);
			return Clicked(abs, kind + abs);
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
		public static void Label(Rect position, Texture image) { Label(position, new GUIContent(image), skin.label); }
		public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw("Label", position, content.text, content.tooltip, style, content.image); }

		public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
		public static void Box(Rect position, Texture image) { Box(position, new GUIContent(image), skin.box); }
		public static void Box(Rect position, GUIContent content) { Box(position, content, skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }
		public static void Box(Rect position, Texture image, GUIStyle style) { Box(position, new GUIContent(image), style); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Draw("Box", position, content.text, content.tooltip, style, content.image); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), skin.button); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton("Button", position, content, style); }

		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text), skin.toggle); }
		public static bool Toggle(Rect position, bool value, Texture image) { return Toggle(position, value, new GUIContent(image), skin.toggle); }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, content, skin.toggle); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return Toggle(position, value, new GUIContent(image), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return DoButton(value ? "Toggle[on]" : "Toggle[off]", position, content, style) ? !value : value; }

		public static void DrawTexture(Rect position, Texture image) { Draw("DrawTexture", position, null, null, null, image); }
		/// <summary>
		/// The scale mode, alpha blending and aspect are ignored and only the rect is recorded;
		/// Unity uses them to fit the image in the rect.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DrawTexture(position, image); }

		public static string TextField(Rect position, string text) { return TextField(position, text, -1, skin.textField); }
		public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, skin.textField); }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return DoText("TextField", position, text, maxLength, style, '\0'); }
		public static string PasswordField(Rect position, string password, char maskChar) { return PasswordField(position, password, maskChar, -1, skin.textField); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return PasswordField(position, password, maskChar, maxLength, skin.textField); }
		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return PasswordField(position, password, maskChar, -1, style); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return DoText("PasswordField", position, password, maxLength, style, maskChar); }
		public static string TextArea(Rect position, string text) { return TextArea(position, text, -1, skin.textArea); }
		public static string TextArea(Rect position, string text, int maxLength) { return TextArea(position, text, maxLength, skin.textArea); }
		public static string TextArea(Rect position, string text, GUIStyle style) { return TextArea(position, text, -1, style); }
		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) { return DoText("TextArea", position, text, maxLength, style, '\0'); }

		// A text control has the focus after a click in it or FocusControl(its name); typed text is
		// added to the focused one, Backspace takes off the last character.
		static string DoText(string kind, Rect r, string text, int maxLength, GUIStyle style, char mask)
		{
			text = text ?? "";
			Rect abs = Absolute(r);
			string id = nextControlName ?? kind + abs;
			nextControlName = null;
			Event e = Event.current;
			if (enabled && e != null && e.type == EventType.MouseDown && abs.Contains(e.mousePosition))
			{
				focused = id;
				e.Use();
			}
			if (focused == id && enabled)
			{
				if (typed != null)
				{
					text += typed;
					typed = null;
				}
				// Only Backspace edits the text here; Unity's text fields also move a cursor,
				// select text and delete at other places.
				if (e != null && e.type == EventType.KeyDown && e.keyCode == KeyCode.Backspace && text.Length > 0)
				{
					text = text.Substring(0, text.Length - 1);
					e.Use();
				}
				if (maxLength >= 0 && text.Length > maxLength)
					text = text.Substring(0, maxLength);
			}
			Draw(focused == id ? kind + "[focus]" : kind, r, mask == '\0' ? text : new string(mask, text.Length), null, style, null);
			return text;
		}

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focused = name; }

		/// <summary>
		/// Only offsets the controls inside by the group's corner, nested groups adding up; Unity
		/// also clips those controls to the group's rect.
		/// </summary>
		public static void BeginGroup(Rect position)
		{
			Rect abs = Absolute(position);
			groups.Push(new Vector2(abs.x, abs.y));
		}

		public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }

		// Windows are not moved in the stand-in.
		public static void DragWindow(Rect position) { }
		public static void DragWindow() { }
	}
}

// Part of the engine stand-in (UnityEngine is not rebuilt here): value types, time, screen,
// application, input and the console log, as far as the game's code uses them.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static bool operator ==(Vector3 a, Vector3 b) { float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z; return dx * dx + dy * dy + dz * dz < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override bool Equals(object other) { return other is Vector3 v && x == v.x && y == v.y && z == v.z; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMax { get { return x + width; } }
		public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
		public bool Contains(Vector3 point) { return Contains((Vector2)point); }
		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object other) { return other is Rect r && this == r; }
		public override int GetHashCode() { return x.GetHashCode() ^ width.GetHashCode() << 2 ^ y.GetHashCode() >> 2 ^ height.GetHashCode() >> 1; }
		public override string ToString() { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
	}

	// Seeded, so that runs repeat.
	public static class Random
	{
		static readonly System.Random rng = new System.Random(1);
		public static float value { get { return (float)rng.NextDouble(); } }
		/// <summary>
		/// The result stays below max; Unity's float Range can return max itself.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	// Engine time moves by a fixed step of 0.05 s a frame; the real time is the wall clock's.
	public static class Time
	{
		internal const float step = 0.05f;
		static readonly System.Diagnostics.Stopwatch sinceStartup = System.Diagnostics.Stopwatch.StartNew();
		public static float time { get { return frameCount * step; } }
		public static float deltaTime { get { return step; } }
		public static float realtimeSinceStartup { get { return (float)sinceStartup.Elapsed.TotalSeconds; } }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720; Unity reports the actual window or screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool fullScreen;
		public static bool showCursor = true;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7 }

	public static class Application
	{
		internal static bool quitRequested;
		/// <summary>
		/// WindowsPlayer whatever the host is; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

		// The page that would host the player is not here: the call is written to the log.
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
		}

		/// <summary>
		/// Only logged; Unity opens the URL in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		/// <summary>
		/// Only logs and sets the flag that PlayerLoop.quitRequested returns; Unity closes the
		/// application.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		// As the engine's console shows it: the stack down to the call from the player loop.
		public static void LogException(Exception e)
		{
			string[] stack = (e.StackTrace ?? "").Split('\n');
			int end = Array.FindIndex(stack, l => l.Contains("InvokeStub_") || l.Contains("System.Reflection.") || l.Contains("UnityEngine.PlayerLoop.") || l.Contains("UnityEngine.Coroutine.") || l.Contains("UnityEngine.MainThread."));
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", stack.Take(end < 0 ? stack.Length : end)).TrimEnd());
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}

	// Answers from the event the Player gave the frame (a press or release of a key or the mouse).
	public static class Input
	{
		internal static Event frameEvent;
		internal static Vector2 guiMouse = new Vector2(-1, -1);
		static bool mouseHeld;

		internal static void BeginFrame(Event e)
		{
			// A copy: the GUI marks the event used, the input state stays for the whole frame.
			frameEvent = e == null ? null : new Event { type = e.type, mousePosition = e.mousePosition, button = e.button, keyCode = e.keyCode };
			if (e == null)
				return;
			if (e.type == EventType.MouseDown || e.type == EventType.MouseUp)
			{
				// The mouse position changes only on a press or release; Unity follows every move
				// of the mouse.
				guiMouse = e.mousePosition;
				mouseHeld = e.type == EventType.MouseDown;
			}
		}

		static bool Is(EventType type) { return frameEvent != null && frameEvent.type == type; }

		public static Vector3 mousePosition { get { return new Vector3(guiMouse.x, Screen.height - guiMouse.y, 0); } }
		/// <summary>
		/// Only button 0 is tracked, so other buttons read as up; Unity reports every button.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return Is(EventType.MouseDown) && frameEvent.button == button; }
		public static bool GetMouseButtonUp(int button) { return Is(EventType.MouseUp) && frameEvent.button == button; }

		/// <summary>
		/// A key other than Mouse0 reads as held only in the frame it goes down; Unity's GetKey
		/// stays true while the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButton(0) : GetKeyDown(key); }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButtonDown(0) : Is(EventType.KeyDown) && frameEvent.keyCode == key; }
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButtonUp(0) : Is(EventType.KeyUp) && frameEvent.keyCode == key; }
		public static bool GetKey(string name) { return GetKey(KeyOf(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyOf(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyOf(name)); }

		public static bool anyKey { get { return Is(EventType.KeyDown) || mouseHeld; } }
		public static bool anyKeyDown { get { return Is(EventType.KeyDown) || Is(EventType.MouseDown); } }

		// Key names as the engine writes them: "a", "space", "return", "mouse 0".
		public static KeyCode KeyOf(string name)
		{
			if (name.StartsWith("mouse "))
				return KeyCode.Mouse0 + int.Parse(name.Substring(6));
			if (name.Length == 1 && char.IsDigit(name[0]))
				return KeyCode.Alpha0 + (name[0] - '0');
			// An unknown name gives KeyCode.None; Unity throws an ArgumentException for it.
			return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) ? key : KeyCode.None;
		}
	}
}

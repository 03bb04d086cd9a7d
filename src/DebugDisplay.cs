using UnityEngine;

/// <summary>
/// Developer diagnostics. AddDebugText writes a line to the log at Debug level. getFPSGuiText
/// gives the frame-rate text object when a frame-rate counter is on screen; none is shown in this
/// client, so it gives null and GUIMasterManager draws no FPS label.
/// </summary>
public static class DebugDisplay
{
	static Log log = Log.GetLog(typeof(DebugDisplay).FullName);

	static GUIText fpsGuiText = null;

	public static void AddDebugText(string text)
	{
		log.Debug(text);
	}

	public static GUIText getFPSGuiText()
	{
		return fpsGuiText;
	}
}

using UnityEngine;

/// <summary>
/// A named logger. Every message goes through RouteLog with its level; the default route writes
/// it through UnityEngine.Debug with the logger's name (Debug adds the Warning / Error prefix).
/// Subclasses such as NullLog override RouteLog to send messages elsewhere or drop them.
/// </summary>
public class Log
{
	public enum LogLevel
	{
		Trace,
		Debug,
		Info,
		Warning,
		Error,
		Fatal
	}

	public static Log Main = new Log("Main");

	private string name;

	public Log(string name)
	{
		this.name = name;
	}

	public static Log GetLog(string name)
	{
		return new Log(name);
	}

	public void Trace(string text) { RouteLog(LogLevel.Trace, text); }
	public void Debug(string text) { RouteLog(LogLevel.Debug, text); }
	public void Info(string text) { RouteLog(LogLevel.Info, text); }
	public void Warning(string text) { RouteLog(LogLevel.Warning, text); }
	public void Error(string text) { RouteLog(LogLevel.Error, text); }
	public void Fatal(string text) { RouteLog(LogLevel.Fatal, text); }

	public virtual void RouteLog(LogLevel level, string text)
	{
		string line = name + ": " + text;
		switch (level)
		{
		case LogLevel.Warning:
			UnityEngine.Debug.LogWarning(line);
			break;
		case LogLevel.Error:
			UnityEngine.Debug.LogError(line);
			break;
		case LogLevel.Fatal:
			UnityEngine.Debug.LogError("Fatal: " + line);
			break;
		default:
			UnityEngine.Debug.Log(level + ": " + line);
			break;
		}
	}
}

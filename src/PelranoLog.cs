/// <summary>
/// A developer's trace channel: Ben writes the text to the log at Trace level.
/// </summary>
public static class PelranoLog
{
	static Log log = Log.GetLog(typeof(PelranoLog).FullName);

	public static void Ben(string text)
	{
		log.Trace(text);
	}
}

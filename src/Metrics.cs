/// <summary>
/// Stand-in for the analytics service: each event (a path of names, with an optional value) is
/// logged at Debug level and nothing is sent anywhere.
/// </summary>
public static class Metrics
{
	static Log log = Log.GetLog(typeof(Metrics).FullName);

	public static void Report(params string[] path)
	{
		log.Debug("Metric: " + string.Join("/", path));
	}

	public static void ReportWithValue(int value, params string[] path)
	{
		log.Debug("Metric: " + string.Join("/", path) + " = " + value);
	}
}

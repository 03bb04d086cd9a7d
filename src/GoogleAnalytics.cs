/// <summary>
/// Stand-in for the web analytics service: Init only records the tracking code and domain in the
/// log; no page views or events are sent.
/// </summary>
public static class GoogleAnalytics
{
	static Log log = Log.GetLog(typeof(GoogleAnalytics).FullName);

	public static void Init(string trackingCode, string domain)
	{
		log.Debug("Analytics stand-in: " + trackingCode + " for " + domain + " (nothing is sent)");
	}
}

/*
 * Polls the server's status endpoint on a repeating timer and turns each reply into a Good, Slow
 * or Failed network status dot. Start begins the loop, and after that MonitorNetwork keeps
 * rescheduling itself; nothing in this class cancels it.
 */
using UnityEngine;

public class NetworkMonitor : MonoBehaviour 
{	
	/// <summary>
	/// Seconds between status checks. It is also the retry delay when the status URL is not yet
	/// available.
	/// </summary>
	const float networkPingCycleTime = 10f;
	/// <summary>
	/// Response times are in milliseconds: up to 1000 is Good, above 1000 up to 5000 is Slow, and
	/// above 5000 is Failed.
	/// </summary>
	public const float greenMillsThreshold = 1000f;
	public const float yellowMillsThreshold = 5000f;
	
	private static Log log = Log.GetLog(typeof(NetworkMonitor).FullName);
	void Awake()
	{
		log.Trace("awakening");
	}

	void Start ()
	{
		log.Trace("starting");
		MonitorNetwork();
	}
	
	void OnDestroy()
	{
		log.Trace("destroying");
	}

	void Update ()
	{
	}

	public static void MonitorNetwork()
	{
		string url = NetworkManager.GetAPIURL("status");
		if(url == null)
		{
			log.Warning("Could not get status url, retrying.");
			TimingManager.setTimeout(networkPingCycleTime, MonitorNetwork);
			return;
		}

		// The next check is scheduled first, so the loop continues whatever the result. A network
		// error counts as Failed regardless of timing.
		new HTTP.Request("get", url).Send((request) => {
			TimingManager.setTimeout(networkPingCycleTime, MonitorNetwork);
			if(NetworkManager.Singleton.NetworkError(request, false) || request.responseTime > yellowMillsThreshold)
			{
				GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Failed);
			}else if(request.responseTime > greenMillsThreshold){
				GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Slow);
			} else {
				GUIMasterManager.StaticUpdateNetworkStatusDot(PingStatus.Good);
			}
		});
	}
}

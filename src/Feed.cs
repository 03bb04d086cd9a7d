using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One activity feed: where FeedsManager polls it, how often, the cursor of the newest message
/// and the messages held, newest first.
/// </summary>
public class Feed
{
	public string name;
	public string url;
	/// <summary>Seconds between polls; -1 means the feed is never polled.</summary>
	public int updateInterval;
	public float lastUpdateTime;
	public bool requestInFlight;
	public bool onlyGetNewEvents = true;
	public string createdSince;
	public Hashtable queryOptions = new Hashtable();
	public List<Hashtable> messages = new List<Hashtable>();
	public GenericDelegate GotNewMessages;

	public Feed(string name, string url, int update_interval)
	{
		this.name = name;
		this.url = url;
		this.updateInterval = update_interval;
		// The first poll goes out at once rather than one interval after start.
		this.lastUpdateTime = -update_interval;
	}

	public void AddMessage(Hashtable message)
	{
		messages.Insert(0, message);
		if (GotNewMessages != null)
		{
			GotNewMessages();
		}
	}
}

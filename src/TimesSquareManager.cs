using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The public-display mode (setting BLU_TIMES_SQUARE). The server's shared experience says which
/// panels the display shows and when the experience ends: until then the countdown, the activity
/// strip and the follower feed; at the end the feed fades, then the credits and the finale.
/// </summary>
public class TimesSquareManager : MonoBehaviour
{
	static Log log = Log.GetLog(typeof(TimesSquareManager).FullName);

	public static bool isTimesSquare = StartupObject.SetBooleanFromEnvironment("BLU_TIMES_SQUARE", "Public display mode", false);
	public static bool hasCountdownPanel;
	public static bool hasFeedsPanel;
	public static Hashtable currentExperience;
	public static DateTime endTime;

	public static GenericTSEventDelegate BeginCredits;
	public static GenericTSEventDelegate BeginFinale;

	private bool isExperienceLoaded;
	private bool isInterfaceHidden;
	private bool isExperienceOver;

	void Start()
	{
		if (!isTimesSquare)
		{
			return;
		}
		NetworkManager.LoadedAPI += LoadExperience;
		FeedsManager.Instance.FeedsChanged += WatchFollowerFeed;
	}

	void LoadExperience()
	{
		HTTP.Request request = new HTTP.Request("get", NetworkManager.GetAPIURL("sharedExperience"));
		request.Send(delegate(HTTP.Request r) {
			if (NetworkManager.Singleton.NetworkError(r, false))
			{
				return;
			}
			currentExperience = r.response.Object;
			hasCountdownPanel = Convert.ToBoolean(currentExperience["hasCountdownPanel"]);
			hasFeedsPanel = Convert.ToBoolean(currentExperience["hasFeedsPanel"]);
			endTime = DateTime.ParseExact((string)currentExperience["endsAt"], "yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			log.Info("Shared experience " + currentExperience["name"] + " ends " + endTime);
			isExperienceLoaded = true;
		});
	}

	/// <summary>
	/// The follower feed panel shows the people of the Personal feed as its messages come in.
	/// </summary>
	void WatchFollowerFeed()
	{
		Feed feed = (Feed)FeedsManager.Instance.feeds["Personal"];
		if (feed == null)
		{
			return;
		}
		feed.GotNewMessages += delegate {
			if (hasFeedsPanel)
			{
				GUIFeedPanel.LoadInitialMessageList(new ArrayList(feed.messages), true);
			}
		};
	}

	void Update()
	{
		if (!isExperienceLoaded)
		{
			return;
		}
		// The reduced display replaces the interface once the intro is over.
		if (!isInterfaceHidden && !CameraManager.IsInIntroCamMode())
		{
			isInterfaceHidden = true;
			if (hasCountdownPanel || hasFeedsPanel)
			{
				GUIMasterManager.HideEntireUI();
			}
			if (hasFeedsPanel)
			{
				GUIFeedPanel.ShowFeedPanel();
			}
		}
		// The end waits for the intro: the credits show on the reduced display.
		if (isInterfaceHidden && !isExperienceOver && NetworkManager.ServerTimeAsDateTime >= endTime)
		{
			isExperienceOver = true;
			log.Info("Shared experience over");
			GUIMasterManager.singleton.fadeFeedOut = true;
			if (hasFeedsPanel)
			{
				GUIFeedPanel.singleton.FeedPanelDestroyed += StartCredits;
				GUIFeedPanel.RemoveFeedPanel();
			}
			else
			{
				StartCredits();
			}
		}
	}

	/// <summary>
	/// The finale's dive-ins load while the credits text shows, ready for the avatar pages.
	/// </summary>
	void StartCredits()
	{
		if (BeginCredits != null)
		{
			BeginCredits();
		}
		if (BeginFinale != null)
		{
			BeginFinale();
		}
	}
}

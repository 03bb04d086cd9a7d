/*
 * Shared network hub for the game client. Awake chooses server base URLs from environment
 * variables and builds absolute endpoint URLs. Update then drives startup in order: a status ping
 * loads the server's URL table into newApi and syncs the server clock, the version check follows,
 * and its result requests the user's data. Login starts the sphere, set and starting-sphere
 * fetches, and each completion callback sets a flag and calls CheckForBasicDataComplete, which
 * picks the starting sphere once all flags are set. Other methods send one request through a
 * Request callback or a WWW coroutine and report failures through the NetworkError overloads, and
 * several polls reschedule themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using System.Diagnostics;
using HTTP;
using CalraTia;
using ElneDex;
using Debug = UnityEngine.Debug;

/// <summary>
/// Awake stores each instance in the static singleton, so static members always act on the most
/// recently awakened instance.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Holds absolute URLs for the legacy endpoints. They are filled once in Awake and stay empty
	/// strings or null until then.
	/// </summary>
	public APIInfo api = new APIInfo();

	private static NetworkManager singleton;

	/// <summary>
	/// The static base URLs are set in Awake, and GetAPIURL and GetAssetURL prefix them onto
	/// relative paths.
	/// </summary>
	public static string newApiBaseURL;
	public static string newApiBaseAssetURL;
	public static string newApiImageAssetsURL;
	public static string newApiAudioBundleURL;
	public static string newApiRoot = "/api/1.0";
	/// <summary>
	/// Stays null until the initial status ping succeeds. GetAPIURL and GetAssetURL return null
	/// while it is null.
	/// </summary>
	public static Hashtable newApi = null;

	/// <summary>
	/// Relative paths that seed newApi; server-supplied keys replace these and add new ones. Paths
	/// ending in "by=id/" or "by=ids/" expect ids plus ".json" appended. The mission paths end in
	/// "&amp;p=" so a page number can be appended.
	/// </summary>
	public static Dictionary<string, string> legacyApi = new Dictionary<string,string> {
		{ "versions", "/api/1.0/data/versions.json" },

		{ "systemEvents", "/api/1.0/data/system_events.json" },

		{ "clientsettings", "/api/1.0/data/client_settings.json" },
		{ "inviteRewards", "/api/1.0/data/invite_rewards.json"},
		{ "sideMessages", "/api/1.0/data/side_messages.json"},
		{ "tutorialContent", "/api/1.0/data/tutorial_content.json"},
		{ "scoreActions", "/api/1.0/data/score_actions.json"},
		{ "scoreLevels", "/api/1.0/data/score_levels.json"},

		{ "sharedExperience" , "/api/1.0/SharedExperience" },
		{ "publicFeed" , "/api/1.0/Feed" },
		{ "session" , "/api/1.0/Session" },
		{ "user" , "/api/1.0/User" },
		{ "allSpheres" , "/api/sphere/all" },
		{ "geoLocatedSphere" , "/api/1.0/Sphere/GeoLocated" },
		{ "status" , "/api/1.0/Status" },

		{ "allVariantsForItem" , "/api/items/filter/by=id/include=schooling,variants,version,maker/" },
		{ "singleVariant" , "/api/itemvariants/filter/by=id/include=schooling,version,variant,item,maker,info/" },
		{ "multipleVariants" , "/api/itemvariants/filter/by=ids/include=schooling,version,variant,item,maker,info/" },

		{ "collectionSet" , "/api/sets/filter/by=id/include=content/" },
		{ "allSets" , "/api/sets/filter/include=progress,content/by=userid/" },
		{ "completeMissions" , "/api/missions/include=progress/my/complete.json?num=50&p=" },
		{ "unstartedMissions" , "/api/missions/include=progress/my/unstarted.json?num=50&p=" },

		{ "track", "/api/tracking/track.json" },
		{ "limitedEdition", "/api/itemvariants/include=version,variant,item,maker/limited.json" }
	};

	/// <summary>
	/// A value above zero makes GetStartingSphere use it directly and skip the geo-located request.
	/// </summary>
	public static int shortCircuitedStartingSphere = -1;

	public ServerTarget editorServerTarget = ServerTarget.PRODUCTION;

	/// <summary>
	/// Changed only by the BLU_GRAFFITI_SERVER environment variable in Awake; otherwise production
	/// is used.
	/// </summary>
	ServerTarget serverTarget = ServerTarget.PRODUCTION;

	/// <summary>
	/// Used only when the target is CUSTOMBELOW. The "local" server type may replace it from
	/// BLU_LOCAL_SERVER.
	/// </summary>
	private string customBaseURL = "http://local.ocean-app.example";
	private string customBaseAssetsURL = "http://local.ocean-app.example/localfiles/public/";

	public string editorCustomBaseURL = "http://local.ocean-app.example";
	public string editorCustomBaseAssetsURL = "http://local.ocean-app.example/localfiles/public/";
	
	/// <summary>
	/// Lower bound sent as createdSince when polling owned variants. Resetting it to this early
	/// fixed value makes the next poll fetch the whole owned list, and each successful poll moves
	/// it up to the current server time.
	/// </summary>
	private DateTime lastOwnedTime = System.DateTime.Parse("2010-1-1");
	
	/// <summary>
	/// A value of -1 means no starting sphere is known yet, which CheckForBasicDataComplete
	/// resolves from owned spheres.
	/// </summary>
	private int startingSphereId = -1;
	
	/// <summary>
	/// Seconds between heartbeat metric reports.
	/// </summary>
	private float heartbeatTime = 60f;

	//	live game manager
	private bool getRoamerStatusActive = false;
	private bool heartbeatActive = false;
	public float pollTime = 2f;

	/// <summary>
	/// Per-frame counters: after startup, Update zeroes both on every frame.
	/// </summary>
	int netCallMade = 0;
	int netCallFinished = 0;
	
	/// <summary>
	/// The ping flags gate Update: nothing past the ping runs until initialPingComplete is set by
	/// its callback.
	/// </summary>
	bool initialPingRequested = false;
	bool initialPingComplete = false;
	bool versionCheckRequested = false;
	/// <summary>
	/// One of the five conditions for basic data completion. It is set by the version check result
	/// or by skipping the check.
	/// </summary>
	bool versionCheckSucceeded = false;

	/// <summary>
	/// Ensures GetMyUserData runs once, whether it is reached through the version check event or
	/// through the skipped-check path.
	/// </summary>
	bool userDataRequested = false;

	/// <summary>
	/// These four flags are cleared by InitForNewUser and set by their fetch callbacks.
	/// </summary>
	bool allSpheresLoaded = false;
	bool allSetsLoaded = false;
	bool sphereOwnershipDataLoaded = false;
	bool queriedStartingSphere = false;
	private bool basicDataInitialized = false;

	/// <summary>
	/// Set by the CookieJar change event and flushed to PlayerPrefs in the next Update, so many
	/// changes within one frame cause only one save.
	/// </summary>
	bool cookiesAreDirty = false;
	/// <summary>
	/// Gates the heartbeat loop, which ends at its next wake once this is false.
	/// </summary>
	bool pollOn = false;

	public ArrayList externalCalls = new ArrayList();
	
	//	GIFTING
	private bool giftCheckOn = false;
	/// <summary>
	/// Seconds the gift poll waits before each request.
	/// </summary>
	private float giftCheckTime = 20;

	/// <summary>
	/// Default for the version check. BLU_UPGRADE_CHECK can override it in GetMyVersionCheck.
	/// </summary>
	public static bool doVersionCheck = true;
	public bool editorDoVersionCheck;

	//	VISITING TABLE
	bool requestVisitorActive = false;

	/// <summary>
	/// Last credit count pushed through UpdateCreditsDisplay.
	/// </summary>
	public int userCredits = 0;

	public DateTime currentTime;

	/// <summary>
	/// Becomes true only inside CheckForBasicDataComplete once every startup flag is set. The
	/// setter lets other code clear it.
	/// </summary>
	public bool BasicDataInitialized
	{
		get
		{
			return basicDataInitialized;
		}
		set
		{
			basicDataInitialized = value;
		}
	}

	/// <summary>
	/// Null until the first Awake has run.
	/// </summary>
	public static NetworkManager Singleton {
		get {
			return singleton;
		}
	}
	
	/// <summary>
	/// Seconds since the DateTime zero point (year 1, UTC) as reported by the last status ping, and
	/// the realtimeSinceStartup value it corresponds to.
	/// </summary>
	static double lastKnownServerTime = 0;
	static double lastServerTimeUpdate = 0;
	public static double ServerTime {
		get {
			// Extrapolates with the local clock. Example: if the ping stored T at realtime 100,
			// then at realtime 130 this returns T + 30.
			return lastKnownServerTime + (Time.realtimeSinceStartup - lastServerTimeUpdate);
		}
	}

	public static DateTime ServerTimeAsDateTime {
		get {
			// DateTime ticks are 100 ns, so seconds times 1e7 gives ticks. Example: 2.5 s becomes
			// 25,000,000 ticks, which matches the zero point used when the ping stores the time.
			return new DateTime((long)(ServerTime * 1e7), DateTimeKind.Utc);
		}
	}
	
	public static string GetServerTimeString(DateTime dateTime)
	{
		// The format writes a literal Z and does not convert the value, so callers must pass a UTC
		// DateTime. It is the same pattern the status ping parses.
		return dateTime.ToString("yyyy-MM-dd\\THH:mm:ss.fff\\Z");
	}
		
	/// <summary>
	/// Looks the key up in the given per-object table if one is supplied, otherwise in newApi, and
	/// prefixes the API base. Example: GetAPIURL("user") gives the base plus "/api/1.0/User" unless
	/// the server replaced that key. Values in per-object tables must therefore be relative paths.
	/// </summary>
	public static string GetAPIURL(string apiURL, Hashtable urls = null)
	{
		if (newApi == null) { return null; }
		return NetworkManager.newApiBaseURL + ((urls != null) ? (string)urls[apiURL] : (string)NetworkManager.newApi[apiURL]);
	}
	
	/// <summary>
	/// Gated on newApi like GetAPIURL, so it returns null before the status ping even though the
	/// asset base is already set.
	/// </summary>
	public static string GetAssetURL(string apiURL)
	{
		if (newApi == null) { return null; }
		return NetworkManager.newApiBaseAssetURL + apiURL;
	}

    /// <summary>
    /// Invoked once the basic startup data is complete, before the starting sphere is chosen.
    /// </summary>
    public GenericDelegate LoadedSphereData;
    /// <summary>
    /// Invoked right after newApi is built from the status ping.
    /// </summary>
    public static GenericDelegate LoadedAPI;

	/// <summary>
	/// Bookkeeping for the per-frame counters. It pairs with FinishNetCall.
	/// </summary>
	public void StartNetCall()
	{
		netCallMade++;
	}
	
	public void FinishNetCall()
	{
		netCallFinished++;
	}
	
	public void ResetLastOwnedTime(){
		lastOwnedTime = System.DateTime.Parse("2010-1-1");
	}
	
	/// <summary>
	/// Shared by every instance and by the static methods.
	/// </summary>
	static Log log = Log.GetLog(typeof(NetworkManager).FullName);
	
	/// <summary>
	/// The steps run in order: the environment picks the target, the target picks the base URLs,
	/// explicit overrides replace those, and only then are the derived URLs built. Reordering the
	/// steps would build URLs from stale bases.
	/// </summary>
	void Awake()
	{
		log.Trace("awakening");

		NetworkManager.singleton = this;
		
		getRoamerStatusActive = false;
		heartbeatActive = false;
		
		ResetLastOwnedTime();

		string serverLocation = System.Environment.GetEnvironmentVariable("BLU_GRAFFITI_SERVER");
		if (serverLocation != null) {
			log.Debug("server_type from environment :: " + serverLocation);

			// The match ignores case. An unknown value leaves serverTarget at its default.
			switch (serverLocation.ToLower()) {
			case "local":
				serverTarget = ServerTarget.CUSTOMBELOW;
				// The asset URL is derived from the possibly replaced custom base, so both follow
				// BLU_LOCAL_SERVER.
				customBaseURL = System.Environment.GetEnvironmentVariable("BLU_LOCAL_SERVER") ?? customBaseURL;
				customBaseAssetsURL = customBaseURL + "/localfiles/public/";
				break;
			case "dev":
				serverTarget = ServerTarget.DEV;
				break;
			case "qa":
				serverTarget = ServerTarget.QA;
				break;
			case "stage":
				serverTarget = ServerTarget.STAGE;
				break;
			case "production":
				serverTarget = ServerTarget.PRODUCTION;
				break;
			default:
				log.Warning("Ignoring unknown server type "+serverLocation);
				break;
			}
		}

		string apiBaseURL;
		string apiBaseAssetURL;
		switch (serverTarget) {
		case ServerTarget.CUSTOMBELOW:
			apiBaseURL = customBaseURL;
			apiBaseAssetURL = customBaseAssetsURL;
			break;
		case ServerTarget.SANDBOX:
			apiBaseURL = "http://sandbox.ocean-app.example";
			apiBaseAssetURL = apiBaseURL+"/localfiles/public/";
			break;
		case ServerTarget.DEV:
			apiBaseURL = "http://dev.ocean-app.example";
			apiBaseAssetURL = "http://dev.assets.ocean-app.example/public/";
			break;
		case ServerTarget.QA:
			apiBaseURL = "http://qa.ocean-app.example";
			apiBaseAssetURL = "http://qa.assets.ocean-app.example/public/";
			break;
		case ServerTarget.STAGE:
			apiBaseURL = "http://stage.ocean-app.example";
			apiBaseAssetURL = "http://stage.assets.ocean-app.example/public/";
			break;
		case ServerTarget.PRODUCTION:
			apiBaseURL = "http://ocean-app.example";
			apiBaseAssetURL = "http://assets.ocean-app.example/public/";
			break;
		default:
			// Reached only for a ServerTarget value that none of the cases name.
			throw new Exception("Unknown server type: " + serverLocation);
		}

		// These overrides are applied after target selection, so they take precedence over any
		// target, including custom.
		string overrideapiBaseURL = System.Environment.GetEnvironmentVariable("BLU_API_SERVER");
		if (overrideapiBaseURL != null) {
			log.Debug("BLU_API_SERVER override from environment :: " + overrideapiBaseURL);
			apiBaseURL = overrideapiBaseURL;
		}
		string overrideapiBaseAssetURL = System.Environment.GetEnvironmentVariable("BLU_ASSET_SERVER");
		if (overrideapiBaseAssetURL != null) {
			log.Debug("BLU_ASSET_SERVER override from environment :: " + overrideapiBaseAssetURL);
			apiBaseAssetURL = overrideapiBaseAssetURL;
		}
		
		// The static fields feed GetAPIURL and GetAssetURL, and the api instance feeds the legacy
		// endpoints. Both are given the same bases here.
		newApiBaseURL = apiBaseURL;
		newApiBaseAssetURL = apiBaseAssetURL;
		newApiImageAssetsURL = newApiBaseURL + "/unity/img/";
		newApiAudioBundleURL = newApiBaseURL + "/unity/audio/";

		api.baseURL = apiBaseURL;
		api.baseAssetURL = apiBaseAssetURL;

		api.imageAssetsURL = api.baseURL + "/unity/img/";
		api.audioBundleURL = api.baseURL + "/unity/audio/";

		// These absolute URLs are built once. Changing the base later would not update them.
		api.allVariantsForItem = api.baseURL + legacyApi["allVariantsForItem"];
		api.singleVariant =  api.baseURL + legacyApi["singleVariant"];
		api.multipleVariants = api.baseURL + legacyApi["multipleVariants"];
		api.collectionSet = api.baseURL + legacyApi["collectionSet"];
		api.allSets = api.baseURL + legacyApi["allSets"];
		api.completeMissions = api.baseURL + legacyApi["completeMissions"];
		api.unstartedMissions = api.baseURL + legacyApi["unstartedMissions"];
		api.track = api.baseURL + legacyApi["track"];
		api.limitedEdition = api.baseURL + legacyApi["limitedEdition"];
		
		// The analytics tracking code per target. SANDBOX has no case, so the code stays null for
		// it.
		string GoogleAnalyticsTrackingCode = null;
		switch (serverTarget) {
		case ServerTarget.CUSTOMBELOW:
			GoogleAnalyticsTrackingCode = "UA-XXXXXXXX-5";
			break;
		case ServerTarget.DEV:
			GoogleAnalyticsTrackingCode = "UA-XXXXXXXX-4";
			break;
		case ServerTarget.QA:
			GoogleAnalyticsTrackingCode = "UA-XXXXXXXX-6";
			break;
		case ServerTarget.STAGE:
			GoogleAnalyticsTrackingCode = "UA-XXXXXXXX-3";
			break;
		case ServerTarget.PRODUCTION:
			GoogleAnalyticsTrackingCode = "UA-XXXXXXXX-2";
			break;
		}
		String domain = newApiBaseURL.Substring(7); // cut 'http://'
		GoogleAnalytics.Init(GoogleAnalyticsTrackingCode, domain);
	}
	
	/// <summary>
	/// Returns true when the call failed so callers can abandon their callback. A null error means
	/// success. A required failure also ends the app through FatalQuit.
	/// </summary>
	public bool NetworkError(string error, string url, bool required = false)
	{
		if (error != null) {
			if (required) {
				log.Error(url + " (FAILED, REQUIRED): " + error);
				GameStateManager.FatalQuit("A required network call has failed.  Sorry, please restart the app.  If this problem persists, please email support@ocean-app.example.");
			} else {
				log.Warning(url + " (FAILED, OPTIONAL): " + error);
			}
			return true;
		}
		return false;
	}
	public bool NetworkError(Response response, bool required)
	{
		// Statuses 200 through 399 count as success. Example: 302 passes, while 404 is reported as
		// "404: " followed by the body text.
		if (response.status >= 200 && response.status < 400) { return false; }
		return NetworkError(response.status + ": " + response.Text, response.request.uri.ToString(), required);
	}
	/// <summary>
	/// A transport exception is checked first. A finished response is judged by its status, and a
	/// request still in flight or without a response is not treated as an error.
	/// </summary>
	public bool NetworkError(Request request, bool required = false)
	{
		if (request.exception != null) {
			return NetworkError(request.exception.ToString(), request.uri.ToString(), required);
		} else if (request.state == RequestState.Done && request.response != null) {
		   return NetworkError(request.response, required);
		} else {
			return false;
		}
	}
	public bool NetworkError(Exception error, string url, bool required)
	{
		if (error != null) {
			return NetworkError(error.ToString(), url, required);
		}
		return false;
	}
	
	/// <summary>
	/// Runs before the first Update, so cookies are restored before the status ping or any other
	/// request is sent.
	/// </summary>
	void Start()
	{
		log.Trace("starting");

		string cookies = PlayerPrefs.GetString("Cookies");
		DebugDisplay.AddDebugText("Loading cookie data");
		CookieJar.Instance.Deserialize(cookies, true);
		CookieJar.Instance.ContentsChanged += CookiesChanged;
		log.Info("Cookies loaded successfully");

		UpdateManager.Singleton.VersionCheckResultChanged += VersionCheckResultChanged;

		UserManager.Singleton.LoggedInWithinClient += LoggedIn;

		//	Non user singletons
		ScoreDataManager.StartUp();
		ClientSettingsDataManager.StartUp();
		
		LogIpAddress();

		InitForNewUser();
	}
	
	/// <summary>
	/// Clears the four fetch flags and subscribes for the ownership event. The handler unsubscribes
	/// itself, so each init handles one notification. versionCheckSucceeded is deliberately left
	/// alone so a re-login does not need a second version check.
	/// </summary>
	void InitForNewUser()
	{
		allSpheresLoaded = false;
		allSetsLoaded = false;
		sphereOwnershipDataLoaded = false;
		queriedStartingSphere = false;

		UserManager.Singleton.SphereOwnershipDataLoaded += GotSphereOwnershipData;
	}
	
	/// <summary>
	/// Every completion callback calls this. It returns early until all five flags are set, and
	/// only then publishes LoadedSphereData and chooses the starting sphere.
	/// </summary>
	public void CheckForBasicDataComplete()
	{
		log.Trace("Loaded: [spheres: " + (allSpheresLoaded ? "yes" : "no") + "] " +
		                                			   "[sets: " + (allSetsLoaded ? "yes" : "no") + "] " +
		                                			   "[owned spheres: " + (sphereOwnershipDataLoaded ? "yes" : "no") + "] " +
		                                			   "[starting sphere: " + (queriedStartingSphere ? "yes" : "no") + "] " +
		                                			   "[version check: " + (versionCheckSucceeded ? "yes" : "no") + "] ");
		if (!allSpheresLoaded || !allSetsLoaded || !sphereOwnershipDataLoaded || !queriedStartingSphere || !versionCheckSucceeded) {
			return;
		}
		
		log.Trace("BASIC DATA COMPLETE, DIVING IN");
		basicDataInitialized = true;
		
		if (LoadedSphereData != null) {
			LoadedSphereData();
		}
		
		// Without a geo-located or hardwired sphere, it tries GetFirstOwned(false) and then
		// GetFirstOwned(true).
		if (startingSphereId == -1) {
			startingSphereId = SphereDataManager.GetFirstOwned(false);
			if (startingSphereId == -1) {
				startingSphereId = SphereDataManager.GetFirstOwned(true);
			}
		}
		
		// With no sphere found at all, the app cannot place the user and quits.
		if (startingSphereId == -1) {
			GameStateManager.FatalQuit("Could not find a habitat for you!  Please email support@ocean-app.example so we can help you out.");
			return;
		}

		SphereDataManager.UpdateWithOwnershipData();
		
		// Guests and users who were never guests pass. A former guest who has just signed up skips
		// initial sphere loading here.
		if (UserManager.MyUser.isGuest || !UserManager.MyUser.wasGuest) {
			//	if a facebook connect to eml moment is happening, then just skip it
			//	because the show terminal is going to fire after
			if (!GUIStateManager.facebookConnectToEmailAttempt) {
				GUIStateManager.CloseWebkitView();
				SphereManager.startLoadingSphereID = startingSphereId;
				SphereDataManager.startingSphereID = startingSphereId;
		
				DynamicCritterManager.InitCurrentSphere (startingSphereId);
				GUITravelWidget.InitializeTravelButtonData();
			}
		}

		//	FACEBOOK CONNECT
		if (GUIStateManager.facebookConnectToEmailAttempt) {
			GUIStateManager.facebookConnectToEmailAttempt = false;
		}
	}
	
	public void SetFacebookUsername(string user_name)
	{
		// A null name is ignored and leaves the nickname unchanged.
		if (user_name != null) {
			UserManager.MyUser.nickname = user_name;
			DebugDisplay.AddDebugText("NETWORK MANAGER - WE ARE IN FACEBOOK MODE!!!");
			
			if (GUIGraffitiManager.IsUserConnectingToFBViaPrompt()) {
				DebugDisplay.AddDebugText("USER IS CONNECTED TO FACEBOOK VIA PROMPT");
				GUIGraffitiManager.StartCreatingSharePromptBasedOnConnectPromptType();
			}
		}
	}
	
	public void ClickedOnItem (int itemID) // From Unity JS Bridge
	{
		DebugDisplay.AddDebugText("MAIN MENU CLICKED ON ITEM " + itemID);
		CameraManager.AutoSwitchToFollowItem(itemID);
	}
	
	public void ClickedOnVariant (int variantID) // From Unity JS Bridge
	{
		DebugDisplay.AddDebugText("MAIN MENU CLICKED ON VARIANT " + variantID);
		CameraManager.AutoSwitchToFollowVariant(variantID);
	}
	/// <summary>
	/// None or Optional counts as success. A null result or any other update type blocks basic data
	/// completion, but user data is still requested once either way.
	/// </summary>
	public void VersionCheckResultChanged(VersionCheckResult result)
	{
		log.Trace("VersionCheckResultChanged");
		if (result != null && (result.updateType == UpdateType.None || result.updateType == UpdateType.Optional)) {
			versionCheckSucceeded = true;
		} else {
			versionCheckSucceeded = false;
			log.Warning("Dive in now halts because version check failed.");
		}
		
		if (!userDataRequested) {
			userDataRequested = true;
			GetMyUserData();
		}

	}

	/// <summary>
	/// Re-arms the startup flags and forces a full owned-variant refresh. It then starts the
	/// starting-sphere, sphere and set fetches together; they may finish in any order because each
	/// one only sets its flag and rechecks completion.
	/// </summary>
	public void LoggedIn()
	{
		InitForNewUser();
		DatabaseManager.InitForNewUser();

		ResetLastOwnedTime();
		SimInstance.Instance.ForceAllLocallyOwnedCrittersToLeave();

		GUITravelWidget.DrawTravelLoadingIcon();
		GetStartingSphere();
		GetAllSphereData();
		GetAllSetsData();
		MessageManager.LoadMessages();
	}

	/// <summary>
	/// Unsubscribes itself so a later ownership event cannot re-mark the flag until InitForNewUser
	/// subscribes again.
	/// </summary>
	public void GotSphereOwnershipData()
	{
		sphereOwnershipDataLoaded = true;
		UserManager.Singleton.SphereOwnershipDataLoaded -= GotSphereOwnershipData;
		CheckForBasicDataComplete();
	}
	
	/// <summary>
	/// BLU_UPGRADE_CHECK overrides the static default, and BLU_VERSION_GROUP selects the group,
	/// defaulting to "public". The result arrives through the VersionCheckResultChanged event
	/// subscribed in Start.
	/// </summary>
	public void GetMyVersionCheck()
	{
		bool check_version_at_all = doVersionCheck;
		check_version_at_all = StartupObject.SetBooleanFromEnvironment("BLU_UPGRADE_CHECK","Check for upgrades",check_version_at_all);
		if (check_version_at_all) {
			log.Trace("Running version check");
			string group = System.Environment.GetEnvironmentVariable("BLU_VERSION_GROUP");
			if (group == null) {
				group = "public";
			}
			CalraTia.UpdateManager.Singleton.VersionCheck(group, ElneDex.VersionInfo.Version, ElneDex.VersionInfo.GetBuildID());
		} else {
			log.Trace("Skipping version check");
			// With no check, the version gate counts as passed, and user data must be requested
			// here because no result event will come.
			versionCheckSucceeded = true;
			if (!userDataRequested) {
				userDataRequested = true;
				GetMyUserData();
			}
		}
	}

	public void GetMyUserData()
	{
		string loginEmail = System.Environment.GetEnvironmentVariable("BLU_FORCE_LOGIN_EMAIL");
		string loginPassword = System.Environment.GetEnvironmentVariable("BLU_FORCE_LOGIN_PASSWORD");
		// Both variables must be set for the forced login. If the forced login fails, the normal
		// user data path runs instead.
		if (loginEmail != null && loginPassword != null) {
			log.Info("Overriding login, using: " + loginEmail);
			UserManager.Singleton.Login(loginEmail, loginPassword, delegate(bool success) {
				if (success) {
					log.Info("login succeeded as: " + loginEmail);
				} else {
					log.Info("login failed with: " + loginEmail + ", falling back to normal login");
					UserManager.Singleton.GetUserData();
				}
			});
		} else {
			UserManager.Singleton.GetUserData();
		}
	}
	
	/// <summary>
	/// func is always called: with null data on failure, or with parsed UserData on success. The
	/// URL depends on newApi, so this needs the status ping to have completed.
	/// </summary>
	public void GetSingleUserData(int user_id, SingleUserReceivedFunc func)
	{
		string url = GetAPIURL("user") + "/" + user_id;
		Request user_data_request = new Request("get", url);
		user_data_request.Send(delegate(Request request) {
			if (NetworkError(user_data_request, false)) {
				log.Error("Error getting a user's data from url: " + url);
				func(user_id, null);
				return;
			}
			
			UserData ud = new UserData();
			UserManager.ParseUserData(ud, new JSONObject(request.response.Text), false);
			func(user_id, ud);
		});
	}
	
	/// <summary>
	/// The two user parameters are ignored, so this fits a handler that receives the old and new
	/// user.
	/// </summary>
	public void LoadMyUserTagData(UserData oldUser, UserData user)
	{
		_LoadMyUserTagData(UserManager.Singleton.LoadTagData);
	}
	
	public void _LoadMyUserTagData(JSONReceivedFunc func)
	{
		// The passportEvents path comes from the current user's own URL table. The Native suffix
		// selects the tag history, and LoadMyUserSocialTagData uses Owned for the social one. On
		// failure func is not called.
		string url = GetAPIURL("passportEvents", UserManager.MyUser.urls) + "/Native";
		
		PelranoLog.Ben("NetworkManager - LoadMyUserTagData URL = "+url);
			
		Request tag_request = new Request("get", url);
		tag_request.Send(delegate(Request request) {
			if (NetworkError(tag_request, false)) {
				log.Error("Error getting a user's tag history from url: " + url);
				return;
			}
			
			func(new JSONObject(request.response.Text));
		});
	}
	
	public void LoadMyUserSocialTagData(UserData oldUser, UserData user)
	{
		_LoadMyUserSocialTagData(UserManager.Singleton.LoadSocialTagData);
	}
	
	public void _LoadMyUserSocialTagData(JSONReceivedFunc func)
	{
		string url = GetAPIURL("passportEvents", UserManager.MyUser.urls) + "/Owned";
		
		PelranoLog.Ben("NetworkManager - LoadMyUserSocialTagData URL = "+url);
			
		Request tag_request = new Request("get", url);
		tag_request.Send(delegate(Request request) {
			if (NetworkError(tag_request, false)) {
				log.Error("Error getting a user's social tag history from url: " + url);
				return;
			}
			
			func(new JSONObject(request.response.Text));
		});
	}
	
	/// <summary>
	/// A self-rescheduling poll. While unauthenticated it retries in 10 s, and each response
	/// schedules the next poll in 30 s before anything else, so the poll continues after failures.
	/// Each extra call starts another independent chain.
	/// </summary>
	public static void GetOwnedVariants()
	{
		if (!UserManager.Singleton.authenticated) {
			TimingManager.setTimeout(10f, GetOwnedVariants);
			return;
		}
		// An incremental fetch: only variants created since lastOwnedTime, up to 1000 of them.
		string url = GetAPIURL("ownedVariants", UserManager.MyUser.urls) + "?limit=1000" + "&createdSince=" + singleton.lastOwnedTime.ToString("yyyy-MM-dd HH:mm:ss");
		
		Request get_owned_request = new Request("get", url);
		get_owned_request.Send(delegate(Request request) {
			TimingManager.setTimeout(30f, GetOwnedVariants);
			// A failure is fatal only until the owned items have been initialized once. Later
			// failures are only logged.
			if (singleton.NetworkError(get_owned_request, !DatabaseManager.ownedItemsInited)) {
				log.Error("Error getting owned variants");
				return;
			}			
			ArrayList items = request.response.Array;
			if (items == null) {
				log.Error("Got no owned list.");
				return;
			}
			// A full page of 1000 means some owned variants may not have been returned.
			if (request.response.Array.Count >= 1000) {
				log.Error("Error retrieving all fish.");
			}
			// Server time, not local time, so the next createdSince matches the server clock.
			singleton.lastOwnedTime = ServerTimeAsDateTime;
			DatabaseManager.UpdateOwnedItems(items);
		});
	}
	
	/// <summary>
	/// The user table must contain "urls" with an ownedVariants path and an integer "userid". Until
	/// login it retries every second.
	/// </summary>
	public static void GetOwnedVariantsForUser(Hashtable user)
	{
		if (!UserManager.Singleton.authenticated) {
			TimingManager.setTimeout(1f, delegate { GetOwnedVariantsForUser(user); });
			return;
		}
		string url = GetAPIURL("ownedVariants", (Hashtable)user["urls"]);
		
		Request get_owned_request = new Request("get", url);
		get_owned_request.Send(delegate(Request request) {
			if (singleton.NetworkError(request, false)) {
				log.Error("Error getting owned variants");
				return;
			}
			DatabaseManager.UpdateOwnedItems(request.response.Array);
			GUIStateManager.TravelToUserSphere((int)user["userid"]);
		});
	}
	
	/// <summary>
	/// Builds the URL from the legacy base rather than newApi, and waits frame by frame both for
	/// authentication and for the request.
	/// </summary>
	IEnumerator _GetOwnedVariantsForUserId(int user_id)
	{
		string base_url = api.baseURL + "/api/1.0/User/" + user_id + "/Owned/Variants";
		while (!UserManager.Singleton.authenticated) { yield return null; }

		Request get_owned_request = new Request("get", base_url);
		get_owned_request.Send();
		while (!get_owned_request.isDone) { yield return null; }

		if (NetworkError(get_owned_request, false)) {
			log.Error("Error getting owned variants from url: " + base_url);
			yield break;
		}
		
		PelranoLog.Ben("GET OWNED VARIANTS FOR USER!");
		
		DatabaseManager.UpdateOwnedItems(get_owned_request.response.Array);
		GUIStateManager.TravelToUserSphere(user_id);
	}
	
	public void GetOwnedVariantsForUserId(int user_id)
	{
		StartCoroutine(_GetOwnedVariantsForUserId(user_id));
	}
	
	/// <summary>
	/// WaldoManager.leItemsReceived is set only on success, so a failed request leaves it
	/// unchanged.
	/// </summary>
	IEnumerator _GetLimitedEditionItems()
	{
		WWW le_items_request = new WWW(api.limitedEdition);
		yield return le_items_request;
		if (NetworkError(le_items_request.error, api.limitedEdition, false)) {
			yield break;
		}
		DebugDisplay.AddDebugText("le :: " + le_items_request.text);
		DatabaseManager.UpdateItemDataWithVariants(le_items_request.text);
		WaldoManager.leItemsReceived = true;
	}
	
	public void GetLimitedEditionItems()
	{
		StartCoroutine(_GetLimitedEditionItems());
	}
	
	public void GetSingleVariant(int variant_id, SingleVariantReceivedFunc func)
	{
		// Example: variant 42 gives the singleVariant prefix followed by "42.json". On failure
		// func is not called.
		string url = api.singleVariant + variant_id + ".json";
		
		Request single_variant_request = new Request("get", url);
		single_variant_request.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				return;
			}
			func(variant_id, request.response.Text);
		});
	}

	/// <summary>
	/// func is called only when the request succeeds.
	/// </summary>
	IEnumerator _GetAllVariantsForItem(int item_id, ItemVariantsReceivedFunc func)
	{
		string url = api.allVariantsForItem + item_id + ".json";
		WWW allVariantsRequest = new WWW(url);
		yield return allVariantsRequest;
		netCallFinished++;
		if (NetworkError(allVariantsRequest.error, url, false)) {
			yield break;
		}

		func(item_id, allVariantsRequest.text);
	}
	
	public void GetAllVariantsForItem(int item_id, ItemVariantsReceivedFunc func)
	{
		StartCoroutine(_GetAllVariantsForItem(item_id, func));
	}
	
	IEnumerator _GetMultipleVariants(List<int> variant_ids, VariantsReceivedFunc func)
	{
		bool done = false;
		var url = api.multipleVariants;
		// Joins the ids with commas. Example: [3, 7, 9] gives "3,7,9", so the URL ends in
		// "by=ids/…/3,7,9.json".
		for (int i = 0; i < variant_ids.Count; i++) {
			int variant_id = variant_ids[i];
			if (i == 0) {
				url += variant_id;
			} else {
				url += "," + variant_id;
			}
		}
		url += ".json";
		// Failures retry immediately. attempts reaches 4 on the fourth failure, which ends the
		// loop, so there are at most four requests and func is never called if all of them fail.
		int attempts = 0;
		while (!done) {
			Request multiple_variants_request = new Request("get", url);
			multiple_variants_request.Send();
			while (!multiple_variants_request.isDone) { yield return null; }
			if (NetworkError(multiple_variants_request, false)) {
				attempts++;
				if (attempts > 3) {
					done = true;
				}
			} else {
				done = true;
				func(multiple_variants_request.response.Text);
			}
		}
	}
	
	public void GetMultipleVariants(List<int> variant_ids, VariantsReceivedFunc func)
	{
		StartCoroutine(_GetMultipleVariants(variant_ids, func));
	}
	IEnumerator _GetCollectionSet(int collection_set)
	{
		string url = api.collectionSet + collection_set + ".json";
		
		WWW collectionSetRequest = new WWW(url);
		yield return collectionSetRequest;
		if (NetworkError(collectionSetRequest.error, url, false)) {
			yield break;
		}

		DatabaseManager.UpdateCollectionSet(collection_set, new JSONObject(collectionSetRequest.text));
	}
	
	public void GetCollectionSet(int collection_set)
	{
		StartCoroutine(_GetCollectionSet(collection_set));
	}
	
	IEnumerator _FoundWaldo(int variant_id)
	{
		// A WWW built with a form sends a POST, even though this form is empty.
		var url = api.baseURL + "/api/game/found/" + variant_id + ".json";
		WWWForm form = new WWWForm();
		WWW foundWaldoRequest = new WWW(url, form);
		yield return foundWaldoRequest;
		if (NetworkError(foundWaldoRequest.error, url, false)) {
			yield break;
		}
	}
	
	public void FoundWaldo(int variant_id)
	{
		// The local collected list is updated before the request, so it stays changed even if the
		// POST fails.
		DatabaseManager.AddVariantToCollectedList(variant_id);
		StartCoroutine(_FoundWaldo(variant_id));
	}
	
	#region ownership functions
	
	IEnumerator _OwnThisCritter(int variant_id)
	{
		// Marks the purchase locally first. A failed POST is only logged and the local change is
		// kept.
		DatabaseManager.SingleVariantPurchased(variant_id);
	
		var url = api.baseURL + "/api/itemvariants/addowned/" + variant_id + "/foruser/" + UserManager.MyUser.userID + ".json";
		
		WWWForm form = new WWWForm();
		form.AddField("mode","graffiti");
		
		netCallMade++;
		WWW own_this_critter_request = new WWW(url,form);
		
		yield return own_this_critter_request;
		
		netCallFinished++;
		
		if (NetworkError(own_this_critter_request.error, url, false)) {
			yield break;
		}
	}

	public void OwnThisCritter(int variant_id)
	{
		StartCoroutine(_OwnThisCritter(variant_id));
	}
	#endregion
	
	public void PurchaseComplete(int variant_id, int count)
	{
		DebugDisplay.AddDebugText("PURCHASE COMPLETE!!!!" + variant_id + " " + count); 
		DebugDisplay.AddDebugText("User purchased " + variant_id);

		GUIGraffitiManager.ExternalFadeEntireGUIOut();
		// Records one purchase per unit. A count of zero or less records nothing.
		for (var i = 0; i < count; i++) {
			DatabaseManager.SingleVariantPurchased(variant_id);
		}
		PanelManager.HidePanels();
	}

	public void TravelToSphere(int sphereID)
	{
		GUIStateManager.TravelToSphere(sphereID);	
	}
	
	#region tag functions
	public void UserTaggedVariant(int var_id)
	{
		var url = GetAPIURL("user", UserManager.MyUser.urls) + "/Variant/" + var_id + "/PassportEvent";

		PelranoLog.Ben("NETWORK MANAGER - USER TAGGED VARIANT! - URL = " + url);
		
		WWWForm form = new WWWForm();
		// A POST with an empty form. The response text is only shown in the debug display.
		Request tag_request = new Request("post", url, form);
		tag_request.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				log.Error("Error attempting to tag variant.");
				return;
			}
			DebugDisplay.AddDebugText("tag variant network response return : "+request.response.Text);
		});
	}
	#endregion

	public void NameCritter(Hashtable ownedVariant, string name)
	{
		Hashtable data = new Hashtable();
		data.Add("name", name);
		
		// Sends a PUT with the new name to the owned variant's own "self" URL. The outcome is
		// ignored beyond error logging.
		Request name_request = new Request("put", GetAPIURL("self", (Hashtable)ownedVariant["urls"]), data);
		name_request.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				return;
			}

		});
	}

	#region camera control clicks
	
	public void MainMenuClose(int not_used)
	{
	}
	
	public void FullScreenClicked(int not_used)
	{
		CameraManager.ToggleFullScreen(true);
	}
	
	
	public void AutoCameraClicked(int not_used)
	{
	}

	
	#endregion
	public void UpdateCreditsDisplay(int new_credits)
	{
		DebugDisplay.AddDebugText("Updating Credits :: " + new_credits);
		userCredits = new_credits;
	}
	/// <summary>
	/// Only one visitor request runs at a time. The flag is cleared on every exit path after it is
	/// set, so the next request can start.
	/// </summary>
	public void RequestVisitor(int sphere_id, bool guest)
	{
		if (requestVisitorActive || !UserManager.Singleton.authenticated) {
			return;
		}
		requestVisitorActive = true;
		
		string url = GetAPIURL("getRoamers") + "?";
		bool hasQuery = false;
		// A sphere id of zero or below ends the call here, so hasQuery is always true by the time
		// the offset is added.
		if (sphere_id > 0) {
			url += "nativesphereid=" + sphere_id;
			hasQuery = true;
		}
		else {
			requestVisitorActive = false;
			return;
		}
		if (guest) {
			// The upper bound is exclusive for ints, so the offset is 0 to 999. Example: sphere 12
			// as a guest gives "?nativesphereid=12&offset=537".
			int offset = UnityEngine.Random.Range(0, 1000);
			url += (hasQuery ? "&" : string.Empty) + "offset=" + offset;
		}
		
		Request visitor_request = new Request("GET", url);
		visitor_request.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				log.Error("Error getting a visitor.");
				requestVisitorActive = false;
				return;
			}
			WaldoManager.VisitorReceived(sphere_id, request.response.Text);
			requestVisitorActive = false;
		});
	}
	
	IEnumerator _UpdateRoamerStatus()
	{
		yield break;
	}
	
	public void StartRoamerStatus()
	{
		if (!getRoamerStatusActive) {
			StartCoroutine(_UpdateRoamerStatus());
		}
	}
	
	/// <summary>
	/// The coroutine ends at once. The request callback runs later, on its own.
	/// </summary>
	IEnumerator _PostClickOnOwnedVariant(int owned_user_id, int owned_variant_id)
	{
		var passport_click_url = "/api/1.0/User/" + owned_user_id + "/Owned/Variant/" + owned_variant_id + "/PassportEvent";
		
		PelranoLog.Ben("POST CLICKED ON OWNED VARIANT = " + passport_click_url);
		
		Request clickRequest = new Request("post", Singleton.api.baseURL + passport_click_url);
		clickRequest.Send(delegate(Request request) {
			if (Singleton.NetworkError(request, false)) { return; }
		});
		yield break;
	}
	
	public void PostClickOnOwnedVariant(int owned_user_id, int owned_variant_id)
	{
		StartCoroutine(_PostClickOnOwnedVariant(owned_user_id, owned_variant_id));
	}

	/// <summary>
	/// Downloads sphere grounds one at a time. It waits while a sphere is loading or the simulation
	/// has run under 5, picks the first sphere with no main asset, then checks each second until
	/// that asset appears. It finishes when no sphere lacks one. An id of 0 doubles as "nothing in
	/// progress", so sphere ids are taken to be nonzero.
	/// </summary>
	IEnumerator _CacheAllSpheres()
	{
		bool all_cached = false;
		int id_being_cached = 0;
		
		while (!all_cached) {
			if (SphereManager.IsLoadingSphere() ||
				   SimInstance.Instance.realTimeRunningSimInSphere < 5)
			{
				yield return new WaitForSeconds(1f);
			}
			if (id_being_cached == 0) {
				foreach (SphereData sphere_data in SphereDataManager.sphereData) {
					if (id_being_cached == 0 && sphere_data.mainAsset == null) {
						id_being_cached = sphere_data.sphereID;
					}
				}
				if (id_being_cached == 0) {
					all_cached = true;
				} else {
					SphereManager.DownloadGround(id_being_cached);
				}
			} else {
				if (SphereDataManager.GetMainAsset(id_being_cached) != null) {
					id_being_cached = 0;
				}
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	#region Get Basic Data

	/// <summary>
	/// Required: a failed request ends the app, and a body that is not an array is fatal too.
	/// </summary>
	public void GetAllSphereData()
	{
		log.Trace("Getting all sphere data...");
		Request allSpheresRequest = new Request("get", GetAPIURL("allSpheres"));
		allSpheresRequest.Send(delegate(Request request) {
			if (NetworkError(request, true)) {
				return;
			}
			log.Debug("Got sphere data: " + allSpheresRequest.response.Text);
			var items = request.response.Array;
			if (items == null) {
				GameStateManager.Fatal("Could not parse sphere data!");
				return;
			}
			SphereDataManager.UpdateAllSpheres(request.response.Array);				
			allSpheresLoaded = true;
			CheckForBasicDataComplete();
		});
	}
	
	/// <summary>
	/// A failed geo lookup is optional. The flag is still set so startup continues, and
	/// CheckForBasicDataComplete then falls back to an owned sphere.
	/// </summary>
	public void GetStartingSphere()
	{
		log.Info("Getting the starting sphere..");
		if (shortCircuitedStartingSphere > 0) {
			startingSphereId = shortCircuitedStartingSphere;
			log.Info("Using hardwired starting sphere ("+startingSphereId+").");
		    queriedStartingSphere = true;
		    CheckForBasicDataComplete();
		    return;
		}
		Request startingSphereRequest = new Request("get", GetAPIURL("geoLocatedSphere"));
		startingSphereRequest.Send(delegate(Request request) {
			if (!NetworkError(request, false)) {
				JSONObject loc = new JSONObject(request.response.Text);
			
				startingSphereId = JSONObject.LookupInt(loc, "sphereid");
				log.Info("Got starting sphere("+startingSphereId+").");
				
				// A geo-located sphere the user lacks is added by assigning a new list, so the
				// user's owned-sphere property is set again rather than edited in place.
				if (!UserManager.MyUser.OwnsSphere(startingSphereId)) {
					var ownedSphereIds = new List<int>(UserManager.MyUser.OwnedSphereIds);
					ownedSphereIds.Add(startingSphereId);
					UserManager.MyUser.OwnedSphereIds = ownedSphereIds;
				}
			}
			queriedStartingSphere = true;
			CheckForBasicDataComplete();
		});
	}
	
	/// <summary>
	/// Waits frame by frame for authentication because the URL needs the user id. A failure is
	/// fatal.
	/// </summary>
	IEnumerator _GetAllSetsData()
	{
		while (!UserManager.Singleton.authenticated) { yield return null; }
		
		var url = api.allSets + UserManager.Singleton.myUserData.userID + ".json&num=50";
	
		Request allSetsRequest = new Request("get", url);
		allSetsRequest.Send(delegate(Request request) {
			if (NetworkError(request, true)) {
				return;
			}
			log.Debug("Got sets data : " + request.response.Text);
			DatabaseManager.UpdateMyUnlockedSets ( new JSONObject ( request.response.Text ) );
			allSetsLoaded = true;
			CheckForBasicDataComplete();
		});
	}

	public void GetAllSetsData()
	{
		StartCoroutine(_GetAllSetsData());
	}

	#endregion

	#region New Variant Events
	
	public void ReopenNewVariantEventsAfterDelay(float delay)
	{
		StartCoroutine(_ReopenNewVariantEventsAfterDelay(delay));
	}
	
	IEnumerator _ReopenNewVariantEventsAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Reopens the new-variant event gate after delay seconds. Nothing here cancels the wait.
		EventStreamManager.isNewVariantEventOpen = true;
	}
	
	#endregion

	public void LoadTwoTextureObjects(string texture1, string texture2, TwoTexturesReceivedFunc func)
	{
		StartCoroutine(_LoadTwoTextureObjects(texture1,texture2,func));
	}

	/// <summary>
	/// Fetches the two textures one after the other. A failure on the first skips the second, and
	/// func is called only when both succeed.
	/// </summary>
	IEnumerator _LoadTwoTextureObjects(string texture1, string texture2, TwoTexturesReceivedFunc func)
	{
		DebugDisplay.AddDebugText("NETWORK MANAGER - _LoadTwoTextureObjects");

		var textureFilePath1 = api.imageAssetsURL + texture1;
		
		netCallMade++;
		WWW imageBundleRequest = new WWW(textureFilePath1);
		yield return imageBundleRequest;
		netCallFinished++;

		if (NetworkError(imageBundleRequest.error, textureFilePath1, false)) {
			log.Trace("NETWORK ERROR - LOAD TWO TEXTURE OBJECTS");
			yield break;
		}
		
		var textureFilePath2 = api.imageAssetsURL + texture2;
		
		netCallMade++;
		WWW imageBundleRequest2 = new WWW(textureFilePath2);
		yield return imageBundleRequest2;
		netCallFinished++;

		if (NetworkError(imageBundleRequest2.error, textureFilePath2, false)) {
			log.Trace("NETWORK ERROR - LOAD TWO TEXTURE OBJECTS");
			yield break;
		}
		func(imageBundleRequest.texture,imageBundleRequest2.texture);
	}

 	public void LoadTextureObject(string fileName, Texture2DReceivedFunc func)
	{
		StartCoroutine(ImportTextureFromFileName(fileName, func));
	}

	IEnumerator ImportTextureFromFileName(string fileName, Texture2DReceivedFunc func)
	{
		PelranoLog.Ben("NETWORK MANAGER - ImportTextureFromFileName");
		// Names that start with "http", in any case, are used as given; others are relative to the
		// image assets URL. Example: "fish.png" becomes the image base plus "fish.png". func
		// receives null on failure.
		string fullImageFilePath =  fileName.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0 ? fileName : api.imageAssetsURL + fileName;
		PelranoLog.Ben("NETWORK MANAGER - ImportTextureFromFileName" + fullImageFilePath);	

		netCallMade++;
		
		WWW imageBundleRequest = new WWW(fullImageFilePath);
		yield return imageBundleRequest;
		
		netCallFinished++;
		
		if (NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
			func(null);
			yield break;
		}
		
		func(imageBundleRequest.texture);
	}
	
	public void LoadTextureObjectFromBaseAssets(string fileName, Texture2DReceivedFunc func)
	{
		PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets");

		StartCoroutine(_LoadTextureObjectFromBaseAssets(fileName, func));
	}
	
	IEnumerator _LoadTextureObjectFromBaseAssets(string fileName, Texture2DReceivedFunc func)
	{
		// The same rule as ImportTextureFromFileName, but relative names resolve against the base
		// asset URL.
		string fullImageFilePath =  fileName.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0 ? fileName : api.baseAssetURL + fileName;
		PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets" + fullImageFilePath);	
		
		netCallMade++;
		
		WWW imageBundleRequest = new WWW(fullImageFilePath);
		yield return imageBundleRequest;
		
		netCallFinished++;
		if (NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
			PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets - NETWORK ERROR");
			func(null);
			yield break;
		}
		func(imageBundleRequest.texture);
	}

	public void LoadAvailableMessages(LoadMessages func)
	{
		log.Trace("LOAD AVAILABLE MESSSAGES _ NET MAN");
		// Unstarted missions are the available messages. Both loaders share the paged
		// _LoadMessages.
		string url = api.unstartedMissions;
		StartCoroutine(_LoadMessages(url, func));
		
	}
	public void LoadCompletedMessages(LoadMessages func)
	{
		log.Trace("LOAD COMPLETED MESSSAGES _ NET MAN");
		string url = api.completeMissions;
		StartCoroutine(_LoadMessages(url, func));
	}
	
	/// <summary>
	/// Requests page 1, 2, 3 and so on by appending the number after "&amp;p=". func receives each
	/// page's missions while the page's total is positive, and paging stops at the first page whose
	/// total is not. A failure is fatal. A null JSON body ends the coroutine without calling
	/// MessageLoadingCompleted.
	/// </summary>
	IEnumerator _LoadMessages(string url, LoadMessages func)
	{ 
		while (!UserManager.Singleton.authenticated) { yield return null;	}
		log.Trace("LOAD MESSAGES..."+url);
		
		bool continue_message_retrieval = true;
		int page_ret = 1;
		
		while (continue_message_retrieval) {
			Request load_message_request = new Request("get", url + page_ret.ToString());
			load_message_request.Send();	
			while (!load_message_request.isDone) { yield return null; }
			if (NetworkError(load_message_request, true)) {
				log.Error("Error getting mission data.");
				yield break;
			}
			if (load_message_request != null && continue_message_retrieval) {
				JSONObject message_json_text = new JSONObject(load_message_request.response.Text);

				if (message_json_text == null || message_json_text.type == JSONObject.Type.NULL) {
					yield break;
				}

				JSONObject messages = message_json_text.GetField("missions");
				int total_messages = JSONObject.LookupInt(message_json_text,"total");
				if (total_messages > 0) {
					func(messages);
				} else {
					continue_message_retrieval = false;
				}
			} else {
				continue_message_retrieval = false;
			}
			
			page_ret++;
		}
		MessageManager.MessageLoadingCompleted();
	}

	public void SaveMessageData(List<MissionProgressAPIData> missionProgressAPICalls, GenericDelegate func)
	{
		StartCoroutine(_SaveMessageData(missionProgressAPICalls, func));
	}
	
	/// <summary>
	/// Treats the caller's list as a queue and sends its head each time. An entry is removed only
	/// after its POST succeeds, so a failure stops the loop with that entry still first and marked
	/// active, and func is not called.
	/// </summary>
	IEnumerator _SaveMessageData(List<MissionProgressAPIData> missionProgressAPICalls, GenericDelegate func)
	{
		while (!UserManager.Singleton.authenticated) { yield return null; }
		log.Trace("SAVE MESSAGE DATA...");
		while (missionProgressAPICalls.Count > 0) {
			log.Trace("SAVE PROGRESS FOR MESSAGE COUNT = "+missionProgressAPICalls.Count);
			MissionProgressAPIData api_data = missionProgressAPICalls[0];
			api_data.active = true;
			string url = NetworkManager.Singleton.api.baseURL + "/api/missions/progress/" + api_data.id + ".json";
			log.Trace("SAVE PROGRESS FOR MESSAGE URL "+url);
			log.Trace("MESSAGE data progress = "+api_data.progress);
			log.Trace("MESSAGE data complete = "+api_data.complete);
			WWWForm form = new WWWForm();
			// Form fields are progress, complete as 1 or 0, and one metadata[key] field for each
			// metadata key, sent as an integer.
			form.AddField("progress",api_data.progress);
			form.AddField("complete",api_data.complete ? 1 : 0);
			
			if (api_data.metadata != null) {
				DebugDisplay.AddDebugText("POST PROGRESSION METADATA - MISSION#"+api_data.id+" - "+api_data.metadata.print(true));
				int setLink = JSONObject.LookupInt(api_data.metadata, "setselectedid");
				// Both branches post the same metadata fields. The trackingval branch differs only
				// in its debug output. Example: {setselectedid: 5} posts
				// metadata[setselectedid]=5.
				if (setLink != 0) {
					foreach (string metaDaraTempKey in api_data.metadata.keys) {
						string key = "metadata["+metaDaraTempKey+"]";
						form.AddField(key,JSONObject.LookupInt(api_data.metadata,metaDaraTempKey));
					}
				} else {
					int val = JSONObject.LookupInt(api_data.metadata, "trackingval");
					DebugDisplay.AddDebugText("POST PROGRESSION TRACKING VAL DATA - "+val);
					foreach (string metaDaraTempKey in api_data.metadata.keys) {
						string key = "metadata["+metaDaraTempKey+"]";
						form.AddField(key,JSONObject.LookupInt(api_data.metadata,metaDaraTempKey));
					}
				}
			}

			Request save_messagedata_request = new Request("POST",url,form);
			save_messagedata_request.Send();
			while (!save_messagedata_request.isDone) { yield return null; }
			if (NetworkError(save_messagedata_request, false)) {
				log.Error("Error attempting to save message data.");
				yield break;
			}

			missionProgressAPICalls.RemoveAt(0);
		}
		func();
	}
	
	#region gifting
	
	/// <summary>
	/// Posts to the gift's own claim URL. The response must hold an ownedVariant, which is merged
	/// into the owned items. Critter updates are notified even when the merge reports no change.
	/// </summary>
	public static void ClaimGift(Hashtable gift)
	{
		string url = GetAPIURL("claim", (Hashtable)gift["urls"]);
		
		Request claim_request = new Request("post", url);
		claim_request.Send(delegate(Request request) {
			if (singleton.NetworkError(request, false)) {
				log.Error("Error claiming gift");
				return;
			}
			
			Hashtable response = request.response.Object;
			if (response == null) {
				log.Error("Got no response when claiming gift.");
				return;
			}

			Hashtable ownedVariant = (Hashtable)response["ownedVariant"];
			if (ownedVariant == null) {
				log.Error("Claimed gift had no ownedVariant");
				return;
			}

			if (!DatabaseManager.UpdateSingularOwnedItem(ownedVariant)) {
				log.Error("Did not get a 'changed' result from UpdateSingularOwnedItem");
			}
			DynamicCritterManager.OwnedItemsChanged(1);
		});
		

		// Reported as soon as the request is sent, before its outcome is known.
		Metrics.Report(new string[] { "Gift", "Claimed" });
	}
	
	/// <summary>
	/// giftCheckOn is checked before the wait, so stopping during the wait still lets that one
	/// request go out. Only the first unclaimed gift in each response is handled, because of the
	/// break. Each start call launches another loop.
	/// </summary>
	IEnumerator _checkGiftPoll()
	{			
		if (TimesSquareManager.isTimesSquare) { yield break; } // No gifting for Times Square
		while (true) {
			if (giftCheckOn == false) {
				yield break;
			}
		    
			yield return new WaitForSeconds(giftCheckTime);
			
			Request gift_request = new Request("get", GetAPIURL("gifts", UserManager.MyUser.urls) + "?claimed=0");
			gift_request.Send(delegate(Request request) {
				if (NetworkError(request, false)) {
					return;
				}
				if (request.response.Array == null) {
					return;
				}
				foreach ( Hashtable gift in request.response.Array ) {
					PelranoLog.Ben ( "GIFT FOUND = " + JSON.JsonEncode(gift) );
					Metrics.Report(new string[] { "Gift", "Received" });
					MessageManager.GiftReceived ( gift );
					break;
				}
			});
		}
	}

	public static void StartCheckingGiftStatus()
	{
		// Static entry point that forwards to the current singleton.
		singleton.ReallyStartCheckingGiftStatus();
	}

	void ReallyStartCheckingGiftStatus()
	{
		DebugDisplay.AddDebugText("GIFTING - polling on");
		giftCheckOn = true;
		StartCoroutine(_checkGiftPoll());
	}

	public void StopCheckingForGifts()
	{
		giftCheckOn = false;
	}
	
	#endregion
	
	
	#region PULSE
	
	/// <summary>
	/// The first report is sent immediately, and then one every heartbeatTime seconds while pollOn
	/// stays true.
	/// </summary>
	IEnumerator _Heartbeat()
	{
		heartbeatActive = true;
		while(true) {
			if (pollOn == false) {
				yield break;
			}

			Metrics.Report(new string[] { "Heartbeat", StartupObject.ElapsedMilliseconds.ToString() });
			yield return new WaitForSeconds(heartbeatTime);
		}
	}
	
	/// <summary>
	/// The heartbeatActive flag stops a second loop from starting while one exists.
	/// </summary>
	void StartHeartbeat()
	{
		if (!heartbeatActive) {
			StartCoroutine(_Heartbeat());
		}
	}
	#endregion

	public void CookiesChanged() {
		cookiesAreDirty = true;
	}

	public void StartPolling()
	{
		// pollOn must be set before the heartbeat starts, or the loop would exit at its first
		// check.
		pollOn = true;
		StartHeartbeat();
		GetOwnedVariants();
		StartRoamerStatus();
	}
	
	public void StopPolling()
	{
		pollOn = false;
	}
	
	
	public void DummyReceiver(string dummy)
	{
		// dummy called that doesn't do anything
	}	
	
	/// <summary>
	/// arg1 must be a boxed int variant id. A null bundle, which comes after all retries fail, is
	/// ignored here.
	/// </summary>
	void CritterLoadFinished(AssetBundle asset_bundle, System.Object arg1, System.Object arg2, System.Object arg3)
	{
		if (asset_bundle != null) {
			var variantId = (int)arg1;
			DatabaseManager.AddItemObjectData(variantId, asset_bundle.mainAsset, asset_bundle);
		}		
	}
	
	public void LoadCritterAssetBundle(string critter_path, int variant_id)
	{
		var url = api.baseAssetURL + critter_path;
		// Priority 1, and version 75, which is above zero, so the bundle goes through the
		// versioned cache.
		LoadBundle(url,1,75,false,CritterLoadFinished,variant_id,null,null);
	}	
	
	public void LoadClickHistoryFlags(int owned_id)
	{
		StartCoroutine(_LoadClickHistoryFlags(owned_id));
	}

	/// <summary>
	/// Loads one flag per click-history entry, in order. Country codes are lowercased, e.g. "FR"
	/// becomes "fr.png", and an empty or null code gives "us.png". The first failed download stops
	/// the remaining flags.
	/// </summary>
	IEnumerator _LoadClickHistoryFlags(int owned_id)
	{
		var owned_fish = DatabaseManager.GetOwnedItemData(owned_id);
		foreach (ClickHistoryData click_data in owned_fish.clickHistoryDataArray) {
			var flag_url_base = api.baseAssetURL + "img/flags/small/";
			var flag_url_add = string.Empty;
			if (click_data.countryCode != string.Empty && click_data.countryCode != null) {
				flag_url_add = click_data.countryCode.ToLower() + ".png";
			} else {
				flag_url_add = "us.png";
			}
			var flag_url_final = flag_url_base + flag_url_add;
			netCallMade++;
			WWW flag_texture_request = new WWW(flag_url_final);
			yield return flag_texture_request;
			netCallFinished++;
			if (NetworkError(flag_texture_request.error, flag_url_final, false)) {
				break;
			}
			click_data.flag = flag_texture_request.texture;
		}
	}

	public void LoadClickHistoryUserImgs(int owned_id)
	{
		StartCoroutine(_LoadClickHistoryUserImgs(owned_id));
	}
	
	IEnumerator _LoadClickHistoryUserImgs(int owned_id)
	{
		var owned_fish = DatabaseManager.GetOwnedItemData(owned_id);
		foreach (ClickHistoryData click_data in owned_fish.clickHistoryDataArray) {
			var image_url_final = string.Empty;
			netCallMade++;
			WWW image_Bundle_Request = new WWW(image_url_final);
			yield return image_Bundle_Request;
			netCallFinished++;
			if (NetworkError(image_Bundle_Request.error, image_url_final, false)) {
				break;
			}			
			click_data.userImg = image_Bundle_Request.texture;
		}
	}	
	
	/// <summary>
	/// A queue consumed from the front by _LoadBundles.
	/// </summary>
	public ArrayList loadBundles = new ArrayList();
	/// <summary>
	/// Packs the arguments into one LoadBundleData and starts its own coroutine. Calls therefore
	/// load concurrently, and nothing is added to loadBundles.
	/// </summary>
	public void LoadBundle(string url, int priority, int version, bool display_progress, LoadBundleReceivedFunc func, System.Object arg1, System.Object arg2, System.Object arg3)
	{
		var bundle_data = new LoadBundleData();
		                   
		bundle_data.url = url;
		bundle_data.priority = priority;
		bundle_data.version = version;
		bundle_data.func = func;
		bundle_data.arg1 = arg1;
		bundle_data.arg2 = arg2;
		bundle_data.arg3 = arg3;                   

                
		int currentlyActive = 0;
		foreach (LoadBundleData ld in loadBundles) {
			if (ld != null) {
				if (ld.active || ld.priority >= priority) {
					currentlyActive++;
				}
			}
		}
		StartCoroutine(MakeLoadBundleCall(bundle_data, display_progress));
	}
		
	/// <summary>
	/// Makes up to three attempts, retrying immediately. A network error is only logged, and
	/// success is judged by a non-null bundle and main asset. func runs exactly once: with the
	/// bundle on success, or with null after the third failure. Example: two corrupt loads and then
	/// a good one call func on the third attempt.
	/// </summary>
	IEnumerator MakeLoadBundleCall(LoadBundleData data, bool display_progress)
	{
		yield return null;
		int curLoadAttempt = 0;
		while (curLoadAttempt < 3)
		{
			data.active = true;
			log.Trace("loading bundle " + data.url);
		
			Stopwatch watch = new Stopwatch();
			watch.Start();

			netCallMade++;
			WWW bundle_load_request = null;
			// A positive version loads through the cache keyed by URL and version. Zero or below
			// always downloads.
			if (data.version > 0)
				bundle_load_request = WWW.LoadFromCacheOrDownload(data.url, data.version);
			else
				bundle_load_request = new WWW(data.url);

			// With progress shown, the loading percentage is updated every frame until the request
			// is done.
			if (display_progress) {
				GUIGraffitiManager.SetLoadingPercentageActive(true);
				while (!bundle_load_request.isDone) {
					GUIGraffitiManager.SetLoadingPercentage(bundle_load_request.progress);
					yield return null;
				}
				GUIGraffitiManager.SetLoadingPercentageActive(false);
			} else {
				yield return bundle_load_request;
			}

			watch.Stop();

			netCallFinished++;

			if (NetworkError(bundle_load_request.error, data.url, false)) {
				log.Warning("Failed to load bundle " + data.url + " after " + watch.ElapsedMilliseconds + " ms");
			}

			if (bundle_load_request.assetBundle != null && bundle_load_request.assetBundle.mainAsset != null) {
				data.func(bundle_load_request.assetBundle, data.arg1, data.arg2, data.arg3);
				log.Info("Loaded bundle successfully " + data.url + " after " + watch.ElapsedMilliseconds + " ms");
				yield break;
			} else {
				log.Warning("Loaded corrupt bundle " + data.url + " after " + watch.ElapsedMilliseconds + " ms");
				curLoadAttempt++;

				if(curLoadAttempt < 3)
					log.Warning("Retrying Bundle " + data.url + " (" + curLoadAttempt + " / " + 3 + ")");
			}

		
		}
		
		log.Error("Bundle " + data.url + " failed " + curLoadAttempt + " times, aborting.");	
		data.func(null, data.arg1, data.arg2, data.arg3);
		yield break;
	}
	
	/// <summary>
	/// Handles queued bundles front to back. A network error ends the loop with the failed entry
	/// still first. A bundle without a main asset is dropped without calling its func.
	/// </summary>
	IEnumerator _LoadBundles()
	{
		yield return null;
		log.Warning("You are running what is believed to be dead code. (guess it's not dead)");
		while (loadBundles.Count > 0) {
			LoadBundleData data = (LoadBundleData)loadBundles[0];
			
			data.active = true;
			
			DebugDisplay.AddDebugText("loading bundle:: " + data.url);

			netCallMade++;
			WWW bundle_load_request = null;

			if (data.version > 0)
				bundle_load_request = WWW.LoadFromCacheOrDownload(data.url, data.version);
			else
				bundle_load_request = new WWW(data.url);
				
			yield return bundle_load_request;

			netCallFinished++;

			if (NetworkError(bundle_load_request.error, data.url, false)) {
				DebugDisplay.AddDebugText("ERROR LOADING BUNDLE::" + bundle_load_request.error);
				yield break;
			} else {
				DebugDisplay.AddDebugText("finished bundle:: " + data.url);
			}

			if (bundle_load_request.assetBundle != null && bundle_load_request.assetBundle.mainAsset != null) {
				data.func(bundle_load_request.assetBundle, data.arg1, data.arg2, data.arg3);
			} else {
				DebugDisplay.AddDebugText("NULL BUNDLE DATA:: Aborting!");
			}
			
			loadBundles.RemoveAt(0);
		}
		DebugDisplay.AddDebugText("bundle loader finished");
	}
	
	#region UPDATE MANAGER
	
	/// <summary>
	/// Any failure here is fatal: an unreachable server, a body that is not an object, a server
	/// version below the client minimum, or no urls table. A missing version is treated as "1.0.1".
	/// </summary>
	public void InitialStatusPing()
	{
		var url = newApiBaseURL + newApiRoot;
		log.Trace("Initial are you there ping: " + url);

		Request pingRequest = new Request("get", url);
		var timer = new Stopwatch();
		timer.Start();
		pingRequest.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				var error = "Cannot contact server.\n(" + NetworkManager.Singleton.api.baseURL;
				error += ")\nCannot continue.";
				GameStateManager.FatalQuit(error);
				return;
			}

			Hashtable response = request.response.Object;
			if (response == null) {
				var error = "Cannot communicate with server.\n(" + NetworkManager.Singleton.api.baseURL;
				error += ")\nCannot continue.";
				GameStateManager.FatalQuit(error);
				return;
			}

			string serverVersion = (string)response["version"];
			if (serverVersion == null) {
				serverVersion = "1.0.1";
			}
			if (!CalraTia.UpdateManager.ServerMeetsMinimumRequirements(serverVersion, ElneDex.VersionInfo.MinAllowedServerVersion)) {
				var error = "Server does not meet client requirements.\n";
				error += "(" + NetworkManager.Singleton.api.baseURL + " is ";
				error += serverVersion + ", needs " + ElneDex.VersionInfo.MinAllowedServerVersion + ") \n";
				error += "Cannot continue.";
				GameStateManager.FatalQuit(error);
				return;
			}

			string serverTime = (string)response["time"];
			if (serverTime != null) {
				// Takes the server time to have been stamped halfway through the round trip.
				// Example: responseTime 400 ms at realtime 10.0 gives 9.8.
				lastServerTimeUpdate = Time.realtimeSinceStartup - (request.responseTime / 1000.0f / 2.0f);
				// Seconds from the DateTime zero point to the parsed UTC time, the same scale
				// ServerTime uses.
				TimeSpan difference = DateTime.ParseExact(serverTime, "yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) - new DateTime(0L, DateTimeKind.Utc);
				lastKnownServerTime = difference.TotalSeconds;
			}
			
			Hashtable serverURLs = (Hashtable)response["urls"];
			if (serverURLs == null) {
				var error = "Cannot understand server response.\n(" + NetworkManager.Singleton.api.baseURL;
				error += ")\nCannot continue.";
				GameStateManager.FatalQuit(error);
				return;
			}
			// Starts from the legacy paths and lets the server replace or add keys. Keys such as
			// getRoamers are absent from legacyApi and must come from here.
			newApi = new Hashtable(NetworkManager.legacyApi);
			foreach (DictionaryEntry entry in serverURLs) {
				newApi[entry.Key] = entry.Value;
			}
			if (LoadedAPI != null) { LoadedAPI.Invoke(); }

			long elapsedMS = timer.ElapsedMilliseconds;
			// Setting this lets Update move on to the version check on the next frame.
			initialPingComplete = true;
			
			StartupObject.singleton.SyncServerTimeToStatusResponse(pingRequest, elapsedMS);
		});
	}
	
	// Update is called once per frame
	void Update()
	{
		// Check on one time initialization stuff
		if (!initialPingRequested) { initialPingRequested = true; InitialStatusPing(); }
		// Returns on every frame until the ping succeeds. A failed ping quits the app, so startup
		// never gets past this point.
		if (!initialPingComplete) { return; }
		if (!versionCheckRequested) { versionCheckRequested = true; GetMyVersionCheck(); }
		
		// If we have a call queued or something done, then reset the display counters 
		if (netCallMade > 0 || netCallFinished > 0) {
			netCallMade = 0;
			netCallFinished = 0;
		}

		// At most one PlayerPrefs save per frame, however many cookie changes occurred.
		if (cookiesAreDirty) {
			var newCookies = CookieJar.Instance.Serialize();
			PlayerPrefs.SetString("Cookies", newCookies);
			PlayerPrefs.Save();
			cookiesAreDirty = false;
		}
	}
	#endregion
	
	public void UnlockSetOnServer(int setToUnlock)
	{
		StartCoroutine(_UnlockSetOnServer(setToUnlock));
	}
	
	/// <summary>
	/// A POST with an empty form. The result is only checked for errors.
	/// </summary>
	IEnumerator _UnlockSetOnServer(int setToUnlock)
	{
		DebugDisplay.AddDebugText("UNLOCKING CURRENT SET #" + setToUnlock);
		var url = api.baseURL + "/api/sets/unlock/by=id/" + setToUnlock + ".json";
		var form = new WWWForm();
		DebugDisplay.AddDebugText("URL FOR SET UNLOCK PUSH = " + url);
		netCallMade++;
		WWW unlockCurrentSetRequest = new WWW(url, form);
		yield return unlockCurrentSetRequest;
		netCallFinished++;
		if (NetworkError(unlockCurrentSetRequest.error, url, false)) {
			yield break;
		}
	}	
	
	/// <summary>
	/// Reschedules itself first, so the 60 s chain continues through guest, unauthenticated and
	/// failed checks.
	/// </summary>
	public void CheckForNewConnections()
	{	
		TimingManager.setTimeout(60f, CheckForNewConnections);
		if (UserManager.MyUser.isGuest || TimesSquareManager.isTimesSquare) {
			PelranoLog.Ben("Network manager - CHECK FOR NEW CONNECTIONS - GUEST - BAILLLLLLL");
			return;
		}
		if (!UserManager.Singleton.authenticated) { 
			PelranoLog.Ben("Network manager - CHECK FOR NEW CONNECTIONS - NOT AUTHENTICATED - BAILLLLLLL");
			return;
		}

		PelranoLog.Ben("Network manager - CHECK FOR NEW CONNECTIONS");
		
		Request connections_request = new Request("get", GetAPIURL("connectionNotifications", UserManager.MyUser.urls));
		connections_request.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				return;
			}
			var connections = request.response.Array;
			var num_connections = (connections != null ? connections.Count : 0);
			
			// Both managers receive the same count and are notified only when at least one new
			// connection exists.
			if (num_connections > 0) {
				PelranoLog.Ben("SEND NEW CONNECTION MESSAGE!");
				SideMessageManager.NewConnection(num_connections);
				MessageManager.NewConnectionsFound(num_connections);
			}	
		});
	}

	/// <summary>
	/// BLU_EXTERNAL_IP_SERVER replaces the default lookup URL. The response text is cut to 40
	/// characters before it is reported.
	/// </summary>
	public void LogIpAddress()
	{
		string url = "http://api.externalip.net/ip/";
		url = System.Environment.GetEnvironmentVariable("BLU_EXTERNAL_IP_SERVER") ?? url;
		Request ip_request = new Request ("get", url);
		ip_request.Send(delegate(Request request) {
			if (NetworkError(request, false)) {
				return;
			}
			var ip = request.response.Text;
			if (ip.Length > 40) {
				ip = ip.Substring(0, 40);
			}
			Metrics.Report(new string[] { "IpAddress", ip });
		});
	}
}

using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start of the game. Its Awake prepares the game data and creates the objects a scene would
/// hold, with the values a scene would set. It also keeps the server's clock and quits the
/// application a few frames after it is asked to.
/// </summary>
public class StartupObject : MonoBehaviour
{
	public static StartupObject singleton;

	public bool isExiting = false;

	private static Log log = Log.GetLog(typeof(StartupObject).FullName);

	// The server's time at the last status reply, and the engine time it was taken at.
	private static DateTime syncedServerTime = DateTime.UtcNow;
	private static float syncedAt = 0f;

	// Behaviours that each get a GameObject of their own, in this order.
	private static Type[] sceneObjects = {
		typeof(NetworkManager), typeof(NetworkMonitor), typeof(CameraManager), typeof(DynamicCritterManager), typeof(AgentInteractionManager),
		typeof(GUITravel), typeof(GUITravelWidget), typeof(GUIVisitingSphere), typeof(GUIFirstDiveInPrompt),
		typeof(GUITutorialPanel), typeof(GUITopRow), typeof(GUIPersonalPanel), typeof(GUIFloatingPanel),
		typeof(GUILoginSignupPanel), typeof(GUIInvitePanel), typeof(GUIFamousUserPanel), typeof(GUIUpdateUserInfoPanel),
		typeof(GUIFeedPanel), typeof(GUIWhaleDonationPanel), typeof(GUIClickPrompt), typeof(GUIActivityPanel),
		typeof(GUICountdown), typeof(GUITSLogo), typeof(GUITSCredits), typeof(TimesSquareManager),
		typeof(PelranoRunner), typeof(FeedsManager), typeof(SimFeedListener),
		typeof(WaldoManager), typeof(SnapshotSetup), typeof(ElneDexApp)
	};

	// The web panels PanelManager looks up by name (name + "Panel").
	private static string[] webPanels = { "Store", "Inventory", "FacebookInvite", "FishInfo", "FAQ" };

	public static long ElapsedMilliseconds
	{
		get { return (long)(Time.realtimeSinceStartup * 1000f); }
	}

	/// <summary>
	/// The server's clock (UTC): the time of the last status reply moved on by the time since.
	/// Until the first reply it is the local clock.
	/// </summary>
	public static DateTime ServerTime
	{
		get { return syncedServerTime.AddSeconds(Time.realtimeSinceStartup - syncedAt); }
	}

	/// <summary>
	/// An environment variable set to 1, true, yes or on gives true, any other value false; unset,
	/// the default stands.
	/// </summary>
	public static bool SetBooleanFromEnvironment(string name, string description, bool defaultValue)
	{
		bool result = defaultValue;
		string value = Environment.GetEnvironmentVariable(name);
		if (value != null)
		{
			value = value.Trim().ToLower();
			result = (value == "1" || value == "true" || value == "yes" || value == "on");
		}
		log.Info(description + " (" + name + "): " + result);
		return result;
	}

	void Awake()
	{
		singleton = this;
		DatabaseManager.Init();

		GameObject gui = new GameObject("GUIMasterManager");
		gui.AddComponent<GUIMasterManager>().CameraFadeObjectPrefabRef = new GameObject("CameraFade", typeof(CameraFade));
		gui.AddComponent<GUIGraffitiManager>();
		new GameObject("SyncManager", typeof(SyncManager), typeof(FileWindow));
		new GameObject("MouseCursor", typeof(GUITexture), typeof(MouseCursor));
		foreach (Type type in sceneObjects)
			new GameObject(type.Name).AddComponent(type);
		foreach (string panel in webPanels)
			new GameObject(panel + "Panel").AddComponent<WebBrowserView>().baseOffset = 70;   // below the top row
		// Made now, not at the first travel, so that it hears the first user load.
		FeedEventEmitter emitter = FeedEventEmitter.Singleton;
		// Made now, so that its Start hears the API loading and it loads the help texts.
		MessageManager messages = MessageManager.Singleton;

		Scene<GUIFirstDiveInPrompt>(p => {
			p.titleTxt = "Welcome to elneDex!";
			p.subtitleTxt = "Explore as a guest, or sign up or log in to keep your critters.";
			p.bgWidth = 480; p.bgHeight = 330; p.titleHeight = 40; p.imageWidth = 200; p.imageHeight = 120; p.subtitleHeight = 40;
			p.guestWidth = p.signupWidth = p.loginWidth = 120;
			p.guestHeight = p.signupHeight = p.loginHeight = 44;
		});
		Scene<GUILoginSignupPanel>(p => {
			p.textboxMaxLength = 64;
			p.textboxNicknameMessage = p.textboxEmailMessage = p.textboxPasswordMessage = p.textboxConfirmPasswordMessage = string.Empty;
			p.nicknameTitleTxt = "Nickname"; p.emailTitleTxt = "Email"; p.passwordTitleTxt = "Password"; p.confirmPasswordTitleTxt = "Confirm password";
			p.bgTutorialWidth = p.bgPopupWidth = 560; p.bgTutorialHeight = p.bgPopupHeight = 420; p.popupWidth = 480; p.popupHeight = 340;
			p.titleHeight = 40; p.poptitleHeight = 30; p.subtitleHeight = 30; p.errorTitleHeight = 30; p.errorContentHeight = 60;
			p.facebookWidth = p.emailWidth = 160; p.facebookHeight = p.emailHeight = 60; p.facebookYPos = p.emailYPos = p.facebookPopupYPos = p.emailPopupYPos = 100;
			p.signupWidth = 120; p.signupHeight = 40; p.skipWidth = 200; p.skipHeight = 40; p.controlGroupHeight = 80;
			p.closeMainWidth = p.closeMainHeight = p.closeWidth = p.closeHeight = 30; p.textboxWidth = 260; p.textboxHeight = 30; p.defaultPopupHorizontalBuffer = 20;
		});
		Scene<GUIInvitePanel>(p => {
			p.titleTxt = "Invite your friends"; p.poptitleTxt = "Invite a friend by email";
			p.textfieldMaxLength = 64; p.textfieldNameMessage = p.textfieldEmailMessage = string.Empty;
			p.textareaMessageMessage = "Come and explore the ocean with me in elneDex![n]Find critters, travel between habitats and share them with friends.";
			p.bgWidth = 640; p.bgHeight = 420; p.defaultHorizontalBuffer = p.rewardInviteHorizontalBuffer = 40; p.defaultPopupHorizontalBuffer = 20; p.titleHeight = 40;
			p.rewardWidth = p.rewardHeight = 140; p.rewardNameHeight = 25; p.rewardDetailsHeight = 40; p.facebookGroupWidth = 300; p.facebookGroupHeight = 140;
			p.facebookWidth = p.facebookHeight = p.emailWidth = p.emailHeight = p.facebookLabelWidth = p.emailLabelWidth = 70; p.facebookLabelHeight = p.emailLabelHeight = 20;
			p.controlGroupHeight = 70; p.nextWidth = p.skipWidth = p.sendWidth = 100; p.nextHeight = p.skipHeight = p.sendHeight = p.okHeight = 40; p.okWidth = 80;
			p.popupWidth = 480; p.popupHeight = 340; p.poptitleHeight = p.textfieldHeight = p.closeWidth = p.closeHeight = p.errorTitleHeight = 30; p.errorContentHeight = 60;
			p.textfieldWidth = 300; p.textareaMessageHeight = 100; p.textareaMaxLength = 300;
		});
		Scene<GUIUpdateUserInfoPanel>(p => {
			p.titleTxt = "Tell us about yourself"; p.textfieldTitleTxt = "Nickname"; p.textboxTitle1Txt = "About me"; p.textboxTitle2Txt = "Why I love the ocean";
			p.textfieldMaxLength = 32; p.textboxMaxLength = 250; p.textbox1DefaultMessage = p.textbox2DefaultMessage = string.Empty;
			p.bgWidth = 640; p.bgHeight = 520; p.defaultHorizontalBuffer = 30; p.titleHeight = 40; p.avatarWidth = p.avatarHeight = 140;
			p.uploadWidth = 100; p.uploadHeight = 35; p.subtitleHeight = p.textfieldHeight = 30; p.textboxTitleWidth = 300; p.textboxTitleHeight = 20;
			p.textboxWidth = 380; p.textboxHeight = 80; p.controlGroupHeight = 70; p.nextWidth = p.skipWidth = 100; p.nextHeight = p.skipHeight = 40;
		});
		Scene<GUIFamousUserPanel>(p => {
			p.titleTxt = "Follow some famous ocean lovers"; p.numCols = 3; p.bgWidth = 600; p.bgHeight = 400; p.titleHeight = 40;
			p.avatarWidth = p.avatarHeight = 50; p.flagWidth = 16; p.flagHeight = 11; p.followWidth = p.followingWidth = 80; p.followHeight = p.followingHeight = 30;
			p.controlGroupHeight = 70; p.nextWidth = p.skipWidth = 100; p.nextHeight = p.skipHeight = 40;
		});
		Scene<GUIFloatingPanel>(p => {
			p.rewardNameHeight = p.claimedTxtHeight = 15; p.claimBtnWidth = 60; p.claimBtnHeight = 20; p.rewardGroupOuterBuffer = p.rewardGroupInnerBuffer = p.bottomVBuffer = 10;
			p.horizontalLineWidth = 600; p.horizontalLineHeight = 2; p.avatarWidth = p.avatarHeight = 60; p.inviteMessageTxtWidth = 480; p.submitWidth = 80; p.submitHeight = 30;
		});
		Scene<GUIFeedPanel>(p => { p.messageHoldInterval = 3; p.rowDisplayCount = 2; p.colDisplayCount = 4; p.messageDisplayCount = 8; p.feedGroupObjHeight = 50; p.feedGroupAnimDelta = 20; });
		Scene<GUITutorialPanel>(p => {
			p.panelWidth = 640; p.panelHeight = 480; p.pageXPos = 20; p.pageYPos = 40; p.pageWidth = 600; p.pageHeight = 380;
			p.prevPageWidth = p.nextPageWidth = 40; p.prevPageHeight = p.nextPageHeight = 30;
		});
		Scene<GUIWhaleDonationPanel>(p => {
			p.bgWidth = 700; p.bgHeight = 460; p.quitBtnWidth = p.quitBtnHeight = 30; p.titleHeight = 40; p.imageWidth = p.causeWidth = 300; p.imageHeight = p.causeHeight = 150;
			p.messageHeight = 120; p.donationTitleWidth = 300; p.donationDescriptionHeight = 60; p.donateBtnWidth = 120; p.donateBtnHeight = 44;
			p.donationTitleTxt = "Help the blue whale"; p.donationDescriptionTxt = "Every donation protects the whale's migration routes.";
		});
		Scene<GUITSCredits>(p => {
			p.textCredits = "elneDex: an ocean shared by everyone who dove in"; p.textThankYou = "Thank you for diving in!"; p.textScrolling = "Keep exploring the ocean at home in elneDex";
			p.textScrollingAnimDelta = 2; p.textScrollingWidthHBuffer = 100; p.facebookRowCount = 3;
			p.facebookIconWidth = p.facebookIconHeight = 50; p.facebookIconXBuffer = p.facebookIconYBuffer = 10;
			p.timeHoldWebsiteText = 8; p.timeHoldThankYouText = 6; p.timeHoldFacebook = 6; p.timeHoldTickerAndFacebook = 24;
		});
	}

	// Sets the Inspector values a scene gives the object of type T.
	static void Scene<T>(Action<T> set) where T : Component
	{
		set((T)FindObjectsOfType(typeof(T))[0]);
	}

	/// <summary>
	/// The status reply's time was taken about half the round trip before the reply arrived.
	/// </summary>
	public void SyncServerTimeToStatusResponse(HTTP.Request statusPing, long elapsedMS)
	{
		string time = (string)statusPing.response.Object["time"];
		if (time == null)
			return;
		syncedServerTime = DateTime.ParseExact(time, "yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture,
			DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).AddMilliseconds(elapsedMS / 2.0);
		syncedAt = Time.realtimeSinceStartup;
		log.Trace("Server time: " + syncedServerTime.ToString("u"));
	}

	public void DelayedFrameQuit(int frames)
	{
		isExiting = true;
		StartCoroutine(QuitAfterFrames(frames));
	}

	IEnumerator QuitAfterFrames(int frames)
	{
		for (int i = 0; i < frames; i++)
			yield return null;
		Application.Quit();
	}
}

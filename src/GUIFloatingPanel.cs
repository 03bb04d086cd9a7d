/*
 * Lays out and draws one floating panel at a time: settings, about, credits help, loading help,
 * invite or photo. Each public static Setup method forwards to the single instance, which computes
 * the rectangle fields, sets isPanelSetupComplete and records which panel DrawPanel should render.
 * DrawPanel must therefore come after a setup call and run inside an OnGUI pass. Every Draw method
 * opens the panel group through DrawSharedContent, closes it, and then draws the close button just
 * outside the panel's right edge. The invite panel also uses reward lists fetched over HTTP when
 * the API loads and when the user's data loads, and coroutines fill in their images later.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIFloatingPanel : GUIManagerBase
{
	
	#region INSTANCE MEMBERS
	
	/// <summary>
	/// Set in Awake; every static entry point dereferences it, so none of them can run before this
	/// component has awoken.
	/// </summary>
	private static GUIFloatingPanel singleton;
	
	// access variables
	private static FloatingPanelType panelToDraw;
	/// <summary>
	/// Cleared by Start and CloseFloatingPanel and set by every setup method, so it stays false
	/// from a close until the next setup.
	/// </summary>
	public static bool isPanelSetupComplete = false;
	
	// instance variables
	public GUISkin GUISkinRef;
	
	// hold on to all panel information for access
	public static float panelWidth;
	/// <summary>
	/// The panel rectangle is static and shared by all panel kinds; each setup method overwrites
	/// all four values, so the last setup wins.
	/// </summary>
	public static float panelHeight;
	public static float panelXPos;
	public static float panelYPos;
	public float titleWidth;
	public float titleHeight;
	public float titleXPos;
	public float titleYPos;
	public Texture2D titleIconImg;
	public string titleTxt = string.Empty;
	public float titleIconWidth = 51;
	public float titleIconHeight = 47;
	public float titleIconXPos = 5;
	public float titleIconYPos = 5;
	public float closeWidth = 30;
	public float closeHeight = 25;
	/// <summary>
	/// Only the close button's tooltip setup uses this; the button itself is placed from panelXPos
	/// and panelWidth.
	/// </summary>
	public float closeXPos;
	public float closeYPos = 5;
	public Texture2D settingIconImg;
	public float controlTxtHeight = 50;
	public float controlTxtWidth;
	public float controlTxtXPos;
	public float controlWidth = 99;
	public float controlHeight = 37;
	public float controlXPos;
	public string FishnameTxt1 = "Fish Name";
	public bool toggleFishname = false;
	public float fishnameTxtYPos;
	public float fishnameYPos;
	public bool toggleAudio = true;
	public string AudioTxt2 = "Audio";
	public float audioTxtYPos;
	public float audio2YPos;
	public Texture2D aboutIconImg;
	public float aboutTextWidth;
	public float aboutTextHeight;
	public float aboutTextXPos;
	public float aboutTextYPos;
	public string aboutTextContent = string.Empty;
	public Texture2D creditsIconImg;
	public float creditsTextWidth;
	public float creditsTextHeight;
	public float creditsTextXPos;
	public float creditsTextYPos;
	public string creditsTextContent = string.Empty;
	public Texture2D panelLoadingImg;
	public float panelLoadingTextWidth;
	public float panelLoadingTextHeight;
	public float panelLoadingTextXPos;
	public float panelLoadingTextYPos;
	public string panelLoadingTextContent = string.Empty;
	public bool isInviteSent = false;
	/// <summary>
	/// Global reward list from the inviteRewards endpoint; it is null until that request parses,
	/// and the invite grid draws nothing while it is null.
	/// </summary>
	private ArrayList allInviteRewards = null;
	/// <summary>
	/// The current user's reward records; set to null at the start of each refresh, so during a
	/// refresh every reward draws as unclaimed with no claim button.
	/// </summary>
	private ArrayList myInviteRewards;
	public Texture2D LEIcon;
	public float LEIconXPos;
	public float LEIconYPos;
	private float LEIconWidth = 75;
	private float LEIconHeight = 75;
	public float subTitleWidth;
	public float subTitleHeight;
	public float subTitleXPos;
	public float subTitleYPos;
	public string subTitleTxt = "Earn an exclusive fish with every successful invite!";
	public float rewardGroupHeight;
	public float rewardGroupYPos;
	public float rewardGroupXPos;
	public float rewardGroupObjWidth = 80;
	/// <summary>
	/// Default used until LoadInviteRewards computes the real width from the reward count.
	/// </summary>
	public float rewardGroupWidth = 100;
	public float rewardGroupOuterBuffer;
	public float rewardGroupInnerBuffer;
	public float rewardNameYPos;
	public float rewardNameHeight;
	public float rewardNameWidth;
	public Texture2D unclaimedVarOverlay;
	public Texture2D rewardVariantDefaultImg;
	public float rewardVariantYPos;
	public float rewardVertBuffer = 5;
	private float rewardVariantWidth = 80;
	private float rewardVariantHeight = 80;
	public Texture2D claimedPixel;
	public Texture2D unclaimedPixel;
	public float claimedStatusPixelYPos;
	public float claimedStatusPixelWidth;
	public float claimedStatusPixelHeight = 10;
	public float claimBtnXPos;
	public float claimBtnYPos;
	public float claimBtnWidth;
	public float claimBtnHeight;
	public string claimedTxt = "Claimed!";
	public float claimedTxtYPos;
	public float claimedTxtWidth;
	public float claimedTxtHeight;
	public Texture2D userDefaultImg;
	public float userDefaultImgXPos;
	public float userDefaultImgYPos;
	private float userDefaultImgWidth = 60;
	private float userDefaultImgHeight = 60;
	public float bottomInviteHeight;
	public float bottomInviteXPos;
	public float bottomInviteYPos;
	public Texture2D horizontalLine;
	public float horizontalLineWidth;
	public float horizontalLineHeight;
	public float horizontalLineXPos;
	public float horizontalLineYPos;
	public Texture2D defaultAvatar;
	public Texture2D currentAvatar;
	public float avatarWidth;
	public float avatarHeight;
	public float avatarXPos;
	public float avatarYPos;
	public float bottomVBuffer;
	public string inviteMessage;
	public string inviteDefaultMessage;
	public int inviteMessageMaxLength = 300;
	public float inviteMessageTxtWidth;
	public float inviteMessageTxtXPos;
	public float inviteMessageTxtHeight = 75;
	public float inviteMessageTxtYPos;
	public string emailTxt;
	public string emailDefaultTxt = "enter email";
	public float emailTxtXPos;
	public float emailTxtYPos;
	public int emailTxtMaxLength = 100;
	public float emailTxtWidth = 120;
	public float emailTxtHeight = 25;
	public string nameTxt;
	public string nameDefaultTxt = "enter name";
	public float nameTxtXPos;
	public float nameTxtYPos;
	public int nameTxtMaxLength = 100;
	public float nameTxtWidth = 120;
	public float nameTxtHeight = 25;
	public string orTxt = "or";
	public float orXPos;
	public float orYPos;
	public float orWidth = 50;
	public float orHeight = 25;
	public float facebookWidth;
	public float facebookHeight;
	public float facebookXPos;
	public float facebookYPos;
	public float facebookTxtWidth;
	public float facebookTxtHeight;
	public float facebookTxtXPos;
	public float facebookTxtYPos;
	public float submitWidth;
	public float submitHeight;
	public float submitXPos;
	public float submitYPos;
	public string sendPromptTxt;
	public float sendPromptWidth;
	public float sendPromptHeight;
	public float sendPromptXPos;
	public float sendPromptYPos;

	public Texture2D photoImg;
	public float photoXPos;
	public float photoYPos;
	public float photoWidth = 320;
	public float photoHeight = 180;
	public string shareTxt;
	public float shareTxtWidth;
	public float shareTxtHeight;
	public float shareTxtXPos;
	public float shareTxtYpos;
	public string postMessage;
	public string postDefaultMessage = "I took this great photo in elneDex!";
	public int postMessageMaxLength = 300;
	public float postMessageTxtWidth = 320;
	public float postMessageTxtHeight = 100;
	public float postMessageTxtXPos;
	public float postMessageTxtYPos;
	public float okWidth = 84;
	public float okHeight = 50;
	public float okXPos;
	public float okYPos;

	#endregion

	#region INSTANCE METHODS
	
	private static Log log = Log.GetLog(typeof(GUIFloatingPanel).FullName);
	
	private void Awake()
	{
		// update singleton
		singleton = this;
		// Turns off the GUILayout pass for this behaviour; all drawing here uses absolute Rects.
		useGUILayout = false;
	}
	
	private void Start()
	{
		isPanelSetupComplete = false;
		// A stored mute value above zero means muted, so the audio toggle starts off; with no
		// stored value the default 0 leaves audio on.
		toggleAudio = PlayerPrefs.GetInt(UserManager.AudioMuteSetting, 0) > 0 ? false : true;
		// The name-label preference reads the other way: a value above zero turns the toggle on.
		toggleFishname = PlayerPrefs.GetInt(UserManager.DisplayNamesSetting, 0) > 0 ? true : false;
		
		// Each load of the user's data refreshes the user's own reward records, and each API load
		// refetches the global list.
		UserManager.Singleton.MyUserDataLoaded += UpdateMyInviteRewards;
		NetworkManager.LoadedAPI		 +=	LoadInviteRewards;
	}
	
	public static void DrawPanel()
	{
		// Dispatches on the kind recorded by the last setup call; a kind with no case draws
		// nothing.
		switch(panelToDraw)
		{
		case FloatingPanelType.Settings:
			singleton.DrawSettingsPanel();
			break;
		case FloatingPanelType.About:
			singleton.DrawAboutPanel();
			break;
		case FloatingPanelType.Invite:
			singleton.DrawInvitePanel();
			break;
		case FloatingPanelType.Photo:
			singleton.DrawPhotoPanel();
			break;
		case FloatingPanelType.CreditHelp:
			singleton.DrawCreditsHelpPanel();
			break;
		case FloatingPanelType.PanelLoadingHelp:
			singleton.DrawPanelLoadingHelpPanel();
			break;
		}
	}
	
	private void DrawSharedContent()
	{
		// style setup
		GUI.skin = GUISkinRef;
		
		// start main panel group
		GUI.BeginGroup(new Rect(panelXPos, panelYPos, panelWidth, panelHeight));
		
		// draw background for panel
		GUI.Label(new Rect(0, 0, panelWidth, panelHeight), new GUIContent(string.Empty, "NO HOVER"), "border");
		
		// Both this method and DrawCloseButton guard their tooltip setup with IsTooltipSetup, and
		// this one runs first in each draw.
		if(!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(0, panelHeight, panelWidth, "NO HOVER");	// actually just used to make sure clicks inside the panel do nothing
		}
		
		// only draw title content for non-invite panels
		if(panelToDraw != FloatingPanelType.Invite)
		{
			// Coordinates are relative to the group opened above, so the icon and title sit at
			// offsets from the panel's top-left corner; the invite panel draws its own title with
			// a different style instead.
			GUI.Label(new Rect(titleIconXPos, titleIconYPos, titleIconWidth, titleIconHeight), titleIconImg);
			GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), titleTxt, "txt-title");
		}
	}
	/// <summary>
	/// Draws the close button in its own group, placed at the panel's right edge and 5 pixels below
	/// its top so the panel group does not clip it; callers close the panel group first. A click
	/// closes the panel with audio and clears the photo panel's login hold flag.
	/// </summary>
	private void DrawCloseButton()
	{
		// start x button group
		GUI.BeginGroup(new Rect(panelXPos + panelWidth, panelYPos + 5, closeWidth, closeHeight));
		if (GUI.Button(new Rect(0, 0, closeWidth, closeHeight), new GUIContent(string.Empty, "NO HOVER"), "close"))
		{
			GUIStateManager.CloseFloatingPanelWithAudio();
			GUIStateManager.holdPhotoPanelOpenForLogin = false;
		}
		if(!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(closeXPos, closeYPos, closeWidth, "NO HOVER");
		}
		// Drawn before EndGroup, so it stays inside the close button's group.
		GUIMasterManager.DrawTooltipForGroup();
		GUI.EndGroup();
	}
	
	
	//// STATE MANIPULATION
	public static void CloseFloatingPanel()
	{
		// Only clears the flag; panelToDraw and all layout values stay as they are until the next
		// setup.
		isPanelSetupComplete = false;
	}
	
	//// SETTINGS PANEL METHODS
	public static void SetupSettingsPanel()
	{
		// Like the other static setup methods, this forwards to the instance and needs Awake to
		// have run.
		singleton._SetupSettingsPanel();
	}
	private void _SetupSettingsPanel()
	{
		panelWidth = 240;
		panelHeight = 240;
		// Centres horizontally: on a 1024-wide screen, 1024/2 - 240/2 = 392.
		panelXPos = (CameraManager.ScreenWidth/2)-(panelWidth/2);
		// Places the panel 10 pixels below the top row of big icons, shifted by the screen's
		// vertical offset.
		panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10;	// add in some padding
		titleIconImg = settingIconImg;
		titleIconWidth = 34;
		titleIconHeight = 27;
		titleIconXPos = 5;
		titleIconYPos = 5;
		titleTxt = "Settings";
		titleWidth = 125;
		titleHeight = 60;
		titleXPos = titleIconXPos+titleIconWidth;
		titleYPos =	0;
		closeXPos = panelWidth-closeWidth-5;
		
		controlTxtWidth = panelWidth;
		// With the defaults, 240/2 - 99/2 = 70.5.
		controlXPos = (panelWidth/2)-(controlWidth/2);	// centered
		fishnameTxtYPos = 40;
		// Vertical stack with the defaults: label at 40, fish-name toggle at 40 + 50 - 10 = 80,
		// audio label at 80 + 37 + 5 = 122, audio toggle at 122 + 50 - 15 = 157, ending at 194
		// inside the 240-high panel.
		fishnameYPos = fishnameTxtYPos+controlTxtHeight-10;
		audioTxtYPos = fishnameYPos+controlHeight+5;
		audio2YPos = audioTxtYPos+controlTxtHeight+-15;
		
		isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.Settings;
	}
	private void DrawSettingsPanel()
	{
		DrawSharedContent();
		
		// draw labels below buttons
		GUI.Label(new Rect(controlTxtXPos, fishnameTxtYPos, controlTxtWidth, controlTxtHeight), FishnameTxt1, "txt-controltitle");
		
		// draw fishname toggle
		bool newToggle;
		// The style swaps with the current state so the on and off images differ; GUI.Toggle
		// returns the flipped value on the frame it is clicked.
		if(toggleFishname)
		{
			newToggle = GUI.Toggle(new Rect(controlXPos, fishnameYPos, controlWidth, controlHeight), toggleFishname, string.Empty, "fishname-on");
		}
		else
		{
			newToggle = GUI.Toggle(new Rect(controlXPos, fishnameYPos, controlWidth, controlHeight), toggleFishname, string.Empty, "fishname-off");
		}
		// Acts only on a change, so SetFishNameLabels runs once per click rather than every frame.
		if(toggleFishname != newToggle)
		{
			toggleFishname = newToggle;
			GUIMasterManager.SetFishNameLabels(toggleFishname);
		}
		
		GUI.Label(new Rect(controlTxtXPos, audioTxtYPos, controlTxtWidth, controlTxtHeight), AudioTxt2, "txt-controltitle");
		if(toggleAudio)
		{
			newToggle = GUI.Toggle(new Rect(controlXPos, audio2YPos, controlWidth, controlHeight), toggleAudio, string.Empty, "audio-on");
		}
		else
		{
			newToggle = GUI.Toggle(new Rect(controlXPos, audio2YPos, controlWidth, controlHeight), toggleAudio, string.Empty, "audio-off");
		}
		if(toggleAudio != newToggle)
		{
			// When toggleAudio is true, audio plays, so switching off mutes globally and switching
			// on unmutes; the mute call is chosen from the old value before the field is updated.
			if(toggleAudio)
			{
				AudioManager.SetGlobalMute(true);
			}
			else
			{
				AudioManager.SetGlobalMute(false);
			}
			toggleAudio = newToggle;
		}
		
		// end main panel group
		GUI.EndGroup();
		
		// draw the close button last so it appears on top of all others
		DrawCloseButton();
	}
	
	//// ABOUT PANEL METHODS
	public static void SetupAboutPanel()
	{
		singleton._SetupAboutPanel();
	}
	private void _SetupAboutPanel()
	{
		panelWidth = 600;
		panelHeight = 340;
		panelXPos = (CameraManager.ScreenWidth/2)-(panelWidth/2);
		panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10;	// add in some padding
		titleIconImg = aboutIconImg;
		titleIconWidth = 51;
		titleIconHeight = 47;
		titleIconXPos = 5;
		titleIconYPos = 5;
		titleTxt = "About elneDex";
		titleWidth = 125;
		titleHeight = 60;
		titleXPos = titleIconXPos+titleIconWidth;
		titleYPos =	0;
		closeXPos = panelWidth-closeWidth-5;
		
		aboutTextWidth = panelWidth;
		// Text fills the panel below the title: 340 - 60 - 0 = 280 high, starting at y 65.
		aboutTextHeight = panelHeight-titleHeight-titleYPos;
		aboutTextXPos = 0;
		aboutTextYPos = titleYPos+titleHeight+5;

		// Each [n] marker in the help text becomes a space and two line breaks.
		aboutTextContent = MessageManager.Singleton.helpMessages.aboutTxt.Replace("[n]", " \n\n");
		
		isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.About;
		
		DrawCloseButton();
	}
	private void DrawAboutPanel()
	{
		DrawSharedContent();

		// draw text content
		GUI.Label(new Rect(aboutTextXPos, aboutTextYPos, aboutTextWidth, aboutTextHeight), aboutTextContent, "txt-about");
		
		// end main panel group
		GUI.EndGroup();
		// draw the close button last so it appears on top of all others
		DrawCloseButton();
	}
	
	//// CREDITS HELP PANEL METHODS
	public static void SetupCreditsHelpPanel()
	{
		singleton._SetupCreditsHelpPanel();
	}
	private void _SetupCreditsHelpPanel()
	{
		panelWidth = 600;
		panelHeight = 340;
		panelXPos = (CameraManager.ScreenWidth/2)-(panelWidth/2);
		panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10;	// add in some padding
		titleIconImg = creditsIconImg;
		titleIconWidth = 51;
		titleIconHeight = 47;
		titleIconXPos = 5;
		titleIconYPos = 5;
		titleTxt = "Connect & Buy to Earn Free Credits";
		titleWidth = 325;
		titleHeight = 60;
		titleXPos = titleIconXPos+titleIconWidth;
		titleYPos =	0;
		closeXPos = panelWidth-closeWidth-5;
		
		creditsTextWidth = panelWidth;
		creditsTextHeight = panelHeight-titleHeight-titleYPos;
		creditsTextXPos = 0;
		creditsTextYPos = titleYPos+titleHeight+5;

		creditsTextContent = MessageManager.Singleton.helpMessages.creditsTxt.Replace("[n]", " \n\n");
		
		isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.CreditHelp;
		
		DrawCloseButton();
	}
	private void DrawCreditsHelpPanel()
	{
		DrawSharedContent();

		// draw text content
		GUI.Label(new Rect(creditsTextXPos, creditsTextYPos, creditsTextWidth, creditsTextHeight), creditsTextContent, "txt-about");
		
		// end main panel group
		GUI.EndGroup();
		// draw the close button last so it appears on top of all others
		DrawCloseButton();
	}
	//CREDITS HELP END
	
	//// PANEL LOADING HELP PANEL METHODS
	public static void SetupPanelLoadingHelpPanel()
	{
		singleton._SetupPanelLoadingHelpPanel();
	}
	private void _SetupPanelLoadingHelpPanel()
	{
		//THIS IS ONLY CALLED WHEN PANEL LOADING PANEL IS CLICKED
		Metrics.Report(new string[]{"UWK", "Loading Message Open", string.Empty+UserManager.MyUser.userID+" - "+UserManager.MyUser.nickname});
		
		// Reports an open metric with the user's id and nickname, then lays out a small 250 by 75
		// panel.
		panelWidth = 250;
		panelHeight = 75;
		panelXPos = (CameraManager.ScreenWidth/2)-(panelWidth/2);
		panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10;	// add in some padding
		titleIconImg = aboutIconImg;
		titleIconWidth = 51;
		titleIconHeight = 47;
		titleIconXPos = 5;
		titleIconYPos = 15;
		titleTxt = string.Empty;
		titleWidth = 325;
		titleHeight = 0;
		titleXPos = titleIconXPos+titleIconWidth;
		titleYPos =	0;
		closeXPos = panelWidth-closeWidth-5;
		
		panelLoadingTextWidth = panelWidth;
		// With titleHeight and titleYPos both 0, the text spans the full 75-pixel height.
		panelLoadingTextHeight = panelHeight-titleHeight-titleYPos;
		panelLoadingTextXPos = 15;
		// The text follows the icon's vertical position, 15 + 7 = 22.
		panelLoadingTextYPos = titleIconYPos+7;

		panelLoadingTextContent = MessageManager.Singleton.helpMessages.panelLoadingTxt.Replace("[n]", " \n\n");
		
		isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.PanelLoadingHelp;
		
		DrawCloseButton();
	}
	private void DrawPanelLoadingHelpPanel()
	{
		DrawSharedContent();

		// draw text content
		GUI.Label(new Rect(panelLoadingTextXPos, panelLoadingTextYPos, panelLoadingTextWidth, panelLoadingTextHeight), panelLoadingTextContent, "txt-about");
		
		// end main panel group
		GUI.EndGroup();
		// draw the close button last so it appears on top of all others
		DrawCloseButton();
	}
	//PANEL LOADING HELP END
	
	//// INVITE PANEL METHODS
	public void LoadInviteRewards()
	{
		// Fetches the global reward list whenever the API loads; each successful parse replaces
		// allInviteRewards.
		PelranoLog.Ben("LOAD INVITE REWARDS");
		
		// start invite link request process
		HTTP.Request rewardsRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("inviteRewards", null));
		rewardsRequest.Send(delegate(HTTP.Request request)
		{
			// On a failed request the callback returns before assigning, so the previous list is
			// kept.
			if (NetworkManager.Singleton.NetworkError(request, false)) return;
			
			// If the response does not parse to an array, the field becomes null and the grid
			// draws no rewards.
			allInviteRewards = request.response.Array;
			if (allInviteRewards == null)
			{
				Debug.LogWarning("Could not parse global invite rewards!");
				return;
			}
			
			// One column per reward plus a buffer between neighbours: 3 rewards 80 wide with a 10
			// buffer give 240 + 20 = 260. An empty list gives minus one buffer.
			rewardGroupWidth = rewardGroupObjWidth*allInviteRewards.Count+(rewardGroupInnerBuffer*(allInviteRewards.Count-1));
			
			// The images load in a coroutine because each one waits for local variant data and
			// then a download.
			StartCoroutine(LoadInviteRewardVariantImages());
		});
	}
	
	/// <summary>
	/// Refreshes the user's reward records, then for each one fetches the inviting user's info and,
	/// if it has an avatar, the avatar image. Neither parameter is read; the URL comes from
	/// UserManager.MyUser.
	/// </summary>
	public void UpdateMyInviteRewards(UserData oldUser, UserData user)
	{
		// Cleared at once, so until the response arrives the grid shows every reward as unclaimed
		// and without a claim button.
		myInviteRewards = null;
		
		// start my invite rewards request process
		HTTP.Request myRewardsRequest = new HTTP.Request("get", NetworkManager.Singleton.api.baseURL+(UserManager.MyUser.urls["inviterewards"] as string));
		myRewardsRequest.Send(delegate(HTTP.Request request)
		{
			if (NetworkManager.Singleton.NetworkError(request, false)) return;
			
			myInviteRewards = request.response.Array;
			if (myInviteRewards == null)
			{
				Debug.LogWarning("Could not parse invite rewards!");
				return;
			}
			
			// Each record gets a null userImg entry so the grid can test the key; the entry is
			// filled only if an avatar downloads.
			foreach(Hashtable inviteReward in myInviteRewards)
			{
				inviteReward.Add("userImg", null);
				
				PelranoLog.Ben("MY INVITE REWARD GRAB USER INFO AT URL = "+(NetworkManager.Singleton.api.baseURL+((inviteReward["urls"] as Hashtable)["fromuser"] as string)));
				HTTP.Request newRequest = new HTTP.Request("get", NetworkManager.Singleton.api.baseURL+((inviteReward["urls"] as Hashtable)["fromuser"] as string));
				// Only a body that fails to parse as an object stops this inner callback.
				newRequest.Send(delegate(HTTP.Request infoRequest)
				{
					Hashtable infoHashtable = infoRequest.response.Object;
					if (infoHashtable == null)
					{
						Debug.LogWarning("Could not parse user info!");
						return;
					}
					
					string avatarURL = infoHashtable["avatar"] as string;
					
					// A missing or empty avatar leaves userImg null, so the grid falls back to a
					// default image.
					if(avatarURL == null || avatarURL.Length == 0)
					{
						// no need to even try and get avatar image
						PelranoLog.Ben("INVITE REWARD - AVATAR_URL == NULL");
						return;
					}
					PelranoLog.Ben("INVITE REWARD - AVATAR_URL == "+avatarURL);
					
					// The avatar lands on this reward, also when several share a userid.
					StartCoroutine(LoadAvatarForClaimedReward(inviteReward, avatarURL));
				});
			}
		});
	}
	
	/// <summary>
	/// Downloads an avatar and stores it on the given reward record, which is found by reference in
	/// the current list.
	/// </summary>
	private IEnumerator LoadAvatarForClaimedReward(Hashtable reward, string avatar_url)
	{
		PelranoLog.Ben("LoadAvatarForClaimedReward - avatar_url ="+avatar_url);
		
		// A URL that starts with http in any letter case is used as is; anything else is taken as
		// relative, so avatars/a.png becomes imageAssetsURL followed by avatars/a.png.
		string fullImageFilePath = (avatar_url.IndexOf("http",StringComparison.OrdinalIgnoreCase) == 0)
			? avatar_url : NetworkManager.Singleton.api.imageAssetsURL + avatar_url;
		
		WWW imageBundleRequest = new WWW(fullImageFilePath);
		// Yielding the WWW suspends the coroutine until the download finishes.
		yield return imageBundleRequest;
		
		if(NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath))
		{
			// Error
			PelranoLog.Ben("GUIFloatingPanel - LoadAvatarForClaimedReward Avatar img load - NETWORK ERROR");
			yield break;
		}
		Texture2D avatar = imageBundleRequest.texture;
		
		// myInviteRewards may have been cleared or replaced by a newer request while this download
		// ran; the avatar is then dropped, and the new list loads its own.
		if(myInviteRewards == null)
		{
			yield break;
		}
		foreach(Hashtable inviteReward in myInviteRewards)
		{
			// Matches by reference, not by userid or variant id.
			if(inviteReward == reward)
			{
				//MATCH
				PelranoLog.Ben("FOUND CORRECT INVITE TO UPDATE REWARD INFO! = "+(int)inviteReward["userid"]);
				
				inviteReward["userImg"] = avatar;
				break;
			}
		}
	}
	
	/// <summary>
	/// Walks the global rewards in order, waits for each variant's local data, then downloads a
	/// 140x140 image into the entry's variantImg key.
	/// </summary>
	private IEnumerator LoadInviteRewardVariantImages()
	{
		//THIS GRABS OUR VARIANT IMGS FOR INVITE REWARDS
		PelranoLog.Ben("LoadInviteRewardVariantImages");
		
		foreach(Hashtable inviteReward in allInviteRewards)
		{
			// Polls every 0.1 seconds until the database holds the variant; a variant that never
			// arrives stalls the rest of the list.
			while(!DatabaseManager.IsItemLocalForVariant((int)inviteReward["itemvariantid"], false, false))
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			// Hashtable.Add throws if variantImg already exists on the entry; the null entry makes
			// the grid use the default image until the texture is set.
			inviteReward.Add("variantImg", null);
			string fileName = DatabaseManager.GetVariantImageURL((int)inviteReward["itemvariantid"]);
			
			// request a 140x140 image for this reward variant
			fileName = fileName.Replace("%s", "140x140");
			
			// Same absolute-or-relative rule as the avatar download, but relative names are
			// prefixed with baseAssetURL.
			string fullImageFilePath = (fileName.IndexOf("http",StringComparison.OrdinalIgnoreCase) == 0)
				? fileName : NetworkManager.Singleton.api.baseAssetURL + fileName;
			
			PelranoLog.Ben("inviteReward Variant FINAL FINAL url = "+fullImageFilePath);
			
			// Start a download of the given URL
			WWW imageBundleRequest = new WWW(fullImageFilePath);
			yield return imageBundleRequest;
			
			if(NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath))
			{
				// Error
				PelranoLog.Ben("GUIFloatingPanel - inviteReward Variant img load - NETWORK ERROR");
				// The first failed download ends the loop, so later rewards keep the default
				// image.
				break;
			}
			inviteReward["variantImg"] = imageBundleRequest.texture;
			PelranoLog.Ben("inviteReward TEXTURE PROPERLY SET = "+fileName);
		}
	}
	
	public static Hashtable GetInitialRewardData()
	{
		// Needs the global list loaded with at least one entry: a null list throws
		// NullReferenceException and an empty one ArgumentOutOfRangeException.
		return (Hashtable)singleton.allInviteRewards[0];
	}
	
	public static void SetupInvitePanel()
	{
		singleton._SetupInvitePanel();
	}
	private void _SetupInvitePanel()
	{
		panelWidth = 640;
		panelHeight = 425;
		panelXPos = (CameraManager.ScreenWidth/2)-(panelWidth/2);
		// Anchored to the bottom of the screen, 20 pixels above the personal panel's buttons: with
		// no vertical offset, a 768-high screen and 40-high buttons give 768 - 40 - 20 - 425 =
		// 283.
		panelYPos = (CameraManager.ScreenVOffset + CameraManager.ScreenHeight) - GUIPersonalPanel.btnHeight - 20 - panelHeight;
		
		closeXPos = panelWidth-closeWidth-5;
		
	
		//GUIMasterManager GRID		s------------------------------------
		
		LEIconXPos = 25;
		LEIconYPos = 15;
		titleTxt = "Invite a friend to elneDex";
		// The title sits to the right of the 75-wide icon at 25 + 75 + 10 = 110 and spans the rest
		// of the panel, 640 - 110 = 530.
		titleXPos = LEIconXPos+LEIconWidth+10;
		titleYPos =	LEIconYPos+8;
		titleWidth = panelWidth-titleXPos;
		titleHeight = 30;
		
		subTitleXPos = titleXPos;
		subTitleYPos = titleYPos+titleHeight;
		subTitleWidth = titleWidth;
		subTitleHeight = 16;
		
		
		// setup coordinates for common that repeat group
		rewardNameWidth = rewardGroupObjWidth;
		claimedStatusPixelWidth = rewardGroupObjWidth;
		claimedTxtWidth = rewardGroupObjWidth;
		rewardVariantWidth = rewardGroupObjWidth;
		
		// The reward grid starts below the icon, at 15 + 75 = 90.
		rewardGroupYPos = LEIconYPos+LEIconHeight;
	
		rewardNameYPos = 0;
		// In each reward column the items stack as name, variant image, status strip, claimed text
		// or claim button, and user image, with rewardVertBuffer gaps; the variant starts half a
		// buffer (2.5) below the name.
		rewardVariantYPos = rewardNameYPos+rewardNameHeight+(rewardVertBuffer/2);
		claimedStatusPixelYPos = rewardVariantYPos+rewardVariantHeight;
		claimedTxtYPos = claimedStatusPixelYPos+claimedStatusPixelHeight+rewardVertBuffer;
		userDefaultImgYPos = claimedTxtYPos+claimedTxtHeight+rewardVertBuffer;
		
		userDefaultImgXPos = (rewardGroupObjWidth/2)-(userDefaultImgWidth/2);
		claimBtnXPos = (rewardGroupObjWidth/2)-(claimBtnWidth/2);
		// The claim button takes the claimed text's slot, 4 pixels higher, since only one of the
		// two is drawn for each reward.
		claimBtnYPos = claimedTxtYPos-4;
	
		// setup total panel area
		rewardGroupHeight = (rewardVertBuffer*3)+rewardNameHeight+claimedStatusPixelHeight+claimedTxtHeight+rewardVariantHeight+userDefaultImgHeight;
		
		// Centres with rewardGroupWidth as it is at setup time; a width computed by a later
		// LoadInviteRewards applies from the next setup.
		rewardGroupXPos = ((panelWidth/2)-(rewardGroupWidth/2));
		
		bottomInviteXPos = 0;
		bottomInviteYPos = rewardGroupYPos+rewardGroupHeight+5;
		// The bottom section fills the rest of the panel below the grid.
		bottomInviteHeight = panelHeight-bottomInviteYPos;
		
		horizontalLineYPos = 0;
		horizontalLineXPos = (panelWidth/2)-(horizontalLineWidth/2);
		
		avatarXPos = rewardGroupOuterBuffer+10;
		avatarYPos = horizontalLineYPos+horizontalLineHeight+10;
		
		inviteDefaultMessage = "ElneDex is the world's first social digital ocean to download, explore, and share! If you love the ocean download it at oceangame.example!";
		inviteMessage = inviteDefaultMessage;
		inviteMessageTxtXPos = avatarXPos+avatarWidth+10;
		inviteMessageTxtYPos = avatarYPos;
		
		facebookWidth = 45;
		facebookHeight = 45;
		// Bottom-row controls are laid out right to left: the Facebook button 15 from the right
		// edge at 640 - 45 - 15 = 580, the 50-wide or label at 530, then submit, email and name,
		// each to the left of the one before.
		facebookXPos = panelWidth-facebookWidth-15;
		// Y positions inside the bottom group put each control's bottom edge bottomVBuffer above
		// the group's bottom.
		facebookYPos = bottomInviteHeight-facebookHeight-bottomVBuffer;
		
		orWidth = 50;
		orXPos = facebookXPos-orWidth;
		orYPos = facebookYPos;
		orHeight = facebookHeight;
		
		submitXPos = orXPos-submitWidth;
		submitYPos = bottomInviteHeight-submitHeight-bottomVBuffer;
		
		emailTxt = emailDefaultTxt;
		emailTxtXPos = submitXPos-emailTxtWidth-10;
		emailTxtYPos = bottomInviteHeight-emailTxtHeight-bottomVBuffer;
		
		nameTxt = nameDefaultTxt;
		nameTxtXPos = emailTxtXPos-nameTxtWidth-10;
		nameTxtYPos = bottomInviteHeight-nameTxtHeight-bottomVBuffer;
		
		sendPromptTxt = "Send an invite ";
		sendPromptXPos = 0;
		sendPromptYPos = facebookYPos;
		sendPromptHeight = facebookHeight;
		// The prompt runs from the left edge to 10 pixels short of the name field.
		sendPromptWidth = nameTxtXPos-10;
		
		
		//GUIMasterManager GRID		e------------------------------------
		
		isPanelSetupComplete = true;
		// Reset so the form fields show again instead of the sending label.
		isInviteSent = false;
		panelToDraw = FloatingPanelType.Invite;
	}
	/// <summary>
	/// Draws the icon and titles, a grid of reward columns matched to the user's records, then a
	/// bottom section with the message, the email form and a Facebook button. Groups nest as panel,
	/// grid, column, and then panel and bottom section, and each closes in reverse order.
	/// </summary>
	private void DrawInvitePanel()
	{
		DrawSharedContent();
	
		//GUIMasterManager GRID		s------------------------------------
		
		// star icon + LEIcon
		GUI.DrawTexture(new Rect(LEIconXPos, LEIconYPos, LEIconWidth, LEIconHeight), LEIcon);
		
		//Title
		GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), titleTxt, "txt-invite-title");
		
		//Subtitle
		GUI.Label(new Rect(subTitleXPos, subTitleYPos, subTitleWidth, subTitleHeight), subTitleTxt, "txt-invite-subtitle");
		
		//Invite Rewards Grid
		GUI.BeginGroup(new Rect(rewardGroupXPos, rewardGroupYPos, rewardGroupWidth, rewardGroupHeight));
		float rewardObjXPos = 0;
		
		// Nothing is drawn in the grid until the global list has loaded.
		if(allInviteRewards != null)
		{
			foreach(Hashtable inviteReward in allInviteRewards)
			{
				Hashtable myReward = null;
				
				// lookup my reward data in case it refers to a variant that exists in my collection
				if(myInviteRewards != null)
				{
					foreach(Hashtable myLookupReward in myInviteRewards)
					{
						// The user's record for a reward is the first one with the same item
						// variant id; if none is found, the reward shows unclaimed with no claim
						// button.
						if((int)inviteReward["itemvariantid"] == (int)myLookupReward["itemvariantid"])
						{
							myReward = myLookupReward;
							break;
						}
					}
				}
			
				GUI.BeginGroup(new Rect(rewardObjXPos, 0, rewardGroupObjWidth, rewardGroupHeight));
				
				GUI.Label(new Rect(0, rewardNameYPos, rewardNameWidth, rewardNameHeight), inviteReward["name"] != null ? (string)inviteReward["name"] : "A Unique Species", "txt-invite-rewardname");
				GUI.DrawTexture(new Rect(0, rewardVariantYPos, rewardVariantWidth, rewardVariantHeight), ((inviteReward != null && inviteReward["variantImg"] != null) ? (Texture2D)inviteReward["variantImg"] : rewardVariantDefaultImg));
				// A non-null claimedAt marks a reward as claimed and picks the claimed pixel
				// texture.
				GUI.DrawTexture(new Rect(0, claimedStatusPixelYPos, claimedStatusPixelWidth, claimedStatusPixelHeight), ((myReward != null && myReward["claimedAt"] != null) ? claimedPixel : unclaimedPixel));
				if(myReward != null && myReward["claimedAt"] != null)
				{
					GUI.Label(new Rect(0, claimedTxtYPos, claimedTxtWidth, claimedTxtHeight), claimedTxt, "txt-invite-claimed");
					
					// Claimed rewards fall back to the master manager's default avatar, and
					// unclaimed ones to userDefaultImg.
					GUI.DrawTexture(new Rect(userDefaultImgXPos, userDefaultImgYPos, userDefaultImgWidth, userDefaultImgHeight), ((myReward != null && myReward["userImg"] != null) ? (Texture2D)myReward["userImg"] : GUIMasterManager.singleton.defaultAvatar));
				}
				else
				{
					if(myReward != null)
					{
						// A claim button appears only for a record that exists but has no
						// claimedAt.
						if (GUI.Button(new Rect(claimBtnXPos, claimBtnYPos, claimBtnWidth, claimBtnHeight), string.Empty, "claim"))
						{
							// The catch covers building and sending the request; the callback runs
							// later, so exceptions thrown there fall outside it.
							try {
								// start claim link request process
								HTTP.Request newRequest = new HTTP.Request("post", NetworkManager.Singleton.api.baseURL+(myReward["urls"] as Hashtable)["claim"] as string);
								newRequest.Send(delegate(HTTP.Request request)
								{
									// After a successful claim the user's records are refetched,
									// so claimedAt shows up once that response arrives.
									if (NetworkManager.Singleton.NetworkError(request, false)) return;
									
									// update my invite rewards
									UpdateMyInviteRewards(null, UserManager.MyUser);
	
									// purchase complete telemetry
									NetworkManager.Singleton.PurchaseComplete((int)myReward["itemvariantid"], 1);
									
									// The response's rewardVariant object goes to the database as
									// the newly owned item, and DynamicCritterManager is then told
									// that one item changed.
									Hashtable results = request.response.Object;
									Hashtable ownedVariant = (Hashtable)results["rewardVariant"];
									if (ownedVariant == null)
									{
										log.Error("Claimed reward had no ownedVariant");
										return;
									}
									
									// A false result is only logged; the change notification still
									// follows.
									if (!DatabaseManager.UpdateSingularOwnedItem(ownedVariant))
									{
										log.Error("Did not get a 'changed' result from UpdateSingularOwnedItem");
									}
									DynamicCritterManager.OwnedItemsChanged(1);
								});
							}catch{
								//try/catch - do nothing for now incase its too spamy
							}
						}
					}
					
					GUI.DrawTexture(new Rect(userDefaultImgXPos, userDefaultImgYPos, userDefaultImgWidth, userDefaultImgHeight), ((myReward != null && myReward["userImg"] != null) ? (Texture2D)myReward["userImg"] : userDefaultImg));
				}
				
				// Moves the column origin by one width plus the inner buffer, the same spacing as
				// the rewardGroupWidth formula.
				rewardObjXPos = rewardObjXPos+rewardGroupObjWidth+rewardGroupInnerBuffer;
				
				GUI.EndGroup();
			}
		}
		GUI.EndGroup();
		
		GUI.BeginGroup(new Rect(bottomInviteXPos, bottomInviteYPos, panelWidth, bottomInviteHeight));
		
		// horizontal line below top
		GUI.DrawTexture(new Rect(horizontalLineXPos, horizontalLineYPos, horizontalLineWidth, horizontalLineHeight), horizontalLine);
		
		GUI.DrawTexture(new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight), currentAvatar);
		GUI.Label(new Rect(inviteMessageTxtXPos, inviteMessageTxtYPos, inviteMessageTxtWidth, inviteMessageTxtHeight), inviteMessage, "txt-invite-message");
		
		// isInviteSent swaps the form for a sending label until the next setup.
		if(!isInviteSent)
		{
			GUI.Label(new Rect(sendPromptXPos, sendPromptYPos, sendPromptWidth, sendPromptHeight), sendPromptTxt, "txt-invite-sendprompt");
		 	
			// TextField returns the edited text each frame and caps input at nameTxtMaxLength
			// characters.
			nameTxt = GUI.TextField(new Rect(nameTxtXPos, nameTxtYPos, nameTxtWidth, nameTxtHeight), nameTxt, nameTxtMaxLength, "textfield-gray");
			emailTxt = GUI.TextField(new Rect(emailTxtXPos, emailTxtYPos, emailTxtWidth, emailTxtHeight), emailTxt, emailTxtMaxLength, "textfield-gray");
			
			if (GUI.Button(new Rect(submitXPos, submitYPos, submitWidth, submitHeight), string.Empty, "submit"))
			{
				DebugDisplay.AddDebugText("invite BUTTON");
				// Submitting needs a non-empty message, name and email, with name and email
				// changed from their prompt text; the email format is not checked.
				if(inviteMessage != string.Empty && emailTxt != string.Empty && nameTxt != string.Empty && nameTxt != nameDefaultTxt && emailTxt != emailDefaultTxt)
				{
					// send email to the specified email address through the API
					Hashtable inviteData = new Hashtable();
					inviteData["toemail"] = emailTxt;
					inviteData["toname"] = nameTxt;
					inviteData["message"] = inviteMessage;
					inviteData["sendemail"] = true;
					// Posts to the user's invite URL with sendemail set; the callback only reports
					// a metric.
					HTTP.Request sendInviteRequest = new HTTP.Request("post", NetworkManager.Singleton.api.baseURL + UserManager.MyUser.urls["invite"], inviteData);
					sendInviteRequest.Send(delegate(HTTP.Request request)
					{
						if (NetworkManager.Singleton.NetworkError(request, false))
						{
							Metrics.Report(new string[] { "Invite", "Failed", "Email" });
							return;
						}
						Metrics.Report(new string[] { "Invite", "Sent", "Email" });
					});
					// close the panel when the email is sent for now
					GUIStateManager.CloseFloatingPanel();
					// open up a panel to let people know their invite was sent
					MessageManager.InviteSent();
					// The panel closes without waiting for the response, and the flag stays set
					// until the invite panel is set up again.
					isInviteSent = true;
				}
				else
				{
					DebugDisplay.AddDebugText("EMAIL NOT VALID!");
				}
			}
			GUI.Label(new Rect(orXPos, orYPos, orWidth, orHeight), orTxt, "txt-or");
		
			// FACEBOOK BUTTON
			if (GUI.Button(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, "facebook"))
			{
				// Opens a separate Facebook invite panel and leaves this one as it is.
				PanelManager.ShowPanel("FacebookInvite");
				Metrics.Report(new string[] { "Invite", "OpenPanel", "Facebook" });
			}
		}
		else
		{
			// INVITE SENDING AT MOMEET
			GUI.Label(new Rect((panelWidth/2)-40, submitYPos, submitWidth, submitHeight), "SENDING...", "txt-or");
		}
		
		// Closes the bottom section; the next EndGroup closes the panel group opened in
		// DrawSharedContent.
		GUI.EndGroup();
		
		GUI.EndGroup();	// end main panel group
		
		// draw the close button last so it appears on top of all others
		DrawCloseButton();
	}
	
	/// <summary>
	/// A null avatar resets to the configured default, so currentAvatar ends up null only when
	/// defaultAvatar is.
	/// </summary>
	public static void UpdateDefaultAvatar(Texture2D new_avatar)
	{
		if(new_avatar == null)
		{
			singleton.currentAvatar = singleton.defaultAvatar;
		}else{
			singleton.currentAvatar = new_avatar;
		}
	}
	
	public static void SetupPhotoPanel()
	{
		singleton._SetupPhotoPanel();
	}
	private void _SetupPhotoPanel()
	{
		panelWidth = 600;
		panelHeight = 280;
		panelXPos = (CameraManager.ScreenWidth/2)-(panelWidth/2);
		panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10;	// add in some padding
		titleIconImg = photoImg;
		titleIconWidth = 51;
		titleIconHeight = 47;
		titleIconXPos = 5;
		titleIconYPos = 5;
		titleTxt = "Share your Photo!";
		titleWidth = 325;
		titleHeight = 60;
		titleXPos = titleIconXPos+titleIconWidth;
		titleYPos =	0;
		closeXPos = panelWidth-closeWidth-5;
		
		photoXPos = 15;
		// The photo sits 20 below the title at y 80, and the share text starts 20 to its right at
		// 15 + 320 + 20 = 355, leaving 600 - 355 - 20 = 225 of width.
		photoYPos = titleYPos+titleHeight+20;
		
		facebookWidth = 60;
		facebookHeight = 60;

		shareTxtXPos = photoXPos+photoWidth+20;
		shareTxtYpos = photoYPos;
		shareTxtWidth = panelWidth-shareTxtXPos-20;
		shareTxtHeight = 90;
		postMessage = postDefaultMessage;
		postMessageTxtWidth = shareTxtWidth;
		postMessageTxtHeight = 60;
		postMessageTxtXPos = shareTxtXPos;
		// The message field overlaps the last 25 pixels of the 90-high share text, starting at 80
		// + 90 - 25 = 145.
		postMessageTxtYPos = shareTxtYpos+shareTxtHeight-25;
		okXPos = shareTxtXPos+(shareTxtWidth/2)-(okWidth/2);
		// The OK button is centred under the share column, 10 above the panel bottom: 280 - 50 -
		// 10 = 220.
		okYPos = panelHeight-okHeight-10;
		
		shareTxt = "Connect to Facebook to share photos with your friends!";
		facebookXPos = shareTxtXPos+(shareTxtWidth/2)-(facebookWidth/2);
		facebookYPos = shareTxtYpos+shareTxtHeight+20;
		
		GUIStateManager.holdPhotoPanelOpenForLogin = false;	// if returning after login, used this flag

		isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.Photo;
	}
	/// <summary>
	/// Reports the share, passes the message to PhotoManager, clears the login hold and closes the
	/// panel; it is called both directly and from the Facebook auth callback.
	/// </summary>
	private void PostPhoto(string message)
	{
		PelranoLog.Ben("POST PHOTO TO FACEBOOK!");
		
		Metrics.Report(new string[]{"Photo", "Share-Facebook", string.Empty+UserManager.MyUser.userID+" - "+UserManager.MyUser.nickname});
		
		PhotoManager.SharePhoto(message);
		
		GUIStateManager.holdPhotoPanelOpenForLogin = false;	// make sure it is false no matter whats happening
		
		GUIStateManager.CloseFloatingPanel();
	}
	private void DrawPhotoPanel()
	{
		DrawSharedContent();
		
		//GUIMasterManager GRID		s------------------------------------
		
		//photo
		GUI.Label(new Rect(photoXPos, photoYPos, photoWidth, photoHeight), PhotoManager.CurrentPhoto());
		
		//sharetxt
		GUI.Label(new Rect(shareTxtXPos, shareTxtYpos, shareTxtWidth, shareTxtHeight), shareTxt, "txt-photo");
		
		// From the second drawn frame on, the label shows this text rather than the one set in
		// setup.
		shareTxt = "Share this photo on facebook";
		postMessage = GUI.TextField(new Rect(postMessageTxtXPos, postMessageTxtYPos, postMessageTxtWidth, postMessageTxtHeight), postMessage, postMessageMaxLength, "textfield-gray");
		
			// ok button clicked
		if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight), string.Empty, "ok"))
		{
			// A connected user posts at once; otherwise Facebook auth is requested and the post
			// happens in its callback.
			if(UserManager.MyUser.FacebookConnected)
			{
				PostPhoto(postMessage);
			}
			else
			{
				// Must connect to Facebook before we can share
				Metrics.Report(new string[]{"Photo", "ConnectToShare-Facebook", string.Empty+UserManager.MyUser.userID+" - "+UserManager.MyUser.nickname});
				
				// Set before the auth call; PostPhoto clears it on success, while a refusal leaves
				// it set until the close button or the next photo setup clears it.
				GUIStateManager.holdPhotoPanelOpenForLogin = true;	// holds open panel while we wait for response from FACEBOOK
				Facebook.ShowAuth("publish_stream,offline_access", delegate(bool authorized){
					// postMessage is read when the callback runs, not when OK was clicked.
					if(authorized)
					{
						Metrics.Report(new string[]{"Photo", "Connected-Facebook", string.Empty+UserManager.MyUser.userID+" - "+UserManager.MyUser.nickname});
						// Logged into Facebook now share on Facebook
						PostPhoto(postMessage);
					}
					else
					{
						Metrics.Report(new string[]{"Photo", "NotConnected-Facebook", string.Empty+UserManager.MyUser.userID+" - "+UserManager.MyUser.nickname});
					}
				});
			}
		}
		
		// Ends the panel group opened in DrawSharedContent before the close button is drawn, as
		// the other panels do.
		GUI.EndGroup();
		
		DrawCloseButton();
	}
	//// INVITE AND PHOTO PANEL
	#endregion
}

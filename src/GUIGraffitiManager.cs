/*
 * Draws the immediate-mode overlay UI for the 3D scene and manages how it fades in and out. Update
 * reads the mouse and keyboard, then decides whether the shared currentAlpha should fade up, or
 * fade down after 3.2 idle seconds. PelranoOnGUI then draws, using that alpha, the intro screen,
 * the travel, gallery and coming-soon UIs, the HUD panels, messages, Facebook prompts and the
 * loading icon. Static entry points reach the instance through the singleton set in Awake, and
 * many of them only set flags that the next PelranoOnGUI pass reads. Coroutines delay prompts,
 * download textures with WWW and run the fade timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIGraffitiManager : GUIManagerBase
{
	/// <summary>
	/// Logger named after this class's full type name; here it carries debug and trace output about
	/// the travel panel and the destination list.
	/// </summary>
	private static Log log = Log.GetLog(typeof(GUIGraffitiManager).FullName);
    
	/// <summary>
	/// Assigned in Awake to the instance that woke; static members dereference it, and only some of
	/// them return early when it is null.
	/// </summary>
	private static GUIGraffitiManager singleton;
	
	public static GUIGraffitiManager Singleton
	{
		get
		{
			return singleton;
		}
	}
	
	// THE SKIN ON WHICH GUIGRAFFITI WILL USE
	public GUISkin GUISkinRef;
	/// <summary>
	/// The message skins below are put into GUI.skin just before the matching manager draws in
	/// PelranoOnGUI, and GUISkinRef is restored afterwards.
	/// </summary>
	public GUISkin GUIMessageSkinRef;
	public GUISkin GUITutorialSkinRef;
	public GUISkin GUISideMessageSkinRef;
	public GUISkin GUIInfoPanelMessageSkinRef;
	
	///////////////////////////////////////////////////
	
	public Texture2D welcomeScreenBG;
	
	/// <summary>
	/// Full-screen texture drawn during the intro camera; DrawLoadingScreen lowers
	/// loadingScreenAlpha, and once it reaches 0 drawLoadingScreen is cleared so it stops drawing.
	/// </summary>
	public Texture2D loadingScreen;	
	private bool drawLoadingScreen = true;
	private float loadingScreenAlpha = 1.0f;
	
	/// <summary>
	/// The intro image is shown when isLoadingIconImageIntro is true and travelingIcon otherwise;
	/// both use the same corner rect in DrawLoadingIcon.
	/// </summary>
	public Texture2D loadingIcon;
	public Texture2D travelingIcon;
	/// <summary>
	/// Set by StartLoadingIcon and StartTravelingIcon; cleared by DrawLoadingIcon once a requested
	/// stop has faded to 0.
	/// </summary>
	private bool displayLoadingIcon = false;	
	private bool isLoadingIconImageIntro = true;
	
	/// <summary>
	/// Pulses between a floor of 0.3 and 1 while the icon is shown; the floor drops to 0 once
	/// LoadingIconToStopDisplayAfterFade is set.
	/// </summary>
	private float loadingIconAlpha = 0f;
	private bool LoadingIconIsFadingDown = false;
	private bool LoadingIconIsFadingUp = false;
	/// <summary>
	/// Set by StopLoadingIcon; makes the next fade-down end at 0 and hide the icon, and makes
	/// StartLoadingIconAfterDelay skip starting the intro icon.
	/// </summary>
	private bool LoadingIconToStopDisplayAfterFade;
	
	/// <summary>
	/// Recomputed by DrawMenuBar each time it lays out the bar; they are measured inside the
	/// menubar group, not on screen.
	/// </summary>
	private float storeBtnYOrigin;
	private float inventoryBtnYOrigin;	
	private float travelBtnYOrigin;
	
	/// <summary>
	/// While true, PelranoOnGUI draws loadingPercentageText, but only in intro or travel camera
	/// mode.
	/// </summary>
	private bool loadingPercentageActive;
	/// <summary>
	/// Whole percent from 0 to 100, written by SetLoadingPercentage.
	/// </summary>
	private int loadingPercentage = 0;
	
	/// <summary>
	/// Rect for the percentage label; its Y is subtracted from CameraManager.ScreenTop rather than
	/// used as an offset from 0.
	/// </summary>
	private float longWaitMessageXPos = 10;
	private float longWaitMessageYPos = 30;
	private float longWaitMessageWidth = 50;
	private float longWaitMessageHeight = 50;
	
	//
	
	private float menubarGroupXOrigin;
	/// <summary>
	/// Screen Y of the menubar group as last computed by DrawMenuBar; it stays 0 until then,
	/// GetMenubarGroupYPos returns it, and DrawToolTip reuses it for its group.
	/// </summary>
	private float menubarGroupYOrigin;
	private float menubarGroupWidth;
	private float menubarGroupHeight = 250;
		
	// MENU BAR
	private bool displayMenubar = false;	
	
	//
	
	// INFO AREA TOP
	public Texture2D waldoFishIcon;
	
	/// <summary>
	/// Background of the sphere info strip that DrawSphereInfo draws at the top centre of the
	/// screen.
	/// </summary>
	public Texture2D sphereInfoAreaBGImg;
	public Texture2D sphereInfoFishIcon;
	
	/// <summary>
	/// Width of that strip; DrawMigrationFrame also uses it to size the two top corner pieces.
	/// </summary>
	private float sphereInfoAreaWidth = 454;	
	
	private float waldoIconAlpha = 0;	
	
	//
	
	// FISH INFO FRAME
	private Texture2D getInfoSpeciesPicture;
	/// <summary>
	/// Filled by the avatar branch of ReallyLoadImageThumbnail, with GUIMasterManager's default
	/// avatar when the download fails.
	/// </summary>
	private Texture2D getInfoMakerPicture;
	
	public Texture2D notificationInfoImgFrame;
	
	public Texture2D infoLeftBackgroundImage;
	public Texture2D infoRightBackgroundImage;
	
	public Texture2D infoCloseBtn;
	public Texture2D infoOwnedBar;

	/// <summary>
	/// Set by OpenInfoPanel; cleared by CloseInfoPanel, by the fade-out in
	/// UpdateGuiTransparencyBasedOnMouseMovement and by ownership mode.
	/// </summary>
	private bool isInfoPanelsDisplayed = false;
	/// <summary>
	/// Request flag set by UpdateInfoPanel; PelranoOnGUI calls OpenInfoPanel on its next pass
	/// through the main HUD branch, which clears it.
	/// </summary>
	private bool toUpdateInfoPanels = false;
	/// <summary>
	/// Copy of infoVariantID taken when the panel actually opens.
	/// </summary>
	private int variantInInfoPanel;
	
	//

	public Texture2D tooltipBG;	
	/// <summary>
	/// Looked up from GUISkinRef in Start, so it is null until Start has run.
	/// </summary>
	private GUIStyle GUIToolTipStyle;	
	
	/// <summary>
	/// Reset at the top of PelranoOnGUI. SetupToolTip sets it to true while it runs and leaves it
	/// true when the hovered control matches, so later "if (!tooltipDisplay)" calls in the same
	/// pass are skipped.
	/// </summary>
	private bool tooltipDisplay = false;
	private float tooltipDisplayXOrigin;
	private float tooltipDisplayYOrigin;
	
	//

	private GUIStyle primaryIconStyle;	
	/// <summary>
	/// Shared style whose fontSize DrawOwnershipFrame changes between labels; the last size set
	/// (16) stays on it afterwards.
	/// </summary>
	private GUIStyle infoPanelTextWht;
	private GUIStyle variantSelectionStyle;
	
	//
	public string lastTooltip = string.Empty;
	//
	private bool isMouseHoverStateSetByToolTip;
	
	/// <summary>
	/// Parameterless callback run by ExecuteFuncAfterDelay after its wait.
	/// </summary>
	public delegate void DelayedFunction();
	
	//
	public Texture2D sphereInfoTextUserIcon;
	/// <summary>
	/// The user icon shown in the sphere info strip and on the photo panel is
	/// sphereInfoTextUserIcon, which SetSphereInfoUserIcon replaces at run time.
	/// </summary>
	public Texture2D defaultUserIcon;
	public Texture2D defaultFlagIcon;
	//
	
	//
	public Texture2D passportBG;
	public Texture2D clicksBG;
	public Texture2D clicksCountIcon;
	public Texture2D clicksGoalIcon;
	
	/// <summary>
	/// Target of the info panel, written by UpdateInfoPanel and handed to
	/// GUIStateManager.UpdateInfo by OpenInfoPanel.
	/// </summary>
	private int infoVariantID;
	private int infoVariantOwnerUserID;
	private int infoVariantOwnedID;
	private bool infoVariantOwnedFirstClick;
	/// <summary>
	/// Set by DrawFirstSightingMessage and cleared by RemoveVariantAndMakerInfo.
	/// </summary>
	private bool drawFirstSightingMessage;

    //
    public Texture2D migrationFrame;
    public Texture2D migrationFrameTopLeft;
    public Texture2D migrationFrameTopRight;

    public Texture2D ownershipFrame;
    public Texture2D ownershipFrameBottom;
    public Texture2D ownershipFrameTop;

    /// <summary>
    /// True while an ownership or collection frame is up; UpdateInfoPanel returns without changes
    /// while it is set, so clicks on fish do not replace the frame's data.
    /// </summary>
    private bool isFullscreenFrameDisplayed = false;
    /// <summary>
    /// While true, PelranoOnGUI draws the ownership frame and skips the whole main HUD branch;
    /// DrawGraffitiOwnershipFrame clears it when the frame has faded out.
    /// </summary>
    private bool isInAgentOwnershipMode;
    /// <summary>
    /// Counts down by Time.deltaTime per PelranoOnGUI pass; UpdateCollectionFrame sets it to
    /// fullscreenFrameTime (3 s) when asked to use a timer.
    /// </summary>
    private float fullscreenFrameTimer;
    private float fullscreenFrameTime = 3f;
    /// <summary>
    /// Alpha of the ownership frame; fades up at 0.35 per second and down at 0.9 per second, so a
    /// full fade-in takes about 2.9 s and a fade-out about 1.1 s.
    /// </summary>
    private float fullscreenFrameAlpha = 1f;
    private bool fullscreenFrameIsFadingDown = false;
    private bool fullscreenFrameIsFadingUp = false;

    /// <summary>
    /// Text for the collection and ownership frames, filled by UpdateCollectionFrame.
    /// </summary>
    private string infoVariantName = string.Empty;
    private string infoMakerName = string.Empty;
    private string infoItemName = string.Empty;
    private string infoBirthplaceName = string.Empty;
    private string infoMakerLocation = string.Empty;

	//
	public Texture2D facebookConnectBG;
	public Texture2D facebookShareBG;
	
	/// <summary>
	/// The image on the Facebook panels: the default icon, the fish chosen for naming, a downloaded
	/// fish thumbnail, or the current photo.
	/// </summary>
	private Texture2D facebookConnectIcon;
	public Texture2D facebookConnectIconDefault;

    public Texture2D facebookSaveIconInactive;
	public Texture2D facebookSuccessfulPostBG;
	
	/// <summary>
	/// Image link passed to Facebook.SharePost, paired with whichever icon was set in
	/// facebookConnectIcon.
	/// </summary>
	private string facebookShareImgURL;
	private string facebookConnectText;
	private string facebookShareTitleText;
	
	/// <summary>
	/// Variant the connect prompt was opened for; StartCreatingSharePromptBasedOnConnectPromptType
	/// reuses it for the follow-up share prompt, and ResetFacebookShareVars sets it to -1.
	/// </summary>
	private int facebookConnectVariantIDRef;
	/// <summary>
	/// Chooses both the text of the follow-up share prompt and the success message; Blank selects
	/// the generic message.
	/// </summary>
	public ConnectPromptType facebookConnectType;
	/// <summary>
	/// Set when the player presses Connect on the connect prompt and reported by
	/// IsUserConnectingToFBViaPrompt.
	/// </summary>
	private bool isUserConnectingToFBViaPrompt = false;
	/// <summary>
	/// Once set by BlockAllFacebookPosts, the setup methods and
	/// StartCreatingSharePromptBasedOnConnectPromptType do nothing; nothing in this class sets it
	/// back to false.
	/// </summary>
	private bool blockAllFacebookPrompts;
	
	private bool displayFacebookConnectPanel = false;
	private bool displayFacebookSharePanel = false;
	private bool displayFacebookSuccessfulPost = false;
	
	/// <summary>
	/// Flags that other code sets and reads through the static UserShared and HasUserShared
	/// methods.
	/// </summary>
	private bool hasUserSharedFirstSighting = false;
	private bool hasUserSharedGlobalMigration = false;
	
	//
	private bool holdGraffitiCamForIntro = false;
	/// <summary>
	/// Set by MainMenuOpen and OpenStoreMenu, cleared by MainMenuClose.
	/// </summary>
	private bool isMainMenuVisible = false;
	
	// TO HOLD ALPHA OF MENU ITEMS	

	private float menubarAlpha = 1f;
	
	/// <summary>
	/// Menubar fade state; stepped in UpdateGuiTransparencyBasedOnMouseMovement at 0.9 per second
	/// down and 0.35 per second up.
	/// </summary>
	private bool menuBarIsFadingDown = false;
	private bool menuBarIsFadingUp = false;
	
	/// <summary>
	/// Recomputed by PelranoOnGUI; when true, the event stream and messages multiply their alpha by
	/// menubarAlpha instead of currentAlpha.
	/// </summary>
	private bool isMenuBarAlphaUsed = false;
	
	/// <summary>
	/// Cursor-driven fade state of the whole UI: fading up, or fully faded out after the idle
	/// timer's fade-down finished.
	/// </summary>
	private bool cursorIsFadingUp = false;
	private bool cursorIsFaded = false;
	//
	private bool fadeTimerStart;
	/// <summary>
	/// Set when activity happens while the 3.2 s idle timer is waiting; StartFadeTimer sees it on
	/// waking, clears it and skips the fade-down.
	/// </summary>
	private bool invalidateTransTimer;
	/// <summary>
	/// Lower limit of a fade-down; FadeCurrentAlphaDown clamps fadeValue to it, so with its default
	/// of 0 a full fade-down ends at alpha 0.
	/// </summary>
	private float fadeTo;
	private float fadeValue;	
	private float currentAlpha;	
	private float normalAlpha = 1f;
	/// <summary>
	/// Alpha change per second for the mouse-driven fades; from 1 to 0 at 0.35 per second takes
	/// about 2.9 s.
	/// </summary>
	private float fadeRate = 0.35f;
	/// <summary>
	/// Set while FadeEntireGUIIn or FadeEntireGUIOut is driving the alpha; it blocks the
	/// mouse-driven fade-up and makes fade-downs run at 0.9 per second.
	/// </summary>
	private bool currentAlphaOverride;
	/// <summary>
	/// True after FadeEntireGUIOut and false after FadeEntireGUIIn; while true the top row is not
	/// drawn.
	/// </summary>
	private bool isEntireGUIFaded;
	
	/// <summary>
	/// True when the cursor is in a UI band at the top or bottom of the screen or over a control
	/// with a tooltip; it keeps the UI visible.
	/// </summary>
	private bool isMouseCursorOverUI = false;
	/// <summary>
	/// Set after the cursor has rested over the UI for more than extendedUIHoverLimit seconds; it
	/// forces the keep-visible test to fail so the UI fades anyway.
	/// </summary>
	private bool forceFadeOutForExtendedHover = false;
	private bool extendedFadeTimerStart;
	/// <summary>
	/// Incremented once per second by StartExtendedFadeTimer while the cursor stays over the UI at
	/// full opacity.
	/// </summary>
	private float currentExtendedUIHoverTimeCount;
	/// <summary>
	/// Compared with the counter above: the counter must go past 60, so a forced fade needs 61
	/// one-second ticks.
	/// </summary>
	private float extendedUIHoverLimit = 60f;
	
	/// <summary>
	/// Starts true, so the fade-down logic runs from the first Update.
	/// </summary>
	private bool cursorIsFadingDown = true;
	/// <summary>
	/// True in any frame where the mouse position differs from the last frame.
	/// </summary>
	private bool cursorIsMoving = true;
	/// <summary>
	/// Mouse position from the previous Update, used to detect movement.
	/// </summary>
	private UnityEngine.Vector3 lastPosition = UnityEngine.Vector3.zero;
	
	private CritterInfo travelingCritter;
	//
	
	public Texture2D lostConnectionImage;
	/// <summary>
	/// Rises at 0.35 per second once the connection is lost and is used as the alpha for that
	/// notification.
	/// </summary>
	private float lostConnectionAlpha;
	/// <summary>
	/// Set by StartDrawingLostConnectionNotification; PelranoOnGUI draws the notice outside the
	/// main HUD branch, so it still shows when the HUD is hidden.
	/// </summary>
	private bool isConnectionLost;
	
	//
	
	// THESE VARS ARE USED TO SHOW THE DESTINATION SELECTION WINDOW
	private bool toggleInventoryMenu = false;	
	private bool toggleStoreMenu = false;		
	private bool toggleTravelMenu = false;	
	/// <summary>
	/// Set when SetupDestinationSelectionPanel has rebuilt destinationSelectionArray, and cleared
	/// whenever a panel opener or ResetDestinationSelectionVars runs.
	/// </summary>
	private bool isDestinationSelectionPanelDataLoaded = false;	
	/// <summary>
	/// One entry for each owned sphere other than the current one, rebuilt by
	/// SetupDestinationSelectionPanel and emptied by ResetDestinationSelectionVars.
	/// </summary>
	private List<DestinationButtonData> destinationSelectionArray = new List<DestinationButtonData>();

	/// <summary>
	/// Width over height of a 4:3 screen, used by Start to stretch this object's x scale.
	/// </summary>
	private float nativeRatio = 1.3333f;
	
	/// <summary>
	/// Set by OpenTravelPanel and cleared when the travel toggle is switched off or the destination
	/// panel closes.
	/// </summary>
	private bool drawTravelDestMenu = false;	
	public Texture2D sendTravelBG;
	public Texture2D travelBtnLinkedIcon;
	
	//
	
	// THESE VARS ARE USED TO SHOW INVITATION WINDOW
	private bool toggleInviteFacebookPanel = false;
	
	//
	
	// EMAIL WINDOW
	private bool toggleInviteEmail;
	
	/// <summary>
	/// Placeholder text: the text fields start with these strings, and the Send button refuses
	/// input that is empty or still equals them.
	/// </summary>
	private string inviteAddressDefaultTxt = "Input email address";
	private string inviteNameDefaultTxt = "Input friend's name";
	
	private string inviteAddress;
	private string inviteName;
	
	//
	
	// LOGIN - REGISTER PANEL
	private bool toggleLoginMenu = false;
	/// <summary>
	/// Set nowhere in this class to true; it is cleared by the panel openers and by LoggedIn, and
	/// it takes part in the keep-visible test.
	/// </summary>
	private bool displayLoginRegisterPanel;
	
	private string loginEmailDefaultTxt = "Input email address";
	private string loginPasswordDefaultTxt = "Input password";
	private string loginEmail;
	private string loginPassword;
	
	//

	private bool toggleSignupMenu = false;
	private bool toggleSocialRollout = false;
	
	public Texture2D facebookConnectInactive;
	public Texture2D facebookInviteInactive;
	
	//
	
	
	// THESE VARS ARE USED TO SHOW SETTINGS ROLLOUT
	private bool  toggleSettingsRollout = false;	
	
	public Texture2D settingsRolloutTopImg;
	public Texture2D settingsRolloutBodyImg;
	
	/// <summary>
	/// Audio toggle on the settings rollout; Start loads it from the stored mute setting.
	/// </summary>
	private bool toggleSound = true;
	
	//
	
	// SHOW MAKER PROFILE
	private bool isMakerProfilePanelOpen = false;
	
	//

	private float xScale = 1.0f;
	/// <summary>
	/// Images for the variant selection panel; the hover and pressed ones are put into
	/// variantSelectionStyle for every fish button.
	/// </summary>
	public Texture2D variantSelectionBG;
	private Texture2D selectVariantCompletionBadge;
	public Texture2D variantSelectionHover;
	public Texture2D variantSelectionPressed;
	/// <summary>
	/// Maps each downloaded fish texture to the id of its collection item; the texture is the key
	/// because DrawVariantSelectionPanel needs both when a button is pressed.
	/// </summary>
	private Dictionary<Texture2D, int> variantSelectionArray = new Dictionary<Texture2D, int>();
	private string selectVariantTitleText = string.Empty;
	/// <summary>
	/// Set by StartDrawingVariantToOwnPanel; the panel is drawn only once
	/// isVariantSelectionPanelDataLoaded is also true.
	/// </summary>
	private bool isVariantSelectionPanelVisible;
	private bool isVariantSelectionPanelDataLoaded = false;
	/// <summary>
	/// Set for one pass when the player picks a fish or closes the panel; DrawVariantSelectionPanel
	/// acts on it and clears it in the same pass.
	/// </summary>
	private bool hasPlayerMadeVariantSelection = false;
	
	public Texture2D variantNameBG;
	public Texture2D variantSelectionTexture;
	
	/// <summary>
	/// Placeholder for the naming text field; DrawNameVariantPanel rejects a name equal to it.
	/// </summary>
	private string nameVariantPanelTxtDefaultTxt = "Input new name";
	private string nameVariantPanelTxt;
	
	/// <summary>
	/// The fish picked on the selection panel, or one downloaded by
	/// ReallyLoadTextureForOwnedVariant; when present, the naming and Facebook setup skip their own
	/// downloads.
	/// </summary>
	private Texture2D variantChosenTonameFromSetTexture;
	private string variantChosentonameFromSetURL;
	
	
	/// <summary>
	/// Owned item to be named, -1 when no naming is pending.
	/// </summary>
	private int variantChosenToNameOwnedID = -1;
	private string variantChosenToNameVarName = string.Empty;
	/// <summary>
	/// Variant id used for naming, or -1 after a reset or when the selection panel is closed
	/// without a pick.
	/// </summary>
	private int variantChosenToNameFromSetID;
	
	/// <summary>
	/// Set when a fish was owned by choice on the selection panel; isVariantNameInputDisplayed
	/// reports it, and it keeps the UI visible and blocks FadeMenubarIn.
	/// </summary>
	private bool isVariantToNameSelected;
	/// <summary>
	/// Set when the naming texture is ready; PelranoOnGUI draws the naming panel while it is true.
	/// </summary>
	private bool isVariantPurchased = false;
	
	//
	
	// EXIT LABEL
	public Texture2D fullscreenExitLabel;
	//
	
	//
	public bool isCameraButtonPressed;
	
	// MENUBAR BUTTONS
	public Texture2D menubarCameraBtnInactive;
	public Texture2D menubarPhotoBtnInactive;	
	//
	
	//
	private string photoUserComment;
	private string photoUserCommentDefault = "Add comment";
	//
	
	public Texture2D fishNameBG;
	public Texture2D ownershipDotImg;
	public Texture2D strangerDotImg;
	
	public Material fishNameTextMaterial;
	public Material fishNameOwnedRoamerTextMaterial;
	public Font fishNameTextFont;
	
	/// <summary>
	/// Fish-name labels toggle from the settings rollout, pushed to
	/// GUIMasterManager.SetFishNameLabels when changed and reported by DisplayFishNameLabels.
	/// </summary>
	private bool toggleFishName;
	
    //
    public Texture2D photoFrame;
    public float ownershipTopYPos;
    public float ownershipBottomYPos;
    public float ownershipTopHeight;
    /// <summary>
    /// True in any frame where Input.anyKey reports a held key or mouse button.
    /// </summary>
    public bool isKeyboardPressed;

    /// <summary>
    /// Sets up the singleton and the text field defaults before any Start runs, so static calls
    /// made from other objects' Start find the instance.
    /// </summary>
    void Awake()
	{
		// Turns off GUILayout for this behaviour; all drawing here uses explicit Rects.
		useGUILayout = false;
		singleton = this;
		
		// Text fields start with their placeholders; the submit buttons compare against these to
		// detect untouched input.
		nameVariantPanelTxt = nameVariantPanelTxtDefaultTxt;
		photoUserComment = photoUserCommentDefault;
		inviteAddress = inviteAddressDefaultTxt;
		inviteName = inviteNameDefaultTxt;
		loginEmail = loginEmailDefaultTxt;
		loginPassword = loginPasswordDefaultTxt;
		
		// The UI starts fully opaque.
		currentAlpha = normalAlpha;
	}

    /// <summary>
    /// Width scale factor against a 1280-pixel-wide layout; this accessor has no null guard.
    /// </summary>
    public static float GetXScale()
    {
        return singleton.xScale;
    }

	/// <summary>
	/// Runs after every Awake, so the singleton and skins exist; it sets the scales, caches styles
	/// and subscribes to travel completion, which OnDestroy undoes.
	/// </summary>
	void Start ()
	{
		// Both sizes are ints, so the ratio is whole: 1024x768 and 1920x1080 both give 1.
		float screen_ratio = (0 + CameraManager.ScreenWidth)/CameraManager.ScreenHeight;
		// Stretches x by the 4:3 native aspect over that ratio (1.3333 / 1 at both sizes above),
		// added onto the current scale.
		transform.localScale += (new UnityEngine.Vector3((nativeRatio / screen_ratio), 1, 1));
		
		// For example a 1920-pixel-wide screen gives 1.5 and 1280 gives 1.
		xScale = CameraManager.ScreenWidth/1280f;
		
		// Seeds the fade value so the first fade starts from full opacity.
		fadeValue = normalAlpha;
		
		// Styles are looked up once here; FindStyle returns null when the skin has no style of
		// that name.
		GUIToolTipStyle = GUISkinRef.FindStyle("tooltip");
		primaryIconStyle = GUISkinRef.FindStyle("primaryIconStyleImg");
		infoPanelTextWht = GUISkinRef.FindStyle("infoPanelText-Wht");
		variantSelectionStyle = GUISkinRef.FindStyle("variantSelectionHover");
		
		// Resets menu and info-panel state at start, whatever the inspector holds.
		isMainMenuVisible = false;
		isInfoPanelsDisplayed = false;
		toUpdateInfoPanels = false;
		
		// The stored setting is the mute flag: any value above 0 turns this toggle off.
		toggleSound = UnityEngine.PlayerPrefs.GetInt(UserManager.AudioMuteSetting, 0) > 0 ? false : true;
		log.Debug("Now this variable is used: "+toUpdateInfoPanels);
		 // register with TravelCameraMode
        TravelCameraMode.Singleton.TravelFinished += ForceStopTravelingIcon;

    }

	//
	
	//
	public static void ShowStore()
	{
		PanelManager.ShowPanel("Store");
	}
	
	public static void ShowInventory()
	{
		PanelManager.ShowPanel("Inventory");
	}
	
	//

	public static void HidePanels()
	{
		PanelManager.HidePanels();
	}
	
	//

	public static void CloseWebBrowserView()
	{
		PanelManager.HidePanels();
		singleton.toggleStoreMenu = false;
		singleton.toggleInventoryMenu = false;
	}
	
	//

	void Update()
	{
		// CHECK PLAYER ACTION - I.E. MOUSE BUTTON, INFO PANEL, and WHERE THE MOUSE IS ON THE SCREEN
		Vector3 mousePos = CameraManager.MousePosition;
		// Hover state is updated first, so the transparency decision later in this frame sees this
		// frame's cursor and tooltip state.
		UpdateMousePositionAndHoverState(mousePos);
		UpdateKeyboardState();
		
		// Runs last, after both inputs are up to date.
		UpdateGuiTransparencyBasedOnMouseMovement();
	}
	
	////////////////////////////
	// HANDLE HIDDEN ENTRANCE //
	////////////////////////////
	
	public static void CheckFirstNamedVariantStatus()
	{
	}

	private void CheckFirstVariantNamedCookie( string the_cookie  )
	{
		if (the_cookie != null)
		{
			// Both branches clear the intro hold; a missing cookie also triggers
			// SetFirstVariantNamedCookie.
			holdGraffitiCamForIntro = false;
		}
		else
		{
			holdGraffitiCamForIntro = false;
			SetFirstVariantNamedCookie();
		}
	}

	private void SetFirstVariantNamedCookie()
	{
	}
	
	
	/////////////////////////////
	// 3D GUI LOADING %
	/////////////////////////////
	
	public static void SetLoadingPercentageActive( bool active )
	{
		// Shows or hides the percentage label; PelranoOnGUI draws it only in intro or travel
		// camera mode.
		singleton.loadingPercentageActive = active;
	}
	
	public static void SetLoadingPercentage( float percentage )
	{
		// Out-of-range input is clamped, so 1.7 shows "100%" and -0.2 shows "0%".
		percentage = Mathf.Clamp01(percentage);
		// The cast truncates: 0.456 becomes 45 and 0.999 becomes 99.
		singleton.loadingPercentage = (int)(percentage * 100);
		// The text is built here, once per change, rather than on every GUI pass.
		singleton.loadingPercentageText = singleton.loadingPercentage.ToString() + "%";
	}
	
	/// <summary>
	/// Empty until the first SetLoadingPercentage call.
	/// </summary>
	private string loadingPercentageText = string.Empty;
	
	
	//
	// BEGIN 3D GUI
	//
	
	public override void PelranoOnGUI()
	{
		// GUI.color is global state, so it is reset at the start of every pass before anything is
		// drawn.
		GUI.color = new UnityEngine.Color(1,1,1,1);
		
		GUI.skin = GUISkinRef;
		// Clearing it lets the first SetupToolTip call of this pass run.
		tooltipDisplay = false;
		
		// Both camera modes are read once and reused by the branches below.
		bool is_in_intro_cam_mode = CameraManager.IsInIntroCamMode();
		bool is_in_travel_mode = CameraManager.IsInTravelCamera();
		
		///////////////////////////////
		// DRAW THE INTRO STUFF FIRST
		///////////////////////////////
		
		if (is_in_intro_cam_mode)
		{
			// The loading screen fades out inside DrawLoadingScreen, which then schedules the
			// intro loading icon.
			if (drawLoadingScreen)
				DrawLoadingScreen();
			
			// In intro mode this draws the icon during the travel camera; the general call at the
			// end then skips it.
			if (displayLoadingIcon && CameraManager.IsInTravelCamera())
			{	
				GUI.color = new UnityEngine.Color(1,1,1,loadingIconAlpha);
				DrawLoadingIcon();
			}
		}
		
		///////////////////////////
		// DRAW THE LONG WAIT MESSAGE
		///////////////////////////
		
		if( loadingPercentageActive )
		{
			// The label is drawn at full opacity, whatever the current UI fade.
			if ( is_in_intro_cam_mode ||  is_in_travel_mode )
			{
				GUI.color = new UnityEngine.Color(1,1,1,1);
				GUI.Label(new UnityEngine.Rect(longWaitMessageXPos,
					CameraManager.ScreenTop - longWaitMessageYPos, longWaitMessageWidth, longWaitMessageHeight),
					loadingPercentageText, "loadingPercentage");
			}
		}
		
		// OWNERSHIP AND COLLECTION //
		
		if ( fullscreenFrameTimer > 0 || isInAgentOwnershipMode || fullscreenFrameIsFadingDown || fullscreenFrameIsFadingUp )
		{
			// The frame timer counts down here, and the frame is drawn with its own alpha; when no
			// timer, ownership mode or frame fade is active, the else branch marks the frame
			// hidden so UpdateInfoPanel accepts clicks again.
			fullscreenFrameTimer -= Time.deltaTime;
			GUI.color = new UnityEngine.Color(1,1,1,fullscreenFrameAlpha);
			
			if (isInAgentOwnershipMode)
				DrawGraffitiOwnershipFrame();
		}
		else
		{
			isFullscreenFrameDisplayed = false;
		}
		
		GUI.color = new UnityEngine.Color(1,1,1,1);
		
		//////////////////////////////
		// TRAVEL SPHERE UI
		//////////////////////////////
		
		if (is_in_travel_mode)
		{
			// The travel UI is drawn by GUITravel at full opacity while the travel camera is
			// active.
			GUITravel.DrawTravelUI();
		}
		
		GUI.color = new UnityEngine.Color(1,1,1,1);
		
		//////////////////////////////
		//  GALLERY SPHERE UI
		//////////////////////////////
		if( ! is_in_travel_mode && GUIStateManager.isVisitingUserGallery)
		{
			// The visiting-gallery UI appears only outside travel mode.
			GUIVisitingSphere.DrawVisitingSphereUI();
		}
		//////////////////////////////
		//  COMING SOON UI
		//////////////////////////////
		if( GUIStateManager.isInComingSoonSphere && ! is_in_travel_mode )
		{
			GUIComingSoon.DrawComingSoon();
		}
		
		GUI.skin = GUISkinRef;
		GUI.color = new UnityEngine.Color(1,1,1,currentAlpha);
		
		// Main HUD branch: panels, messages and prompts are skipped during coming-soon, intro,
		// ownership mode, photo capture, travel and the tutorial.
		if ( !GUIStateManager.isTravelingToComingSoonSphere && !GUIStateManager.isInComingSoonSphere && !is_in_intro_cam_mode 
			&& !isInAgentOwnershipMode && !PhotoManager.IsTakingPhoto() && !is_in_travel_mode && !GUIStateManager.isTutorialActive)		
		{
			GUI.color = new UnityEngine.Color(1,1,1,currentAlpha);
			if( GUIFloatingPanel.isPanelSetupComplete)
				GUIFloatingPanel.DrawPanel();
			
			// The top row is hidden behind a large webview and while the whole GUI is faded out.
			if( ! GUIStateManager.isLargeWebviewVisible && ! isEntireGUIFaded )
				GUITopRow.DrawTopRow();

			if( ! TimesSquareManager.isTimesSquare)
				GUIPersonalPanel.DrawPersonalPanel();

			GUIActivityPanel.DrawActivityPanel();
			
			GUI.skin = GUISkinRef;
			
			// A pending request from UpdateInfoPanel is handled here, so the panel opens only in a
			// pass where the main HUD is allowed.
			if (toUpdateInfoPanels)
			{
				OpenInfoPanel();
			}
			
			//
			
			if ( isVariantSelectionPanelVisible && isVariantSelectionPanelDataLoaded )
			{
				// Drawn once the panel has been requested and its textures have finished
				// downloading.
				DrawVariantSelectionPanel();
			}
			
			// The naming panel shows while a purchased or chosen fish waits for a name.
			if ( isVariantPurchased )
			{
				DrawNameVariantPanel();				
			}
			
			// MENUBAR	
			
			if ( (menuBarIsFadingDown || menuBarIsFadingUp || isVariantNameInputDisplayed() || isInAgentOwnershipMode)
				&& !currentAlphaOverride )
			{
				// While the menubar fades, naming input is up or ownership mode is on, and no
				// whole-GUI fade overrides it, the menubar alpha replaces the mouse-driven alpha;
				// isMenuBarAlphaUsed passes that choice on to the event stream and messages below.
				GUI.color = new UnityEngine.Color(1,1,1,menubarAlpha);
				isMenuBarAlphaUsed = true;
			}
			else
			{
				GUI.color = new UnityEngine.Color(1,1,1,currentAlpha);
				isMenuBarAlphaUsed = false;
			}

			// Email panel
			if (toggleInviteEmail)
			{
				// Drawn every pass while the email toggle is on.
				DrawEmailInvitePanel();
			}
			
			// Event stream
			if (EventStreamManager.IsEventStreamObjectReady())
			{
				// A cinematic event-stream item ignores UI fading; otherwise its own alpha is
				// multiplied by the chosen UI alpha, for example 0.5 × 0.8 = 0.4.
				if (EventStreamManager.isCinematic)
				{
					GUI.color = new UnityEngine.Color(1,1,1,1);
				}
				else if (isMenuBarAlphaUsed)
				{
					GUI.color = new UnityEngine.Color(1,1,1,menubarAlpha * EventStreamManager.GetEventStreamObjectAlpha());
				}
				else
				{
					GUI.color = new UnityEngine.Color(1,1,1,currentAlpha * EventStreamManager.GetEventStreamObjectAlpha());
				}
				
				DrawEventStream();
			}
			
			// Messages
			GUI.skin = GUIMessageSkinRef;
			
			// A message that is being forced to fade out is still updated and drawn even when
			// GUIStateManager.hideMessage is set.
			if (MessageDisplayManager.forceMessageFadingOut
				|| (MessageDisplayManager.isMessageDisplayManagerActive && !GUIStateManager.hideMessage))
			{
				MessageDisplayManager.UpdateMessages();
				
				if (MessageDisplayManager.isCurrentUserMessageReady)
				{
					// Same rule as the event stream: the message alpha is multiplied by whichever
					// UI alpha is in use this pass.
					float message_alpha = 0f;
					if (isMenuBarAlphaUsed)
					{
						message_alpha = menubarAlpha * MessageDisplayManager.messageCurrentAlpha;
					}
					else
					{
						message_alpha = currentAlpha * MessageDisplayManager.messageCurrentAlpha;
					}
					
					GUI.color = new UnityEngine.Color(1,1,1,message_alpha);
					MessageDisplayManager.DrawUserMessage();
				}
			}
			
			// Small messages follow the same alpha rule as the main messages.
			if (SmallMessageDisplayManager.isSmallMessageDisplayManagerActive)
			{
				SmallMessageDisplayManager.UpdateMessages();
				
				if (SmallMessageDisplayManager.isCurrentUserMessageReady)
				{
					float small_message_alpha = 0f;
					if (isMenuBarAlphaUsed)
					{
						small_message_alpha = menubarAlpha * SmallMessageDisplayManager.messageCurrentAlpha;
					}
					else
					{
						small_message_alpha = currentAlpha * SmallMessageDisplayManager.messageCurrentAlpha;
					}
					
					GUI.color = new UnityEngine.Color(1,1,1,small_message_alpha);
					SmallMessageDisplayManager.DrawSmallMessage();
				}
			}
			
			// Side and info-panel messages are drawn with their own skins and no alpha override;
			// GUISkinRef is restored after them.
			GUI.skin = GUISideMessageSkinRef;
			SideMessageManager.UpdateSideMessages();
			
			GUI.skin = GUIInfoPanelMessageSkinRef;
			InfoPanelMessageManager.UpdateSideMessages();
			
			GUI.skin = GUISkinRef;
			
			// Facebook prompts
			if (displayFacebookConnectPanel)
			{
				// Facebook panels are drawn fully opaque even while the rest of the HUD is faded.
				GUI.color = new UnityEngine.Color(1,1,1,1);
				DrawFacebookConnectPanel();
			}
			
			if (displayFacebookSharePanel)
			{
				GUI.color = new UnityEngine.Color(1,1,1,1);
				DrawFacebookSharePanel();
			}
			
			if (displayFacebookSuccessfulPost)
			{
				GUI.color = new UnityEngine.Color(1,1,1,1);
				DrawFacebookSuccessfulPostPanel();
			}
		}
		
		
		// Lost connection
		GUI.color = new UnityEngine.Color(1,1,1,lostConnectionAlpha);
		// The color is set before the check, so it applies only to the notification drawn here.
		if (isConnectionLost)
		{
			DrawLostConnectionNotification();
		}
		
		// Not again when the intro branch above drew it in this pass.
		if (displayLoadingIcon && !(is_in_intro_cam_mode && is_in_travel_mode))
		{
			GUI.color = new UnityEngine.Color(1,1,1,loadingIconAlpha);
			DrawLoadingIcon();
		}
		
	}

	public static void SetSphereInfoUserIcon( Texture2D texture )
	{
		singleton.sphereInfoTextUserIcon = texture;
	}

	public static Texture2D GetSphereInfoUserIcon()
	{
		return singleton.sphereInfoTextUserIcon;
	}
	
	private void UpdateKeyboardState()
	{
		// Input.anyKey also counts held mouse buttons, so holding one keeps the UI visible.
		if (Input.anyKey)
		{
			isKeyboardPressed = true;
		}
		else
		{
			isKeyboardPressed = false;
		}
	}

	private void UpdateMousePositionAndHoverState(UnityEngine.Vector3 mousePos)
	{
		// Any change of position between frames counts as movement, even a single pixel.
		if (mousePos != lastPosition)		
		{
			lastPosition = mousePos;
			cursorIsMoving = true;
		}
		else
		{
			cursorIsMoving = false;
		}
		
		// CONNECTOR POINT
		
		if (mousePos.y <= 40 || mousePos.y >= CameraManager.ScreenHeight - 70)
		{
			// The top 40 and bottom 70 pixels count as UI bars; on a 768-pixel-high screen that
			// means y ≤ 40 or y ≥ 698.
			isMouseCursorOverUI = true;
		}
		else if (!isMouseHoverStateSetByToolTip)
		{
			// Between the bars the hover flag is cleared only if no tooltip claimed the cursor in
			// SetupToolTip.
			isMouseCursorOverUI = false;
		}
	}
	
	public static bool isCursorOverUIButton()
	{
		// Reflects the result of the last Update and any tooltip or SetCursorOverUIButton call
		// since.
		return singleton.isMouseCursorOverUI;
	}
	
	public static void SetCursorOverUIButton()
	{
		// Lets other UI code mark the cursor as over a control; the next Update clears it again if
		// the cursor is between the bars and no tooltip holds the hover.
		singleton.isMouseCursorOverUI = true;
	}
	
	public static void SetMouseHoverSetTooltip(bool hover_state)
	{
		// Lets other UI code set the tooltip-driven hover claim that stops
		// UpdateMousePositionAndHoverState from clearing the hover flag.
		singleton.isMouseHoverStateSetByToolTip = hover_state;
	}
	
	public static float GetCurrentAlpha()
	{
		// The mouse-driven UI alpha, from 0 to 1, used by other UI code to match this fade.
		return singleton.currentAlpha;
	}
	
	public static void DisplayTransDebugInfo()
	{
		// Logs the inputs of the keep-visible test in UpdateGuiTransparencyBasedOnMouseMovement,
		// to explain why the UI is not fading.
		PelranoLog.Ben("HOLD TRANSPARENCY BECAUSE OFFFFFF ________________________");
		PelranoLog.Ben("MOUSE CURSOR OVER UI = " + singleton.isMouseCursorOverUI);
		PelranoLog.Ben("menuBarIsFadingUp = " + singleton.menuBarIsFadingUp);
		PelranoLog.Ben("isVariantPurchased = " + singleton.isVariantPurchased);
		PelranoLog.Ben("isVariantToNameSelected = " + singleton.isVariantToNameSelected);
		PelranoLog.Ben("cursorIsMoving = " + singleton.cursorIsMoving);
		PelranoLog.Ben("AgentInteractionManager.hasPlayerClickedMouse() = " + AgentInteractionManager.hasPlayerClickedMouse());
		PelranoLog.Ben("CameraManager.IsInIntroCamMode() = " + CameraManager.IsInIntroCamMode());
		PelranoLog.Ben("Cursor is fading up = " + singleton.cursorIsFadingUp);
		PelranoLog.Ben("toggleInviteEmail = " + singleton.toggleInviteEmail);
		PelranoLog.Ben("toggleInviteFacebookPanel = " + singleton.toggleInviteFacebookPanel);
		PelranoLog.Ben("displayLoginRegisterPanel = " + singleton.displayLoginRegisterPanel);
		PelranoLog.Ben("MessageDisplayManager.isCurrentUserMessageReady = " + MessageDisplayManager.isCurrentUserMessageReady);
		PelranoLog.Ben("GUIStateManager.isFloatingPanelVisible = " + GUIStateManager.isFloatingPanelVisible);		
		PelranoLog.Ben("GUIStateManager.isLargeWebviewVisible = " + GUIStateManager.isLargeWebviewVisible);		
		PelranoLog.Ben("CURRENT ALPHA OVERRIDE = " + singleton.currentAlphaOverride);
	}
	
	private void UpdateGuiTransparencyBasedOnMouseMovement()
	{
		// Keep-visible test: any cursor or key activity, the intro camera, an open panel or a
		// pending message keeps the UI up, unless a forced fade for extended hover is active.
		if (	(isMouseCursorOverUI 
		    || menuBarIsFadingUp
		    || isVariantPurchased
		    || isVariantToNameSelected
		    || cursorIsMoving
		    || AgentInteractionManager.hasPlayerClickedMouse()
		    || isKeyboardPressed
		    || CameraManager.IsInIntroCamMode()
		    || cursorIsFadingUp
		    || toggleInviteEmail
		    || toggleInviteFacebookPanel
		    || displayLoginRegisterPanel
		    || MessageDisplayManager.isCurrentUserMessageReady
		    || GUIStateManager.isFloatingPanelVisible
		    || GUIStateManager.isLargeWebviewVisible)
		    && !forceFadeOutForExtendedHover
		    )
		{
			// A waiting idle timer cannot be stopped, so it is marked invalid and StartFadeTimer
			// discards its fade when it wakes.
			if (fadeTimerStart)
			{
				invalidateTransTimer = true;
			}
			
			// When the UI is partly faded and no whole-GUI fade is in control, activity starts a
			// fade back up and resets the extended hover counters.
			if (!currentAlphaOverride && currentAlpha != normalAlpha) {
				cursorIsFadingUp = true;
				cursorIsFaded = false;
				cursorIsFadingDown = false;
				fadeTimerStart = false;
				// resets duration of cursor remain still on gui to trigger fade out - for extended duration
				//   hover over GUI and then stopping cursor, but staying in same position
				currentExtendedUIHoverTimeCount = 0f;
				forceFadeOutForExtendedHover = false;
				extendedFadeTimerStart = false;
			}
			
			// At full opacity the extended-hover count runs only while the cursor is over the UI
			// and GUIStateManager reports no non-update panel open.
			if (currentAlpha == normalAlpha) {
				if (isMouseCursorOverUI && !GUIStateManager.IsAnyNonUpdatePanelOpen())	
				{
					// After more than 60 one-second ticks the fade is forced; until then a new
					// tick starts whenever the previous one has finished.
					if( currentExtendedUIHoverTimeCount > extendedUIHoverLimit)
					{
						forceFadeOutForExtendedHover = true;
					}
					else if( ! extendedFadeTimerStart )
					{
						StartCoroutine(StartExtendedFadeTimer());
					}
				}
				else
				{
					// Leaving the UI, or opening such a panel, restarts the hover count.
					currentExtendedUIHoverTimeCount = 0f;
					forceFadeOutForExtendedHover = false;
					extendedFadeTimerStart = false;
				}
			}
		}
		else
		{
			// Idle branch: nothing in the keep-visible test holds, or the extended hover fade is
			// forced.
			currentExtendedUIHoverTimeCount = 0f;
			extendedFadeTimerStart = false;
						
			// Moving the cursor or clicking cancels a forced fade, so the keep-visible branch can
			// apply again in the next frame.
			if( cursorIsMoving || AgentInteractionManager.isPlayedHoldingDownMouseButton() || AgentInteractionManager.hasPlayerClickedMouse())
			{
				if( forceFadeOutForExtendedHover )
				{
					currentExtendedUIHoverTimeCount = 0f;
					forceFadeOutForExtendedHover = false;
					extendedFadeTimerStart = false;
				}
			}
			// The idle timer is started once; after a completed fade-down cursorIsFaded stops it
			// from being re-armed until the UI fades up again.
			if (!cursorIsFadingUp && !cursorIsFaded && !fadeTimerStart)
			{
				StartCoroutine(StartFadeTimer());
			}
		}
		
		// Each call advances the fade by one frame; currentAlpha takes fadeValue from before the
		// step, so the drawn alpha is one frame behind.
		if (cursorIsFadingDown)
		{
			FadeCurrentAlphaDown();
		}
		if (cursorIsFadingUp)
		{
			FadeCurrentAlphaUp();
		}
		
		if (cursorIsFaded)
		{
			// Once the UI is fully faded, the info panel, the success-post panel and both rollouts
			// are closed, so they are not left open while invisible.
			if (isInfoPanelsDisplayed )
			{
				DebugDisplay.AddDebugText("Info panel Destroyed due to UI FADE");
				isInfoPanelsDisplayed = false;
				CloseInfoPanel();
			}
			if (GUIStateManager.isInfoPanelVisible )
				GUIStateManager.CloseInfoPanel();
			
			if (displayFacebookSuccessfulPost)
			{
				displayFacebookSuccessfulPost = false;
				
				ResetFacebookShareVars();
			}
			
			if (toggleSettingsRollout)
				CloseSettingsRollout();
			
			if (toggleSocialRollout)
				CloseSocialRollout();
		}
		
		
		// MENU BAR 
		if (menuBarIsFadingDown) 
		{
			menuBarIsFadingDown = true;
			// Menubar fade-out at 0.9 per second takes about 1.1 s from 1; at the end the menubar
			// is marked hidden.
			menubarAlpha -= 0.9f*Time.deltaTime;
			
			if (menubarAlpha < 0) {
				menubarAlpha = 0;
				menuBarIsFadingDown = false;
				menuBarIsFadingUp = false;
				
				displayMenubar = false;
			}
		}
		else if (menuBarIsFadingUp)
		{
			menuBarIsFadingUp = true;
			// Fade-in at 0.35 per second takes about 2.9 s from 0 to 1.
			menubarAlpha += 0.35f*Time.deltaTime;
			
			if (menubarAlpha >= 1) {
				menubarAlpha = 1;
				menuBarIsFadingUp = false;
				menuBarIsFadingDown = false;
			}
		}		
	}

	/// <summary>
	/// Idle timer: after 3.2 s without being invalidated or overtaken by activity, it starts the
	/// fade-down of the whole UI.
	/// </summary>
	private IEnumerator StartFadeTimer()
	{
		fadeTimerStart = true;
		yield return new UnityEngine.WaitForSeconds(3.2f);
		fadeTimerStart = false;
		
		// Any activity during the wait cancels this run, and the invalid flag is cleared so the
		// next timer starts clean.
		if( invalidateTransTimer || menuBarIsFadingUp || cursorIsFadingUp || cursorIsMoving)
		{
			invalidateTransTimer = false;
			yield break;						
		}
		
		cursorIsFadingDown = true;
	}

	private IEnumerator StartExtendedFadeTimer()
	{
		// The start flag stops a second tick from being started while this one waits.
		extendedFadeTimerStart = true;
		yield return new UnityEngine.WaitForSeconds(1f);
		extendedFadeTimerStart = false;
		
		// One tick means roughly one second of resting over the UI at full opacity.
		currentExtendedUIHoverTimeCount++;
	}
	
	/// <summary>
	/// Accessors for inspector-assigned assets used by other UI code; they dereference singleton
	/// without a null check.
	/// </summary>
	public static Material GetGUITextMaterial()
	{
		return singleton.fishNameTextMaterial;
	}
	
	public static Material GetGUITextMaterialForOwnedRoamer()
	{
		return singleton.fishNameOwnedRoamerTextMaterial;
	}

	//
	
	public static Font GetGUITextFont()
	{
		return singleton.fishNameTextFont;
		
	}
	
	//
	
	public static Texture2D GetFishNameLabelImg()
	{
		return singleton.fishNameBG;
	}
	
	//
	
	public static Texture2D GetOwnershipDotImg()
	{
		return singleton.ownershipDotImg;
	}
	
	public static Texture2D GetStrangerDotImg()
	{
		return singleton.strangerDotImg;
	}
	
	///
	
	private void FadeCurrentAlphaDown()
	{
		// currentAlpha takes the value from before this step.
		currentAlpha = fadeValue;
		
		// A whole-GUI fade-out runs at 0.9 per second (about 1.1 s from 1 to 0); the mouse-driven
		// one runs at fadeRate.
		if (currentAlphaOverride) 
			fadeValue -= (0.9f * Time.deltaTime);
		else
			fadeValue -= (fadeRate * Time.deltaTime);
		
		// Clamped at fadeTo; the UI is then marked faded, which in Update closes panels and
		// rollouts.
		if (fadeValue < fadeTo) {
			fadeValue = fadeTo;
			PelranoLog.Ben("FADE DOWN - LIMIT REACHED!! " + fadeValue);
			cursorIsFadingDown = false;
			cursorIsFaded = true;
			
			// At the end of a whole-GUI fade-out the menubar is hidden as well.
			if ( currentAlphaOverride )
			{
				menubarAlpha = 0f;
				displayMenubar = false;
			}
		}
	}
	
	private void FadeCurrentAlphaUp()
	{
		// Fades by fadeRate per second; at 60 frames per second that is about 0.0058 per frame.
		currentAlpha = fadeValue;
		fadeValue += (fadeRate * Time.deltaTime);
		
		// On reaching normalAlpha both values are pinned to it and the fade-up stops.
		if (fadeValue >= normalAlpha) {
			fadeValue = normalAlpha;
			currentAlpha = normalAlpha;
			cursorIsFadingUp = false;
			// The end of a whole-GUI fade-in restores the menubar and hands control back to the
			// mouse-driven fades.
			if ( currentAlphaOverride )
			{
				menubarAlpha = 1f;
				currentAlphaOverride = false;
			}
		}
	}
	
	private void FadeMenubarIn()
	{
		// Refused while naming input is displayed, so the menubar stays hidden during naming.
		if (!isVariantNameInputDisplayed()) {
			
			DebugDisplay.AddDebugText("START FADING THE MENUBAR INNNNNNNNNNN");
			displayMenubar = true;
			menuBarIsFadingDown = false;
			menuBarIsFadingUp = true;
		}
		else
		{
			DebugDisplay.AddDebugText("TRIED TO FADE MENU BAR IN AND FAILEDDDDDDDDD");
		}
		
	}
		
	private void FadeMenubarOut()
	{
		DebugDisplay.AddDebugText("START FADING THE MENUBAR OUTTTTTTTTTTT");
		// Starts the menubar fade-out; the stepping happens in Update.
		menuBarIsFadingDown = true;
		menuBarIsFadingUp = false;
	}
	
	public static bool IsEntireGUIFaded()
	{
		// A missing manager reports the GUI as faded, so callers treat it as hidden.
		if (singleton == null)
		{
			return true;
		}
		
		return singleton.isEntireGUIFaded;
	}
	
	public static void ExternalFadeEntireGUIIn()
	{
		// Null-guarded, unlike ExternalFadeEntireGUIOut.
		if (singleton == null)
		{
			return;
		}
		singleton.FadeEntireGUIIn();
	}
	
	//
	
	void FadeEntireGUIIn()
	{
		PelranoLog.Ben("FADE ENTIRE GUI IN");
		// The override flag makes the fade-up end by restoring the menubar and clearing the
		// override; the first fade step is taken immediately.
		currentAlphaOverride = true;
		FadeMenubarIn();
		cursorIsFadingUp = true;
		cursorIsFadingDown = false;		
		cursorIsFaded = false;
		
		FadeCurrentAlphaUp();
		// Cleared at the start of the fade-in, not when it reaches full opacity.
		isEntireGUIFaded = false;
	}
	
	public static void ExternalFadeEntireGUIOut()
	{
		// Dereferences singleton without a null check.
		singleton.FadeEntireGUIOut();
	}
	
	void FadeEntireGUIOut()
	{
		PelranoLog.Ben("FADE ENTIRE GUI OUT");
		// Rollouts and web panels are closed before the fade starts, so nothing stays interactive
		// while invisible.
		currentAlphaOverride = true;
		CloseSocialRollout();
		CloseSettingsRollout();
		ClosePanels();
		cursorIsFadingDown = true;
		cursorIsFadingUp = false;
		cursorIsFaded = false;
		
		// The first step runs now; Update continues the fade because cursorIsFadingDown stays set.
		FadeCurrentAlphaDown();
		isEntireGUIFaded = true;
	}
	
	///////////////////////////////////
	
	public static bool HoldGraffitiCamForInitialDiveIn() {
		return singleton.holdGraffitiCamForIntro;
	}
	
	/**************************/
	
	public static bool DisplayFishNameLabels()
	{
		return singleton.toggleFishName;
	}
	
	//

	public static bool isMainMenuOpen()
	{
		return singleton.isMainMenuVisible;
	}
	
	//

	public static float GetMenubarGroupYPos()
	{ 
		// Returns 0 when there is no instance; otherwise the Y that DrawMenuBar last computed.
		if (singleton == null)
			return 0f;
			
		return singleton.menubarGroupYOrigin;
	}
	
	public static bool IsCameraButtonPressed()
	{
		return singleton.isCameraButtonPressed;
	}
	
	public static bool isInOwnershipMode()
	{
		if (singleton == null)
			return false;
		return singleton.isInAgentOwnershipMode;
	}
	
	public static void BlockAllFacebookPosts()
	{
		// One-way switch: every Facebook prompt setup checks this flag and does nothing once it is
		// set.
		singleton.blockAllFacebookPrompts = true;
	}
	
	public static bool HasUserSharedFirstSighting()
	{
		return singleton.hasUserSharedFirstSighting;
	}
	
	public static void UserSharedFirstSighting()
	{
		singleton.hasUserSharedFirstSighting = true;
	}
	
	public static bool HasUserSharedGlobalMigration()
	{
		return singleton.hasUserSharedGlobalMigration;
	}
	
	public static void UserSharedGlobalMigration()
	{
		singleton.hasUserSharedGlobalMigration = true;
	}
	
	///////////////////////////////
	//  INFO PANEL
	///////////////////////////////	
	public static bool IsInfoPanelOpenOnVariant( int variant_id )
	{
		// True only while GUIStateManager shows the info panel and its stored variant matches.
		return GUIStateManager.isInfoPanelVisible && singleton.infoVariantID == variant_id;
	}
	
	public static void OpenInfoPanel()
	{
		// Clears the request first, so PelranoOnGUI does not reopen the panel on the next pass.
		singleton.toUpdateInfoPanels = false;
		
		singleton.isInfoPanelsDisplayed = true;
		GUIStateManager.OpenInfo();
		
		// The ids stored by UpdateInfoPanel are handed to GUIStateManager here, along with the
		// first-click result of the social tag.
		singleton.variantInInfoPanel = singleton.infoVariantID;
		GUIStateManager.UpdateInfo(singleton.variantInInfoPanel, singleton.infoVariantOwnerUserID, singleton.infoVariantOwnedID, singleton.infoVariantOwnedFirstClick);

		// Opening the info panel clears the menubar toggles, so their buttons draw as released.
		singleton.toggleInventoryMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleStoreMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
	}
	
	//

	public static void OpenConnectionPanel()
	{
		// Runs a script in the Inventory web panel to switch it to the followers view, then shows
		// the panel and clears the menubar toggles.
		JSBridge.ExecuteJavascriptInPanel( "Inventory", "invPanel.ShowConnections('followers');" );
		PanelManager.ShowPanel("Inventory");
		CloseSettingsRollout();
		
		singleton.toggleInventoryMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenCreditsPanel()
	{
		// Switches the Store web panel to its credit purchase options before showing it.
		JSBridge.ExecuteJavascriptInPanel( "Store", "theStore.ShowCreditPurchaseOptions();" );
		PanelManager.ShowPanel("Store");
		CloseSettingsRollout();
		
		singleton.toggleInventoryMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenStore()
	{
		// Shows the Store panel first and then runs its script; toggleStoreMenu is left as the
		// caller set it.
		PanelManager.ShowPanel("Store");
		JSBridge.ExecuteJavascriptInPanel( "Store", "theStore.ShowCauses();" );
		CloseSettingsRollout();
		
		singleton.toggleInventoryMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenIntentory()
	{
		// The inventory toggle is left as the caller set it; the other menubar toggles are
		// cleared.
		JSBridge.ExecuteJavascriptInPanel( "Inventory", "invPanel.ShowProfile();" );
		PanelManager.ShowPanel("Inventory");
		CloseSettingsRollout();
		
		singleton.toggleStoreMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenTagging()
	{
		// Opens the Inventory panel on its tagged-species view.
		JSBridge.ExecuteJavascriptInPanel( "Inventory", "invPanel.ShowTaggedSpecies();" );
		PanelManager.ShowPanel("Inventory");
		CloseSettingsRollout();
		
		singleton.toggleStoreMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenEmailInvite()
	{
		// Sets the flag so PelranoOnGUI draws the email panel on later passes; web panels are
		// hidden because the email panel is drawn in-engine.
		singleton.toggleInviteEmail = true;
		singleton.DrawEmailInvitePanel();
		PanelManager.HidePanels();
		
		singleton.toggleLoginMenu = false;
		singleton.toggleSignupMenu = false;
		singleton.toggleInventoryMenu = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleStoreMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenSignupPanel()
	{
		// Sign-up is shown by GUIStateManager; the menubar toggles, apart from the sign-up one,
		// are cleared.
		GUIStateManager.OpenSignUp();
		CloseSettingsRollout();
		
		singleton.toggleInventoryMenu = false;
		singleton.toggleLoginMenu = false;
		singleton.toggleStoreMenu = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenTravelPanel()
	{
		// Rebuilds the destination list before the panel is flagged for drawing.
		singleton.SetupDestinationSelectionPanel();
		
		singleton.drawTravelDestMenu = true;
		log.Debug("Travel panel opened. I have boolean to prove it: "+singleton.drawTravelDestMenu);
		
		PanelManager.HidePanels();
		singleton.toggleLoginMenu = false;	
		singleton.toggleSignupMenu = false;
		singleton.toggleInventoryMenu = false;
		singleton.toggleStoreMenu = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void OpenFacebookInvitePanel()
	{
		// Shows the FacebookInvite web panel and clears the other toggles and the travel menu.
		PanelManager.ShowPanel("FacebookInvite");
		singleton.toggleInviteFacebookPanel = true;
		CloseSettingsRollout();
		
		singleton.toggleInviteEmail = false;
		singleton.drawTravelDestMenu = false;
		singleton.toggleTravelMenu = false;
		singleton.toggleLoginMenu = false;	
		singleton.toggleSignupMenu = false;
		singleton.toggleInventoryMenu = false;
		singleton.toggleStoreMenu = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toUpdateInfoPanels = false;
	}
	
	public static void ExternalCloseLoginPanel()
	{
		// Lets other code release the login toggle without going through the menubar.
		singleton.toggleLoginMenu = false;
	}
	
	public static void ExternalCloseSignupPanel()
	{
		singleton.toggleSignupMenu = false;
	}
	
	public static void CloseInfoPanel()
	{
		// Hides every web panel, not only the info panel.
		PanelManager.HidePanels();
		singleton.isInfoPanelsDisplayed = false;
	}
	
	//

	public static void ClosePanels()
	{
		// Hides the web panels and clears every menubar panel toggle and the pending info-panel
		// request.
		PanelManager.HidePanels();
		singleton.toggleLoginMenu = false;	
		singleton.toggleSignupMenu = false;
		singleton.toggleInventoryMenu = false;
		singleton.toggleStoreMenu = false;
		singleton.toggleInviteEmail = false;
		singleton.toggleInviteFacebookPanel = false;
		singleton.displayLoginRegisterPanel = false;
		singleton.toggleTravelMenu = false;
		singleton.isDestinationSelectionPanelDataLoaded = false;
		singleton.toUpdateInfoPanels = false;
	}
		
	//
	
	public static void MainMenuClose( bool play_sfx )
	{
		// Closes the main menu state; play_sfx chooses whether the panel click is heard.
		DebugDisplay.AddDebugText("Closing Menu");
		singleton.isMainMenuVisible = false;
		singleton.toggleStoreMenu = false;
		singleton.isMakerProfilePanelOpen = false;
		singleton.toggleSettingsRollout = false;

		if( play_sfx )
			AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
	}

	//

	public static void MainMenuOpen()
	{
		singleton.isMainMenuVisible = true;
	}
	
	public static bool IsStoreMenuOpen()
	{
		return singleton.toggleStoreMenu;
	}
	
	public static void OpenStoreMenu()
	{
		// Ignored in fullscreen mode.
		if (!UnityEngine.Screen.fullScreen)
		{
			DebugDisplay.AddDebugText("Opening Store Menu");
			singleton.toggleStoreMenu = true;
			singleton.isMainMenuVisible = true;
			singleton.isMakerProfilePanelOpen = false;
		}
	}

	void OpenMakerProfileMenu(string username, bool isMaker, bool isUser)
	{
		if (!UnityEngine.Screen.fullScreen)
		{
			DebugDisplay.AddDebugText("Opening Maker Profile Menu");
			singleton.isMainMenuVisible = true;
			singleton.toggleStoreMenu = false;
			// The maker profile flag follows isMaker; the store toggle is cleared.
			singleton.isMakerProfilePanelOpen = isMaker;
		}
	}
	
	//

	public static void CloseSettingsRollout()
	{
		singleton.toggleSettingsRollout = false;
	}
	
	public static void CloseSocialRollout()
	{
		singleton.toggleSocialRollout = false;
	}
	
	//
	
	void DrawMenuBar()
	{
		// MENUBAR STUFF
		if (menuBarIsFadingDown) 
		{
			// Steps the menubar fade in the same way as Update, before the buttons are laid out.
			menuBarIsFadingDown = true;
			menubarAlpha -= 0.9f*Time.deltaTime;
			
			if (menubarAlpha < 0) {
				menubarAlpha = 0;
				menuBarIsFadingDown = false;
				menuBarIsFadingUp = false;
				
				displayMenubar = false;
			}
		}
		else if (menuBarIsFadingUp)
		{
			menuBarIsFadingUp = true;
			menubarAlpha += 0.35f*Time.deltaTime;
			
			if (menubarAlpha >= 1) {
				menubarAlpha = 1;
				menuBarIsFadingUp = false;
				menuBarIsFadingDown = false;
			}
		}
			
		
		// yGap = 250 − 5 − 47 = 198; tooltips are placed at yGap − 10 = 188 inside the group.
		float bottomGap = 5f;
		float yGap = menubarGroupHeight - bottomGap - 47f;
		tooltipDisplay = false;
		
		///////////////////////////
		
		menubarGroupXOrigin = CameraManager.ScreenLeft;
		// The group sits on the bottom of the screen, above GUIMasterManager's menu height, and
		// spans the full width; this Y is what GetMenubarGroupYPos returns.
		menubarGroupYOrigin = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - menubarGroupHeight - GUIMasterManager.GetMenuHeight();
		menubarGroupWidth = CameraManager.ScreenWidth;
		
		GUI.BeginGroup(new UnityEngine.Rect(menubarGroupXOrigin, menubarGroupYOrigin,
			menubarGroupWidth, menubarGroupHeight));
		
		// NEXT FISH CAMERA
		
		float nextCamYSize = 32;
		float nextCamXSize = 41;
		
		float nextCamXOrigin = 23;
		// Buttons are bottom-aligned in the group: y = 250 − 5 − height, so the 32-pixel camera
		// button sits at y 213.
		float nextCamYOrigin = menubarGroupHeight - bottomGap - nextCamYSize;
		
		// GUI.Button is true only in the pass where the click happens, so isCameraButtonPressed is
		// true for that pass and false in all others.
		if (GUI.Button(new UnityEngine.Rect(nextCamXOrigin, nextCamYOrigin,
			nextCamXSize, nextCamYSize), 
			new GUIContent(string.Empty, "Next Camera"),
			"menubarNextCamBtn"))
			{
				CameraManager.GotoNextCamera( true );
				//
				isCameraButtonPressed = true;
			}
			else
			{
				isCameraButtonPressed = false;
			}
			
		// Every button is followed by a tooltip check; once one matches, tooltipDisplay stays true
		// and later checks in this pass are skipped.
		if (! tooltipDisplay) {
			SetupToolTip(nextCamXOrigin, yGap-10, 0, nextCamXSize, "Next Camera");
		}
			
		// FISH RANDOM FOLLOW
		
		float fishRandomFollowYSize = 39;
		float fishRandomFollowXSize = 49;
		
		// Buttons on the left run from x 23 with 10-pixel gaps: 23 + 41 + 10 = 74 for the follow
		// button.
		float fishRandomFollowXOrigin = nextCamXOrigin + nextCamXSize + 10;
		float fishRandomFollowYOrigin = menubarGroupHeight - bottomGap - fishRandomFollowYSize;
			
		if (GUI.Button(new UnityEngine.Rect(fishRandomFollowXOrigin, fishRandomFollowYOrigin,
			fishRandomFollowXSize, fishRandomFollowYSize), 
			new GUIContent(string.Empty, "Follow Fish"),
			"menubarRandomFollowBtn"))
			{
				// Switches to a random target with the follow camera, then refreshes the info
				// panel for the new target.
				CameraManager.SwitchToTarget( SimManager.GetRandomCameraTarget( true, false), CameraType.FollowBehindCamera );
				StaticAutoUpdateGetInfoFromCurrentTarget();
			}

		if (! tooltipDisplay) {
			SetupToolTip(fishRandomFollowXOrigin, yGap-10, 0, fishRandomFollowXSize, "Follow Fish");
		}
		
		// PHOTO
		
		float photoYSize = 32;
		float photoXSize = 41;
		
		float photoXOrigin = fishRandomFollowXOrigin + fishRandomFollowXSize + 10;
		float photoYOrigin = menubarGroupHeight - bottomGap - photoYSize;
		
		if (GUI.Button(new UnityEngine.Rect(photoXOrigin, photoYOrigin,
			photoXSize, photoYSize), 
			new GUIContent(string.Empty, "Photo (enter)"),
			"menubarPhotoBtn"))
			{
				PhotoManager.TakeScreenshot();
			}
			
		if (! tooltipDisplay) {
			SetupToolTip(photoXOrigin, yGap-10, 0, photoXSize, "Photo (enter)");
		}
		
		// STORE / INVENTORY / VIEW
		
		float invYSize = 36;
		float invXSize = 41;
		
		float btnStoreXSize = 41;
		float btnTravelXSize = 56;
		float btnInviteXSize = 37;
		float btnInviteFBXSize = 37;
		float btnLoginXSize = 75;
		float btnSignupXSize = 75;
		
		float gap = 10;
		
		// Total width of the centred button row: 41 + 41 + 56 + 37 + 37 + 75 + 75 + 6 × 10 = 422.
		float btnTotalIconXSize = invXSize + btnStoreXSize + btnTravelXSize
			+ btnInviteXSize + btnInviteFBXSize + btnLoginXSize + btnSignupXSize + gap * 6;
				
		// Centres the row; at a width of 1280 it starts at 640 − 211 = 429.
		float menubarInventoryGroupXOrigin =  (CameraManager.ScreenWidth / 2) - (btnTotalIconXSize / 2);
		
		float invXOrigin = menubarInventoryGroupXOrigin;
		
		inventoryBtnYOrigin = menubarGroupHeight - bottomGap - invYSize - 0;
		
		// This running X is moved past each button: inventory at 429, store at 480, travel at 531,
		// and so on.
		menubarInventoryGroupXOrigin = invXOrigin + invXSize;
		
		bool toggle_inventory_menu;
		// The toggled style is used while the menu is open; the returned value is compared with
		// the stored flag to detect a click.
		if (toggleInventoryMenu)
		{
			toggle_inventory_menu = GUI.Toggle(new UnityEngine.Rect(invXOrigin, inventoryBtnYOrigin, invXSize, invYSize),
				toggleInventoryMenu, new GUIContent(string.Empty, "Inventory"),
				"menubarInventoryToggledBtn");
		}
		else
		{
			toggle_inventory_menu = GUI.Toggle(new UnityEngine.Rect(invXOrigin, inventoryBtnYOrigin, invXSize, invYSize),
				toggleInventoryMenu, new GUIContent(string.Empty, "Inventory"),
				"menubarInventoryBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(invXOrigin, yGap-10, 0, invXSize, "Inventory");
		}
		
		
		// A change means the player clicked this toggle in this pass.
		if (toggleInventoryMenu != toggle_inventory_menu)
		{
			toggleInventoryMenu = toggle_inventory_menu;
			if ( toggleInventoryMenu )
			{
				OpenIntentory();
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
			}
			else
			{
				// The web panels are hidden only when no other web-panel toggle is still on.
				if ( ! toggleStoreMenu && ! toggleLoginMenu && ! toggleInviteEmail && ! toggleInviteFacebookPanel)
					PanelManager.HidePanels();
				
				MainMenuClose( true );
			}
		}
		
		//
		// STORE
		float storeYSize = 36;
		
		float storeXOrigin = menubarInventoryGroupXOrigin + gap;
		
		menubarInventoryGroupXOrigin = storeXOrigin + btnStoreXSize;
		
		storeBtnYOrigin = menubarGroupHeight - bottomGap - storeYSize - 0;
		
		bool toggle_store_menu;
		if (toggleStoreMenu)
		{
			toggle_store_menu = GUI.Toggle(new UnityEngine.Rect(storeXOrigin, storeBtnYOrigin,
				btnStoreXSize, storeYSize), toggleStoreMenu,
				new GUIContent(string.Empty, "Store"),
				"menubarStoreToggledBtn");

		}
		else
		{
			toggle_store_menu = GUI.Toggle(new UnityEngine.Rect(storeXOrigin, storeBtnYOrigin,
				btnStoreXSize, storeYSize), toggleStoreMenu,
				new GUIContent(string.Empty, "Store"),
				"menubarStoreBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(storeXOrigin, yGap-10, 0, btnStoreXSize, "Store");
		}
		
		if (toggleStoreMenu != toggle_store_menu)
		{
			toggleStoreMenu = toggle_store_menu;
			if ( toggleStoreMenu )
			{
				OpenStore();
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
			}
			else
			{
				if ( ! toggleInventoryMenu && ! toggleLoginMenu && ! toggleInviteEmail && ! toggleInviteFacebookPanel && ! toggleSignupMenu)
					PanelManager.HidePanels();
				
				MainMenuClose( true );
			}
		}
		
		//
		
		// TRAVEL
		float travelYSize = 36;
		
		travelBtnYOrigin = menubarGroupHeight - bottomGap - travelYSize - 0;
		
		float travelXOrigin = menubarInventoryGroupXOrigin + gap;
		
		menubarInventoryGroupXOrigin = travelXOrigin + btnTravelXSize;
		
		bool toggle_travel_menu;
		if (toggleTravelMenu)
		{
			toggle_travel_menu = GUI.Toggle(new UnityEngine.Rect(travelXOrigin, travelBtnYOrigin,
				btnTravelXSize, travelYSize), toggleTravelMenu, new GUIContent(string.Empty, "Send to Travel"),
				"menubarTravelToggledBtn");
		}
		else
		{
			toggle_travel_menu = GUI.Toggle(new UnityEngine.Rect(travelXOrigin, travelBtnYOrigin,
				btnTravelXSize, travelYSize), toggleTravelMenu, new GUIContent(string.Empty, "Send to Travel"),
					"menubarTravelBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(travelXOrigin, yGap-10, 0, btnTravelXSize, "Send to Travel");
		}
		
		if (toggleTravelMenu != toggle_travel_menu)
		{
			// The click sound plays for both opening and closing the travel menu.
			AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
			
			toggleTravelMenu = toggle_travel_menu;
			if ( toggleTravelMenu )
			{
				OpenTravelPanel();
			}
			else
			{
				// Closing the travel toggle stops drawing the destination menu and marks its data
				// as stale.
				drawTravelDestMenu = false;
				isDestinationSelectionPanelDataLoaded = false;
			}
		}

		// INVITE
		float inviteBtnYSize = 37;
		
		// Email invite button: the same style is used in both states.
		float btnInvitationsXOrigin = menubarInventoryGroupXOrigin + gap;
		
		menubarInventoryGroupXOrigin = btnInvitationsXOrigin + btnInviteXSize;
		
		float btnInvitationsYOrigin = menubarGroupHeight - bottomGap - inviteBtnYSize;
		
		bool toggle_invite_email;
		if (toggleInviteEmail)
		{
			toggle_invite_email = GUI.Toggle(new UnityEngine.Rect(btnInvitationsXOrigin, btnInvitationsYOrigin,
				btnInviteXSize, inviteBtnYSize),
				toggleInviteEmail, new GUIContent(string.Empty, "Email Invite"), "fbInviteBtn");
		}
		else
		{
			toggle_invite_email = GUI.Toggle(new UnityEngine.Rect(btnInvitationsXOrigin, btnInvitationsYOrigin,
				btnInviteXSize, inviteBtnYSize),
				toggleInviteEmail, new GUIContent(string.Empty, "Email Invite"), "fbInviteBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(btnInvitationsXOrigin, yGap-10, 0, btnInviteXSize, "Email Invite");
		}
		
		if (toggleInviteEmail != toggle_invite_email)
		{
			toggleInviteEmail = toggle_invite_email;
			if ( toggleInviteEmail )
			{
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
				OpenEmailInvite();
			}
			else
			{
				if ( ! toggleStoreMenu && ! toggleInventoryMenu && ! toggleInviteFacebookPanel
					&& ! toggleSignupMenu && ! toggleLoginMenu)
					PanelManager.HidePanels();
				
				MainMenuClose( true );
			}
		}
		
		//////////////////
		// FACEBOOK INVITE
		//////////////////
		
		float btnInviteFBYSize = 37;
		
		float btnInviteFBXOrigin = menubarInventoryGroupXOrigin + gap;
		
		menubarInventoryGroupXOrigin = btnInviteFBXOrigin + btnInviteFBXSize;
		
		float btnInviteFBYOrigin = menubarGroupHeight - bottomGap - btnInviteFBYSize;
		
		bool toggle_invite_facebook;
		if (toggleInviteFacebookPanel)
		{
			toggle_invite_facebook = GUI.Toggle(new UnityEngine.Rect(btnInviteFBXOrigin, btnInviteFBYOrigin,
				btnInviteFBXSize, btnInviteFBYSize),
				toggleInviteFacebookPanel, new GUIContent(string.Empty, "Facebook Invite"), "fbInviteBtn");
		}
		else
		{
			toggle_invite_facebook = GUI.Toggle(new UnityEngine.Rect(btnInviteFBXOrigin, btnInviteFBYOrigin,
				btnInviteFBXSize, btnInviteFBYSize),
				toggleInviteFacebookPanel, new GUIContent(string.Empty, "Facebook Invite"), "fbInviteBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(btnInviteFBXOrigin, yGap-10, 0, btnInviteFBXSize, "Facebook Invite");
		}
		
		if (toggleInviteFacebookPanel != toggle_invite_facebook)
		{
			toggleInviteFacebookPanel = toggle_invite_facebook;
			if ( toggleInviteFacebookPanel )
			{
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
				OpenFacebookInvitePanel();
			}
			else
			{
				if ( ! toggleStoreMenu && ! toggleInventoryMenu && ! toggleInviteEmail
					&& ! toggleSignupMenu && ! toggleLoginMenu)
					PanelManager.HidePanels();
				
				MainMenuClose( true );
			}
		}
		
		// LOGIN
		float btnLoginYSize = 30;
		
		float btnLoginXOrigin = menubarInventoryGroupXOrigin + gap;
		
		menubarInventoryGroupXOrigin = btnLoginXOrigin + btnLoginXSize;
		
		float btnLoginYOrigin = menubarGroupHeight - bottomGap - btnLoginYSize - 4;
		
		bool toggle_login_menu;
		if( toggleLoginMenu )
		{
			toggle_login_menu = GUI.Toggle(new UnityEngine.Rect(btnLoginXOrigin, btnLoginYOrigin,
				btnLoginXSize, btnLoginYSize),
				toggleLoginMenu, new GUIContent(string.Empty, "Log in"), "menubarLoginBtn");
		}
		else
		{
			toggle_login_menu = GUI.Toggle(new UnityEngine.Rect(btnLoginXOrigin, btnLoginYOrigin,
				btnLoginXSize, btnLoginYSize),
				toggleLoginMenu, new GUIContent(string.Empty, "Log in"), "menubarLoginBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(btnLoginXOrigin, yGap-10, 0, btnLoginXSize, "Log in");
		}
		
		if (toggleLoginMenu != toggle_login_menu)
		{
			// The login toggle only tracks its state and plays the click; no panel is opened here.
			toggleLoginMenu = toggle_login_menu;
			if ( toggleLoginMenu )
			{
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
			}
			else
			{
				if ( ! toggleStoreMenu && ! toggleInventoryMenu && ! toggleInviteEmail && ! toggleInviteFacebookPanel && ! toggleSignupMenu)
					PanelManager.HidePanels();
				
				MainMenuClose( true );
			}
		}
		
		
		// SIGN UP!
		float btnSignupYSize = 30;
		
		float btnSignupXOrigin = menubarInventoryGroupXOrigin + gap;
		
		menubarInventoryGroupXOrigin = btnSignupXOrigin + btnSignupXSize;
		
		float btnSignupYOrigin = menubarGroupHeight - bottomGap - btnSignupYSize - 4;
		
		bool toggle_signup_menu;
		if( toggleSignupMenu )
		{
			toggle_signup_menu = GUI.Toggle(new UnityEngine.Rect(btnSignupXOrigin, btnSignupYOrigin,
				btnSignupXSize, btnSignupYSize),
				toggleSignupMenu, new GUIContent(string.Empty, "Sign up"), "menubarSignupBtn");
		}
		else
		{
			toggle_signup_menu = GUI.Toggle(new UnityEngine.Rect(btnSignupXOrigin, btnSignupYOrigin,
				btnSignupXSize, btnSignupYSize),
				toggleSignupMenu, new GUIContent(string.Empty, "Sign up"), "menubarSignupBtn");
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(btnSignupXOrigin, yGap-10, 0, btnSignupXSize, "Sign up");
		}
		
		if (toggleSignupMenu != toggle_signup_menu)
		{
			toggleSignupMenu = toggle_signup_menu;
			if ( toggleSignupMenu )
			{
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
				
				OpenSignupPanel();
			}
			else
			{
				if ( ! toggleStoreMenu && ! toggleInventoryMenu && ! toggleInviteEmail && ! toggleLoginMenu)
					PanelManager.HidePanels();
				
				MainMenuClose( true );
			}
		}
		
		
		// SETTINGS ROLLOUT
		
		float btnSettingsRolloutXSize = 50;
		float btnCloseXSize = 25;
		float settingsRolloutPadding = 5;
		
		float menuBtnYSize = 42;
		
		// The settings button sits at the right edge: at a width of 1280, x = 1280 − 25 − 50 − 15
		// = 1190.
		float settingsRolloutGroupXOrigin = CameraManager.ScreenWidth - btnCloseXSize - btnSettingsRolloutXSize - 15;
		float settingsRolloutGroupYOrigin = menubarGroupHeight - bottomGap - menuBtnYSize;
		
		float fishNameToggleXSize = 36;
		float fishNameToggleYSize = 29;
		float audioToggleXSize = 36;
		float audioToggleYSize = 36;
		
		float settingsRolloutTopXSize = 50;
		float settingsRolloutTopYSize = 6;
		float settingsRolloutBodyXSize = 50;
		// Rollout body height = 36 + 29 + 5 × 5 = 90.
		float settingsRolloutBodyYSize = audioToggleYSize + fishNameToggleYSize + settingsRolloutPadding * 5;
		
		float settingsRolloutTopXOrigin = settingsRolloutGroupXOrigin;
		// Top cap Y = 250 − 5 − 42 − 90 − 6 + 3 = 110; the body starts at 114, the fish-name
		// toggle at 119 and the audio toggle at 153.
		float settingsRolloutTopYOrigin = menubarGroupHeight - bottomGap - menuBtnYSize - settingsRolloutBodyYSize - settingsRolloutTopYSize + 3;
		
		float settingsRolloutBodyXOrigin = settingsRolloutGroupXOrigin;
		float settingsRolloutBodyYOrigin = settingsRolloutTopYOrigin + settingsRolloutTopYSize - 2;
		
		float fishNameToggleXOrigin = settingsRolloutGroupXOrigin + 5;
		float fishNameToggleYOrigin = settingsRolloutBodyYOrigin + settingsRolloutPadding;
		
		float audioToggleXOrigin = fishNameToggleXOrigin;
		float audioToggleYOrigin = fishNameToggleYOrigin + fishNameToggleYSize + settingsRolloutPadding;
		
		bool toggle_settings;
		if (toggleSettingsRollout)
		{
			toggle_settings = GUI.Toggle(new UnityEngine.Rect(settingsRolloutGroupXOrigin, settingsRolloutGroupYOrigin, btnSettingsRolloutXSize , menuBtnYSize),
				toggleSettingsRollout, new GUIContent(string.Empty, "Settings"), "menubar-settingRolloutToggledBtn");
			
			if (! tooltipDisplay) {
				SetupToolTip(settingsRolloutGroupXOrigin, settingsRolloutTopYOrigin-20, 0, btnSettingsRolloutXSize, "Settings");
			}
		}
		else
		{
			toggle_settings = GUI.Toggle(new UnityEngine.Rect(settingsRolloutGroupXOrigin, settingsRolloutGroupYOrigin, btnSettingsRolloutXSize, menuBtnYSize),
				toggleSettingsRollout, new GUIContent(string.Empty, "Settings"), "menubar-settingRolloutBtn");
			
			if (! tooltipDisplay) {
				SetupToolTip(settingsRolloutGroupXOrigin, yGap-10, 0, btnSettingsRolloutXSize, "Settings");
			}
		}
		
		// The rollout opens on a click; closing it goes through CloseSettingsRollout.
		if ( toggleSettingsRollout != toggle_settings )
		{
			toggleSettingsRollout = toggle_settings;
			if ( toggleSettingsRollout )
			{
				DebugDisplay.AddDebugText("SETTINGS ROLLOUT OPENED");
				AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
			}
			else
			{
				CloseSettingsRollout();
			}
		}
		
		// The rollout contents are drawn only while it is open.
		if (toggleSettingsRollout)
		{
			GUI.Label(new UnityEngine.Rect(settingsRolloutTopXOrigin,settingsRolloutTopYOrigin,settingsRolloutTopXSize,settingsRolloutTopYSize),new GUIContent(settingsRolloutTopImg));
			GUI.DrawTexture(new UnityEngine.Rect(settingsRolloutBodyXOrigin,settingsRolloutBodyYOrigin,settingsRolloutBodyXSize,settingsRolloutBodyYSize),settingsRolloutBodyImg);
			
			// FISH NAME TOGGLE
			bool toggle_fish_name;
			if (toggleFishName)
			{
				toggle_fish_name = GUI.Toggle(new UnityEngine.Rect(fishNameToggleXOrigin, fishNameToggleYOrigin, fishNameToggleXSize, fishNameToggleYSize),
					toggleFishName, new GUIContent(string.Empty, "Fish Names On"), "menubarFishNameToggledBtn");
				
				if (! tooltipDisplay) {
					SetupToolTip(fishNameToggleXOrigin, settingsRolloutTopYOrigin-20, 0, fishNameToggleXSize, "Fish Names On");
				}
			}
			else
			{
				toggle_fish_name = GUI.Toggle(new UnityEngine.Rect(fishNameToggleXOrigin, fishNameToggleYOrigin, fishNameToggleXSize, fishNameToggleYSize),
					toggleFishName, new GUIContent(string.Empty, "Fish Names Off"),
					"menubarFishNameOffBtn");
				
				if (! tooltipDisplay) {
					SetupToolTip(fishNameToggleXOrigin, settingsRolloutTopYOrigin-20, 0, fishNameToggleXSize, "Fish Names Off");
				}
			}
			
			if ( toggleFishName != toggle_fish_name )
			{
				toggleFishName = toggle_fish_name;
				// The new fish-name setting is passed to GUIMasterManager, which shows or hides
				// the labels.
				GUIMasterManager.SetFishNameLabels( toggleFishName );
				
				if ( toggleFishName )
				{
					AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
				}
				else
				{
					AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
				}
			}
			
			//
			
			
			bool toggle_audio;
			if (toggleSound)
			{
				toggle_audio = GUI.Toggle(new UnityEngine.Rect(audioToggleXOrigin, audioToggleYOrigin, audioToggleXSize, audioToggleYSize),
					toggleSound, new GUIContent(string.Empty, "Audio On"), "menubarAudioToggledBtn");
				
				if (! tooltipDisplay) {
					SetupToolTip(audioToggleXOrigin, settingsRolloutTopYOrigin-20, 0, audioToggleXSize, "Audio On");
				}
			}
			else
			{
				toggle_audio = GUI.Toggle(new UnityEngine.Rect(audioToggleXOrigin, audioToggleYOrigin, audioToggleXSize, audioToggleYSize),
					toggleSound, new GUIContent(string.Empty, "Audio Off"), "menubarAudioOffBtn");
				
				if (! tooltipDisplay) {
					SetupToolTip(audioToggleXOrigin, settingsRolloutTopYOrigin-20, 0, audioToggleXSize, "Audio Off");
				}
			}
			
			// When unmuting, the click plays after the mute is lifted so it is heard; when muting,
			// it plays before the mute takes effect.
			if ( toggleSound != toggle_audio )
			{
				toggleSound = toggle_audio;
				if ( toggleSound )
				{
					AudioManager.SetGlobalMute( false );
					AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
				}
				else
				{
					AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
					AudioManager.SetGlobalMute( true );
				}
			}
		}
		
		//
		
		// QUIT BUTTON
		
		float btnCloseYSize = 25;
		
		// The quit button sits 5 pixels right of the settings button.
		float btnCloseXOrigin = settingsRolloutGroupXOrigin + btnSettingsRolloutXSize + 5;
		float btnCloseYOrigin = menubarGroupHeight - bottomGap - btnCloseYSize - 5;
		
		if (GUI.Button(new UnityEngine.Rect(btnCloseXOrigin, btnCloseYOrigin,
			btnCloseXSize, btnCloseYSize), 
			new GUIContent(string.Empty, "Quit"),
			"menubarCloseButton"))
			{
				// Quit goes through StartupObject, with 5 passed as its delay.
				StartupObject.singleton.DelayedFrameQuit( 5 );
			}

		if (! tooltipDisplay) {
		   SetupToolTip(btnCloseXOrigin, yGap-10, 0, btnCloseXSize, "Quit");
		}
		
		//////////
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Tracks the tooltip under the cursor: it updates the hover flags during repaint and, when
	/// GUI.tooltip equals intendedTooltip, stores where DrawToolTip should place the label.
	/// </summary>
	void SetupToolTip(float Xorigin, float Yorigin, float XBuffer, float iconWidth, string intendedTooltip)
	{
		// Set first, so the early return below also leaves it true and later checks in this pass
		// are skipped.
		tooltipDisplay = true;
		
		float toolTipOffset = 13f;
		
		// GUI.tooltip is reliable during the repaint event, so the hover flags change only then.
		if ( Event.current.type == EventType.Repaint)
		{
			// A non-empty tooltip means the cursor is over a control; the claim stops Update from
			// clearing the hover flag.
			if (UnityEngine.GUI.tooltip != string.Empty)
			{
				isMouseCursorOverUI = true;
				isMouseHoverStateSetByToolTip = true;
			}
			else 
			{
				// While a mouse button is held, the cursor is treated as over the UI and the
				// method returns before lastTooltip and the label position are touched.
				if ( AgentInteractionManager.isPlayedHoldingDownMouseButton() || Input.GetKey("mouse 0"))
				{
					DebugDisplay.AddDebugText("GUIGRAFFITI MAANGER == MOUSE KEY DOWN OR UP - BAIL");
					isMouseCursorOverUI = true;
					isMouseHoverStateSetByToolTip = true;
					return;
				}
				
				DebugDisplay.AddDebugText("HOVER STATE NOT SET BY TOOLTIP!!!!");
				// No tooltip and no button held: the tooltip's claim on the hover flag is
				// released.
				isMouseHoverStateSetByToolTip = false;
			}
			
			// finally
			
			lastTooltip = UnityEngine.GUI.tooltip;
		}
		
		if (UnityEngine.GUI.tooltip == intendedTooltip)
		{
			// Centres the label anchor on the icon: for the store at x 480 with width 41, 480 +
			// 20.5 − 6.5 = 494.
			Xorigin = Xorigin + iconWidth/2 - toolTipOffset/2;
			
			tooltipDisplayXOrigin = Xorigin + XBuffer;
			tooltipDisplayYOrigin = Yorigin;
			tooltipDisplay = true;
		}
		else {
			tooltipDisplay = false;
		}
	}
	
	void DrawToolTip()
	{
		float tooltipDisplayXSize = 145;
		float tooltipDisplayYSize = 25;
		
		// Drawn inside the menubar group, so the stored position is relative to the bar.
		GUI.BeginGroup(new UnityEngine.Rect(menubarGroupXOrigin, menubarGroupYOrigin,
			menubarGroupWidth, menubarGroupHeight));
		
		GUI.Label(new UnityEngine.Rect(tooltipDisplayXOrigin, tooltipDisplayYOrigin + 10, tooltipDisplayXSize, tooltipDisplayYSize), tooltipBG);
		
		// Shifts the anchor left by half the label width (72.5); it changes the stored field, so a
		// second call without a new SetupToolTip moves the label again.
		tooltipDisplayXOrigin = tooltipDisplayXOrigin - (tooltipDisplayXSize/2);
		
		// The text is drawn twice, the second copy in white 2 pixels right and 2 down.
		GUI.Label(new UnityEngine.Rect(tooltipDisplayXOrigin, tooltipDisplayYOrigin - 8, tooltipDisplayXSize, tooltipDisplayYSize), UnityEngine.GUI.tooltip,
			GUIToolTipStyle); // TOOL TIP
		
		GUI.Label(new UnityEngine.Rect(tooltipDisplayXOrigin+2, tooltipDisplayYOrigin - 6, tooltipDisplayXSize, tooltipDisplayYSize), UnityEngine.GUI.tooltip,
			"tooltip-white"); // TOOL TIP
		
		GUI.EndGroup();
	}
	
	/////////////////////////////
	// GET OWNED ITEM DATA
	/////////////////////////////
	
	public static void StaticAutoUpdateGetInfoFromCurrentTargetAfterDelay()
	{
		// Static entry that waits one second through a coroutine before refreshing the info panel.
		singleton.ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay();
	}
	
	void ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay()
	{
		StartCoroutine( _ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay() );
	}
	
	IEnumerator _ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay()
	{
		// The one-second wait happens before the camera target is read, so the read happens after
		// the delay.
		yield return new WaitForSeconds(1f);
		
		autoUpdateGetInfoFromCurrentTarget();
	}
	
	public static void StaticAutoUpdateGetInfoFromCurrentTarget()
	{
		// Refreshes the info panel from the current camera target at once.
		singleton.autoUpdateGetInfoFromCurrentTarget();
	}
		
	void autoUpdateGetInfoFromCurrentTarget()
	{
		// Returns without change when the camera has no critter target or the variant has no item
		// data.
		CritterInfo critter_info = SimManager.GetCritterForCameraTarget();
		
		if ( critter_info == null )
			return;
		
		ItemData item_data = DatabaseManager.GetItemDataForVariant( critter_info.dbVariantID );
		
		if ( item_data == null )
			return;
		
		OwnedItemData owned_item_data = DatabaseManager.GetOwnedItemData(critter_info.dbOwnedID);
		string owned_fish_name = string.Empty;
		
		int ownedOwnerUserID = 0;
		int ownedID = 0;
		
		if (owned_item_data != null)
		{
			owned_fish_name = owned_item_data.name;
			// Owner and owned ids are passed only for an owned fish with a non-empty name;
			// otherwise 0 and 0 are sent, which UpdateInfoPanel treats as not owned.
			if (owned_fish_name != null && owned_fish_name != string.Empty && owned_fish_name.Length > 0)
			{
				ownedOwnerUserID = owned_item_data.userID;
				ownedID = owned_item_data.ownedID;
			}
		}
		
		UpdateInfoPanel(critter_info.dbVariantID, ownedOwnerUserID, ownedID);
	}
	
	public static void DrawFirstSightingMessage()
	{
		// Only sets the flag; RemoveVariantAndMakerInfo clears it.
		singleton.drawFirstSightingMessage = true;
	}
	
	//
	public static void RemoveVariantAndMakerInfo()
	{
		// Null-guarded, so it can be called before the manager exists or after it is gone.
		if (singleton == null)
		{
			return;
		}
		
		singleton.isInfoPanelsDisplayed = false;
		
		// An open maker profile is closed without the click sound.
		if (singleton.isMakerProfilePanelOpen)
		{
			MainMenuClose(false);
		}
		
		if ( singleton.drawFirstSightingMessage )
		{
			singleton.drawFirstSightingMessage = false;
		}
	}
	
	///
	public static void UpdateInfoPanel(int dbVariantId, int userId, int ownedvariantId)
	{
		// While a fullscreen frame is up, clicks on fish do not replace its data.
		if (singleton.isFullscreenFrameDisplayed) {
			return;
		}
		
		singleton.infoVariantID = dbVariantId;
		singleton.infoVariantOwnerUserID = userId;
		singleton.infoVariantOwnedID = ownedvariantId;
		singleton.infoVariantOwnedFirstClick = false;
		
		// The clicked variant is tagged for the user whether or not it is owned.
		UserManager.Singleton.TagVariantID(singleton.infoVariantID); // update the tag if the info panel is clicked on
		
		// Social tagging runs only for an owned fish (owned id not 0 or -1) that belongs to
		// someone else; its result is stored as the first-click flag.
		if (singleton.infoVariantOwnedID != 0 && singleton.infoVariantOwnedID != -1 && singleton.infoVariantOwnerUserID != UserManager.MyUser.userID)
		{
			PelranoLog.Ben("User Clicked Fish - ownedID = " + singleton.infoVariantOwnedID);
			singleton.infoVariantOwnedFirstClick = UserManager.Singleton.SocialTagOwnedID(singleton.infoVariantOwnedID);
		}
		
		// Only a request: the panel opens in the next PelranoOnGUI pass through the main HUD
		// branch.
		singleton.toUpdateInfoPanels = true;
	}

	// INFO AREA - Draws
	void DrawSphereInfo()
	{
		// Lays out the centred top strip: user icon and nickname on the left, sphere name in the
		// middle, population count and fish icon on the right.
		float menubarHeights = 28;
		
		// Centres the strip: at a width of 1280, (1280 − 454) / 2 = 413.
		float SphereInfoXAreaOffset = (CameraManager.ScreenWidth - sphereInfoAreaWidth) / 2;
		// Local value; it hides the field of the same name, so the strip sits at the top of the
		// screen.
		float menubarGroupYOrigin = 0f;
		float childYBuffer = 2;
		
		// USER INFO
		float userIconXOrigin = 16;
		float fishIconWidth = 25;
		float fishIconHeight = 25;
		float userNameXOrigin = userIconXOrigin + fishIconWidth;
		
		float menubarGroupXSize= 100;
		float menubarGroupYSize = 20;
		
		
		// SPHERE INFO
		float sphereInfoXWidth = sphereInfoAreaWidth;
		
		// With the sphere name as wide as the strip, this is 0 and the name is centred across the
		// full strip.
		float sphereInfoXOrigin = (sphereInfoAreaWidth - sphereInfoXWidth) / 2;
		
		// HABITAT INFO
		float calcSphereIconXSize = 20;
		float buffer = 9;
		
		float calcSpecieCollecionIconXSize = 27;
		float calcSpecieCollecionIconYSize = 12;
		
		// CALC TEXT
		
		float calcSphereTextXSize = 66;
		float calcTextXSize = calcSphereIconXSize + calcSphereTextXSize + buffer;
		
		// CALC DRAW XPOS
		
		float drawX = sphereInfoAreaWidth - calcTextXSize + 25;
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + SphereInfoXAreaOffset, CameraManager.ScreenVOffset + menubarGroupYOrigin,
			sphereInfoAreaWidth, menubarHeights));
		
		// Draw BG
		
		GUI.Label(new UnityEngine.Rect(0, 0, sphereInfoAreaWidth, menubarHeights), sphereInfoAreaBGImg);
		
		// Draw User Icon
		
		GUI.Label(new UnityEngine.Rect(userIconXOrigin, childYBuffer,
			fishIconWidth, fishIconHeight), sphereInfoTextUserIcon);
		
		// Draw User Name
		
		GUI.BeginGroup(new UnityEngine.Rect(userNameXOrigin, childYBuffer, menubarGroupXSize, menubarGroupYSize));
		
		// Nested group clips the nickname to 100 × 20 pixels.
		GUI.Label(new UnityEngine.Rect(0, 0, menubarGroupXSize, menubarGroupYSize), UserManager.MyUser.nickname, "Text-Left-Small");
		
		GUI.EndGroup();
		
		// Draw Sphere Name
		
		GUI.Label(new UnityEngine.Rect(sphereInfoXOrigin, childYBuffer, sphereInfoXWidth, menubarHeights),
			SphereDataManager.GetGeoLocationSphereName(SphereManager.GetCurrentSphere()), "Text-Center-Small");
		
		// Draw Species Collection
		
		GUI.BeginGroup(new UnityEngine.Rect(drawX, childYBuffer, calcTextXSize, menubarHeights));
		
		// The population count goes in the right-hand group, which starts at 454 − (20 + 66 + 9) +
		// 25 = 384.
		GUI.Label(new UnityEngine.Rect(0, 0, calcSphereIconXSize, menubarHeights),
			new GUIContent(string.Empty + SimInstance.Instance.crittersInPopulation), "Text-Center-Small");
		
		GUI.Label(new UnityEngine.Rect(calcSphereIconXSize + buffer, 5,
			calcSpecieCollecionIconXSize, calcSpecieCollecionIconYSize), sphereInfoFishIcon);
		
		GUI.EndGroup();
		
		GUI.EndGroup();
	}
	
	//

	///////////////////////////////
	// FACEBOOK CONNECT PROMPT OVERLAYS
	///////////////////////////////
	
	public static void DelayFacebookConnectPanelSetup( ConnectPromptType type, float delay, int variant_id, string message )
	{
		// The block flag is checked at each stage (here, before scheduling, and in setup), so a
		// block set during the delay still stops the prompt.
		if (!singleton.blockAllFacebookPrompts)
		{
			singleton.ReallyDelayFacebookConnectPanelSetup(type, delay, variant_id, message);
		}
	}
	
	void ReallyDelayFacebookConnectPanelSetup( ConnectPromptType type, float delay, int variant_id, string message )
	{
		if (!singleton.blockAllFacebookPrompts)
		{
			StartCoroutine( _DelayFacebookConnectPanelSetup( type, delay, variant_id, message ) );
		}
	}
	
	IEnumerator _DelayFacebookConnectPanelSetup( ConnectPromptType type, float delay, int variant_id, string message )
	{
		// Waits the requested seconds, then runs the setup for the given prompt type.
		yield return new WaitForSeconds(delay);
		
		SetupFacebookConnectPanel( type, variant_id, message );
	}
	
	public static void SetupFacebookConnectPanel( ConnectPromptType fb_prompt, int variant_id, string message )
	{
		if (!singleton.blockAllFacebookPrompts)
		{
			DebugDisplay.AddDebugText("SETUP FACEBOOK CONNECT PANEL");
			
			// Type and variant are stored even for types the switch ignores, because the follow-up
			// share prompt reads them.
			singleton.facebookConnectType = fb_prompt;
			singleton.facebookConnectVariantIDRef = variant_id;
			
			switch( fb_prompt )
			{
				//  to deal with first-time name picking
                case ConnectPromptType.Naming:
                    {
                        DebugDisplay.AddDebugText("SETUP FACEBOOK CONNECTPANEL - NAMING PROMPT");
                        
                        singleton.facebookConnectText = message;
                        
                        // Without a chosen fish texture, the image is downloaded first and the
                        // panel appears when the download finishes; otherwise it appears at once.
                        if (singleton.variantChosenTonameFromSetTexture == null)
                        {
                            singleton.LoadFishTextureForFBPanel( variant_id, true );
                        }
                        else
                        {
                            singleton.facebookConnectIcon = singleton.variantChosenTonameFromSetTexture;
                            singleton.facebookShareImgURL = singleton.variantChosentonameFromSetURL;
                            
                            singleton.displayFacebookConnectPanel = true;
                        }
                        
                        break;
                    }
				//	first-time global migration
				case ConnectPromptType.GlobalMigration:
					
					singleton.facebookConnectText = message;
					
					// The migration prompt uses the default icon and a fixed image asset.
					singleton.facebookConnectIcon = singleton.facebookConnectIconDefault;
					singleton.facebookShareImgURL = NetworkManager.Singleton.api.imageAssetsURL + "notification-welcome-primaryicon";
					
					singleton.displayFacebookConnectPanel = true;
					
					break;
				
				// Other prompt types show no panel.
				default:
					
					break;
			}
		}
	}
	
	void LoadFishTextureForFBPanel(int variant_id, bool is_prompt_connect)
	{
		// Starts the download coroutine; is_prompt_connect chooses the connect panel over the
		// share panel once the image is in.
		DebugDisplay.AddDebugText("LOAD TEXTURE FOR FB CONNECT PANEL");
		
		StartCoroutine( ReallyLoadFishTextureForFBPanel(variant_id, is_prompt_connect) );
	}
	
	IEnumerator ReallyLoadFishTextureForFBPanel(int variant_id, bool is_prompt_connect)
	{
		DebugDisplay.AddDebugText("REALLY LOAD TEXTURE FOR FB CONNECT PANEL");
		
		// Polls once per second for as long as the variant's image URL is still null.
		while (DatabaseManager.GetVariantImageURL(variant_id) == null)
		{
			DebugDisplay.AddDebugText("GUIMASTERMANAGER - LOAD TEXTURE FOR FB PANEL");
			
			yield return new WaitForSeconds(1);
		}
		
		string variantImageURL = DatabaseManager.GetVariantImageURL(variant_id);
		// The URL holds a "%s" size placeholder, filled with "140x140"; a template such as
		// "a/%s.png" becomes "a/140x140.png" before the base asset URL is prepended.
		variantImageURL = variantImageURL.Replace( "%s", "140x140" );
		variantImageURL = NetworkManager.Singleton.api.baseAssetURL + variantImageURL;
		
		// StartNetCall and FinishNetCall bracket the request for NetworkManager.
		NetworkManager.Singleton.StartNetCall();
		WWW imageBundleRequest = new WWW(variantImageURL);
		yield return imageBundleRequest;
		NetworkManager.Singleton.FinishNetCall();
		
		// The texture is taken as returned, without checking the request for an error.
		facebookConnectIcon = imageBundleRequest.texture;
		facebookShareImgURL = variantImageURL;
		
		if (is_prompt_connect)
		{
			displayFacebookConnectPanel = true;
		}
		else
		{
			displayFacebookSharePanel = true;
		}
	}
	
	void DrawFacebookConnectPanel()
	{
		// The panel is 403 × 181 and centred; its buttons sit at x 275 and 339, at y 181 − 22 − 5
		// = 154.
		float connectPanelXSize = 403;
		float connectPanelYSize = 181;
		
		float connectPanelXOrigin = (CameraManager.ScreenWidth - connectPanelXSize) / 2;
		float connectPanelYOrigin = (CameraManager.ScreenHeight - connectPanelYSize) / 2;
		
		float iconXSize = 170;
		float iconYSize = 100;
		float iconXOrigin = 10;
		float iconYOrigin = 36;

		float textXSize = 200;
		float textYSize = iconYSize;
		float textXOrigin = iconXOrigin + iconXSize + 10;
		float textYOrigin = 36;
		
		float btnXSize = 59;
		
		float connectBtnXOrigin = 275;
		float connectBtnYSize = 22;
		float connectBtnYOrigin = connectPanelYSize - connectBtnYSize - 5;
		
		float cancelBtnXOrigin = connectBtnXOrigin + btnXSize + 5;
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + connectPanelXOrigin, connectPanelYOrigin,
			connectPanelXSize, connectPanelYSize));
		
		// background
		
		GUI.Label(new UnityEngine.Rect(0,0,connectPanelXSize,connectPanelYSize), new GUIContent(facebookConnectBG));
		
		// icon
		
		GUI.Label(new UnityEngine.Rect(iconXOrigin, iconYOrigin, iconXSize, iconYSize), new GUIContent(facebookConnectIcon));
		
		// text
		GUI.Label(new UnityEngine.Rect(textXOrigin, textYOrigin, textXSize, textYSize), facebookConnectText,
			"Text-Left-Small");
		
		// buttons
		if (GUI.Button(new UnityEngine.Rect(connectBtnXOrigin, connectBtnYOrigin, btnXSize, connectBtnYSize), new GUIContent(string.Empty, "NO HOVER"),
			"fbConnectBtn"))
			{
				// Connect only hides the prompt and records that the player is connecting; the
				// connection flow itself runs outside this class.
				displayFacebookConnectPanel = false;
                
                // this will allow next share prompt to show up after connection flow is finished
                isUserConnectingToFBViaPrompt = true;
			}
		
		if( !tooltipDisplay ){
			SetupToolTip( connectBtnXOrigin, connectBtnYOrigin, btnXSize, connectBtnYSize, "NO HOVER" );
		}

		if (GUI.Button(new UnityEngine.Rect(cancelBtnXOrigin, connectBtnYOrigin, btnXSize, connectBtnYSize), new GUIContent(string.Empty, "NO HOVER"),
			"fbCancelBtn"))
			{
				// Cancel clears the share state as well as hiding the prompt.
				ResetFacebookShareVars();
				displayFacebookConnectPanel = false;
			}
		
		if( !tooltipDisplay ){
			SetupToolTip( connectBtnXOrigin, connectBtnYOrigin, btnXSize, connectBtnYSize, "NO HOVER" );
		}
		
		//
		
		GUI.EndGroup();
	}

	public static bool IsUserConnectingToFBViaPrompt()
	{
		// True after the player pressed Connect on the prompt.
		return singleton.isUserConnectingToFBViaPrompt;
	}
	
	///
	
	public static void StartCreatingSharePromptBasedOnConnectPromptType()
	{
		// Called once a prompt-driven connection is done; it schedules a share prompt 2 seconds
		// later with text chosen by the stored connect type.
		if (!singleton.blockAllFacebookPrompts)
		{
			string title = string.Empty;
			string message = string.Empty;
			
			// get title and message based on connection type
			
			DebugDisplay.AddDebugText("START CREATING SHARE PROMPT BASED ON CONNECTION! CHECK CASE");
			
			switch (singleton.facebookConnectType)
			{
				case ConnectPromptType.Naming:
					
					DebugDisplay.AddDebugText("START CREATING SHARE PROMPT BASED ON CONNECTION! - NAMING");
					
					message = "I added this fish to elneDex and everyone in the world will be able to see it!";
					title = "I added a fish into elneDex";
					
					// Naming reuses the variant stored when the connect prompt was set up.
					singleton.ReallyDelayFacebookSharePanelSetup( ConnectPromptType.Naming, 2f, singleton.facebookConnectVariantIDRef, title, message );
					
					break;
					
				case ConnectPromptType.GlobalMigration:
					
					DebugDisplay.AddDebugText("START CREATING SHARE PROMPT BASED ON CONNECTION! - GLOBAL MIGRATION");
					
					title = "Awesome Global Migration";
					message = "I just saw the coolest migration of fish. Come into elneDex to check it out!";
					
					// Migration has no variant, so -1 is passed.
					singleton.ReallyDelayFacebookSharePanelSetup( ConnectPromptType.GlobalMigration, 2f, -1, title, message );
					
					break;
					
				default:
					
					break;
			}
		}
	}

	//
	
	///////////////////////////////
	// FACEBOOK SHARE PROMPT OVERLAYS
	///////////////////////////////
	
	public static void DelayFacebookSharePanelSetup( ConnectPromptType type, float delay, int variant_id, string title, string message )
	{
		// Same block-flag gate as the connect prompts; a blocked call only logs.
		if (!singleton.blockAllFacebookPrompts)
		{
			DebugDisplay.AddDebugText("DELAY FACEBOOK SHARE PANEL POP-UP BY " + delay + " for Variant "  + variant_id);
			
			singleton.ReallyDelayFacebookSharePanelSetup( type, delay, variant_id, title, message );
		}
		else
		{
			DebugDisplay.AddDebugText("BLOCK ALL FACEBOOK PROMPTS");
		}
	}
	
	void ReallyDelayFacebookSharePanelSetup( ConnectPromptType type, float delay, int variant_id, string title, string message )
	{
		// This private path has no block check of its own; SetupFacebookSharePanel checks the flag
		// again after the delay.
		DebugDisplay.AddDebugText("DELAY FACEBOOK SHARE PANEL POP-UP BY " + delay + " for Variant "  + variant_id);
		
		StartCoroutine( _DelayFacebookSharePanelSetup( type, delay, variant_id, title, message ) );
	}
	
	IEnumerator _DelayFacebookSharePanelSetup( ConnectPromptType type, float delay, int variant_id, string title, string message )
	{
		yield return new WaitForSeconds(delay);
		
		SetupFacebookSharePanel( type, variant_id, title, message );
	}

	///
	
	public static void SetupFacebookSharePanel( ConnectPromptType fb_prompt, int variant_id, string title, string message ) {
		// Mirrors SetupFacebookConnectPanel, but also stores a title and shows the share panel.
		if (!singleton.blockAllFacebookPrompts)
		{
			DebugDisplay.AddDebugText("SETUP FACEBOOK SHARE PANEL");
			
			singleton.facebookConnectType = fb_prompt;
			
			switch( singleton.facebookConnectType )
			{
				case ConnectPromptType.Naming:
					
					DebugDisplay.AddDebugText("SETUP FACEBOOK SHARE PANEL - NAMING PROMPT");
					
					singleton.facebookConnectText = message;
					singleton.facebookShareTitleText = title;
					
					// Without a chosen fish texture, the image is downloaded and the share panel
					// appears when it arrives.
					if (singleton.variantChosenTonameFromSetTexture == null)
                    {
						singleton.LoadFishTextureForFBPanel( variant_id, false );
					}
					else
					{
						singleton.facebookConnectIcon = singleton.variantChosenTonameFromSetTexture;
						singleton.facebookShareImgURL = singleton.variantChosentonameFromSetURL;
						
						singleton.displayFacebookSharePanel = true;
					}
					
					break;
					
				case ConnectPromptType.GlobalMigration:
					
					DebugDisplay.AddDebugText("SETUP FACEBOOK SHARE PANEL - GLOBAL MIGRATION PROMPT");
					
					singleton.facebookConnectText = message;
					singleton.facebookShareTitleText = title;
					
					// Migration shares use the default icon and a fixed image asset.
					singleton.facebookConnectIcon = singleton.facebookConnectIconDefault;
					singleton.facebookShareImgURL = NetworkManager.Singleton.api.imageAssetsURL + "notification-welcome-primaryicon";
					
					singleton.displayFacebookSharePanel = true;
					
					break;
					
				default:
					
					break;
			}
		}
	}
	
	void DrawFacebookSharePanel() {
		// The panel is 403 × 181 and centred; text lines sit at y 36 (title), 59 (link) and 82
		// (message, 60 high).
		float sharePanelXSize = 403;
		float sharePanelYSize = 181;
		
		float sharePanelXOrigin = (CameraManager.ScreenWidth - sharePanelXSize) / 2;
		float sharePanelYOrigin = (CameraManager.ScreenHeight - sharePanelYSize) / 2;
		
		float iconXSize = 170;
		float iconYSize = 100;
		float iconXOrigin = 10;
		float iconYOrigin = 36;
		
		float textXSize = 200;
		float textXOrigin = iconXOrigin + iconXSize + 10;
		
		float shareLinkXSize = 200;
		float shareLinkYSize = 20;
		float shareLinkXOrigin = textXOrigin;
		
		float additionalBufferText = 3;
		float shareLinkYOrigin = iconYOrigin + shareLinkYSize + additionalBufferText;
		
		// Message height = 100 − 20 − 20 = 60.
		float shareTitleYSize = iconYSize - shareLinkYSize - shareLinkYSize;
		float shareTitleYOrigin = shareLinkYOrigin + shareLinkYSize + additionalBufferText;
		
		float btnXSize = 59;
		float btnYSize = 22;
		
		float shareBtnXOrigin = 275;
		float shareBtnYOrigin = sharePanelYSize - btnYSize - 5;
		
		float closeBtnXOrigin = shareBtnXOrigin + btnXSize + 5;
		
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + sharePanelXOrigin, sharePanelYOrigin,
			sharePanelXSize, sharePanelYSize));
		
		// background
		GUI.Label(new UnityEngine.Rect(0, 0, sharePanelXSize, sharePanelYSize),
			new GUIContent(facebookShareBG));
		
		// icon
		GUI.Label(new UnityEngine.Rect(iconXOrigin, iconYOrigin, iconXSize, iconYSize),
			new GUIContent(facebookConnectIcon));
		
		// texts
		
		GUI.Label(new UnityEngine.Rect(textXOrigin, iconYOrigin, textXSize, shareLinkYSize),
			facebookShareTitleText, "Text-Left-Small");
		GUI.Label(new UnityEngine.Rect(shareLinkXOrigin, shareLinkYOrigin, shareLinkXSize,
			shareLinkYSize), "http://www.undersea.example", "Text-Left-Small");
		GUI.Label(new UnityEngine.Rect(textXOrigin, shareTitleYOrigin, textXSize, shareTitleYSize),
			facebookConnectText, "Text-Left-Small");
		
		// buttons
		if (GUI.Button(new UnityEngine.Rect(shareBtnXOrigin, shareBtnYOrigin, btnXSize, btnYSize),
			new GUIContent(string.Empty, "NO HOVER"), "fbShareBtn"))
			{
			
				DebugDisplay.AddDebugText("SHARE TO FACEBOOK YA BERG!");
				DebugDisplay.AddDebugText("VARIANT URL = " + facebookShareImgURL);
				
				
				// The callback runs when the request completes; only a success hides the share
				// panel and shows the success panel, so after a failure the share panel stays
				// open.
				Facebook.SharePost( facebookShareTitleText, facebookConnectText, facebookShareImgURL, "http://www.undersea.example",
					delegate(HTTP.Request request)
					{
						if( Facebook.Succeeded(request) )
						{
							Log.Main.Info( "Posted story to Facebook: " + request.response.Text );
							displayFacebookSuccessfulPost = true;
							displayFacebookSharePanel = false;
						}
					});
			}
		if( !tooltipDisplay )   { 
			SetupToolTip( shareBtnXOrigin, shareBtnYOrigin, btnXSize, btnYSize, "NO HOVER" );
		}

		if (GUI.Button(new UnityEngine.Rect(closeBtnXOrigin, shareBtnYOrigin, btnXSize, btnYSize),
			new GUIContent(string.Empty, "NO HOVER"), "fbCancelBtn"))
			{
				DebugDisplay.AddDebugText("CANCEL SHARE TO FACEBOOK YA BERG!");
				
				// Cancel hides the panel through ResetFacebookShareVars.
				ResetFacebookShareVars();
			}
		if( !tooltipDisplay ){ 
			SetupToolTip( shareBtnXOrigin, shareBtnYOrigin, btnXSize, btnYSize, "NO HOVER" );
		}
		
		GUI.EndGroup();
	}
	
	void ResetFacebookShareVars() {
		// Clears the share panel, the prompt type and the stored variant; the connect and success
		// panel flags are left as they are.
		displayFacebookSharePanel = false;
		facebookConnectType = ConnectPromptType.Blank;
		facebookConnectVariantIDRef = -1;
		
		// A chosen fish texture is dropped, so later prompts download their own image.
		if (variantChosenTonameFromSetTexture != null) {
			variantChosenTonameFromSetTexture = null;
			variantChosentonameFromSetURL = string.Empty;
		}
	}
	
	void SetupSuccessfulPostForPhoto()
	{
		// The success panel shows the current photo, and the Blank type selects the generic
		// message.
		facebookConnectIcon = PhotoManager.CurrentPhoto();
		facebookConnectType = ConnectPromptType.Blank;
		facebookShareTitleText = "Posted Facebook Photo to elneDex Album";
		
		displayFacebookSuccessfulPost = true;
	}
	
	//
	void DrawFacebookSuccessfulPostPanel() {
		// The panel is 380 × 156 and centred; the icon sits at y 35 and the OK button at 35 + 80 +
		// 10 = 125.
		float postPanelXSize = 380;
		float postPanelYSize = 156;
		
		float postPanelXOrigin = (CameraManager.ScreenWidth - postPanelXSize) / 2;
		float postPanelYOrigin = (CameraManager.ScreenHeight - postPanelYSize) / 2;
		
		float closeBtnXSize = 25;
		float closeBtnYSize = 25;
		float closeBtnXOrigin = postPanelXSize - closeBtnXSize - 5;
		float closeBtnYOrigin = 5;
		
		
		float postTitleXSize = postPanelXSize;
		float postTitleYSize = 30;
		float postTitleXOrigin = 0;
		float postTitleYOrigin = 5;
		
		
		float postIconXOrigin = 10;
		float postIconYOrigin = postTitleYOrigin + postTitleYSize;
		float postIconXSize = 150;
		float postIconYSize = 80;
		
		float postMsgXSize = postPanelXSize - postIconXOrigin - postIconXSize - 10;
		float postMsgYSize = postIconYSize;
		
		float postMsgXOrigin = postIconXOrigin + postIconXSize;
		float postMsgYOrigin = postIconYOrigin;
		
		//
		string message_text = string.Empty;
		// The message follows the prompt type; any other type leaves it empty.
		if (facebookConnectType == ConnectPromptType.GlobalMigration) {
			message_text = "Your Global Migration post was a success!";
		}else if (facebookConnectType == ConnectPromptType.Naming) {
			message_text = "Your New Fish named post was a success!";
		}
		else if (facebookConnectType == ConnectPromptType.Blank) {
			message_text = "Your post was a success!";
		}
		
		//
		
		float OKBtnXSize = 61;
		float OKBtnYSize = 16;
		
		float OKBtnXOrigin = (postPanelXSize - OKBtnXSize) / 2;
		float OKBtnYOrigin = postIconYOrigin + postIconYSize + 10;
		
		//
		
		bool close_panel = false;
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + postPanelXOrigin, postPanelYOrigin,
			postPanelXSize, postPanelYSize));
		
		// bg
		
		GUI.Label(new UnityEngine.Rect(0, 0, postPanelXSize, postPanelYSize), new GUIContent(facebookSuccessfulPostBG));
		
		// buttons
		
		if (GUI.Button(new UnityEngine.Rect(closeBtnXOrigin, closeBtnYOrigin, closeBtnXSize, closeBtnYSize),
			new GUIContent(string.Empty, "NO HOVER"),
			"notificationCloseBtn"))
		{
			// Closing is deferred until after the group ends; both the close and OK buttons set
			// the same flag.
			close_panel = true;
		}
		if (! tooltipDisplay) {
			SetupToolTip(closeBtnXOrigin, closeBtnYOrigin, closeBtnXSize, closeBtnYSize, "NO HOVER");
		}
		
		// title
		
		GUI.Label(new UnityEngine.Rect(postTitleXOrigin, postTitleYOrigin, postTitleXSize, postTitleYSize),
			facebookShareTitleText, "Text-Center-Small-Bold-Wht");
		
		// icon
		GUI.Label(new UnityEngine.Rect(postIconXOrigin, postIconYOrigin, postIconXSize, postIconYSize), new GUIContent(facebookConnectIcon));
		
		// message
		GUI.Label(new UnityEngine.Rect(postMsgXOrigin, postMsgYOrigin, postMsgXSize, postMsgYSize),
			message_text, "Text-Left-Small");
		
		// btn
		
		if (GUI.Button(new UnityEngine.Rect(OKBtnXOrigin, OKBtnYOrigin, OKBtnXSize, OKBtnYSize),
			new GUIContent(string.Empty, "NO HOVER"),
			"notificationOKBtn"))
		{
			close_panel = true;
		}
		if (! tooltipDisplay) {
			SetupToolTip(OKBtnXOrigin, OKBtnYOrigin, OKBtnXSize, OKBtnYSize, "NO HOVER");
		}
		
		GUI.EndGroup();
		
		//
		
		if (close_panel)
		{
			// Closing resets the share state and hides the panel.
			DebugDisplay.AddDebugText("CLOSE THE SUCCESSFUL POST PANEL YA BERG");
			ResetFacebookShareVars();
			displayFacebookSuccessfulPost = false;
		}
	}
	
	//
	
	void DrawEmailInvitePanel()
	{
		// 400 × 340 panel centred on screen, with two 50-character fields side by side and a fixed
		// invitation text.
		float emailInvitePanelXSize = 400;
		float emailInvitePanelYSize = 340;
		
		float emailInvitePanelXOrigin = (CameraManager.ScreenWidth / 2) - (emailInvitePanelXSize / 2);
		float emailInvitePanelYOrigin = (CameraManager.ScreenHeight / 2) - (emailInvitePanelYSize / 2);
		
		
		float headerXSize = emailInvitePanelXSize;
		float headerYSize = 30;
		float headerXOrigin = 0;
		float headerYOrigin = 15;
		
		string headerText = "Email Invite to a Friend";
		
		float closeBtnXSize = 22;
		float closeBtnYSize = 22;
		
		float closeBtnXOrigin = emailInvitePanelXSize - closeBtnXSize - 8;
		float closeBtnYOrigin = 8;
		
		float nameTextXSize = emailInvitePanelXSize/2 - 20;
		float nameTextYSize = 35;
		float nameTextXOrigin = 10;
		float nameTextYOrigin = headerYOrigin + headerYSize + 5;
		
		float addressTextXSize = nameTextXSize;
		float addressTextYSize = nameTextYSize;
		float addressTextXOrigin = nameTextXOrigin+nameTextXSize+10;
		float addressTextYOrigin = nameTextYOrigin;
		
		int nameTextClamp = 50;
		int addressTextClamp = 50;
		
		float emailMessageXSize = emailInvitePanelXSize - 20;
		float emailMessageYSize = 170;
		float emailMessageXOrigin = 10;
		
		float emailMessageYOrigin = addressTextYOrigin+addressTextYSize+25;
		
		string emailMessageTxt = "ElneDex is a global mission to create the ocean " + 
			"on the web, an online underwater world for everyone " + 
				"to enjoy. \n\nThe first product is a FREE interactive " +
					"application that lets you explore a living and breathing connected ocean." +
						" I have already started exploring elneDex and I love it! \n\nCome dive in with me" + 
						" by clicking on the link below.";
		
		float sendBtnXSize = 81;
		float sendBtnYSize = 36;
		
		float sendBtnXOrigin = emailInvitePanelXSize/2 - sendBtnXSize/2;
		
		float sendBtnYOrigin = emailMessageYOrigin+emailMessageYSize;
		
		GUI.BeginGroup(new UnityEngine.Rect(emailInvitePanelXOrigin, emailInvitePanelYOrigin, emailInvitePanelXSize, emailInvitePanelYSize));
		
		if (! tooltipDisplay) {
			SetupToolTip(emailInvitePanelXOrigin, emailInvitePanelYOrigin, 0, emailInvitePanelXSize, "NO HOVER");
		}
		
		GUI.DrawTexture(new UnityEngine.Rect(0,0,emailInvitePanelXSize,emailInvitePanelYSize), sendTravelBG);
		GUI.Label(new UnityEngine.Rect(headerXOrigin, headerYOrigin, headerXSize, headerYSize), new GUIContent(headerText),
			"Text-Center-Large");
		
		// Closing resets both fields to their placeholders.
		if(GUI.Button(new UnityEngine.Rect(closeBtnXOrigin,closeBtnYOrigin,closeBtnXSize, closeBtnYSize), new GUIContent(string.Empty, "NO HOVER"),"notificationCloseBtn"))
		{
			DebugDisplay.AddDebugText("CLOSE EMAIL INVITE BOX");
			toggleInviteEmail = false;
			inviteName = inviteNameDefaultTxt;
			inviteAddress = inviteAddressDefaultTxt;
		}
		if (! tooltipDisplay) {
			SetupToolTip(closeBtnXOrigin, closeBtnYOrigin, 0, closeBtnXSize, "NO HOVER");
		}
		
		// GUI.TextField cuts input at the given length, here 50 characters.
		inviteName = GUI.TextField(new UnityEngine.Rect(nameTextXOrigin,nameTextYOrigin,nameTextXSize,nameTextYSize),inviteName, nameTextClamp);
		inviteAddress = GUI.TextField(new UnityEngine.Rect(addressTextXOrigin,addressTextYOrigin,addressTextXSize,addressTextYSize),inviteAddress, addressTextClamp);
		
		GUI.Label(new UnityEngine.Rect(emailMessageXOrigin,emailMessageYOrigin,emailMessageXSize,emailMessageYSize), new GUIContent(emailMessageTxt),
			"Text-Left-Small");
		
		// send btn 
		
		if (GUI.Button(new UnityEngine.Rect(sendBtnXOrigin,sendBtnYOrigin,sendBtnXSize,sendBtnYSize), new GUIContent(string.Empty, "NO HOVER"),
			"sendBtn"))
		{
			// Send is accepted only when both fields are non-empty and changed from their
			// placeholders.
			if (inviteName != string.Empty && inviteAddress != string.Empty && 
				inviteName != inviteNameDefaultTxt && inviteAddress != inviteAddressDefaultTxt)
			{
				DebugDisplay.AddDebugText("SEND EMAIL INVITE BOX");
				// On success the panel closes and the typed values stay in the fields.
				toggleInviteEmail = false;
			}
			else
			{
				DebugDisplay.AddDebugText("EMAIL NOT VALID!");
			}
		}
		if (! tooltipDisplay) {
			SetupToolTip(sendBtnXOrigin, sendBtnYOrigin, 0, sendBtnXSize, "NO HOVER");
		}
		
		GUI.EndGroup();
	}
	
	///
	
	void LoggedIn()
	{
		// One-shot handler: it removes itself, resets the fields and hides the panel.
		UserManager.Singleton.LoggedInWithinClient -= LoggedIn;
		loginEmail = loginEmailDefaultTxt;
		loginPassword = loginPasswordDefaultTxt;
		displayLoginRegisterPanel = false;
	}
	
	void DrawLoginRegisterPanel()
	{
		// 400 × 220 panel centred on screen, with 75-character email and password fields.
		float LoginRegisterPanelXSize = 400;
		float LoginRegisterPanelYSize = 220;
		
		float LoginRegisterPanelXOrigin = (CameraManager.ScreenWidth / 2) - (LoginRegisterPanelXSize/2);
		float LoginRegisterPanelYOrigin = (CameraManager.ScreenHeight / 2) - (LoginRegisterPanelYSize/2);
		
		
		float headerXSize = LoginRegisterPanelXSize;
		float headerYSize = 30;
		float headerXOrigin = 0;
		float headerYOrigin = 15;
		
		string headerText = "Login or Register!";
		
		float closeBtnXSize = 22;
		float closeBtnYSize = 22;
		
		float closeBtnXOrigin = LoginRegisterPanelXSize - closeBtnXSize - 8;
		float closeBtnYOrigin = 8;
		
		float emailTextXSize = LoginRegisterPanelXSize - 20;
		float emailTextYSize = 35;
		float emailTextXOrigin = 10;
		float emailTextYOrigin = headerYOrigin + headerYSize + 5;
		
		float passwordTextXSize = emailTextXSize;
		float passwordTextYSize = emailTextYSize;
		float passwordTextXOrigin = emailTextXOrigin;
		float passwordTextYOrigin = emailTextYOrigin+emailTextYSize+5;
		
		int emailTextClamp = 75;
		int passwordTextClamp = 75;
		
		float loginMessageXSize = LoginRegisterPanelXSize - 20;
		float loginMessageYSize = 20;
		float loginMessageXOrigin = 10;
		
		float loginMessageYOrigin = passwordTextYOrigin+passwordTextYSize+5;
		
		string loginMessageTxt = "Enter your email and password to login to your account or create a new one!";
		
		float loginBtnXSize = 81;
		float loginBtnYSize = 36;
		
		float loginBtnXOrigin = LoginRegisterPanelXSize/2 - loginBtnXSize/2;
		
		float loginBtnYOrigin = loginMessageYOrigin+loginMessageYSize+22;
		
		GUI.BeginGroup(new UnityEngine.Rect(LoginRegisterPanelXOrigin, LoginRegisterPanelYOrigin, LoginRegisterPanelXSize, LoginRegisterPanelYSize));
		
		if (! tooltipDisplay) {
			SetupToolTip(LoginRegisterPanelXOrigin, LoginRegisterPanelYOrigin, 0, LoginRegisterPanelXSize, "NO HOVER");
		}
		
		GUI.DrawTexture(new UnityEngine.Rect(0,0,LoginRegisterPanelXSize,LoginRegisterPanelYSize), sendTravelBG);
		
		GUI.Label(new UnityEngine.Rect(headerXOrigin, headerYOrigin, headerXSize, headerYSize), new GUIContent(headerText),
			"Text-Center-Large");
		
		// Closing resets both fields to their placeholders.
		if(GUI.Button(new UnityEngine.Rect(closeBtnXOrigin,closeBtnYOrigin,closeBtnXSize, closeBtnYSize), new GUIContent(string.Empty, "NO HOVER"),"notificationCloseBtn") )
		{
			DebugDisplay.AddDebugText("CLOSE LOGIN-REGISTER INVITE BOX");
			displayLoginRegisterPanel = false;
			loginEmail = loginEmailDefaultTxt;
			loginPassword = loginPasswordDefaultTxt;
		}
		if (! tooltipDisplay) {
			SetupToolTip(closeBtnXOrigin, closeBtnYOrigin, 0, closeBtnXSize, "NO HOVER");
		}
		
		loginEmail = GUI.TextField(new UnityEngine.Rect(emailTextXOrigin,emailTextYOrigin,emailTextXSize,emailTextYSize),
			loginEmail, emailTextClamp);
		loginPassword = GUI.TextField(new UnityEngine.Rect(passwordTextXOrigin,passwordTextYOrigin,passwordTextXSize,passwordTextYSize),
			loginPassword, passwordTextClamp);
		
		GUI.Label(new UnityEngine.Rect(loginMessageXOrigin,loginMessageYOrigin,loginMessageXSize,loginMessageYSize),
			new GUIContent(loginMessageTxt), "Text-Left-Small");
		
		// login btn 
		
		if(GUI.Button(new UnityEngine.Rect(loginBtnXOrigin,loginBtnYOrigin,loginBtnXSize,loginBtnYSize),
			new GUIContent(string.Empty, "NO HOVER"), "loginBtn") )
		{
			// Login is attempted only with both fields changed from their placeholders and
			// non-empty.
			if (loginEmail != string.Empty && loginPassword != string.Empty && 
				loginEmail != loginEmailDefaultTxt && loginPassword != loginPasswordDefaultTxt) {
				DebugDisplay.AddDebugText("LOGIN OR REGISTER - "  + loginEmail);
				
				// The handler is attached before Login is called, so a completion raised during
				// the call is still caught.
				UserManager.Singleton.LoggedInWithinClient += LoggedIn;
				UserManager.Singleton.Login( loginEmail, loginPassword, null );
			}
			else
			{
				DebugDisplay.AddDebugText("NOT VALID CREDENTIALS");
			}
			
		}
		
		if (! tooltipDisplay) {
			SetupToolTip(loginBtnXOrigin, loginBtnYOrigin, 0, loginBtnXSize, "NO HOVER");
		}
		
		GUI.EndGroup();
	}
	
	//
	public static void StartMigrationFrame()
	{
	}
	
	public static void StopMigrationFrame()
	{
	}
	
	void DrawMigrationFrame()
	{
		// Top strip width is half the screen minus half the info strip: at 1280, 640 − 227 = 413.
		float migrationTopXWidth = CameraManager.ScreenWidth/2 - sphereInfoAreaWidth/2;
		float migrationTopYHeight = 30;
		
		// The right strip starts at ScreenLeft + 1280 − 413 = 867 on a 1280-wide screen.
		float migrationTopRightXOrigin = CameraManager.ScreenLeft + CameraManager.ScreenWidth - migrationTopXWidth;
		
		// The frame covers the whole screen, and the two top pieces are drawn over it.
		GUI.DrawTexture(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight), migrationFrame);
		
		GUI.DrawTexture(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset,
			migrationTopXWidth, migrationTopYHeight), migrationFrameTopLeft);
		
		GUI.DrawTexture(new UnityEngine.Rect(migrationTopRightXOrigin, CameraManager.ScreenVOffset,
			migrationTopXWidth, migrationTopYHeight), migrationFrameTopRight);
	}
	
	///////////////
	//  OWNERSHIP
	///////////////

	public static void StartOwnershipMode( int variant_id, int owned_id )
	{
		// Enters the fullscreen ownership view for a fish: the info panel is marked closed and
		// floating UI and webviews are closed.
		DebugDisplay.AddDebugText("START OWNERSHIP MODE");
		singleton.isInfoPanelsDisplayed = false;
		GUIStateManager.CloseAllFloatingAndWebviewUI();
		
		// The frame data is loaded without the 3-second timer, so the frame stays up until
		// StopOwnershipMode.
		UpdateCollectionFrame( variant_id, owned_id, false );
		
		// The frame starts transparent and fades in at 0.35 per second.
		singleton.fullscreenFrameAlpha = 0f;
		singleton.FadeFullscreenFrameIn();
		
		// Set last; from the next pass PelranoOnGUI draws the frame and skips the main HUD.
		singleton.isInAgentOwnershipMode = true;
	}

	public static void StopOwnershipMode()
	{
		DebugDisplay.AddDebugText("STOP OWNERSHIP MODE");
		singleton.isInfoPanelsDisplayed = false;
		
		// The info panel is refreshed for the current camera target before the frame fades.
		StaticAutoUpdateGetInfoFromCurrentTarget();
		
		// Ownership mode is cleared only when the fade-out reaches 0 inside
		// DrawGraffitiOwnershipFrame.
		singleton.FadeFullscreenFrameOut();
		
		singleton.FadeEntireGUIIn();
		// The species picture is dropped, so the next frame does not show it before its own
		// download finishes.
		singleton.getInfoSpeciesPicture = null;
	}

	public static void IncreaseOwnershipYPos()
	{
		// Moves the stored bottom Y of the ownership frame by one pixel.
		singleton.ownershipBottomYPos += 1;
	}
	
	public static void DecreaseOwnershipYPos()
	{
		singleton.ownershipBottomYPos -= 1;
	}

	void DrawGraffitiOwnershipFrame()
	{
		// Marks the frame as shown on every draw, which keeps UpdateInfoPanel from changing its
		// data.
		isFullscreenFrameDisplayed = true;
		
		// Fade-out at 0.9 per second; at 0 ownership mode ends and the whole GUI fades back in.
		if (fullscreenFrameIsFadingDown) {
			fullscreenFrameIsFadingDown = true;
			fullscreenFrameAlpha -= 0.9f*Time.deltaTime;
			
			if (fullscreenFrameAlpha < 0)
			{
				fullscreenFrameAlpha = 0;
				fullscreenFrameIsFadingDown = false;
				isInAgentOwnershipMode = false;
				
				FadeEntireGUIIn();
			}
		}
		else if (fullscreenFrameIsFadingUp) {
			fullscreenFrameIsFadingUp = true;
			// Fade-in at 0.35 per second, held at 1.
			fullscreenFrameAlpha += 0.35f*Time.deltaTime;
			
			if ( fullscreenFrameAlpha >= 1 )
			{
				fullscreenFrameAlpha = 1;
				fullscreenFrameIsFadingUp = false;
			}
		}
		
		// Header height scales with screen width: at xScale 1.5 it is 168, and the 60-pixel images
		// are centred at 168 / 2 − 30 = 54.
		float infoYSize = 112f*xScale;
		
		float fishImgSize = 60;
		float imgSize = 60;
		
		float imgX = 47f*xScale;
		float imgY = infoYSize/2 - imgSize/2;
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft,CameraManager.ScreenVOffset,CameraManager.ScreenWidth,CameraManager.ScreenHeight));
		
		GUI.DrawTexture(new UnityEngine.Rect(0,0,CameraManager.ScreenWidth,CameraManager.ScreenHeight), ownershipFrame);
		
		// left image
		
		if( GUIPersonalPanel.GetProfileImage() != null)
		{
			// The profile image goes on the left.
			GUI.Label(new UnityEngine.Rect(imgX,imgY,fishImgSize,fishImgSize), GUIPersonalPanel.GetProfileImage());
		}
		else
		{
			// Without a profile image, both panels are asked to refresh their avatars.
			GUIPersonalPanel.UpdateProfileImage(null);
			GUIFloatingPanel.UpdateDefaultAvatar(null);
		}
		
		// variant name
		
		float itemNameX = 0;
		float itemNameY = 0;
		float itemNameXSize = CameraManager.ScreenWidth;
		float itemNameYSize = infoYSize;
		
		float birthplaceYSize = 20;
		float birthplaceY = infoYSize - 20;
		
		// The item name is centred across the full width of the header.
		GUI.Label( new UnityEngine.Rect( itemNameX, itemNameY, itemNameXSize, itemNameYSize ), new GUIContent( infoItemName ), "Text-Center-XLarge-Wht" );
		
		GUI.Label(new UnityEngine.Rect(itemNameX, birthplaceY, itemNameXSize, birthplaceYSize), new GUIContent(infoBirthplaceName),
			"birthplace-txt");
		
		// right image
		
		float speciesImgX = CameraManager.ScreenWidth - fishImgSize - 47f*xScale;
		float speciesImgY = infoYSize/2 - imgSize/2;
		
		if (getInfoSpeciesPicture != null)
		{
			GUI.DrawTexture(new UnityEngine.Rect(speciesImgX, speciesImgY, fishImgSize, imgSize), getInfoSpeciesPicture);
		}
		
		GUI.EndGroup();
	}
	
	void DrawOwnershipFrame()
	{
		// Same fades and end-of-fade behaviour as DrawGraffitiOwnershipFrame, with a
		// top-and-bottom frame layout.
		isFullscreenFrameDisplayed = true;
		
		if (fullscreenFrameIsFadingDown) {
			fullscreenFrameIsFadingDown = true;
			fullscreenFrameAlpha -= 0.9f*Time.deltaTime;
			
			if (fullscreenFrameAlpha < 0)
			{
				fullscreenFrameAlpha = 0;
				fullscreenFrameIsFadingDown = false;
				isInAgentOwnershipMode = false;
				
				FadeEntireGUIIn();
			}
		}
		else if (fullscreenFrameIsFadingUp) {
			fullscreenFrameIsFadingUp = true;
			fullscreenFrameAlpha += 0.35f*Time.deltaTime;
			
			if (fullscreenFrameAlpha >= 1)
			{
				fullscreenFrameAlpha = 1;
				fullscreenFrameIsFadingUp = false;
			}
		}
		

		// Each corner block is 320 × 112; the left one holds the image and variant name, the right
		// one the maker's image, name and location.
		float collectionFrameXLength = 320;
		float collectionFrameYLength = 112;
		
		float collectionImgSize = 60;
		float collectionImgYSize = 60;
		
		float headerBuffer = 26;
		float headerImgBuffer = 5;
		
		float headerXLength = 110;
		float headerYLength = 90;

		float textIconX = 30 + collectionImgSize;
		float textIconY = 5;
		
		float nickXlength = 250;
		float nickYLength = 90;
		
		// TOP BASE	
		float permIconXOrigin = 0;
		float permIconYOrigin = 0;
		
		float permIconXSize = CameraManager.ScreenWidth;
		float permIconYSize = 112;
		
		//
		
		GUI.DrawTexture(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset + 100,
			CameraManager.ScreenWidth, CameraManager.ScreenHeight - 100), ownershipFrameBottom);
		
		// The top piece is 100 pixels high; the bottom piece covers the rest of the screen.
		GUI.DrawTexture(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset,
			CameraManager.ScreenWidth, 100), ownershipFrameTop);

		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset,CameraManager.ScreenWidth,CameraManager.ScreenHeight));
		
		// left corner
		
		GUI.BeginGroup(new UnityEngine.Rect(0, 0, collectionFrameXLength, collectionFrameYLength));
		
		GUI.BeginGroup(new UnityEngine.Rect(headerBuffer, headerImgBuffer, headerXLength, headerYLength));
		
		if (getInfoSpeciesPicture != null)
		{
			GUI.DrawTexture(new UnityEngine.Rect(0, 0, collectionImgSize, collectionImgSize), GUIPersonalPanel.GetProfileImage());
		}
		
		GUI.Label(new UnityEngine.Rect(0, 0, collectionImgSize, collectionImgYSize), new GUIContent(notificationInfoImgFrame), primaryIconStyle );
		
		GUI.EndGroup();
		
		GUI.BeginGroup(new UnityEngine.Rect(textIconX, textIconY, nickXlength, nickYLength));
		// The shared white style is resized before each label: 28 for the variant name, then 22,
		// 20 and 16 on the right.
		infoPanelTextWht.fontSize = 28;
		
		GUI.Label(new UnityEngine.Rect(0, 10, nickXlength, nickYLength), new GUIContent(infoVariantName), infoPanelTextWht);
		
		GUI.EndGroup();
		
		GUI.EndGroup();
		
		GUI.Label(new UnityEngine.Rect(permIconXOrigin, permIconYOrigin, permIconXSize, permIconYSize), new GUIContent(infoItemName), "Text-Center-XLarge-Wht");
		
		// right corner
		
		float xTopCornerOffset = CameraManager.ScreenWidth - collectionFrameXLength;
		float yTopCornerOffset = 0;
		
		// The right-hand image is placed 47 × xScale pixels in from the block's right edge.
		float cornerImgXOrigin = collectionFrameXLength - collectionImgSize - 47 * xScale;
		float cornerImgYOrigin = collectionFrameYLength/2 - collectionImgYSize/2;
		
		float ownerImgXOrigin = cornerImgXOrigin + collectionImgSize + 15;
		float ownerImgXSize = 200;
		float ownerImgYSize = collectionFrameYLength;
		
		float createdByYOrigin = 5;
		float createdByYSize = 23;
		
		float makerNameYSize = 20;
		float makerNameYOrigin = createdByYOrigin + createdByYSize;
		
		float makerLocationYSize = 40;
		float makerLocationYOrigin = makerNameYSize + makerNameYOrigin + 2;
		
		GUI.BeginGroup(new UnityEngine.Rect(xTopCornerOffset, yTopCornerOffset, collectionFrameXLength, collectionFrameYLength));
		
		GUI.BeginGroup(new UnityEngine.Rect(cornerImgXOrigin, cornerImgYOrigin, collectionImgSize, collectionImgYSize));
		
		if (getInfoMakerPicture != null) {
			GUI.DrawTexture(new UnityEngine.Rect(0, 0, collectionImgSize, collectionImgYSize), getInfoSpeciesPicture);
		}
		
		GUI.Label(new UnityEngine.Rect(0, 0, collectionImgSize, collectionImgYSize), new GUIContent(notificationInfoImgFrame), primaryIconStyle );
		
		GUI.EndGroup();
		
		GUI.BeginGroup(new UnityEngine.Rect(ownerImgXOrigin, 0, ownerImgXSize, ownerImgYSize));
		
		infoPanelTextWht.fontSize = 22;
		
		GUI.Label(new UnityEngine.Rect(0, createdByYOrigin, ownerImgXSize, createdByYSize), new GUIContent("Created by:"), infoPanelTextWht);
		
		//
		infoPanelTextWht.fontSize = 20;
		
		GUI.Label(new UnityEngine.Rect(0, makerNameYOrigin, ownerImgXSize, makerNameYSize), new GUIContent(infoMakerName), infoPanelTextWht);
		
		//
		infoPanelTextWht.fontSize = 16;
		
		GUI.Label(new UnityEngine.Rect(0, makerLocationYOrigin, ownerImgXSize, makerLocationYSize), new GUIContent(infoMakerLocation),
			infoPanelTextWht);
		
		GUI.EndGroup();
		
		GUI.EndGroup();
		
		GUI.EndGroup();
	}
	
	private void FadeFullscreenFrameIn()
	{
		// Only sets the direction; the drawing methods step the alpha.
		fullscreenFrameIsFadingUp = true;
		fullscreenFrameIsFadingDown = false;
	}
	
	private void FadeFullscreenFrameOut()
	{
		// The fade-out ends ownership mode once the alpha reaches 0.
		fullscreenFrameIsFadingUp = false;
		fullscreenFrameIsFadingDown = true;
	}
	
	public static void UpdateCollectionFrame( int variant_id, int owned_id, bool use_timer )
	{
		// Gathers the maker, item and owned-item records for the frame.
		UserData maker_info = MakersManager.GetMakerUserDataForVariant( variant_id );
		ItemData item_info = DatabaseManager.GetItemDataForVariant( variant_id );
		OwnedItemData owned_fish_info = DatabaseManager.GetOwnedItemData(owned_id);
		
		// With use_timer, PelranoOnGUI keeps the frame block active for 3 seconds.
		if( use_timer )
			singleton.fullscreenFrameTimer = singleton.fullscreenFrameTime;
		
		singleton.infoVariantName = item_info.variantName;
		singleton.infoMakerName = maker_info.nickname;
		singleton.infoItemName = item_info.itemName;
		
		// An empty or missing birthplace shows as an empty string.
		if (owned_fish_info.birthPlace != null && owned_fish_info.birthPlace.Length > 0)
		{
			singleton.infoBirthplaceName = owned_fish_info.birthPlace;
		}
		else
		{
			singleton.infoBirthplaceName = string.Empty;
		}
		
		// Marked shown at once, so clicks during the image downloads do not change the frame's
		// data.
		singleton.isFullscreenFrameDisplayed = true;
		
		// The species image uses the 140x140 size of the URL template.
		string fishPath = item_info.variantImageURL.Replace( "%s", "140x140" );
		
		// Two downloads start: the species image, then the maker avatar; each fills its picture
		// when it finishes.
		singleton.LoadImageThumbnail( fishPath, false );
		singleton.LoadImageThumbnail( maker_info.avatarSmallIconUrl, true );
	}
	
	//
	
	// STORE TO TRAVEL TO ANOTHER SPHERE
	
	void SetupDestinationSelectionPanel() {
		// intialize some variables
		ResetDestinationSelectionVars();
		
		// Lists every sphere except the current one, keeping only the spheres the user owns.
		foreach (SphereData sd in SphereDataManager.sphereData)
		{
			var style_name = string.Empty;
			
			if (SphereManager.GetCurrentSphere() == sd.sphereID)
			{
				continue;
			}
			
			{
				if (!UserManager.MyUser.OwnsSphere(sd.sphereID))
				{
					continue;
				}
				
				DestinationButtonData destinationSelectionButtonData = new DestinationButtonData();
				
				// The button style follows the sphere id; id 10 and unknown ids fall back to the
				// cliff style.
				switch (sd.sphereID)
				{
					case 1:
						style_name = "roamingDestinationReefBtn";
						break;
					case 2:
						style_name = "roamingDestinationSandyBtn";
						break;
					case 3:
						style_name = "roamingDestinationOpenwaterBtn";
						break;
					case 4:
						style_name = "roamingDestinationCliffBtn";
						break;
					case 6:
						style_name = "roamingDestinationCoralgardenBtn";
						break;
					case 7:
						style_name = "travelToDeepBtn";
						break;				
					case 8:
						style_name = "travelToKermTrenchBtn";
						break;
					case 9:
						style_name = "travelToOuterSeychellesBtn";
						break;
					case 5:
						style_name = "travelToMyGalleryBtn";
						break;
					case 10:
						DebugDisplay.AddDebugText("THE KELP NEEDS TO BE ADDED");
						style_name = "roamingDestinationCliffBtn";
						break;
					default:
						style_name = "roamingDestinationCliffBtn";
						DebugDisplay.AddDebugText("ERROR ADDING SPHERE BUTTON FUCKED UP");
						break;
				}
				
				destinationSelectionButtonData.ID = sd.sphereID;
				destinationSelectionButtonData.buttonStyle = style_name;
				// Every listed destination is owned, so a click leads straight to travel.
				destinationSelectionButtonData.isOwned = true;
				destinationSelectionButtonData.cost = sd.price;
				
				destinationSelectionArray.Add(destinationSelectionButtonData);
			}
		}
		
		// This signifies end of panel selection
		isDestinationSelectionPanelDataLoaded = true;
		
		log.Debug("Destination Selection Data Loaded. I have boolean to prove it: "+isDestinationSelectionPanelDataLoaded);
	}
	
	void DrawDestinationSelectionPanel()
	{
		// The panel is 805 × 257 and centred; it sits 67 pixels plus the menu height above the
		// bottom of the screen.
		float sendTravelXSize = 805;
		float sendTravelYSize = 257;
		
		float sendTravelXOrigin = CameraManager.ScreenWidth/2 - sendTravelXSize/2;
		float sendTravelYOrigin = CameraManager.ScreenHeight - sendTravelYSize - 47 - 20;
		
		float headerXSize = sendTravelXSize;
		float headerYSize = 35;
		
		float headerXOrigin = 0;
		float headerYOrigin = 13;
		
		//
		
		string headerTxt = string.Empty;
		
		//
		
		float destinationButtonsTotal = destinationSelectionArray.Count;
		
		// LIMITS HOW MANY SPHERES CAN BE ON A ROW	
		float sphereOnARowMaxLimit = 4;	
		
		float destinationReSizeLimitsCalc;	
		
		// At most 4 buttons go on a row; the spacing is worked out for the buttons on the first
		// row.
		if (destinationButtonsTotal > sphereOnARowMaxLimit)
		{
			destinationReSizeLimitsCalc = sphereOnARowMaxLimit;		
		}
		else
		{
			destinationReSizeLimitsCalc = destinationButtonsTotal;
		}
		
		//
		
		float destinationButtonXSize = 165;
		
		// Equal gaps around the buttons: with 4, (805 − 660) / 5 = 29, so buttons start at 29,
		// 223, 417 and 611; with 2, the gap is 158.3.
		float destinationXBuffer = (sendTravelXSize - (destinationButtonXSize * destinationReSizeLimitsCalc)) / (destinationReSizeLimitsCalc + 1);
		
		//
		
		float destinationButtonYSize = 98;
		
		//
		
		int sphereOnRowCount = 1;
		
		// X of the first button: one gap from the left edge.
		float destinationXOrigin = sphereOnRowCount * destinationXBuffer + destinationButtonXSize * (sphereOnRowCount - 1);
		
		//
		
		float destinationYOrigin = headerYOrigin + headerYSize + 5;
		
		float descriptionYSize = 20;
		
		float descriptionXOrigin = 0;
		
		// The description line sits below the first row of buttons.
		float descriptionYOrigin = destinationYOrigin + destinationButtonYSize + 7;
		
		//
		float closeButtonXSize = 26;
		float closeButtonYSize = 26;
		
		float closeButtonXOrigin = sendTravelXSize - closeButtonXSize - 15;
		
		float closeButtonYOrigin = 15;
		
		string description = string.Empty;
		
		bool closeAndActivatePanel = false;
		
		// Holds the clicked destination until after the group ends.
		DestinationButtonData selectedDestination = new DestinationButtonData();
		
		// The panel's Y is adjusted by the vertical offset and the menu height.
		GUI.BeginGroup(new UnityEngine.Rect(sendTravelXOrigin, CameraManager.ScreenVOffset + sendTravelYOrigin - GUIMasterManager.GetMenuHeight(),
			sendTravelXSize, sendTravelYSize));
		
		// background	
		
		GUI.Label(new UnityEngine.Rect(0,0,sendTravelXSize, sendTravelYSize), new GUIContent(sendTravelBG));
		
		// header text
		
		headerTxt = "Travel to:";
		description = "You can travel to these habitats";
		
		GUI.Label(new UnityEngine.Rect(headerXOrigin, headerYOrigin, headerXSize, headerYSize), new GUIContent(headerTxt),
			"Text-Center-Large");
		
		{
			
			int destinationButtonCount = 0;
			
			foreach (DestinationButtonData destinationData in destinationSelectionArray)
			{
				// Each button looks up its style by the name stored when the list was built.
				GUIStyle buttonStyle = GUISkinRef.FindStyle(destinationData.buttonStyle);
				
				if( GUI.Button( new UnityEngine.Rect( destinationXOrigin, destinationYOrigin, destinationButtonXSize, destinationButtonYSize ),
					new GUIContent( string.Empty, "NO HOVER" ), buttonStyle ))
				{
					// The loop stops at the first clicked button; travel happens after EndGroup.
					selectedDestination = destinationData;
					closeAndActivatePanel = true;
					break;
				}
				
				if (! tooltipDisplay) {
					SetupToolTip(destinationXOrigin, destinationYOrigin, 0, destinationButtonXSize, "NO HOVER");
				}
				
				//
				destinationButtonCount += 1;
				
				// When the running count reaches the row limit, X returns to the first column and
				// Y drops by 98 + 5.
				if (destinationButtonCount == sphereOnARowMaxLimit)
				{
					sphereOnRowCount = 1;
					
					destinationXOrigin = sphereOnRowCount * destinationXBuffer +
						destinationButtonXSize * (sphereOnRowCount - 1);
					
					destinationYOrigin = destinationYOrigin + destinationButtonYSize + 5;
				}
				else
				{
					// Otherwise the next button moves one gap and one button width to the right.
					sphereOnRowCount += 1;
					
					destinationXOrigin = sphereOnRowCount * destinationXBuffer + destinationButtonXSize * (sphereOnRowCount - 1);
				}
			}
		}
		
		//
		
		GUI.Label(new UnityEngine.Rect(descriptionXOrigin, descriptionYOrigin, sendTravelXSize, descriptionYSize), description,
			"Text-Center-Normal");
		
		if (GUI.Button(new UnityEngine.Rect(closeButtonXOrigin, closeButtonYOrigin, closeButtonXSize, closeButtonYSize),
			new GUIContent(string.Empty, "NO HOVER"),
			"notificationCloseBtn"))
		{
			// Closing without travelling allows camera switching again.
			RopeAndStickCameraMode.BlockSwitch(false);
			CloseDestinationSelectionPanel();
		}
		if (! tooltipDisplay) {
			SetupToolTip(closeButtonXOrigin, closeButtonYOrigin, 0, closeButtonXSize, "NO HOVER");
		}
		
		GUI.EndGroup();
		
		if (closeAndActivatePanel)
		{
			// Travel starts and the panel closes; the hover flag is then set so this click does
			// not count as inactivity.
			if (selectedDestination.isOwned)
			{
				GUIStateManager.TravelToSphere(selectedDestination.ID);
				CloseDestinationSelectionPanel();
			}
			
			isMouseCursorOverUI = true;
			
			closeAndActivatePanel = false;
		}
	}
	
	void CloseDestinationSelectionPanel()
	{
		// Closing resets the travel toggle, hides the panel and empties the destination list.
		toggleTravelMenu = false;
		drawTravelDestMenu = false;
		ResetDestinationSelectionVars();
	}
	
	void ResetDestinationSelectionVars()
	{
		if (destinationSelectionArray.Count > 0)
		{
			log.Trace("CLEARN SELECTION ARRAY!!!");
			destinationSelectionArray.Clear();
			// TrimExcess also releases the list's spare capacity once it has been cleared.
			destinationSelectionArray.TrimExcess();
		}
		
		log.Trace("CLEARN SELECTION ARRAY!!! COUNT = " + destinationSelectionArray.Count);
		
		//
		isDestinationSelectionPanelDataLoaded = false;
	}
	
	///////////////////////////////
	// @VARIANTSELECTIONPANELSTUFF
	///////////////////////////////	
	
	IEnumerator DelayStartDrawingVariantToOwnPanel()
	{
		// Waits 10 seconds, then opens the selection panel for the current sphere's starting set.
		yield return new WaitForSeconds(10f);
		
		StartDrawingVariantToOwnPanel(SphereManager.GetCurrentSphere(), "Welcome to Graffiti!", "notification-icon-welcome.png");
	}
	
	//////////////////
	// IS PANEL VISIBLE
	//////////////////
	
	public static void StartDrawingVariantToOwnPanel(int sphereID, string title, string missionCompleteBadge) {
		// Uses the starting set of the given sphere for the choices.
		int setID = SphereDataManager.GetStartingSetID(sphereID);
		
		singleton.SetupVariantToOwn(setID, missionCompleteBadge);
		
		singleton.selectVariantTitleText = title;
		
		// Any earlier chosen texture is dropped, so the new pick decides the naming image.
		singleton.variantChosenTonameFromSetTexture = null;
		singleton.variantChosentonameFromSetURL = string.Empty;
		
		// The panel is requested here but drawn only after the download coroutine marks its data
		// loaded; the menubar fades out meanwhile.
		singleton.isVariantSelectionPanelVisible = true;
		singleton.FadeMenubarOut();
	}
	
	void SetupVariantToOwn(int setCompletedID, string missionCompleteBadge) {
		StartCoroutine( ReallySetupVariantToOwn( setCompletedID, missionCompleteBadge ) );
	}
	
	IEnumerator ReallySetupVariantToOwn(int setCompletedID, string missionCompleteBadge) {
		
		// Waits 3 seconds before reading the collection sets.
		yield return new WaitForSeconds(3f);
		
		// Earlier choices are cleared, so the panel shows only this set.
		if (variantSelectionArray.Count > 0) {
			variantSelectionArray.Clear();
		}
		
		//
		
		bool set_found = false;
		
		foreach (CollectionSetData setData in DatabaseManager.collectionSets)
		{
			if (setData.setID == setCompletedID)
			{
				set_found = true;
				
				foreach (CollectionItemData setItemData in setData.collectionItems)
				{
					ItemData variantItemData;
					// An entry may name a variant or an item; the matching lookup supplies the
					// image URL.
					if( setItemData.idIsVariant )
					{
						variantItemData = DatabaseManager.GetItemDataForVariant( setItemData.id );
					}
					else 
					{
						variantItemData = DatabaseManager.GetItemDataForItem( setItemData.id );
					}
					
					string fishPath = variantItemData.variantImageURL;
					
					fishPath = fishPath.Replace( "%s", "140x140" );
					fishPath = NetworkManager.Singleton.api.baseAssetURL + fishPath;
					// Images are downloaded one after another, each bracketed by StartNetCall and
					// FinishNetCall.
					NetworkManager.Singleton.StartNetCall();
					WWW imageBundleRequest = new WWW(fishPath);
					yield return imageBundleRequest;
					NetworkManager.Singleton.FinishNetCall();
					
					// Each download yields its own texture object, which becomes the key.
					variantSelectionArray.Add(imageBundleRequest.texture, setItemData.id);
				}
			}
		}
		
		if( ! set_found )
		{
			// When the set is not yet known, a fresh run starts, waiting another 3 seconds, and
			// this one ends.
			SetupVariantToOwn( setCompletedID, missionCompleteBadge );
			yield break;
		}
		
		// load up badge for set completion!
		string completionBadgePath = NetworkManager.Singleton.api.imageAssetsURL + missionCompleteBadge;
		
		// The completion badge comes from the image asset URL.
		NetworkManager.Singleton.StartNetCall();
		WWW badgeBundleRequest = new WWW(completionBadgePath);
		yield return badgeBundleRequest;
		NetworkManager.Singleton.FinishNetCall();
		
		selectVariantCompletionBadge = badgeBundleRequest.texture;
		
		// Set last, so the panel draws only once all fish textures and the badge are in.
		isVariantSelectionPanelDataLoaded = true;
	}
	
	void DrawVariantSelectionPanel() {
		// Draws the 1000 × 265 panel until the player picks a fish or closes it; the pick is acted
		// on after the group ends.
		if (!hasPlayerMadeVariantSelection) {
			GUI.color = new UnityEngine.Color(1, 1, 1, currentAlpha);
			
			float sendTravelXSize = 1000;
			float sendTravelYSize = 265;
			
			float sendTravelXOrigin = (CameraManager.ScreenWidth - sendTravelXSize) / 2;
			float sendTravelYOrigin = (CameraManager.ScreenHeight - sendTravelYSize) / 2;
			
			float closeButtonXSize = 26;
			float closeButtonYSize = 26;
			
			float closeButtonXOrigin = sendTravelXSize - closeButtonXSize - 15;
			
			float closeButtonYOrigin = 15;
			
			float headerTitleXSize = sendTravelXSize;
			float headerTitleYSize = 35;
			
			float headerTitleXOrigin = 0;
			float headerTitleYOrigin = 5;
			
			float missionCompletedIconXSize = 103;
			float missionCompletedIconYSize = 98;
			
			// The right badge sits 48 pixels in from the right edge.
			float missionCompletedIconXOrigin = sendTravelXSize - missionCompletedIconXSize - 48;
			float missionCompletedIconYOrigin = headerTitleYOrigin + 5;
			
			//
			
			float destinationButtonXSize = 170;
			float destinationButtonYSize = 100;
			
			float destinationButtonYOrigin = missionCompletedIconYOrigin + missionCompletedIconYSize + 20;
			
			int variantCount = variantSelectionArray.Count;
			
			///////////////
			
			float sphereOnARowCurrentXSelectionLocation;
			
			float destinationButtonPadding = 10;
			
			// Centres the row of 170-pixel buttons with 10-pixel gaps: for 3 fish, (1000 − 530) /
			// 2 = 235.
			float destinationButtonXOrigin =
				(sendTravelXSize - (destinationButtonXSize * variantCount + destinationButtonPadding * (variantCount - 1))) / 2;
			
			//
			
			sphereOnARowCurrentXSelectionLocation = destinationButtonXOrigin;
			
			// Only the starting X is multiplied by xScale, so at 1.5 the row starts at 352.5 while
			// the spacing stays the same.
			sphereOnARowCurrentXSelectionLocation = xScale * sphereOnARowCurrentXSelectionLocation;
			
			// The left badge lines up with the first fish button.
			float missionCompletedIconSecondXOrigin = sphereOnARowCurrentXSelectionLocation;
			
			float descriptionTxtXOrigin = missionCompletedIconSecondXOrigin + missionCompletedIconXSize + 2;
			float descriptionTxtYOrigin = headerTitleYOrigin + headerTitleYSize + 15;
			
			// The description spans the space between the two badges.
			float descriptionTxtXSize = missionCompletedIconXOrigin - missionCompletedIconSecondXOrigin - missionCompletedIconXSize - 5;
			float descriptionTxtYSize = 20;
			
			//
			
			string missionCompletedIconTxtPanel =
				"Choose a species you want to add to elneDex below:";
			
			GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + sendTravelXOrigin,CameraManager.ScreenVOffset + sendTravelYOrigin, sendTravelXSize, sendTravelYSize));
			
			// background	
			
			GUI.Label(new UnityEngine.Rect(0, 0, sendTravelXSize, sendTravelYSize),
				new GUIContent(variantSelectionBG));
			
			//
			
			// CLOSE BUTTON
			if (GUI.Button(new UnityEngine.Rect(closeButtonXOrigin, closeButtonYOrigin, closeButtonXSize, closeButtonYSize),
				new GUIContent(string.Empty, "NO HOVER"),
				"notificationCloseBtn"))
			{
				// Closing counts as a selection with id -1, so no variant is owned; the GUI fades
				// back in.
				hasPlayerMadeVariantSelection = true;
				holdGraffitiCamForIntro = false;
				variantChosenToNameFromSetID = -1;
				
				
				fullscreenFrameAlpha = 0f;
				FadeEntireGUIIn();
			}
			
			if (! tooltipDisplay) {
				SetupToolTip(closeButtonXOrigin, closeButtonYOrigin, closeButtonXSize, closeButtonYSize, "NO HOVER");
			}
			
			//
			
			GUI.Label(new UnityEngine.Rect(headerTitleXOrigin, headerTitleYOrigin, headerTitleXSize, headerTitleYSize), selectVariantTitleText,
				"Text-Center-Large");
			
			// description
			
			GUI.Label(new UnityEngine.Rect(descriptionTxtXOrigin, descriptionTxtYOrigin, descriptionTxtXSize, descriptionTxtYSize), missionCompletedIconTxtPanel,			"Text-Center-Normal");
			
			// COMPLETE BADGE L / R
			
			GUI.Label(new UnityEngine.Rect(missionCompletedIconSecondXOrigin, missionCompletedIconYOrigin,
				missionCompletedIconXSize, missionCompletedIconYSize),
				 selectVariantCompletionBadge);
			
			GUI.Label(new UnityEngine.Rect(missionCompletedIconXOrigin, missionCompletedIconYOrigin,
				missionCompletedIconXSize, missionCompletedIconYSize),
				 selectVariantCompletionBadge);
			
			//
			
			foreach( KeyValuePair<Texture2D, int> varToOwnInfo in variantSelectionArray )
			{
				// One shared style is reused, so its backgrounds are set to this fish's texture
				// before each button is drawn.
				variantSelectionStyle.normal.background = varToOwnInfo.Key;
				variantSelectionStyle.onNormal.background = varToOwnInfo.Key;
				variantSelectionStyle.onNormal.background = varToOwnInfo.Key;
				
				variantSelectionStyle.hover.background = variantSelectionHover;
				variantSelectionStyle.onHover.background = variantSelectionHover;
				
				variantSelectionStyle.active.background = variantSelectionPressed;
				variantSelectionStyle.onActive.background = variantSelectionPressed;
				
				// Fish buttons are drawn at 85% opacity.
				GUI.color = new UnityEngine.Color(1,1,1,0.85f);
				
				if( GUI.Button( new UnityEngine.Rect(sphereOnARowCurrentXSelectionLocation,
					destinationButtonYOrigin,
					destinationButtonXSize,
					destinationButtonYSize), varToOwnInfo.Key, variantSelectionStyle ))
				{
					hasPlayerMadeVariantSelection = true;
					holdGraffitiCamForIntro = false;
					
					// A click stores the fish's id and texture for ownership and the naming panel.
					variantChosenToNameFromSetID = varToOwnInfo.Value;
					variantChosenTonameFromSetTexture = varToOwnInfo.Key;
				}
				
				GUI.Label(new UnityEngine.Rect(sphereOnARowCurrentXSelectionLocation, destinationButtonYOrigin + destinationButtonYSize + 5,
					destinationButtonXSize, 15), DatabaseManager.GetVariantName(varToOwnInfo.Value), "Text-Center-Small");
				
				// Next button: one button width plus 10 pixels to the right.
				sphereOnARowCurrentXSelectionLocation = destinationButtonXSize + destinationButtonPadding +
					sphereOnARowCurrentXSelectionLocation;
				
			}
			
			GUI.color = new UnityEngine.Color(1, 1, 1, loadingIconAlpha);
			GUI.EndGroup();
			
			//
			
			if (hasPlayerMadeVariantSelection)
			{
				// Only a real pick owns the variant and marks naming as selected.
				if (variantChosenToNameFromSetID != -1)	
				{
					DatabaseManager.OwnVariantByPlayerChoice(variantChosenToNameFromSetID);
					isVariantToNameSelected = true;
				}
				
				SetFirstVariantNamedCookie();
				
				// The panel and its data state are reset, so a later request starts clean.
				isVariantSelectionPanelVisible = false;
				isVariantSelectionPanelDataLoaded = false;
				hasPlayerMadeVariantSelection = false;
				
				selectVariantCompletionBadge = null;
				selectVariantTitleText = string.Empty;
			}
		}
	}
	
	///////////////////////////////
	// @NAMEVARIANTPANELSTUFF
	///////////////////////////////
	
	//////////////////
	// TRIGGER THA PANEL!
	////////////////////
	
	public static void TriggerNameVariantPanel(int owned_id, int variant_id)	
	{
		// Stores what the naming step needs; when the chosen fish texture is already there, the
		// fish is named at once, otherwise its image is downloaded first.
		singleton.variantChosenToNameVarName = DatabaseManager.GetVariantName(variant_id);
		singleton.variantChosenToNameOwnedID = owned_id;
		singleton.variantChosenToNameFromSetID = variant_id;
		
		if (singleton.variantChosenTonameFromSetTexture == null)
		{
			singleton.LoadTextureForOwnedVariant();
		}
		else
		{
			singleton.isVariantPurchased = true;
			singleton.AutoNamePurchasedFish();
		}
		
		// The main menu is closed without sound.
		MainMenuClose(false);
	}
	
	void LoadTextureForOwnedVariant()
	{
		StartCoroutine( ReallyLoadTextureForOwnedVariant() );
	}
	
	IEnumerator ReallyLoadTextureForOwnedVariant()
	{
		// Polls once per second until the variant's image URL is known.
		while (DatabaseManager.GetVariantImageURL(variantChosenToNameFromSetID) == null)
		{
			yield return new WaitForSeconds(1);
		}
		
		string variantImageURL = DatabaseManager.GetVariantImageURL(variantChosenToNameFromSetID);
		variantImageURL = variantImageURL.Replace( "%s", "140x140" );
		variantImageURL = NetworkManager.Singleton.api.baseAssetURL + variantImageURL;
		
		NetworkManager.Singleton.StartNetCall();
		WWW imageBundleRequest = new WWW(variantImageURL);
		yield return imageBundleRequest;
		NetworkManager.Singleton.FinishNetCall();
		
		// The texture and its URL are kept for naming and Facebook prompts.
		variantChosenTonameFromSetTexture = imageBundleRequest.texture;
		variantChosentonameFromSetURL = variantImageURL;
		
		// Once the image is in, the fish is named automatically.
		isVariantPurchased = true;
		AutoNamePurchasedFish();
	}
	
	//////////////////

	void AutoNamePurchasedFish()
	{
		// Gives the owned fish a default name, enters ownership mode and fades the GUI out, then
		// clears all naming state.
		string default_name = string.Empty;
		
		// The default name uses at most 5 nickname characters: "abcdefg" gives "abcde's Fish" and
		// "abc" gives "abc's Fish".
		if (UserManager.MyUser.nickname.Length > 5)
		{
			default_name = UserManager.MyUser.nickname.Substring(0, 5) + "'s Fish";
		}
		else
		{
			default_name = UserManager.MyUser.nickname + "'s Fish";
		}
		
		DatabaseManager.NameOwnedItem(variantChosenToNameOwnedID, default_name);
		
		// Ownership mode hides the main HUD while the ownership frame shows.
		singleton.isInAgentOwnershipMode = true;
			
		// Fades the whole GUI out and starts the ownership frame from transparent.
		FadeEntireGUIOut();
		singleton.fullscreenFrameAlpha = 0f;
		
		if (isMainMenuOpen()) {
			MainMenuClose(false);
		}
		
		// RESET EVERYTHING ASAP
		
		isVariantToNameSelected = false;
		// Naming state is cleared at once; ids go back to -1 and the text field to its
		// placeholder.
		variantChosenToNameVarName = string.Empty;
		variantChosenToNameOwnedID = -1;
		variantChosenToNameFromSetID = -1;
		variantChosenTonameFromSetTexture = null;
		
		nameVariantPanelTxt = nameVariantPanelTxtDefaultTxt;
		isVariantPurchased = false;
	}
	
	void DrawNameVariantPanel()
	{
		// Nothing is drawn until the item object for the variant is available locally.
		if (!DatabaseManager.IsItemObjectLocalForVariant(variantChosenToNameFromSetID, true)) {
			return;
		}
		
		
		GUI.color = new UnityEngine.Color(1, 1, 1, currentAlpha);
		
		
		float panelXSize = 566;
		float panelYSize = 297;
		
		float panelXOrigin = (CameraManager.ScreenWidth - panelXSize) / 2;
		// The panel is 566 × 297, placed 150 pixels plus the menu height above its bottom-aligned
		// position.
		float panelYOrigin = CameraManager.ScreenHeight - panelYSize - 150 - GUIMasterManager.GetMenuHeight();
		
		float titleXSize = panelXSize;
		float titleYSize = 35;
		
		float titleXOrigin = 0;
		float titleYOrigin = 5;
		
		// The title uses the name stored by TriggerNameVariantPanel.
		string titleText = "You own a " + variantChosenToNameVarName + "!";
		
		//
		
		float subtitleXSize = panelXSize;
		float subtitleYSize = 20;
		
		float subtitleXOrigin = titleXOrigin;
		
		float subtitleYOrigin = titleYOrigin + titleYSize + 8;
		
		//
		
		string subtitleText = "Give this fish a name! It is now a unique fish that you own.";
		
		//
		
		float iconTextureX = 170;
		float iconTextureY = 100;
		
		float iconTextureXOrigin = (panelXSize - iconTextureX) / 2;
		
		float iconTextureYOrigin = subtitleYOrigin + subtitleYSize + 15;
		
		//
		
		float sphereTextX = iconTextureX;
		float sphereTextY = 37;
		
		float sphereTextXOrigin = iconTextureXOrigin;
		
		float sphereTextYOrigin = iconTextureYOrigin + iconTextureY + 8;
		
		//
		
		int sphereTextLimit = 18;
		
		float btnXSize = 81;
		float btnYSize = 36;
		
		float btnXOrigin = (panelXSize - btnXSize)/2;
		
		float btnYOrigin = sphereTextYOrigin + sphereTextY + 10;
		
		//
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + panelXOrigin, CameraManager.ScreenVOffset + panelYOrigin,
			panelXSize, panelYSize));
		
		//
		
		GUI.Label(new UnityEngine.Rect(0,0,panelXSize,panelYSize),
			variantNameBG);
		
		//
		
		GUI.Label(new UnityEngine.Rect(titleXOrigin, titleYOrigin, titleXSize, titleYSize), titleText,
			"Text-Center-Large");
		
		//
		
		GUI.Label(new UnityEngine.Rect(subtitleXOrigin, subtitleYOrigin, subtitleXSize, subtitleYSize),
			subtitleText, "Text-Center-Normal");
		
		//
		
		GUI.Label(new UnityEngine.Rect(iconTextureXOrigin, iconTextureYOrigin, iconTextureX, iconTextureY),
			 variantChosenTonameFromSetTexture);
		
		//
		
		GUI.color = new UnityEngine.Color(1, 1, 1, 0.85f * currentAlpha);
		
		// The name field is drawn at 85% of the current alpha and takes up to 18 characters.
		nameVariantPanelTxt = GUI.TextField(new UnityEngine.Rect(sphereTextXOrigin, sphereTextYOrigin, sphereTextX, sphereTextY),
			nameVariantPanelTxt, sphereTextLimit);
		
		GUI.color = new UnityEngine.Color(1, 1, 1, currentAlpha);
		
		//
		
		if( GUI.Button( new UnityEngine.Rect( btnXOrigin, btnYOrigin, btnXSize, btnYSize ),
			new GUIContent( string.Empty, "NO HOVER" ), "notificationOKBtn" ) )
		{
			// An empty name or the placeholder is rejected and the panel stays.
			if (nameVariantPanelTxt == nameVariantPanelTxtDefaultTxt || nameVariantPanelTxt == string.Empty) {
				DebugDisplay.AddDebugText("USER DID NOT ENTER NEW NAME!!!");
			}
			else
			{
				DebugDisplay.AddDebugText("USER ENTERED NEW NAME - CLOSE NOTIFICATION");
				
				// An accepted name goes through the same ownership and reset sequence as
				// AutoNamePurchasedFish.
				DatabaseManager.NameOwnedItem(variantChosenToNameOwnedID, nameVariantPanelTxt);
				
				DebugDisplay.AddDebugText("USER ENTERED NEW NAME - MISSION - INTERFACE DETECTED");
				
				singleton.isInAgentOwnershipMode = true;
				
				FadeEntireGUIOut();
				
				singleton.fullscreenFrameAlpha = 0f;
				
				if (isMainMenuOpen()) {
					MainMenuClose(false);
				}
				
				// RESET EVERYTHING ASAP
				
				singleton.isVariantToNameSelected = false;
				
				
				variantChosenToNameVarName = string.Empty;
				variantChosenToNameOwnedID = -1;
				variantChosenToNameFromSetID = -1;
				variantChosenTonameFromSetTexture = null;
				
				nameVariantPanelTxt = nameVariantPanelTxtDefaultTxt;
				isVariantPurchased = false;
			}
		}
		
		GUI.EndGroup();
	}
	
	/////////////////
	// CRITTER TO NAME SELECTED
	/////////////////
	
	public static bool isVariantNameInputDisplayed()
	{
		// Reports whether a fish was picked for naming on the selection panel.
		return singleton.isVariantToNameSelected;
	}
	
	//////////////////////////////	
	////////// EVENT STREAM MANAGER	
	//////////////////////////////
	
	private void DrawEventStream()
	{
		float eventStreamXOrigin;
		
		// A 455 × 70 strip centred horizontally, 21 pixels below the vertical offset.
		int eventStreamXSize = 455;
		int eventStreamYSize = 70;
		
		eventStreamXOrigin = (CameraManager.ScreenWidth - eventStreamXSize)/2;
		
		float eventStreamYOrigin;
		
		eventStreamYOrigin = CameraManager.ScreenVOffset + 21;
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + eventStreamXOrigin, eventStreamYOrigin, eventStreamXSize, eventStreamYSize));
		// The event stream object draws inside this group, so its coordinates are relative to the
		// strip.
		EventStreamManager.DrawEventStreamObject();
		GUI.EndGroup();
		
		if (! tooltipDisplay) {
			SetupToolTip(eventStreamXOrigin, eventStreamYOrigin, eventStreamXSize, eventStreamYSize, "NO HOVER");
		}
	}
	
	/// <summary>
	/// Photo share panel: without a Facebook connection it shows a shorter layout with a notice
	/// instead of the comment box and share button.
	/// </summary>
	private void DrawPhoto()
	{
		// user pic
		
		float photoXSize = 320; 
		float photoYSize = 180; 
		
		// upper share section
		
		float shareTxtPadding = 20;
		float shareTxtXSize = 640; 
		float shareTxtYPadding = 5;
		
		string shareTxt = "Share Your Photo!";
		
		// BG icon
		float sharePanelXSize = 657;
		float sharePanelYSize = 422;
		
		float sharePanelGroupXSize = sharePanelXSize;
		float sharePanelGroupYSize = 362;
		
		float sharePanelXOrigin = (CameraManager.ScreenWidth / 2) - (sharePanelXSize / 2);
		float sharePanelYOrigin = (CameraManager.ScreenHeight / 2) - (sharePanelYSize / 2);
		
		
		// close
		
		float closeBtnXSize = 25;
		float closeBtnYSize = 25;
		float closeBtnXOrigin = sharePanelXSize - closeBtnXSize - 5;
		float closeBtnYOrigin = 5;
		
		// user icon
		
		float userIconXOrigin = 10;
		float userIconYOrigin = shareTxtPadding + 25;
		
		float userIconXSize = 50;
		float userIconYSize = 50;
		
		// comment box
		
		float commentTxtBoxXOrigin = userIconXOrigin + userIconXSize + 5;
		float commentTxtBoxYOrigin = userIconYOrigin;
		
		float commentTxtBoxXSize = sharePanelXSize - commentTxtBoxXOrigin - 10;
		float commentTxtBoxYSize = 50;
		int commentTxtBoxCharLimit = 250;
		
		// photo
		
		float photoXOrigin = userIconXOrigin;
		float photoYOrigin = commentTxtBoxYOrigin + commentTxtBoxYSize + 18;
		
		// user share title
		
		float fbSharePostTitleXOrigin = photoXOrigin + photoXSize + 10;
		float fbSharePostTitleYOrigin = photoYOrigin;
		float fbSharePostTitleXSize = sharePanelXSize - fbSharePostTitleXOrigin - 10;
		float fbSharePostTitleYSize = 50;
		
		string fbSharePostTitle = "Share photo of the elneDex!";
		
		// message
		
		float fbSharePostMessageXOrigin = fbSharePostTitleXOrigin;
		float fbSharePostMessageYOrigin = fbSharePostTitleYOrigin + fbSharePostTitleYSize + 15;
		float fbSharePostMessageXSize = fbSharePostTitleXSize;
		float fbSharePostMessageYSize = 50;
		
		string fbSharePostMessage =
			"ElneDex is the ocean on the web. A free underwater social experience created by digital artists from around the world! Click this post to dive in and check it out for FREE!";
		
		// share button
		
		float connectBtnXSize = 73;
		float connectBtnYSize = 30;
		float connectBtnXOrigin = sharePanelGroupXSize/2 - connectBtnXSize - 60;
		float connectBtnYOrigin = photoYOrigin + photoYSize + 15;
		
		// save icon
		
		float fbSaveIconXSize = 73;
		float fbSaveIconYSize = 30;
		float fbSaveIconXOrigin = sharePanelGroupXSize/2 + 60;
		float fbSaveIconYOrigin = photoYOrigin + photoYSize + 15;
		
		bool fbConnected;
		
		// The Facebook connection state decides which layout is drawn.
		fbConnected = UserManager.MyUser.FacebookConnected;
		
		if( ! fbConnected )
		{
			shareTxt = "Share Photos!";
			
			shareTxtPadding = 35;
			
			// The unconnected layout cuts the group to 252 pixels high and moves the photo up to y
			// 45.
			sharePanelGroupYSize = 252;
			
			photoYOrigin = shareTxtPadding + shareTxtYPadding + 5;
		}
		
		// notice - not connected to facebook
		
		float hiddenNoticeXOrigin = photoXOrigin + photoXSize + 10;
		// The notice sits to the right of the photo, 40 pixels below its top.
		float hiddenNoticeYOrigin = photoYOrigin + 40;
		float hiddenNoticeXSize = sharePanelXSize - fbSharePostTitleXOrigin - 10;
		float hiddenNoticeYSize = 100;
		
		string hiddenNotice = "You will eventually be able to share your photos with your friends or save them locally!";
		
		// The group height also clips the background, which is drawn 422 pixels high.
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft + sharePanelXOrigin, sharePanelYOrigin,
			sharePanelGroupXSize, sharePanelGroupYSize));
		
		
		//
		
		GUI.Label(new UnityEngine.Rect(0, 0, sharePanelXSize, sharePanelYSize),
			photoFrame);
		
		//
		if (GUI.Button(new UnityEngine.Rect(closeBtnXOrigin, closeBtnYOrigin, closeBtnXSize, closeBtnYSize),
			new GUIContent(string.Empty, "NO HOVER"),
			"notificationCloseBtn"))
			{
				DebugDisplay.AddDebugText("CLOSE THE PHOTO PANEL YA BERG");
				
				// Closing goes through PhotoManager.
				PhotoManager.ClosePhotoPanel();
			}
			
		if (! tooltipDisplay) {
			SetupToolTip(closeBtnXOrigin, closeBtnYOrigin, closeBtnXSize, closeBtnYSize, "NO HOVER");
		}
		
		// Connected layout: the photo sits at y 45 + 50 + 18 = 113, below the user icon and the
		// 250-character comment box.
		if( fbConnected)
		{
			GUI.Label(new UnityEngine.Rect(0, shareTxtYPadding, shareTxtXSize, shareTxtPadding),
				shareTxt, "Text-Center-Large-Wht");
			
			GUI.Label(new UnityEngine.Rect(photoXOrigin, photoYOrigin, photoXSize, photoYSize),  PhotoManager.CurrentPhoto());
			
			// user icon
			
			GUI.Label(new UnityEngine.Rect(userIconXOrigin, userIconYOrigin,
				userIconXSize, userIconYSize), new GUIContent(sphereInfoTextUserIcon));
			
			// text
			
			photoUserComment = GUI.TextField(new UnityEngine.Rect(commentTxtBoxXOrigin, commentTxtBoxYOrigin, commentTxtBoxXSize,
				commentTxtBoxYSize), photoUserComment, commentTxtBoxCharLimit);
			
			// fb share title
			GUI.Label(new UnityEngine.Rect(fbSharePostTitleXOrigin - 1, fbSharePostTitleYOrigin - 1, fbSharePostTitleXSize, fbSharePostTitleYSize),
				new GUIContent(fbSharePostTitle), "Text-Left-Normal");
			
			GUI.Label(new UnityEngine.Rect(fbSharePostTitleXOrigin, fbSharePostTitleYOrigin, fbSharePostTitleXSize, fbSharePostTitleYSize),
				new GUIContent(fbSharePostTitle), "Text-Left-Normal-Wht");
			
			GUI.Label(new UnityEngine.Rect(fbSharePostMessageXOrigin, fbSharePostMessageYOrigin,
				fbSharePostMessageXSize, fbSharePostMessageYSize),
				new GUIContent(fbSharePostMessage), "Text-Left-Smaller-Wht");
			
			// social btn
			if (GUI.Button(new UnityEngine.Rect(connectBtnXOrigin, connectBtnYOrigin, connectBtnXSize, connectBtnYSize),
				new GUIContent(string.Empty, "NO HOVER"),
				"photoShareBtn"))
				{
					DebugDisplay.AddDebugText("SHARE THE PHOTO YA BERG");
					
					// Sharing passes the typed comment, then shows the success panel at once.
					PhotoManager.SharePhoto(photoUserComment);
					SetupSuccessfulPostForPhoto();
				}
				
			if (! tooltipDisplay) {
				SetupToolTip(connectBtnXOrigin, connectBtnYOrigin, connectBtnXSize, connectBtnYSize, "NO HOVER");
			}
			
			// save post
			GUI.Label(new UnityEngine.Rect(fbSaveIconXOrigin, fbSaveIconYOrigin, fbSaveIconXSize, fbSaveIconYSize),
				 new GUIContent(facebookSaveIconInactive));
			
			// The save icon is only a label; no save action is wired here.
			if (! tooltipDisplay) {
				SetupToolTip(connectBtnXOrigin, connectBtnYOrigin, connectBtnXSize, connectBtnYSize, "NO HOVER");
			}
		}
		else
		{
			GUI.Label(new UnityEngine.Rect(0, shareTxtYPadding, shareTxtXSize, shareTxtPadding),
				shareTxt, "Text-Center-XLarge-Wht");
			
			GUI.Label(new UnityEngine.Rect(photoXOrigin, photoYOrigin, photoXSize, photoYSize),  PhotoManager.CurrentPhoto());
			
			// not connected to facebook
			
			GUI.Label(new UnityEngine.Rect(hiddenNoticeXOrigin - 1, hiddenNoticeYOrigin - 1, hiddenNoticeXSize, hiddenNoticeYSize),
				new GUIContent(hiddenNotice), "Text-Left-Normal");
			
			GUI.Label(new UnityEngine.Rect(hiddenNoticeXOrigin, hiddenNoticeYOrigin, hiddenNoticeXSize, hiddenNoticeYSize),
				new GUIContent(hiddenNotice), "Text-Left-Normal-Wht");
		}
		
		GUI.EndGroup();
	}
	
	void DrawLoadingScreen()
	{
		// The fade starts after the first update and 5.5 s of real time; it drops 0.0025 per call,
		// so from 1 it takes 400 calls, about 6.7 s at 60 calls per second.
		if (AppBase.Instance.FirstUpdateHappened() && Time.realtimeSinceStartup > 5.5f && loadingScreenAlpha > 0f)
		{
			loadingScreenAlpha -= 0.0025f;
		}
		else if (loadingScreenAlpha <= 0f)
		{
			// At 0 the screen stops drawing and the intro loading icon is scheduled 3 seconds
			// later.
			drawLoadingScreen = false;
			
			StartCoroutine(StartLoadingIconAfterDelay());
		}
		
		// The screen is drawn full-size with the current fade alpha.
		GUI.color = new UnityEngine.Color(1, 1, 1, loadingScreenAlpha);
		GUI.DrawTexture(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight), loadingScreen);
	}
	
	IEnumerator StartLoadingIconAfterDelay()
	{
		yield return new WaitForSeconds(3f);
		
		// Skipped when a stop was requested during the wait.
		if (!LoadingIconToStopDisplayAfterFade)
		{
			StartLoadingIcon();
		}
	}
	
	void StartLoadingIcon()
	{
		// Starts the intro icon from transparent, fading up.
		displayLoadingIcon = true;
		LoadingIconToStopDisplayAfterFade = false;
		
		singleton.loadingIconAlpha = 0f;
		LoadingIconIsFadingUp = true;
		
		isLoadingIconImageIntro = true;
	}
	
	public static void StartTravelingIconFromFade(object arg)
	{
		// The argument is ignored; this form fits callers that pass one object.
		StartTravelingIcon();
	}
	
	public static void StartTravelingIcon()
	{
		// Null-guarded; shows the traveling image, fading up from transparent.
		if (singleton == null)
		{
			return;
		}
		
		DebugDisplay.AddDebugText("START TRAVELING ICON!!");
		
		singleton.displayLoadingIcon = true;
		singleton.LoadingIconToStopDisplayAfterFade = false;
		
		singleton.loadingIconAlpha = 0f;
		singleton.LoadingIconIsFadingUp = true;
		
		singleton.isLoadingIconImageIntro = false;
	}
	
	public static void StopLoadingIcon()
	{
		if (singleton == null)
		{
			return;
		}
		// Lowers the floor to 0, so the icon fades out and is then hidden; the menubar is marked
		// visible.
		singleton.LoadingIconIsFadingDown = true;
		singleton.LoadingIconToStopDisplayAfterFade = true;
		
		singleton.displayMenubar = true;
	}
	
	IEnumerator DelayIconFadeUpOrDown()
	{
		// Pulse step: after a short pause at the 0.3 floor the icon fades up, and at 1 it fades
		// down; the exact comparisons hold because DrawLoadingIcon sets exactly these values when
		// clamping.
		if (loadingIconAlpha == 0.3f)
		{
			yield return new WaitForSeconds(0.15f);
			LoadingIconIsFadingUp = true;
		}
		else if (loadingIconAlpha == 1f)
		{
			yield return new WaitForSeconds(0.15f);
			LoadingIconIsFadingDown = true;
		}
		else
		{
			// Any other alpha waits briefly and changes nothing.
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	void ForceStopTravelingIcon()
	{
		// Runs when travel finishes: the icon drops to transparent and stops pulsing, and the
		// pending stop is cleared.
		loadingIconAlpha = 0f;
		
		LoadingIconIsFadingUp = false;
		LoadingIconIsFadingDown = false;
		
		LoadingIconToStopDisplayAfterFade = false;
	}
	
	void DrawLoadingIcon()
	{
		// Steps the icon fade and draws it in the bottom-right corner.
		float lowestLoadingIconAlphaBoundary;
		
		// The floor is 0 when a stop is pending and 0.3 otherwise.
		if (LoadingIconToStopDisplayAfterFade)
		{
			lowestLoadingIconAlphaBoundary = 0f;
		}
		else
		{
			lowestLoadingIconAlphaBoundary = 0.3f;
		}
		
		if (LoadingIconIsFadingDown) {
			LoadingIconIsFadingDown = true;
			// Fades at 0.25 per second, so 1 to 0.3 takes 2.8 s.
			loadingIconAlpha -= 0.25f*Time.deltaTime;
			if (loadingIconAlpha < lowestLoadingIconAlphaBoundary) {
				loadingIconAlpha = lowestLoadingIconAlphaBoundary;
				
				// At the floor the pulse either turns back up after a pause or, when stopping,
				// hides the icon.
				if (!LoadingIconToStopDisplayAfterFade) {
					LoadingIconIsFadingDown = false;
					StartCoroutine(DelayIconFadeUpOrDown());
				}
				else {
					displayLoadingIcon = false;
				}
			}
		}
		else if (LoadingIconIsFadingUp) {
			LoadingIconIsFadingUp = true;
			// Fading up at the same rate; at 1 the pause before fading down starts.
			loadingIconAlpha += 0.25f*Time.deltaTime;
			if (loadingIconAlpha >= 1) {
				loadingIconAlpha = 1;
				LoadingIconIsFadingUp = false;
				StartCoroutine(DelayIconFadeUpOrDown());
			}
		}
		
		float loadingIconX = 93;
		float loadingIconY = 21;
		
		// 8 pixels in from the bottom-right corner: on a 1280-wide screen, x = 1280 − 93 − 8 =
		// 1179.
		float loadingIconXOrigin = CameraManager.ScreenWidth - loadingIconX - 8;
		
		float loadingIconYOrigin = CameraManager.ScreenHeight - loadingIconY - 8;
		
		GUI.BeginGroup(new UnityEngine.Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset,
			CameraManager.ScreenWidth, CameraManager.ScreenHeight));
		
		GUI.BeginGroup(new UnityEngine.Rect(loadingIconXOrigin, loadingIconYOrigin, loadingIconX, loadingIconY));
		
		// The intro flag chooses which image is shown.
		if( isLoadingIconImageIntro )
			GUI.Label(new UnityEngine.Rect(0,0,loadingIconX,loadingIconY), new GUIContent(loadingIcon));
		else
			GUI.Label(new UnityEngine.Rect(0,0,loadingIconX,loadingIconY), new GUIContent(travelingIcon));
		
		GUI.EndGroup();

		GUI.EndGroup();
	}
	
	public static bool IsTravelingIconVisible() {
		// Reports which image is selected, not whether the icon is currently drawn.
		return !singleton.isLoadingIconImageIntro;
	}
	
	/////////
	
	public static void ResetScreenPositions()
	{
		// Recomputes the width scale, for example after a resolution change.
		if (singleton != null) {		
			singleton.xScale = CameraManager.ScreenWidth / 1280f;
		}
	}
	
	/// lost connection notification
	
	public static void StartDrawingLostConnectionNotification()
	{
		// The GUI fades out first, then the notice is flagged; it is drawn outside the main HUD
		// branch.
		singleton.FadeEntireGUIOut();
		singleton.isConnectionLost = true;
	}
	
	public static bool IsConnectionLost()
	{
		// Dereferences singleton without a null check.
		return singleton.isConnectionLost;
	}
	
	private void DrawLostConnectionNotification()
	{
		// Rises at 0.35 per second until it reaches 1.
		if (lostConnectionAlpha < 1f)
		{
			lostConnectionAlpha += 0.35f*Time.deltaTime;
		}
		
		// Drawn at half of ScreenLeft horizontally and at mid-height, 400 × 200.
		GUI.Label(new UnityEngine.Rect(CameraManager.ScreenLeft/2, CameraManager.ScreenVOffset + CameraManager.ScreenHeight/2, 400, 200),
			lostConnectionImage);
	}
	
	// update variant selection panel data texture
	IEnumerator LoadVariantTextureForSelectionPanel(string fileName) {
		// Downloads one image from the base asset URL into variantSelectionTexture.
		string fullImageFilePath = NetworkManager.Singleton.api.baseAssetURL + fileName; 
		
		NetworkManager.Singleton.StartNetCall();
		WWW imageBundleRequest = new WWW(fullImageFilePath);
		yield return imageBundleRequest;
		NetworkManager.Singleton.FinishNetCall();
		
		variantSelectionTexture = imageBundleRequest.texture;
	}
	
	//
	
	private void LoadImageThumbnail(string URL, bool isFileAnAvatar) {
		// Starts the download coroutine; isFileAnAvatar chooses which picture it fills.
		StartCoroutine(ReallyLoadImageThumbnail(URL, isFileAnAvatar));
	}
	
	IEnumerator ReallyLoadImageThumbnail(string fileName, bool isFileAnAvatar)
	{
		string fullImageFilePath;
		
		// A null avatar file is replaced by the default avatar asset; other files are taken from
		// the base asset URL.
		if (isFileAnAvatar) {
			
			if (fileName == null) {
				fullImageFilePath = NetworkManager.Singleton.api.imageAssetsURL + "user-avatar-default-icon.png";
			}
			else {
				fullImageFilePath = NetworkManager.Singleton.api.baseAssetURL + fileName;
			}
			PelranoLog.Ben("FULL AVATAR IMAGE FILEPATH = " + fullImageFilePath);
		}
		else {
			fullImageFilePath = NetworkManager.Singleton.api.baseAssetURL + fileName;
		}
		
		NetworkManager.Singleton.StartNetCall();
		WWW imageBundleRequest = new WWW(fullImageFilePath);
		yield return imageBundleRequest;
		NetworkManager.Singleton.FinishNetCall();
		
		if (isFileAnAvatar) {

			// A successful download fills the maker picture; on error GUIMasterManager's default
			// avatar is used.
			if (imageBundleRequest.error == null) {
				getInfoMakerPicture = imageBundleRequest.texture;
			}
			else {
				getInfoMakerPicture = GUIMasterManager.singleton.defaultAvatar;
			}
		}
		else {
			// The species picture falls back to GUIMasterManager's default fish image on error.
			if (imageBundleRequest.error == null) {
				getInfoSpeciesPicture = imageBundleRequest.texture;
			}
			else {
				getInfoSpeciesPicture = GUIMasterManager.singleton.defaultFishImage;
			}
		}
	}
	
	public static void ExecuteFuncAfterDelay(float delay, DelayedFunction func)
	{
		// Runs func after delay seconds on this object's coroutine, so it does not run if this
		// object is destroyed or deactivated first.
		singleton.ReallyExecuteFuncAfterDelay(delay, func);
	}
	
	void ReallyExecuteFuncAfterDelay(float delay, DelayedFunction func)
	{
		StartCoroutine(_ReallyExecuteFuncAfterDelay(delay, func));
	}
	
	IEnumerator _ReallyExecuteFuncAfterDelay(float delay, DelayedFunction func)
	{
		// Waits the given seconds, then calls the function.
		yield return new WaitForSeconds(delay);
		
		func();
	}
	
	/// <summary>
	/// Same delayed call, with one string argument that is passed through unchanged.
	/// </summary>
	public delegate void DelayedFunctionWithString( string str );
	public static void ExecuteFuncAfterDelayWithString(float delay, string str, DelayedFunctionWithString func)
	{
		singleton.ReallyExecuteFuncAfterDelayWithString(delay, str, func);
	}
	
	void ReallyExecuteFuncAfterDelayWithString(float delay, string str, DelayedFunctionWithString func)
	{
		StartCoroutine(_ReallyExecuteFuncAfterDelayWithString(delay, str, func));
	}
	
	IEnumerator _ReallyExecuteFuncAfterDelayWithString(float delay, string str, DelayedFunctionWithString func)
	{
		yield return new WaitForSeconds(delay);
		
		func(str);
	}
	
	//
    void OnDestroy()
    {
        // Removes the handler added in Start.
        TravelCameraMode.Singleton.TravelFinished -= ForceStopTravelingIcon;
    }
}

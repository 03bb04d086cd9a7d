/*
 * Runs a login and signup panel drawn with Unity's immediate-mode GUI: a bordered box with
 * Facebook and email buttons, plus an email form popup layered over it. Opening picks login or
 * signup mode, sizes and centres the box, registers it as a click area and hooks
 * DrawLoginSignupPanel into GUIMasterManager.Render. The popup hooks DrawSignUpPopUp the same way,
 * and both draw methods recompute their layout every frame from the inspector sizes. The form is
 * checked by IsSignUpDataValid and sent as an HTTP PUT for signup or a POST for login, and
 * failures fill the error texts shown in place of the form. The three loading flags tie each
 * request to its NewAccountLoginComplete handler, and closing fades the panel out, then after a
 * delay removes the click area, unhooks rendering and raises the destroyed events.
 */
using UnityEngine;
using System;
using System.Collections;
using Boomlagoon.JSON;

/// <summary>
/// The instance stores itself in a static field in Awake, and the static entry points all forward
/// to that one instance.
/// </summary>
public class GUILoginSignupPanel : GUIManagerBase
{
	//---------------------------------------
	// COMPONENTS
	//---------------------------------------
	private static GUILoginSignupPanel singleton;
	
	/// <summary>
	/// Skin for the buttons, subtitles and text-field titles; Start takes the border, title, text
	/// box, close and error styles from GUIGraffitiManager's tutorial skin instead.
	/// </summary>
	public GUISkin GUISkinRef;
	
	//---------------------------------------
	// EVENTS
	//---------------------------------------
	public GUILoginSignupPanelDestroyedDelegate GUILoginSignupPanelDestroyed;
	
	/// <summary>
	/// Raised from the closing timeout only when the panel was opened in tutorial mode, just before
	/// GUILoginSignupPanelDestroyed.
	/// </summary>
	public GUILoginSignupPanelForTutorialDestroyedDelegate GUILoginSignupPanelForTutorialDestroyed;
	
	/// <summary>
	/// Raised when the main close button is pressed while GUIStateManager.isTutorialActive is set,
	/// before the view is closed.
	/// </summary>
	public GUILoginSignupPanelExitTutorialEarlyDelegate GUILoginSignupPanelExitTutorialEarly;
	
	/// <summary>
	/// Raised instead of the destroyed events when a login finishes during an active tutorial and
	/// MessageManager reports no tutorial available or current.
	/// </summary>
	public CompleteLoginTutorialPreviouslyCompletedDelegate CompleteLoginTutorialPreviouslyCompleted;
	
	//---------------------------------------
	// PROPERTIES B
	//---------------------------------------
	public float bgWidth;
	
	/// <summary>
	/// bgWidth and bgHeight are overwritten at every open from the tutorial or popup pair below, so
	/// values set here do not last.
	/// </summary>
	public float bgHeight;
	
	/// <summary>
	/// Panel size used when opened with is_tutorial true.
	/// </summary>
	public float bgTutorialWidth;
	
	public float bgTutorialHeight;
	
	/// <summary>
	/// Panel size used for a non-tutorial open.
	/// </summary>
	public float bgPopupWidth;
	
	public float bgPopupHeight;
	
	/// <summary>
	/// bgXPos and bgYPos are recomputed at every open so that the panel is centred on screen.
	/// </summary>
	public float bgXPos;
	
	public float bgYPos;

	/// <summary>
	/// Built once per open. It serves as the registered click area, as the outer GUI group of both
	/// draw methods, and as the key RemoveArea is given on close, so it must not change while the
	/// panel is open.
	/// </summary>
	private Rect panelRect;
	
	/// <summary>
	/// Set when the fade-out starts, so a second close click is ignored; cleared again by the next
	/// open.
	/// </summary>
	private bool isClosing;
	
	private GUIStyle bgStyle;
	
	/// <summary>
	/// Chooses the panel size, the tutorial toggle buttons, the fade-out timing and whether the
	/// tutorial destroyed event fires.
	/// </summary>
	public bool isTutorial;
	
	/// <summary>
	/// Selects login or signup for the title, the form fields, the validation rules and the request
	/// that is sent.
	/// </summary>
	public bool isLogin;
	
	/// <summary>
	/// While true, the error texts and an OK button replace the form in the popup, or the buttons
	/// in the main panel; OK clears the flag and both texts.
	/// </summary>
	public bool isErrorLogged;
	
	/// <summary>
	/// Set when the signup request is sent; cleared by SignupCompleted, by a request error, or by
	/// closing the popup.
	/// </summary>
	public bool isLoadingSignupAccount;
	
	/// <summary>
	/// Login counterpart of isLoadingSignupAccount, gating LoginCompleted.
	/// </summary>
	public bool isLoadingAccount;
	
	/// <summary>
	/// Set when the Facebook button is pressed. While it is true, the main panel's buttons are
	/// drawn as inert labels.
	/// </summary>
	public bool isLoadingFacebookAccount;
	
	/// <summary>
	/// Set by StartDrawingEmailSignUpPopUp and cleared by StopDrawingEmailSignUpPopUp; it disables
	/// the main panel's buttons and hides that panel's error view.
	/// </summary>
	public bool isPopupVisible;
	
	/// <summary>
	/// Left margin for the field titles and right margin for the text boxes inside the popup.
	/// </summary>
	public float defaultPopupHorizontalBuffer;
	
	//---------------------------------------
	// PROPERTIES C
	//---------------------------------------
	public float titleYPos;
	
	/// <summary>
	/// titleYPos and titleWidth are reset every frame to 20 and bgWidth; only the height and text
	/// come from elsewhere.
	/// </summary>
	public float titleWidth;
	
	public float titleHeight;
	
	/// <summary>
	/// Written by the open methods and by the tutorial toggle buttons.
	/// </summary>
	public string titleTxt;
	
	private GUIStyle titleStyle;
	
	//---------------------------------------
	// PROPERTIES D
	//---------------------------------------
	public float signupWidth;
	
	public float signupHeight;
	
	/// <summary>
	/// signupXPos and signupYPos are recomputed by DrawSignUpPopUp relative to the popup; the main
	/// panel's error OK button reuses whatever they last held.
	/// </summary>
	public float signupXPos;
	
	public float signupYPos;
	
	private GUIStyle signupStyle;
	
	private GUIStyle loginStyle;
	
	private GUIStyle okStyle;
	
	private GUIContent signupGUIContent;
	
	//---------------------------------------
	// PROPERTIES E
	//---------------------------------------
	public float subtitleYPos;
	
	public float subtitleWidth;
	
	public float subtitleHeight;
	
	private GUIStyle subtitleStyle;
	
	public string subtitleFacebookTxt = "FACEBOOK";
	
	public string subtitleEmailTxt = "EMAIL";
	
	/// <summary>
	/// Recomputed every frame so that the Facebook subtitle spans the left half of the panel and
	/// the email subtitle spans the right half.
	/// </summary>
	public float subtitleFacebookXPos;
	public float subtitleEmailXPos;
	
	//---------------------------------------
	// PROPERTIES F -  Control grouping
	//---------------------------------------
	public float facebookXPos;
	/// <summary>
	/// Overwritten every frame; the inspector value survives only through facebookTutorialYPos,
	/// which Start copies from it.
	/// </summary>
	public float facebookYPos;
	/// <summary>
	/// Facebook button y used when the panel is not in tutorial mode.
	/// </summary>
	public float facebookPopupYPos;
	/// <summary>
	/// Start copies the inspector value of facebookYPos here before the draw loop starts
	/// overwriting facebookYPos.
	/// </summary>
	private float facebookTutorialYPos;
	public float facebookWidth;
	public float facebookHeight;

	/// <summary>
	/// Public, but Start replaces it with the "facebook" style from GUISkinRef.
	/// </summary>
	public GUIStyle facebookStyle;
	
	public float emailXPos;
	public float emailYPos;
	public float emailPopupYPos;
	/// <summary>
	/// Start copies the inspector value of emailYPos here, for the same reason as
	/// facebookTutorialYPos.
	/// </summary>
	private float emailTutorialYPos;
	public float emailWidth;
	public float emailHeight;

	public GUIStyle emailStyle;
	
	/// <summary>
	/// Bottom strip of the panel, controlGroupHeight tall, that holds the tutorial toggle button;
	/// its position and width are recomputed every frame.
	/// </summary>
	public float controlGroupXPos;
	public float controlGroupYPos;
	public float controlGroupWidth;
	public float controlGroupHeight;
	
	/// <summary>
	/// Toggle button inside the strip: 15 from its left edge and 15 above its bottom.
	/// </summary>
	public float skipWidth;
	public float skipHeight;
	public float skipXPos;
	public float skipYPos;
	
	private GUIStyle alreadyRegisteredStyle;
	private GUIStyle needNewAccountStyle;
	
	//---------------------------------------
	// PROPERTIES F  -  	Pop up
	//---------------------------------------
	public float popupWidth;
	public float popupHeight;
	/// <summary>
	/// Relative to panelRect, because the popup group is nested inside the panel group, so these
	/// values centre the popup within the panel.
	/// </summary>
	public float popupXPos;
	public float popupYPos;
	
	public float poptitleYPos;
	public float poptitleWidth;
	public float poptitleHeight;
	public string poptitleTxt;
	private GUIStyle poptitleStyle;
	
	public float textboxWidth;
	public float textboxHeight;
	public float textboxXPos;
	private GUIStyle textboxStyle;
	/// <summary>
	/// Maximum character count passed to every TextField and PasswordField in the form.
	/// </summary>
	public int textboxMaxLength;
	
	public float textfieldTitleXPos;
	public float textfieldTitleWidth;
	public float textfieldTitleHeight;
	private GUIStyle textfieldTitleStyle;
	
	public float nicknameTitleYPos;
	public string nicknameTitleTxt;
	public float textboxNicknameYpos;
	/// <summary>
	/// Placeholder text. Each popup open copies it into the live field, and the validator treats a
	/// field still equal to its placeholder as unfilled.
	/// </summary>
	public string textboxNicknameMessage;
	/// <summary>
	/// Live text, reassigned every frame from the TextField and sent as the "nickname" payload
	/// value.
	/// </summary>
	public string textboxNicknameNewMessage;
	
	public float textboxEmailYpos;
	public string emailTitleTxt;
	public float emailTitleYPos;
	/// <summary>
	/// Email placeholder; the same placeholder rule applies as for the nickname.
	/// </summary>
	public string textboxEmailMessage;
	public string textboxEmailNewMessage;
	
	public float passwordTitleYPos;
	public string passwordTitleTxt;
	public float textboxPasswordYpos;
	/// <summary>
	/// Password placeholder; the same placeholder rule applies.
	/// </summary>
	public string textboxPasswordMessage;
	public string textboxPasswordNewMessage;
	
	public float confirmPasswordTitleYPos;
	public string confirmPasswordTitleTxt;
	public float textboxConfirmPasswordYpos;
	/// <summary>
	/// Confirm-password placeholder; it is compared only in signup mode.
	/// </summary>
	public string textboxConfirmPasswordMessage;
	public string textboxConfirmPasswordNewMessage;
	
	/// <summary>
	/// Filled by IsSignUpDataValid or by a failed request, and emptied by the OK button.
	/// </summary>
	public string errorTitleTxt;
	public float errorTitleXPos;
	public float errorTitleYPos;
	public float errorTitleWidth;
	public float errorTitleHeight;
	private GUIStyle errorTitleStyle;
	
	public string errorContentTxt;
	public float errorContentXPos;
	public float errorContentYPos;
	public float errorContentWidth;
	public float errorContentHeight;
	private GUIStyle errorContentStyle;
	
	/// <summary>
	/// Close button of the main panel: 15 from the top and right edges, recomputed every frame.
	/// </summary>
	public float closeMainXPos;
	public float closeMainYPos;
	public float closeMainWidth;
	public float closeMainHeight;
	
	/// <summary>
	/// Close button of the popup, placed the same way relative to the popup.
	/// </summary>
	public float closeXPos;
	public float closeYPos;
	public float closeWidth;
	public float closeHeight;
	
	private GUIStyle closeStyle;
	
	//---------------------------------------
	// PROPERTIES G -  Display object
	//---------------------------------------
	public bool firstFrameRender = true;

	/// <summary>
	/// firstFrameRender stays true until the first form frame moves focus;
	/// StopDrawingEmailSignUpPopUp sets it back so that every opening focuses again.
	/// </summary>
	public string currentFocusedControl = string.Empty;
	
	//---------------------------------------
	// PUBLIC METHODS
	//---------------------------------------
	public static GUILoginSignupPanel Singleton
	{
		// Null until Awake has run, so the static entry points fail if they are called earlier.
		get{ return singleton; }
	}
	
	//---------------------------------------
	// EVENT HANDLERS
	//---------------------------------------
	private void Awake()
	{
		// A second instance would replace this reference, and the static calls would then reach
		// only the newest one.
		singleton = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Styles are looked up by name once here, so the skins must already hold these names when
		// Start runs.
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		textboxStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textfield");
		
		closeStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("close");
		poptitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-popuptitle");
		
		errorTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errortitle");
		errorContentStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errorcontent");
		
		textfieldTitleStyle = GUISkinRef.FindStyle("txt-textfieldtitle");
		
		needNewAccountStyle = GUISkinRef.FindStyle("neednewaccount");
		alreadyRegisteredStyle = GUISkinRef.FindStyle("alreadyregistered");
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		signupStyle = GUISkinRef.FindStyle("signup");
		loginStyle = GUISkinRef.FindStyle("login");
		okStyle = GUISkinRef.FindStyle("ok");
		
		facebookStyle = GUISkinRef.FindStyle("facebook");
		emailStyle = GUISkinRef.FindStyle("email");
		// Taken before DrawLoginSignupPanel begins overwriting facebookYPos and emailYPos each
		// frame.
		facebookTutorialYPos = facebookYPos;
		emailTutorialYPos = emailYPos;
		
		// The fader starts transparent until an open sets a fade-in.
		loginSignupPanelFader.alpha = 0;
		
		// Subscribes the static openers to the prompt's tutorial events; the closing timeout
		// removes these subscriptions.
		GUIFirstDiveInPrompt.StartTutorialLogin += StartDrawingLoginPanel;
		GUIFirstDiveInPrompt.StartTutorialSignup += StartDrawingSignupPanel;
		
		// All three handlers listen to the same event, and each returns at once unless its own
		// loading flag is set, so only the handler for the pending request type acts.
		MessageManager.Singleton.NewAccountLoginComplete += LoginCompleted;
		MessageManager.Singleton.NewAccountLoginComplete += SignupCompleted;
		MessageManager.Singleton.NewAccountLoginComplete += FacebookLoginCompleted;
	}
	
	//---------------------------------------
	// PUBLIC METHODS - STATIC
	//---------------------------------------
	public static void StartDrawingLoginPanel(bool is_tutorial = false)
	{
		// Forwards to the instance; is_tutorial defaults to false, which gives the popup-sized
		// panel.
		singleton._StartDrawingLoginPanel(is_tutorial);
	}
	
	public static void StartDrawingSignupPanel(bool is_tutorial = false)
	{
		singleton._StartDrawingSignupPanel(is_tutorial);
	}
	
	/// <summary>
	/// Login mode sets GUIStateManager.isLoginPanelVisible to true, while signup mode sets it to
	/// false.
	/// </summary>
	public void _StartDrawingLoginPanel(bool is_tutorial)
	{
		PelranoLog.Ben("StartDrawingLoginPanel - START");
		this.titleTxt = "login";
		this.isLogin = true;
		GUIStateManager.isLoginPanelVisible = true;
		
		_StartDrawingPanel(is_tutorial);
	}
	
	public void _StartDrawingSignupPanel(bool is_tutorial)
	{
		PelranoLog.Ben("StartDrawingSignupPanel - START");
		this.titleTxt = "signup for a FREE account";
		this.isLogin = false;
		GUIStateManager.isLoginPanelVisible = false;
		
		_StartDrawingPanel(is_tutorial);
	}
	
	/// <summary>
	/// Shared tail of both openers: sizes, centres and registers the panel, resets the fade and
	/// starts drawing.
	/// </summary>
	public void _StartDrawingPanel(bool is_tutorial)
	{
		PelranoLog.Ben("StartDrawingLoginSignupPanel - START");
		this.isTutorial = is_tutorial;
		
		if (is_tutorial)
		{
			this.bgWidth = this.bgTutorialWidth;
			this.bgHeight = this.bgTutorialHeight;
		}
		else
		{
			this.bgWidth = this.bgPopupWidth;
			this.bgHeight = this.bgPopupHeight;
		}
		
		// With ScreenWidth 1024 and bgWidth 800, bgXPos = 512 - 400 = 112. The y value is centred
		// the same way and then shifted by ScreenVOffset.
		this.bgXPos = CameraManager.ScreenWidth / 2 - this.bgWidth / 2 ;
		this.bgYPos = CameraManager.ScreenHeight / 2 - this.bgHeight / 2 + CameraManager.ScreenVOffset;
		
		panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
		// Registers panelRect with the click validator; the identical rect is removed again on
		// close.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		this.isClosing = false;
		// Resets the fader to transparent with a fade-in time of 1.
		loginSignupPanelFader.alpha = 0;
		loginSignupPanelFader.fadeInTime = 1;
		// A delegate added on each open; opening twice without closing would hook the draw method
		// twice.
		GUIMasterManager.Render += this.DrawLoginSignupPanel;
	}
	
	public static void StopDrawingLoginSignupPanel()
	{
		singleton._StopDrawingLoginSignupPanel();
	}
	
	/// <summary>
	/// Starts a fade-out now and defers all teardown to a timeout, so the panel keeps drawing while
	/// it fades.
	/// </summary>
	public void _StopDrawingLoginSignupPanel()
	{
		PelranoLog.Ben("UpdateUserInfoPanel - STOP");
		
		// Closes the popup first, which clears its loading flags and unhooks its draw method.
		if (this.isPopupVisible) { this.StopDrawingEmailSignUpPopUp();	}
		this.isClosing = true;
		
		float ft = 0.0f;
		
		// Tutorial mode uses a fade-out time of 1 and a 2.0 delay; otherwise the fade-out time is
		// 0.2 and the delay 0.4.
		if (isTutorial)
		{
			loginSignupPanelFader.alpha = 1;
			loginSignupPanelFader.fadeOutTime = 1;
			ft = 2.0f;
		}
		else
		{
			loginSignupPanelFader.alpha = 1;
			loginSignupPanelFader.fadeOutTime = 0.2f;
			ft = 0.4f;
		}
		
		// Until this runs, isClosing blocks the close button and the panel stays registered as a
		// click area.
		TimingManager.setTimeout(ft, () =>
		                         {
			GUIFirstDiveInPrompt.StartTutorialLogin -= StartDrawingLoginPanel;
			GUIFirstDiveInPrompt.StartTutorialSignup -= StartDrawingSignupPanel;
			
			// Must be given the same rect that was registered at open.
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			
			if (this.isTutorial)
			{
				if (this.GUILoginSignupPanelForTutorialDestroyed != null)
				{
					this.GUILoginSignupPanelForTutorialDestroyed();	
				}
			}
			
			// Clears the modes before unhooking, so the next open starts from signup and
			// non-tutorial state.
			this.isLogin = false;
			this.isTutorial = false;
			
			GUIMasterManager.Render -= this.DrawLoginSignupPanel;
			
			// Raised in both modes, after the tutorial-specific event.
			if (this.GUILoginSignupPanelDestroyed != null)
			{
				this.GUILoginSignupPanelDestroyed();
			}
		});
	}
	
	/// <summary>
	/// Copies the placeholders into the live texts, so each opening discards anything typed before.
	/// </summary>
	public void StartDrawingEmailSignUpPopUp()
	{
		this.textboxConfirmPasswordNewMessage = this.textboxConfirmPasswordMessage;
		this.textboxPasswordNewMessage = this.textboxPasswordMessage;
		this.textboxNicknameNewMessage = this.textboxNicknameMessage;
		this.textboxEmailNewMessage = this.textboxEmailMessage;
		
		this.isPopupVisible = true;
		
		// Dims the main panel to half alpha; the popup itself draws at full alpha.
		loginSignupPanelFader.alpha = 0.5f;
		// Multicast delegates run in subscription order, so when the panel was hooked first, the
		// popup draws after it and appears on top.
		GUIMasterManager.Render += this.DrawSignUpPopUp;
	}
	
	public void StopDrawingEmailSignUpPopUp()
	{
		// Clearing every loading flag makes a later completion handler return early, so closing
		// the popup abandons the pending result's UI follow-up.
		this.isLoadingAccount = false;
		this.isLoadingFacebookAccount = false;
		this.isLoadingSignupAccount = false;
		
		// Restores the main panel to full alpha.
		loginSignupPanelFader.alpha = 1f;
		
		this.firstFrameRender = true;
		this.isPopupVisible = false;
		
		GUIMasterManager.Render -= this.DrawSignUpPopUp;
	}
	
	//---------------------------------------
	// PRIVATE METHODS
	//---------------------------------------
	private void DrawLoginSignupPanel()
	{
		// Recomputes the whole layout every frame from the current sizes, then draws inside
		// panelRect.
		titleYPos = 20;
		titleWidth = this.bgWidth;
		
		// Centres the buttons on the quarter and three-quarter points: with bgWidth 800 and
		// facebookWidth 200, facebookXPos = 200 - 100 = 100, and with emailWidth 200, emailXPos =
		// 600 - 100 = 500.
		facebookXPos = this.bgWidth / 4 - this.facebookWidth / 2;
		emailXPos = this.bgWidth / 4 * 3 - this.emailWidth / 2;
		
		// In the tutorial the inspector-set facebookYPos and emailYPos (kept at Start) are used;
		// otherwise the popup positions.
		this.facebookYPos = isTutorial ? this.facebookTutorialYPos : this.facebookPopupYPos;
		this.emailYPos = isTutorial ? this.emailTutorialYPos : this.emailPopupYPos;
		
		subtitleFacebookXPos = 0;
		subtitleEmailXPos = this.bgWidth / 2;
		subtitleWidth = this.bgWidth / 2;
		// Subtitles sit 5 below the bottom of the Facebook button.
		subtitleYPos = this.facebookYPos + this.facebookHeight + 5;
		
		popupXPos = this.bgWidth / 2 - this.popupWidth / 2;
		popupYPos = this.bgHeight / 2 - this.popupHeight / 2;
		
		poptitleYPos = 10;
		poptitleWidth = this.popupWidth;
		
		// The strip is anchored to the panel's bottom edge.
		controlGroupYPos = this.bgHeight - controlGroupHeight;
		controlGroupXPos = 0;
		controlGroupWidth = this.bgWidth;
	
		closeMainXPos = this.bgWidth - this.closeWidth - 15;
		closeMainYPos = 15;
		
		skipXPos = 15;
		skipYPos = controlGroupHeight - this.skipHeight - 15;
		
		errorTitleXPos = 0;
		errorTitleWidth = this.popupWidth;
		// The error title sits 40 below the popup title, and its content 25 below the error title;
		// here the content spans the full popup width.
		errorTitleYPos = this.poptitleYPos + this.poptitleHeight + 40;
		
		errorContentXPos = 0;
		errorContentWidth = this.popupWidth;
		errorContentYPos = this.errorTitleYPos + this.errorTitleHeight + 25;
		
		GUI.skin = GUISkinRef;
		// The fader's alpha tints every control drawn in this panel.
		GUI.color = new Color (1f, 1f, 1f, loginSignupPanelFader.alpha);
		
		// Coordinates inside this group are relative to panelRect's top-left corner.
		GUI.BeginGroup(panelRect);
		GUI.Label(new Rect(0, 0, this.bgWidth, this.bgHeight), string.Empty, bgStyle); // border
		
		GUI.Label(new Rect(0, this.titleYPos, this.titleWidth, this.titleHeight), this.titleTxt, titleStyle); // title
		
		// The main panel shows errors only while the popup is hidden, because the popup shows its
		// own error view.
		if (this.isErrorLogged && !this.isPopupVisible)
		{
			GUI.Label(new Rect(errorTitleXPos, errorTitleYPos, errorTitleWidth, errorTitleHeight), this.errorTitleTxt, this.errorTitleStyle); // txt
			
			GUI.Label(new Rect(errorContentXPos, errorContentYPos, errorContentWidth, errorContentHeight), this.errorContentTxt, this.errorContentStyle); // txt
			
			// The OK button reuses the signup button's rect as DrawSignUpPopUp last computed it.
			if (GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight), string.Empty, okStyle)) //ok
			{
				this.isErrorLogged = false;
				this.errorTitleTxt = string.Empty;
				this.errorContentTxt = string.Empty;
			}
		}
		else
		{
			// While the popup is open or a Facebook login is pending, the button is drawn as a
			// label, so clicks do nothing.
			if (this.isPopupVisible || this.isLoadingFacebookAccount)
			{
				GUI.Label(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, facebookStyle);
			}
			else if (GUI.Button(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, facebookStyle))
			{
				PelranoLog.Ben("SIGN UP FOR NEW FACEBOOK JAMZ!");
				this.isLoadingFacebookAccount = true;
				// Requests these permissions; the callback runs when the authorisation dialog
				// returns.
				Facebook.ShowAuth("publish_stream,offline_access", (authorized) =>
				              {
					        				// The popup opens whatever the outcome; with
					        				// isLoadingFacebookAccount set, it shows the Facebook
					        				// loading text rather than the form.
					        				this.StartDrawingEmailSignUpPopUp();
					
					        				// On success, emits SignedUp with MyUser and leaves
					        				// the loading flag set for FacebookLoginCompleted.
					        				if (authorized)
					        				{
						
						        					//----------------------------------
						        					// ON AUTH -- DAT, FACEBOOK -- DAT!
						        					//----------------------------------
						        					Debug.LogWarning("FACEBOOK SIGNUP - Authed - emit signedup");
						        					
						        					//----------------------------------
						        					// OBSERVER EMIT: SignedUp event
						        					//----------------------------------
						        					if (UserManager.Singleton.SignedUp != null) { UserManager.Singleton.SignedUp(UserManager.MyUser); }
						        				}
					        				else
					        				{
						        					// On denial, the flag is cleared and the popup is
						        					// closed, which returns the panel to its buttons.
						        					Debug.LogWarning("FACEBOOK SIGNUP - Denied");
						        					this.isLoadingFacebookAccount = false;
						        					this.StopDrawingEmailSignUpPopUp();
						        				}
					        			});
			}
			
			GUI.Label(new Rect(subtitleFacebookXPos, subtitleYPos, subtitleWidth, subtitleHeight), this.subtitleFacebookTxt, subtitleStyle);
			
			
			if (this.isPopupVisible || this.isLoadingFacebookAccount)
			{
				GUI.Label(new Rect(emailXPos, emailYPos, emailWidth, emailHeight), string.Empty, emailStyle);
			}
			else if (GUI.Button(new Rect(emailXPos, emailYPos, emailWidth, emailHeight), string.Empty, emailStyle))
			{
				PelranoLog.Ben("SIGN UP FOR WITH EMAIL!");
				// The popup title depends on the current mode; the form content itself is chosen
				// in DrawSignUpPopUp.
				if (this.isLogin)
				{
					this.poptitleTxt = "Log into your account";
				}
				else
				{
					this.poptitleTxt = "Sign Up with Email";	
				}
				this.StartDrawingEmailSignUpPopUp();
			}
			
			GUI.Label(new Rect(subtitleEmailXPos, subtitleYPos, subtitleWidth, subtitleHeight), this.subtitleEmailTxt, subtitleStyle);
		}
		
		// In tutorial mode a bottom button switches between login and signup; only the mode and
		// title change, and the panel size is not recomputed.
		if (isTutorial)
		{
			if (this.isLogin)
			{
				GUI.BeginGroup(new Rect(this.controlGroupXPos, this.controlGroupYPos, this.controlGroupWidth, this.controlGroupHeight));
				// In login mode the needNewAccountStyle button switches the panel to signup.
				if (GUI.Button(new Rect(skipXPos, skipYPos, this.skipWidth, this.skipHeight), string.Empty, needNewAccountStyle))
				{
					PelranoLog.Ben("GUILoginSignupPanel - ALREADY REGISTERED - LOAD SIGNUP PANEL!");
					isLogin = false;
					titleTxt = "Signup for a FREE account";
				}
				GUI.EndGroup();
			}
			else
			{
				GUI.BeginGroup(new Rect(this.controlGroupXPos, this.controlGroupYPos, this.controlGroupWidth, this.controlGroupHeight));
				// In signup mode the alreadyRegisteredStyle button switches the panel to login.
				if (GUI.Button(new Rect(skipXPos, skipYPos, this.skipWidth, this.skipHeight), string.Empty, alreadyRegisteredStyle))
				{
					PelranoLog.Ben("GUILoginSignupPanel - NEED NEW ACCOUNT - LOAD LOGIN PANEL!");
					isLogin = true;
					titleTxt = "login";
				}
				GUI.EndGroup();
			}
		}
		
		// The close button is inert while the popup is open or a Facebook login is pending.
		if (this.isPopupVisible || this.isLoadingFacebookAccount)
		{
			GUI.Label(new Rect(this.closeMainXPos, this.closeMainYPos, this.closeMainWidth, this.closeMainHeight), string.Empty, closeStyle); // close
		}
		// A close click during the fade-out is ignored, so the panel is torn down once.
		else if (GUI.Button(new Rect(this.closeMainXPos, this.closeMainYPos, this.closeMainWidth, this.closeMainHeight), string.Empty, closeStyle) && !this.isClosing) // close
		{
			// Closing during an active tutorial ends the tutorial, fades the whole GUI back in and
			// raises the exit-early event.
			if (GUIStateManager.isTutorialActive)
			{
				GUIStateManager.isTutorialActive = false;
				GUIGraffitiManager.ExternalFadeEntireGUIIn();
				
				if (this.GUILoginSignupPanelExitTutorialEarly != null)
				{
					PelranoLog.Ben("EXIT TUTORIAL EARLY!!!!! GO GO WOD");
					this.GUILoginSignupPanelExitTutorialEarly();
				}
			}
			GUIStateManager.CloseLoginSignupView();
		}
		
		// Closes the group opened on panelRect.
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Draws the email form centred inside panelRect, recomputing the layout every frame.
	/// </summary>
	private void DrawSignUpPopUp()
	{
		popupXPos = this.bgWidth / 2 - this.popupWidth / 2;
		popupYPos = this.bgHeight / 2 - this.popupHeight / 2;
		
		poptitleYPos = 10;
		poptitleWidth = this.popupWidth;
		
		// With popupWidth 600, textboxWidth 300 and a buffer of 20, textboxXPos = 280 and the
		// field titles get 280 - 20 - 25 = 235 of width.
		textboxXPos = this.popupWidth - this.textboxWidth - this.defaultPopupHorizontalBuffer;
		
		textfieldTitleXPos = this.defaultPopupHorizontalBuffer;
		textfieldTitleWidth = this.textboxXPos - this.defaultPopupHorizontalBuffer - 25;
		textfieldTitleHeight = this.textboxHeight;
		
		// Rows stack 5 apart: with a title at y 10 and 40 tall and a textboxHeight of 30, the rows
		// sit at 70, 105, 140 and 175.
		textboxNicknameYpos = this.poptitleYPos + this.poptitleHeight + 20;
		textboxEmailYpos = textboxNicknameYpos + this.textboxHeight + 5;
		textboxPasswordYpos = textboxEmailYpos + this.textboxHeight + 5;
		textboxConfirmPasswordYpos = textboxPasswordYpos + this.textboxHeight + 5;
		
		// The signup or login button sits 15 from the popup's bottom-right corner.
		signupXPos = this.popupWidth - signupWidth - 15;
		signupYPos = this.popupHeight - signupHeight - 15;
		
		closeXPos = this.popupWidth - this.closeWidth - 15;
		closeYPos = 15;
		
		errorTitleXPos = 0;
		errorTitleWidth = this.popupWidth;
		errorTitleYPos = this.poptitleYPos + this.poptitleHeight + 40;
		
		// Unlike the main panel's error view, the content here is inset 20 on each side.
		errorContentXPos = 20;
		errorContentWidth = this.popupWidth - 40;
		errorContentYPos = this.errorTitleYPos + this.errorTitleHeight + 25;
		
		GUI.skin = GUISkinRef;
		// Full alpha, so the popup is not dimmed by the fader.
		GUI.color = new Color(1f, 1f, 1f, 1f);
		
		GUI.BeginGroup(panelRect);
		
		// Nested inside the panel group, so popupXPos and popupYPos are relative to the panel.
		GUI.BeginGroup(new Rect(this.popupXPos, this.popupYPos, this.popupWidth, this.popupHeight));
		
		GUI.Label(new Rect(0, 0, this.popupWidth, this.popupHeight), string.Empty, bgStyle);
		GUI.Label(new Rect(0, this.poptitleYPos, this.poptitleWidth, this.poptitleHeight), this.poptitleTxt, poptitleStyle);
		
		// Only one loading message shows, checked in this order, and the form and close button are
		// hidden while any of them is set.
		if (this.isLoadingAccount)
		{
			GUI.Label(new Rect(0, this.popupHeight / 2, this.popupWidth, this.titleHeight), "LOADING ACCOUNT INFORMATION...", titleStyle);
		}
		else if (this.isLoadingSignupAccount)
		{
			GUI.Label(new Rect(0, this.popupHeight / 2, this.popupWidth, this.titleHeight), "CREATING NEW ACCOUNT...", titleStyle);
		}
		else if (this.isLoadingFacebookAccount)
		{
			GUI.Label(new Rect(0, this.popupHeight / 2, this.popupWidth, this.titleHeight), "LOADING FACEBOOK ACCOUNT...", titleStyle);
		}
		else
		{
			// The error view replaces the form; OK clears the error and brings the form back with
			// its typed text.
			if (this.isErrorLogged)
			{
				GUI.Label(new Rect(errorTitleXPos, errorTitleYPos, errorTitleWidth, errorTitleHeight), this.errorTitleTxt, this.errorTitleStyle); // txt
				
				GUI.Label(new Rect(errorContentXPos, errorContentYPos, errorContentWidth, errorContentHeight), this.errorContentTxt, this.errorContentStyle); // txt
				
				if (GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight), string.Empty, okStyle))
				{
					this.isErrorLogged = false;
					this.errorTitleTxt = string.Empty;
					this.errorContentTxt = string.Empty;
				}
			}
			else
			{
				// Login shows only email and password, and the nickname and confirm texts stay at
				// their placeholders.
				if (this.isLogin)
				{
					GUI.SetNextControlName("email");
					GUI.Label(new Rect(this.textfieldTitleXPos, textboxEmailYpos, textfieldTitleWidth, textfieldTitleHeight), this.emailTitleTxt, this.textfieldTitleStyle); // email
					textboxEmailNewMessage = GUI.TextField(new Rect(textboxXPos, textboxEmailYpos, textboxWidth, textboxHeight), textboxEmailNewMessage, this.textboxMaxLength, textboxStyle);
					
					GUI.SetNextControlName("password");
					GUI.Label(new Rect(this.textfieldTitleXPos, textboxPasswordYpos, textfieldTitleWidth, textfieldTitleHeight), this.passwordTitleTxt, this.textfieldTitleStyle); // password
					// Masks the input with '*' and stores the unmasked text.
					textboxPasswordNewMessage = GUI.PasswordField(new Rect(textboxXPos, textboxPasswordYpos, textboxWidth, textboxHeight), textboxPasswordNewMessage, '*', this.textboxMaxLength, textboxStyle);
				}
				else
				{
					GUI.SetNextControlName("nickname");
					GUI.Label(new Rect(this.textfieldTitleXPos, textboxNicknameYpos, textfieldTitleWidth, textfieldTitleHeight), this.nicknameTitleTxt, this.textfieldTitleStyle); // nickname
					textboxNicknameNewMessage = GUI.TextField(new Rect(textboxXPos, textboxNicknameYpos, textboxWidth, textboxHeight), textboxNicknameNewMessage, this.textboxMaxLength, textboxStyle);
					
					GUI.SetNextControlName("email");
					GUI.Label(new Rect(this.textfieldTitleXPos, textboxEmailYpos, textfieldTitleWidth, textfieldTitleHeight), this.emailTitleTxt, this.textfieldTitleStyle); // email
					textboxEmailNewMessage = GUI.TextField(new Rect(textboxXPos, textboxEmailYpos, textboxWidth, textboxHeight), textboxEmailNewMessage, this.textboxMaxLength, textboxStyle);
					
					GUI.SetNextControlName("password");
					GUI.Label(new Rect(this.textfieldTitleXPos, textboxPasswordYpos, textfieldTitleWidth, textfieldTitleHeight), this.passwordTitleTxt, this.textfieldTitleStyle); // password
					textboxPasswordNewMessage = GUI.PasswordField(new Rect(textboxXPos, textboxPasswordYpos, textboxWidth, textboxHeight), textboxPasswordNewMessage, '*', this.textboxMaxLength, textboxStyle);
					
					GUI.SetNextControlName("confirmpassword");
					GUI.Label(new Rect(this.textfieldTitleXPos, textboxConfirmPasswordYpos, textfieldTitleWidth, textfieldTitleHeight), this.confirmPasswordTitleTxt, this.textfieldTitleStyle); // confirm password
					textboxConfirmPasswordNewMessage = GUI.PasswordField(new Rect(textboxXPos, textboxConfirmPasswordYpos, textboxWidth, textboxHeight), textboxConfirmPasswordNewMessage, '*', this.textboxMaxLength, textboxStyle);
				}
				
				if (!this.isErrorLogged && !this.isLoadingAccount && !this.isLoadingFacebookAccount && !this.isLoadingSignupAccount)
				{
					GUIStyle gs;
					
					if (isLogin)
					{
						gs = loginStyle;
					}
					else
					{
						gs = signupStyle;
					}
					
					// The same rect holds the login or signup button, with the style chosen by
					// mode.
					if (GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight), string.Empty, gs)) //050_signup
					{
						// Valid data goes to the request for the current mode.
						if (this.IsSignUpDataValid())
						{
							if (!isLogin)
							{
								this.ProcessEmailSignupInfo();
							}
							else
							{
								this.ProcessEmailLoginInfo();
							}
						}
						else
						{
							// IsSignUpDataValid has already filled the error texts.
							this.isErrorLogged = true;
						}
					}
				}
				
				// Closes only the popup; the main panel stays open.
				if (GUI.Button(new Rect(closeXPos, closeYPos, closeWidth, closeHeight), string.Empty, closeStyle)) //050_close
				{
					this.StopDrawingEmailSignUpPopUp();
				}
				
				// Focus is set once per opening, because a later frame would otherwise pull focus
				// back on every repaint.
				if (firstFrameRender)
				{
					firstFrameRender = false;
					currentFocusedControl = "nickname";
					GUI.FocusControl("nickname");
				}
			}
		}
		
		GUI.EndGroup();
		
		GUI.EndGroup();
	}
	
	//---------------------------------------
	// PUBLIC METHOD
	//---------------------------------------
	public void ProcessEmailSignupInfo()
	{
		// Set before sending, so the popup shows the creating message and SignupCompleted is
		// armed.
		this.isLoadingSignupAccount = true;
		
		// We turn the filtered data into a JSON string to pass as a payload, and send
		Hashtable ht = new Hashtable();
		ht.Add("nickname", this.textboxNicknameNewMessage);
		ht.Add("email", this.textboxEmailNewMessage);
		ht.Add("password", this.textboxPasswordNewMessage);
		
		// PUTs the payload to the user URL built from MyUser.urls; the lambda runs when the
		// response arrives.
		new HTTP.Request("put", NetworkManager.GetAPIURL("user", UserManager.MyUser.urls), ht).Send((request) => {
			if (NetworkManager.Singleton.NetworkError(request, false))
			{
				PelranoLog.Ben("EMAIL SIGNUP - NETWORK ERROR DETECTED!!!");
				// The parsed response body, tried first for a server-supplied title and content.
				Hashtable data = request.response.Object;
				
				if (data != null)
				{	
					PelranoLog.Ben("EMAIL SIGNUP - NETWORK ERROR - NOT NULL!!!");
					// A missing key yields null, which falls through to the generic message.
					string title = (string)data["title"];
					string content = (string)data["content"];
					
					if (title != null && content != null)
					{
						this.errorTitleTxt = title;
						this.errorContentTxt = content;
					}
					else
					{	
						this.errorTitleTxt = "Network Error";
						this.errorContentTxt = "An unknown network error was detected - please try again";
					}
				}
				else
				{
					PelranoLog.Ben("EMAIL SIGNUP - NETWORK ERROR - NOT NULL!!!");
					// Without a parsed object, the raw response text becomes the error content.
					string title = request.response.Text;
					
					if (title != null) 
					{
						this.errorTitleTxt = "Network Error";
						this.errorContentTxt = title;
					} else {
						this.errorTitleTxt = "Network Error";
						this.errorContentTxt = "An unknown network error was detected - please try again";
					}
				}
				
				// Clearing the loading flag lets the popup show the error view on its next frame.
				this.isLoadingSignupAccount = false;
				this.isErrorLogged = true;
			}
			else
			{
				PelranoLog.Ben("GUILoginSignupPanel - SIGNUP SUCCESS - EMAIL!");
				// Parses the response body and stores it as the current user's data.
				JSONObject json = new JSONObject(request.response.Text);
				
				//----------------------------------
				// Update and save new user data
				//----------------------------------
				UserManager.Singleton.UpdateMyUserData(json, true);
				
				//----------------------------------
				// OBSERVER EMIT: SignedUp event
				//----------------------------------
				if (UserManager.Singleton.SignedUp != null) { UserManager.Singleton.SignedUp(UserManager.MyUser); }
				
				// Closes here only if the flag was already cleared, for example by SignupCompleted
				// running first; otherwise SignupCompleted does the closing.
				if (!isLoadingSignupAccount)
				{
					GUIStateManager.CloseLoginSignupView();
				}
			}
        });
	}
	
	public void ProcessEmailLoginInfo()
	{
		// Set before sending, so the popup shows the loading message and LoginCompleted is armed.
		this.isLoadingAccount = true;
		
		// We turn the filtered data into a JSON string to pass as a payload, and send
		Hashtable ht = new Hashtable();
		ht.Add("email", this.textboxEmailNewMessage);
		ht.Add("password", this.textboxPasswordNewMessage);
		
		// POSTs the credentials to the session URL; unlike signup, no SignedUp event is emitted on
		// success.
		new HTTP.Request("post", NetworkManager.GetAPIURL("session", null), ht).Send((request) => {
			if (NetworkManager.Singleton.NetworkError(request, false))
			{
				PelranoLog.Ben("EMAIL LOGIN - NETWORK ERROR DETECTED!!!");
				Hashtable data = request.response.Object;
				if (data != null)
				{
					PelranoLog.Ben("EMAIL LOGIN - NETWORK ERROR - NOT NULL!!!");
					string title = (string)data["title"];
					string content = (string)data["content"];
					
					if (title != null && content != null)
					{
						this.errorTitleTxt = title;
						this.errorContentTxt = content;
					}
					else
					{
						this.errorTitleTxt = "Network Error";
						this.errorContentTxt = "An unknown network error was detected - please try again";
					}
				}
				else
				{
					PelranoLog.Ben("EMAIL SIGNUP - NETWORK ERROR - NOT NULL!!!");
					string title = request.response.Text;
					
					if (title != null) 
					{
						this.errorTitleTxt = "Network Error";
						this.errorContentTxt = title;
					} else {
						this.errorTitleTxt = "Network Error";
						this.errorContentTxt = "An unknown network error was detected - please try again";
					}
				}
				
				// Clears the loading flag and shows the error, as in the signup path.
				this.isLoadingAccount = false;
				this.isErrorLogged = true;
			}
			else
			{
				PelranoLog.Ben("GUILoginSignupPanel - LOGIN SUCCESS - EMAIL!");
				JSONObject json = new JSONObject(request.response.Text);
				
				//----------------------------------
				// Update and save new user data
				//----------------------------------
				UserManager.Singleton.UpdateMyUserData(json, true);
				
				// Same rule as in signup: it closes here only if LoginCompleted has already
				// cleared the flag.
				if (!this.isLoadingAccount)
				{
					GUIStateManager.CloseLoginSignupView();
				}
			}
        });
	}
	
	//---------------------------------------
	// MESSAGE CENTER EVENT OBSERVERS
	//---------------------------------------	
	public void FacebookLoginCompleted()
	{
		// Acts only while a Facebook login is pending, so the other logins on the same event are
		// ignored.
		if (!this.isLoadingFacebookAccount) { return; }
		PelranoLog.Ben("LOGIN PANEL - FACEBOOK LOGIN COMPLETED == ");
		this.isLoadingFacebookAccount = false;
		
		if (GUIStateManager.isTutorialActive)
		{
			PelranoLog.Ben("FACEBOOK LOGIN PANEL - MESSAGES COMPLETED == " + MessageManager.messagesCompleted);
			// When no tutorial is available or current, the panel tears itself down here instead
			// of going through CloseLoginSignupView.
			if (!MessageManager.IsTutorialAvailableOrCurrent())
			{
				MessageManager.PrintCompletedMessageQueue();
				
				this.StopDrawingEmailSignUpPopUp();
				
				PelranoLog.Ben("UpdateUserInfoPanel - STOP");
				
				// Blocks the close button during the fade, as a normal close does.
				this.isClosing = true;
				loginSignupPanelFader.alpha = 1;
				loginSignupPanelFader.fadeOutTime = 1;
				
				// Uses the same delay as a tutorial close, but ends the tutorial and raises
				// CompleteLoginTutorialPreviouslyCompleted rather than the destroyed events, and
				// leaves the prompt subscriptions in place.
				TimingManager.setTimeout(2.0f, () =>
				                         {
					
					        					PelranoLog.Ben("GUI ACTIVE TUTORIAL - DISABLE - LOGIN PROMPT - FACEBOOK LOGIN COMPLETED");
					        					GUIStateManager.isTutorialActive = false;
					        					GUIGraffitiManager.ExternalFadeEntireGUIIn();
					
					AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
					Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
					
					// CLEAN UP
					this.isLogin = false;
					this.isTutorial = false;
					
					GUIMasterManager.Render -= this.DrawLoginSignupPanel;
					
					if (CompleteLoginTutorialPreviouslyCompleted != null)
					{
						CompleteLoginTutorialPreviouslyCompleted();
					}
				}
					        				);
			}
			else
			{
				GUIStateManager.CloseLoginSignupView();
			}
		}
		else
		{
			// This branch only logs; the view is closed either way.
			if (MessageManager.messagesCompleted == 0) 
			{ 
				PelranoLog.Ben("FACEBOOK COMPLETED - START TUTORIAL EXTERNALLY!!!!");
			}
			
			GUIStateManager.CloseLoginSignupView();
		}
	}
	
	/// <summary>
	/// Acts only while a signup request is pending. Both branches close the view, and only the
	/// logging differs.
	/// </summary>
	public void SignupCompleted()
	{
		if (!this.isLoadingSignupAccount) { return; }
		PelranoLog.Ben("LOGIN PANEL - SIGNUP COMPLETED == ");
		this.isLoadingSignupAccount = false;
		
		if (GUIStateManager.isTutorialActive)
		{
			GUIStateManager.CloseLoginSignupView();
		}
		else
		{
			PelranoLog.Ben("SIGNUP COMPLETED - START TUTORIAL EXTERNALLY!!!!");
			
			GUIStateManager.CloseLoginSignupView();
		}
	}
	
	/// <summary>
	/// Acts only while an email login is pending, and follows the same tutorial rules as
	/// FacebookLoginCompleted.
	/// </summary>
	public void LoginCompleted()
	{
		if (!this.isLoadingAccount) { return; }
		PelranoLog.Ben("LOGIN PANEL - LOGIN COMPLETED == ");
		this.isLoadingAccount = false;
		
		if (GUIStateManager.isTutorialActive)
		{
			PelranoLog.Ben("LOGIN PANEL - MESSAGES COMPLETED == " + MessageManager.messagesCompleted);
			if (!MessageManager.IsTutorialAvailableOrCurrent())
			{
				MessageManager.PrintCompletedMessageQueue();
				
				this.StopDrawingEmailSignUpPopUp();
				
				PelranoLog.Ben("UpdateUserInfoPanel - STOP");
				
				this.isClosing = true;
				loginSignupPanelFader.alpha = 1;
				loginSignupPanelFader.fadeOutTime = 1;
				
				TimingManager.setTimeout(2.0f, () =>
				                         {
					
					        					PelranoLog.Ben("GUI ACTIVE TUTORIAL - DISABLE - LOGIN PROMPT - EMAIL LOGIN COMPLETED");
					        					GUIStateManager.isTutorialActive = false;
					        					GUIGraffitiManager.ExternalFadeEntireGUIIn();
					
					AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
					Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
					
					// CLEAN UP
					this.isLogin = false;
					this.isTutorial = false;
					
					GUIMasterManager.Render -= this.DrawLoginSignupPanel;
					
					if (CompleteLoginTutorialPreviouslyCompleted != null)
					{
						CompleteLoginTutorialPreviouslyCompleted();
					}
				}
					        				);
			}
			else
			{
				GUIStateManager.CloseLoginSignupView();
			}
		}
		else
		{
			GUIStateManager.CloseLoginSignupView();
		}
	}

	/// <summary>
	/// Returns false with the error texts filled, and clears the fields that must be retyped; the
	/// first failing rule wins.
	/// </summary>
	private bool IsSignUpDataValid()
	{
		if (this.isLogin)
		{
			// Login needs only the email and password changed from their placeholders.
			if (this.textboxEmailNewMessage == this.textboxEmailMessage || this.textboxPasswordNewMessage == this.textboxPasswordMessage)
			{
				this.errorTitleTxt = "Signup Data Invalid";
				this.errorContentTxt = "Please fill out all fields to signup for elneDex";
				return false;
			}
			
			if (!this.textboxEmailNewMessage.Contains("@") || !this.textboxEmailNewMessage.Contains("."))
			{
				this.errorTitleTxt = "Email not valid";
				this.errorContentTxt = "Please re-enter a legitimate email to sign up for elneDex";
				this.textboxEmailNewMessage = string.Empty;
				return false;
			}
		}
		else
		{
			// Signup needs all four fields changed from their placeholders.
			if (this.textboxNicknameNewMessage == this.textboxNicknameMessage || this.textboxEmailNewMessage == this.textboxEmailMessage || this.textboxPasswordNewMessage == this.textboxPasswordMessage || this.textboxConfirmPasswordNewMessage == this.textboxConfirmPasswordMessage)
			{
				this.errorTitleTxt = "Signup Data Invalid";
				this.errorContentTxt = "Please fill out all fields to signup for elneDex";
				return false;
			}
			
			// A mismatch such as "abc" against "abd" clears both password fields, so both must be
			// retyped.
			if (this.textboxConfirmPasswordNewMessage != this.textboxPasswordNewMessage)
			{
				this.errorTitleTxt = "Password fields not equal";
				this.errorContentTxt = "Please retype your password into each field accurately and try again.";
				this.textboxConfirmPasswordNewMessage = string.Empty;
				this.textboxPasswordNewMessage = string.Empty;
				return false;
			}
			
			if (!this.textboxEmailNewMessage.Contains("@") || !this.textboxEmailNewMessage.Contains("."))
			{
				this.errorTitleTxt = "Email not valid";
				this.errorContentTxt = "Please re-enter a legitimate email to sign up for elneDex";
				this.textboxEmailNewMessage = string.Empty;
				return false;
			}
		}
		
		// Reached only when every rule for the current mode has passed.
		return true;
	}
}

/*
 * Shows a modal prompt to guest users, offering to continue as a guest, sign up or log in. Start
 * caches styles and subscribes to MOElneDexIntro.TutorialLoginStart. When that event fires for a
 * guest, the centered panel is registered as a click area and drawn every frame; for a non-guest,
 * the prompt unsubscribes and opens GUIFamousUserPanel instead. A button press records the choice
 * in openSignupPanel or openLoginPanel, then fades the prompt out. Two seconds later, it removes
 * the click area, fires the chosen static delegate, stops drawing and raises
 * GUIFirstDiveInPromptDestroyed.
 */
using UnityEngine;


public class GUIFirstDiveInPrompt : GUIManagerBase
{
	/// <summary>
	/// Awake sets this field, and the static wrappers rely on it.
	/// </summary>
	private static GUIFirstDiveInPrompt singleton;
	
	public GUISkin GUISkinRef;
	public GUIFirstDiveInPromptDestroyedDelegate GUIFirstDiveInPromptDestroyed;
	
	/// <summary>
	/// These are null-checked before firing, so a choice with no handler only closes the prompt.
	/// The guest path still clears isTutorialActive and fades the GUI back in.
	/// </summary>
	public static StartTutorialSignupDelegate StartTutorialSignup;
	public static StartTutorialLoginDelegate StartTutorialLogin;
	public static StartTutorialGuestDelegate StartTutorialGuest;
	public static StartTutorialSequenceDelegate StartTutorialSequence;
	
	public float bgWidth;
	public float bgHeight;
	public float bgXPos;
	public float bgYPos;
	/// <summary>
	/// Used both as the drawing group and as the click area. RemoveArea is given this same Rect,
	/// and only _StartDrawingFirstDiveInPrompt sets it.
	/// </summary>
	private Rect panelRect;
	private bool isClosing;
	
	private GUIStyle bgStyle;
	
	/// <summary>
	/// Buttons set these just before stopping, and the 2 s timeout reads them to decide which flow
	/// to start.
	/// </summary>
	public bool openSignupPanel;
	public bool openLoginPanel;
	
	public float titleYPos;
	public float titleWidth;
	public float titleHeight;
	public string titleTxt;
	private GUIStyle titleStyle;
	
	public Texture2D image;
	public float imageWidth;
	public float imageHeight;
	public float imageXPos;
	public float imageYPos;
	
	public float subtitleXPos;
	public float subtitleYPos;
	public float subtitleWidth;
	public float subtitleHeight;
	public string subtitleTxt = "blahblah";
	private GUIStyle subtitleStyle;
	
	public float guestWidth;
	public float guestHeight;
	public float guestXPos;
	public float guestYPos;
	private GUIStyle guestStyle;
	
	public float signupWidth;
	public float signupHeight;
	public float signupXPos;
	public float signupYPos;
	private GUIStyle signupStyle;
	
	public float loginWidth;
	public float loginHeight;
	public float loginXPos;
	public float loginYPos;
	private GUIStyle loginStyle;
	
	public static GUIFirstDiveInPrompt Singleton{
		get{
			return singleton;	
		}
	}
	
	void Awake(){
		singleton = this;

	}
	
	// Use this for initialization
	void Start () 
	{
		// The border and title styles come from GUIGraffitiManager's tutorial skin, so that
		// singleton must exist before Start runs.
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		
		loginStyle = GUISkinRef.FindStyle("login");
		signupStyle = GUISkinRef.FindStyle("signup");
		guestStyle = GUISkinRef.FindStyle("guest");
		
		firstDiveInPromptFader.alpha = 0;
		
		// Each TutorialLoginStart raise decides whether to show the prompt.
		MOElneDexIntro.TutorialLoginStart += StartDrawingFirstDiveInPrompt;
	}
	
	public static void StartDrawingFirstDiveInPrompt()
	{
			singleton._StartDrawingFirstDiveInPrompt();
	}
	 
	public void _StartDrawingFirstDiveInPrompt()
	{
			if(UserManager.MyUser.isGuest)
			{
				PelranoLog.Ben("StartDrawingFirstDiveInPrompt - START");
				// Centers the panel: for example, (1024 / 2) − (600 / 2) = 212, with ScreenVOffset
				// added to the y position.
				bgXPos = (CameraManager.ScreenWidth/2) - (bgWidth/2);
				bgYPos = (CameraManager.ScreenHeight/2) - (bgHeight/2) + CameraManager.ScreenVOffset;

				panelRect = new Rect(bgXPos,bgYPos,bgWidth,bgHeight);
				AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
				Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

				isClosing = false;
				firstDiveInPromptFader.alpha = 0;
				firstDiveInPromptFader.fadeInTime = 1;
    			GUIMasterManager.Render += DrawFirstDiveInPrompt;
			}else{
				// Non-guests unsubscribe, so the prompt never shows for them, and the famous-user
				// panel opens instead.
				MOElneDexIntro.TutorialLoginStart -= StartDrawingFirstDiveInPrompt;
				GUIMasterManager.Render -= DrawFirstDiveInPrompt;
				
				GUIFamousUserPanel.StartDrawingFamousUserPanel();
			}
	}
	
	public static void StopDrawingFirstDiveInPrompt()
	{
			singleton._StopDrawingFirstDiveInPrompt();
	}
	public void _StopDrawingFirstDiveInPrompt()
	{
			PelranoLog.Ben("FIRST DIVE IN Panel - STOP");
			// isClosing makes the buttons ignore further presses during the fade.
			isClosing = true;
			firstDiveInPromptFader.alpha = 1;
			firstDiveInPromptFader.fadeOutTime = 1;
			MOElneDexIntro.TutorialLoginStart -= StartDrawingFirstDiveInPrompt;

			// Waits 2 s, past the 1 s fade-out, before tearing down and starting the chosen flow.
			TimingManager.setTimeout( 2 , delegate{
					AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
					Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
					
					// Signup takes priority over login, and if neither flag is set the guest path
					// runs.
					if( openSignupPanel )
					{
							if( StartTutorialSignup != null )
							{
									StartTutorialSignup( true );
							}
					}
					else if( openLoginPanel )
					{
							if( StartTutorialLogin != null )
							{
									StartTutorialLogin( true );
							}
					}
					else{
							// Guest
							PelranoLog.Ben("GUI ACTIVE TUTORIAL - DISABLE - FIRST DIVE IN PROMPT - GUEST CHOSEN");
							GUIStateManager.isTutorialActive = false;
							if( StartTutorialGuest != null )
							{
									StartTutorialGuest();	
							}
							GUIGraffitiManager.ExternalFadeEntireGUIIn();
					}
					GUIMasterManager.Render -= DrawFirstDiveInPrompt;
					if( GUIFirstDiveInPromptDestroyed != null)
					{
							GUIFirstDiveInPromptDestroyed();
					}
			});
	}
	
	private void DrawFirstDiveInPrompt()
	{
		// Layout is recomputed every frame from the panel size, in coordinates relative to the
		// panel.
		titleYPos = 20;
		titleWidth = bgWidth;
		
		imageXPos = (bgWidth/2) - (imageWidth / 2);
		imageYPos = titleYPos + titleHeight;
		
		subtitleXPos = 0;
		// The subtitle starts 25 px above the image's bottom edge, so the two overlap.
		subtitleYPos = (imageHeight + imageYPos) - 25;
		subtitleWidth = bgWidth;
		
		signupXPos = (bgWidth/2) - (signupWidth/2);
		// With bgHeight 400 and a 60 px button, signup sits at y = 320, 20 px above the bottom;
		// guest and login sit 10 px above it.
		signupYPos = bgHeight - (signupHeight) - 20;
		
		loginXPos = bgWidth - (loginWidth) - 20;
		loginYPos = bgHeight - (loginHeight) - 10;
		
		guestXPos = 20;
		guestYPos = bgHeight - (guestHeight) - 10;
		
		GUI.skin = GUISkinRef;
		GUI.color = new Color(1,1,1, firstDiveInPromptFader.alpha);
		
		GUI.BeginGroup(panelRect);
			GUI.Label(new Rect(0,0,bgWidth, bgHeight), "", bgStyle);
			
			GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
			
			GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);
			
			GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);
			
			// Clicks during the fade-out are ignored, so the first choice is the one acted on, once.
			if( GUI.Button(new Rect(guestXPos, guestYPos,guestWidth,guestHeight),"",guestStyle) && !isClosing )
			{
					PelranoLog.Ben("TUTORIAL GUEST SELECTED");
					openSignupPanel = false;
					openLoginPanel = false;
					StopDrawingFirstDiveInPrompt();
			}
			
			if( GUI.Button(new Rect(signupXPos, signupYPos,signupWidth,signupHeight),"",signupStyle) && !isClosing )
			{
					PelranoLog.Ben("TUTORIAL SIGNUP SELECTED");
					openSignupPanel = true;
					openLoginPanel = false;
					StopDrawingFirstDiveInPrompt();
			}
			
			if( GUI.Button(new Rect(loginXPos, loginYPos,loginWidth,loginHeight),"",loginStyle) && !isClosing )
			{
					PelranoLog.Ben("LOGIN TUTORIAL SELECTED");
					openSignupPanel = false;
					openLoginPanel = true;
					StopDrawingFirstDiveInPrompt();
			}
	
		GUI.EndGroup();
	}
}

/// <summary>
/// GUIPersonalPanel.cs
/// 
/// manages the personal panel at the bottom left
/// </summary>

using UnityEngine;
using System.Collections;

/// <summary>
/// A MonoBehaviour that draws four groups of controls along the bottom-left of the screen: a
/// background strip, the profile and inventory buttons, the guest login, signup and invite buttons,
/// and the points bar with credits. The static members forward to the instance stored in Awake, so
/// calling them before any Awake has run dereferences a null singleton. Points and level values are
/// cached in the local fields, so the drawing never walks the level table itself.
/// </summary>
public class GUIPersonalPanel : GUIManagerBase {
	
	#region Singelton
	
	/// <summary>
	/// Assigned in Awake; if several instances exist, the last one to wake is the one every static
	/// call reaches.
	/// </summary>
	private static GUIPersonalPanel singleton;
	
	#endregion //singleton
	
	#region Textures and Special Public Variables in Desing
	 
	public GUISkin GUISkinRef;
	public Texture2D bgImg;
	public float bgImgXPos, bgImgYPos;
	
	public float		group1HorizontalModifier;
	public float		group1VerticalModifier;
	/// <summary>
	/// Recomputed from the screen width on every draw, so this initial 0 is only held until the
	/// first draw.
	/// </summary>
	private float		group1Width = 0;
	private float		group1Height = 0;
	public float		group1XOrigin;
	public float		group1YOrigin;
	
	public Texture2D	defaultProfileImg;
	public Texture2D	currentProfileImg;
	public Texture2D	facebookIcon;
	public float		profileXPos, profileYPos;
	public float		usernameXPos, usernameYPos;
	public float		inventoryXPos, inventoryYPos;
	
	public float		group2HorizontalModifier;
	public float		group2VerticalModifier;
	private float		group2Width 	= 0;
	private float		group2Height 	= 0;
	public float		group2XOrigin;
	public float		group2YOrigin;

	public float		loginXPos, loginYPos;
	public float		signupXPos, signupYPos;
	public float		inviteXPos, inviteYPos;
	
	public float		group3VerticalModifier;
	private float		group3Width 	= 0;
	private float		group3Height 	= 0;
	public float		group3XOrigin;
	public float		group3YOrigin;

	
	public Texture2D	creditsImg;
	public float		creditsImgXPos, creditsImgYPos;
	public float		creditsCountXPos, creditsCountYPos;
	public float		addCreditsXPos, addCreditsYPos;
	
	public float		group4VerticalModifier;
	private float		group4Width 	= 0;
	private float		group4Height 	= 0;
	public float		group4XOrigin;
	public float		group4YOrigin;
	
	/// <summary>
	/// Nothing here assigns this, so it stays 0 and the bar starts at the left edge of group 4. The
	/// credits positions are measured from it.
	/// </summary>
	private float		pointsProgressBarXOrigin;
	public Texture2D	pointsProgressBarBorder;
	public Texture2D	pointsProgressBarBackground;
	public Texture2D	pointsProgressBar;
	#endregion
	
	#region USED VALUES
	public 	float		iconBufferHorizontal = 5;
	/// <summary>
	/// The static heights below copy this value once, at static initialisation, so changing
	/// btnHeight later does not resize them.
	/// </summary>
	public static float		btnHeight            = 40;
	public static float		bottomRowYPos        = btnHeight;
	
	private 	float		profileWidth         = 40;
	private static	float		profileHeight        = btnHeight;
	public		float 		usernameWidth        = 120;
	private static	float		usernameHeight       = btnHeight;
	
	private 	float		inventoryWidth       = 41;
	private static	float		inventoryHeight      = btnHeight;
	
	private 	float		loginWidth           = 72;
	private 	float		loginHeight          = 31;
	private 	float		signupWidth          = 69;
	private 	float		signupHeight         = 31;
	private 	float		inviteWidth          = 72;
	private 	float		inviteHeight         = 31;
	
	public		float		group3HorizontalModifier = 5;
	
	private 	float		creditsImgWidth      = 32;
	private 	float		creditsImgHeight     = 32;
	public		float		creditsCountWidth    = 50;
	private static	float		creditsCountHeight   = btnHeight;
	private 	float		addCreditsWidth      = 51;
	private 	float		addCreditsHeight     = 31;
	
	public		float		group4HorizontalModifier = 5;
	
	private 	float		pointsProgressBarYOrigin = 6f;
	private 	float		pointsProgressBarWidth	= 175f;
	private		float		pointsProgressBarHeight = 28f;
	
	#endregion //USED VALUES
	
	#region Private
	
	GUIStyle	addCreditsStyle;
    GUIStyle    textUsernameSmallStyle;
	GUIStyle	textUsernameStyle;
	GUIStyle	inventoryStyle;
	GUIStyle	loginStyle;
	GUIStyle	signupStyle;
	GUIStyle	inviteStyle;
	GUIStyle	textCreditsStyle;
	GUIStyle	pointsStyle;
	GUIStyle	pointsWhiteStyle;
	
	GUIContent	loginContent;
	GUIContent	signupContent;
	GUIContent	inventoryContent;
	GUIContent	myAccountContent;
	GUIContent	inviteContent;
	GUIContent	addCreditsContent;
	GUIContent	progressBarContent;
	
	/// <summary>
	/// -1 marks a value as not yet computed. A localUserID that differs from the current user makes
	/// the next points update adopt the level silently, without giving a reward.
	/// </summary>
	private int		localUserID     = -1; 
	private int		localLevel      = -1;
	private int		localPoints     = -1;
	private int		localPrevLevelPoints = -1;
	private int		localNextLevelPoints = -1; 
	
	private float userSettingsButtonAlpha = 1.0f;
	private float inventoryButtonAlpha = 1.0f;
	private float creditsButtonAlpha = 1.0f;
	
	#endregion //Privates
#region Events
	
	/// <summary>
	/// Clearing every cache before calling UserPointsUpdated(0) makes the new user's level be
	/// adopted fresh. Passing 0 shows no points message.
	/// </summary>
	private void MyUserDataLoaded( UserData old_user, UserData new_user ) {
        // if the user's switching, force updates to show
        localUserID     = -1; 
        localLevel      = -1;
        localPoints     = -1;
        localPrevLevelPoints = -1;
        localNextLevelPoints = -1;
        UserPointsUpdated(0);
	}	// MyUserDataLoaded
	
	// make a delay right away to make sure 
	// the state is within reason, this will cover all the points updated events we could ever get in a row
	// by pretty much ignoring all but the last one
	private void UserPointsUpdated( int new_points ) {
		// Until the level table is ready, nothing can be computed. Start also subscribes this
		// handler to ScoreDataInited, so the update runs again once that table arrives.
		if ( ! ScoreDataManager.inited ) {
			return;
		}
		// Each call starts its own coroutine, and each one later runs _CorePointsUpdated with the
		// new_points it was given.
		StartCoroutine( PointsDelay( new_points ) );
	}
	
	// and here's where we wait and show the points/rewards
	private IEnumerator PointsDelay( int new_points ) {
		// wait for the ownership moment to be over with, force a wait overall to give it a chance to calmly appear
		yield return new WaitForSeconds( 0.5f );
		// Polls once a second while an ownership moment or the travel camera is active. Even when
		// neither is active, there is at least one second of delay in total.
		while ( DatabaseManager.IsOwnershipMomentActive() || CameraManager.IsInTravelCamera() ) {
			yield return new WaitForSeconds( 1.0f );
		}
		yield return new WaitForSeconds( 0.5f );
		
		_CorePointsUpdated( new_points );
	}	// PointsDelay
	
	// handles all of the user level and points updating
	private void _CorePointsUpdated( int new_points ) {
		// figure out the new level for the current points
		int prev_level_points   = -1;
		int next_level_points   = -1;
		// The level is worked out from the user's stored points plus addedPoints. new_points only
		// decides whether a points message is shown.
		int check_points        = UserManager.MyUser.points + UserManager.MyUser.addedPoints;
		int new_level           = 0;
		bool found_next         = false;
		Hashtable level_data = null;
		// This expects the levels to be in ascending order of points. Example: with levels at 0,
		// 100 and 250 and check_points 150, prev becomes 100, the level is that of the 100 entry,
		// and next becomes 250. With 300, next stays -1 because no level lies above.
		foreach ( Hashtable level_data_iter in ScoreDataManager.levels ) {
			int level_points = (int) level_data_iter["points"];
			if ( check_points >= level_points ) {
				prev_level_points       = level_points;
				new_level               = (int) level_data_iter["level"];
				level_data              = level_data_iter;
			}
			// found_next keeps only the first threshold above check_points, which is the next
			// level to reach.
			if ( (check_points < level_points) && (check_points >= prev_level_points) && ! found_next ) {
				next_level_points = level_points;
				found_next = true;
			}
		}
        
        // A different user, or the first run after a reset, takes the computed level as the
        // baseline and grants no reward.
        if ( localUserID != UserManager.MyUser.userID ) {
            localUserID = UserManager.MyUser.userID;
            localLevel = new_level;
            localPrevLevelPoints = prev_level_points;
            localNextLevelPoints = next_level_points;
        } else if ( localLevel != new_level ) {
			// A change of level for the same user reads the credits from the rewards table of the
			// level just found. The credits are reported to Metrics and shown as a side message.
			Hashtable rewards       = (Hashtable) level_data["rewards"];
			int credits             = (int) rewards["credits"];
			Metrics.ReportWithValue( credits, new string[] { "Credits", ""+UserManager.MyUser.userID+ (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "" ), "Awarded" } );
			SideMessageManager.CreditsReward( credits );
            localLevel = new_level;
            localPrevLevelPoints = prev_level_points;
            localNextLevelPoints = next_level_points;
		}
        // The points are refreshed on every run, even when the level has not changed, so the bar
        // moves within a level.
        localPoints = check_points;
		
		// compare to current local points and show message if appropriate
		if ( new_points > 0 ) {
			// The social flag is used up by one message. That message goes to the info panel, and
			// later ones go back to the side messages.
			if ( GUIStateManager.socialVariantTagCreditsIncoming ) {
				InfoPanelMessageManager.PointsReward( new_points );
				GUIStateManager.socialVariantTagCreditsIncoming = false;
			} else {
				SideMessageManager.PointsReward( new_points );
			}
		}
	}	// _CorePointsUpdated
	
	#endregion
	
	/// <summary>
	/// Awake runs before any Start, so the static calls work from other objects' Start.
	/// </summary>
	void Awake ()
	{
		singleton = this;
	}
	
	#region Unity functions
	void  Start ()
	{
        UserManager.Singleton.MyUserDataLoaded += MyUserDataLoaded;
        UserManager.Singleton.UserPointsUpdated += UserPointsUpdated;
		ScoreDataManager.ScoreDataInited += UserPointsUpdated;
		
		//Group 1 initialization;

		group1Width		= CameraManager.ScreenWidth / 2;
		// Every group is one button tall. Groups 2, 3 and 4 copy this height below.
		group1Height	= btnHeight;
		 
		// Lays the items out left to right. With profileXPos 0: the username starts at 0+40+5=45,
		// the inventory at 45+120+5=170, and group2Width is 170+41=211.
		usernameXPos    = profileXPos + profileWidth + iconBufferHorizontal;
		inventoryXPos	= usernameXPos + usernameWidth + iconBufferHorizontal;

		//Group 2
		group2Width		= inventoryXPos + inventoryWidth;
		group2Height	= group1Height;
		
		//Group 3 init
		signupXPos = loginXPos + loginWidth + iconBufferHorizontal;
		// With loginXPos 0, signup starts at 0+72+5=77, invite at 77+69+5=151, and group3Width is
		// 151+72=223.
		inviteXPos = signupXPos + signupWidth + iconBufferHorizontal;
		group3Width = inviteXPos + inviteWidth;
		group3Height = group1Height;
		// Centres the 31-high buttons in the 40-high group: 20-15.5=4.5.
		signupYPos = group3Height/2 - signupHeight/2;
		loginYPos = signupYPos;
		inviteYPos = signupYPos;
		
		//Group 4 init item x and y pos
		creditsImgXPos = pointsProgressBarXOrigin + pointsProgressBarWidth + 15;
		// The count starts 7 pixels inside the icon. Example: icon at 0+175+15=190, count at
		// 190+32-7=215, add-credits at 215+50+15=280, and group4Width 280+51=331.
		creditsCountXPos = creditsImgXPos + creditsImgWidth - 7;
		addCreditsXPos = creditsCountXPos + creditsCountWidth + 15;
		group4Width = addCreditsXPos + addCreditsWidth;
		group4Height = group1Height;
		// The icon sits at 20-16=4 and the button at 4.5. creditsCountYPos is not set here and
		// keeps its inspector value.
		creditsImgYPos = group4Height/2 - creditsImgHeight/2;
		addCreditsYPos = group4Height/2 - addCreditsHeight/2;
		
		// Loaded from Resources by name, replacing any icon assigned in the inspector.
		facebookIcon = (Texture2D)Resources.Load("facebook");
		// GUISkin.FindStyle returns null when the skin has no style of that name, so these names
		// must exist in GUISkinRef.
		addCreditsStyle   = GUISkinRef.FindStyle("addcredits");
        textUsernameSmallStyle = GUISkinRef.FindStyle("txt-username-small");
		textUsernameStyle = GUISkinRef.FindStyle("txt-username");
		inventoryStyle    = GUISkinRef.FindStyle("inventory");
		loginStyle        = GUISkinRef.FindStyle("login");
		signupStyle       = GUISkinRef.FindStyle("signup");
		inviteStyle       = GUISkinRef.FindStyle("invite");
		textCreditsStyle  = GUISkinRef.FindStyle( "txt-credits" );
		pointsStyle 		= GUISkinRef.FindStyle("txt-points");
		pointsWhiteStyle 	= GUISkinRef.FindStyle("txt-pointswhite");
		
		// The text is empty and the second argument is the tooltip. That lets a button be drawn by
		// its style alone while still carrying a tooltip.
		loginContent            = new GUIContent(string.Empty, "Login");
		signupContent           = new GUIContent(string.Empty, "Signup");
		inventoryContent        = new GUIContent(string.Empty, "User Info");
		myAccountContent        = new GUIContent(string.Empty, "My Profile");
		inviteContent           = new GUIContent(string.Empty, "Invite");
		addCreditsContent       = new GUIContent(string.Empty, "Add Credits");
		progressBarContent		= new GUIContent(string.Empty, "Free Credit Event Progress");
	}
	#endregion
	
	#region Public Functions
	
	// called when the low-res PO views are loaded, they're so small that the button portions become hard to click in some cases
    // bandaid is to reduce the button widths so there's no overlap when tapping pretty much anywhere
    public static void UpdateButtonSizeForLowerRes() {
        // Redoes only the horizontal layout of groups 3 and 4. Heights and vertical positions stay
        // as Start set them.
        singleton._UpdateButtonSizeForLowerRes();
    }
    private void _UpdateButtonSizeForLowerRes() {
        // With 52-wide buttons: signup starts at 57, invite at 114, and group3Width is 166.
        signupWidth = 52;
        loginWidth = 52;
        inviteWidth = 52;
		signupXPos = loginXPos + loginWidth + iconBufferHorizontal;
		inviteXPos = signupXPos + signupWidth + iconBufferHorizontal;
		group3Width = inviteXPos + inviteWidth;
		
		//Group 4 init item x and y pos
		creditsImgXPos = pointsProgressBarXOrigin + pointsProgressBarWidth + 3;
		creditsCountXPos = creditsImgXPos + creditsImgWidth - 7;
		addCreditsXPos = creditsCountXPos + creditsCountWidth - 5;
		group4Width = addCreditsXPos + addCreditsWidth;
    }
		
	public static void  DrawPersonalPanel ()
	{
		singleton._DrawPersonalPanel();
	}
	private void _DrawPersonalPanel()
	{
		// Sets the skin each time, since the drawing code's default styles come from GUI.skin.
		GUI.skin = GUISkinRef;
		// Saved so the alpha-tinted buttons can be drawn and the colour restored afterwards.
		Color original_color = GUI.color;
		//Group 1 initialization;
		
		group1Width		= CameraManager.ScreenWidth / 2;
		group1XOrigin	= CameraManager.ScreenLeft + group1HorizontalModifier;
		// Places the group's bottom edge at the bottom of the screen plus the vertical offset,
		// then shifts it by the modifier.
		group1YOrigin 	= CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group1VerticalModifier;
		
		GUI.BeginGroup ( new Rect (group1XOrigin, group1YOrigin, group1Width, group1Height) );
		GUI.DrawTexture (new Rect(bgImgXPos, bgImgYPos, group1Width, group1Height), bgImg);
		GUI.EndGroup ();
			
		//Group 2 begin
		group2XOrigin	= CameraManager.ScreenLeft + group2HorizontalModifier;
		group2YOrigin 	= CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group2VerticalModifier;
		
		GUI.BeginGroup ( new Rect (group2XOrigin, group2YOrigin, group2Width, group2Height) );
	
		// The alpha drops to 0.25 after a click until the panels load, dimming the profile area as
		// a busy cue.
		GUI.color = new Color( original_color.r, original_color.g, original_color.b, original_color.a * userSettingsButtonAlpha ); 
		
		GUI.DrawTexture(new Rect(profileXPos, profileYPos, profileWidth, profileHeight), currentProfileImg);
		
		// Overlays the icon on the bottom-right quarter of the picture. This only happens for data
		// that has loaded, with Facebook connected and a positive id.
		if (UserManager.Singleton.myUserDataInited && UserManager.MyUser.FacebookConnected && UserManager.MyUser.facebookuserid > 0) {
			GUI.DrawTexture(new Rect(profileXPos + (profileWidth /2), profileYPos + (profileHeight/2), profileWidth/2, profileHeight/2), facebookIcon);
		}
				
		// An invisible label whose only job is to carry the "My Profile" tooltip over the picture.
		GUI.Label(new Rect(profileXPos, profileYPos, profileWidth, profileHeight), myAccountContent, GUIStyle.none);
		if ( ! GUIMasterManager.IsTooltipSetup() ) {
			GUIMasterManager.SetupToolTip( profileXPos + 12, profileYPos - 15.0f, profileWidth, "My Profile" );
		}
		
		GUI.BeginGroup( new Rect(usernameXPos, usernameYPos, usernameWidth, usernameHeight) );
		if ( UserManager.MyUser.nickname != string.Empty && UserManager.MyUser.nickname != null ) {
            // Nicknames longer than 12 characters switch to the smaller text style so they fit the
            // 120-wide box.
            if ( UserManager.MyUser.nickname.Length > 12 ) {
                GUI.Label(new Rect(0, 0, usernameWidth, usernameHeight), UserManager.MyUser.nickname, textUsernameSmallStyle );
            } else {
                GUI.Label(new Rect(0, 0, usernameWidth, usernameHeight), UserManager.MyUser.nickname, textUsernameStyle );
            }
		}
		GUI.EndGroup ();
		
		// make the profile and username one tappable area
		// have to wait
		if (GUI.Button(new Rect(profileXPos, profileYPos, profileWidth + usernameWidth, profileHeight), GUIMasterManager.singleton.emptyContent, GUIStyle.none)) {
            // If the panels are still loading, a help panel is shown. The callback then opens the
            // settings and restores full alpha once loading finishes.
            if ( ! PanelManager.PanelsAreLoaded() ) {
                GUIFloatingPanel.SetupPanelLoadingHelpPanel();
            }
            userSettingsButtonAlpha = 0.25f;
			PanelManager.WhenPanelsAreLoaded( delegate() {
				GUIStateManager.OpenUserSettings();
                userSettingsButtonAlpha = 1f;
			});
		}
	
		// have to wait
        GUI.color = new Color( original_color.r, original_color.g, original_color.b, original_color.a * inventoryButtonAlpha ); 
        // Follows the same wait-then-open pattern as the profile button, with its own alpha.
        if (GUI.Button(new Rect(inventoryXPos, inventoryYPos, inventoryWidth, inventoryHeight), inventoryContent, inventoryStyle) ) {
            if ( ! PanelManager.PanelsAreLoaded() ) {
                GUIFloatingPanel.SetupPanelLoadingHelpPanel();
            }
            inventoryButtonAlpha = 0.25f;
			PanelManager.WhenPanelsAreLoaded( delegate() {
				GUIStateManager.OpenInventory();
                inventoryButtonAlpha = 1f;
			});
		}
        // Restores the colour so that later groups are not drawn faded.
        GUI.color = original_color;
		
		if ( ! GUIMasterManager.IsTooltipSetup() ) {
			GUIMasterManager.SetupToolTip( inventoryXPos, inventoryYPos - 15.0f, inventoryWidth, "User Info" );
		}
		GUI.EndGroup ();
		// Drawn outside the group in screen coordinates, with 100 extra width, so the tooltip is
		// not clipped by the group bounds.
		GUIMasterManager.DrawTooltipAfterGroup( group2XOrigin, group2YOrigin, group2Width + 100, group2Height );
		
		
		//Group 3 begin
		group3XOrigin	= group2XOrigin + group2Width + (group3HorizontalModifier * GUIGraffitiManager.GetXScale());
		group3YOrigin	= CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group3VerticalModifier;
		
		GUI.BeginGroup ( new Rect (group3XOrigin, group3YOrigin, group3Width, group3Height) );
		
		// inviteXPos changes every frame. Guests get login and signup with invite after them, and
		// everyone else gets invite alone at 0. Both branches must therefore assign it.
		if (UserManager.MyUser.isGuest) {
		
			if ( GUI.Button(new Rect(loginXPos, loginYPos, loginWidth, loginHeight), loginContent, loginStyle) ) {
				GUIStateManager.OpenLogin();
			}
			
			if ( GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight), signupContent, signupStyle) ) {
				GUIStateManager.OpenSignUp();
			}
			
			inviteXPos = signupXPos + signupWidth + iconBufferHorizontal;
		}
		
		else{
			inviteXPos = 0;
		}
		
		if ( GUI.Button(new Rect(inviteXPos, inviteYPos, inviteWidth, inviteHeight), inviteContent, inviteStyle) ) {
			GUIStateManager.OpenInvite();
		}
	
		GUI.EndGroup ();
		
		
		// Group 4 init these too
		group4XOrigin	= CameraManager.ScreenWidth/2 - group4Width - 5;
		group4YOrigin	= CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group4VerticalModifier;
		
		GUI.BeginGroup ( new Rect (group4XOrigin, group4YOrigin, group4Width, group4Height) );
		
		if (!UserManager.MyUser.isGuest) {
			GUI.DrawTexture ( new Rect (pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), pointsProgressBarBackground );
			if ( GUI.Button(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), progressBarContent, GUIStyle.none) ) {
				GUIStateManager.OpenCreditsHelpPanel();
			}
			
			if ( ! GUIMasterManager.IsTooltipSetup() ) {
				GUIMasterManager.SetupToolTip( pointsProgressBarXOrigin, pointsProgressBarYOrigin - 18.0f, pointsProgressBarWidth, "Free Credit Event Progress" );
			}
	
			// Example: prev 100, next 250 and points 175 give a range of 150 and 75/150=0.5, so
			// the bar is 87.5 wide.
			float range = (float)( localNextLevelPoints - localPrevLevelPoints );
			float points_remaining = (float)( localPoints - localPrevLevelPoints );
			float percentage = points_remaining / range;
			
			float actualProgressBarWidth = percentage * pointsProgressBarWidth;
			// A negative next threshold means no higher level exists, so the bar is drawn full.
			if ( localNextLevelPoints < 0 ) {
				actualProgressBarWidth = pointsProgressBarWidth;
			}
			
			// The fill texture is drawn at full width, but this group clips it to the progress
			// width, so the fill is cut off rather than squashed.
			GUI.BeginGroup( new Rect ( pointsProgressBarXOrigin, pointsProgressBarYOrigin, actualProgressBarWidth, pointsProgressBarHeight ) );
			GUI.DrawTexture ( new Rect (0, 0, pointsProgressBarWidth, pointsProgressBarHeight), pointsProgressBar );
			// Drawn inside the clip with the points style, then drawn again unclipped below.
			GUI.Label(new Rect(0, 0, pointsProgressBarWidth, pointsProgressBarHeight), "" + localPoints.ToString(), pointsStyle );
            GUI.EndGroup();
            
			// The border goes on top of the fill, and the two unclipped labels follow.
			GUI.DrawTexture ( new Rect (pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), pointsProgressBarBorder );
			GUI.Label(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), "" + localPoints.ToString(), pointsStyle );
			// The white copy, offset by one pixel and drawn last, lies over the coloured one.
			GUI.Label(new Rect(pointsProgressBarXOrigin + 1, pointsProgressBarYOrigin + 1, pointsProgressBarWidth, pointsProgressBarHeight), "" + localPoints.ToString(), pointsWhiteStyle );
			
		}
		
		// The credits icon and count are drawn for guests as well; only the points bar depends on
		// a registered user.
		GUI.Label(new Rect(creditsImgXPos, creditsImgYPos, creditsImgWidth, creditsImgHeight), creditsImg);
		GUI.Label(new Rect(creditsCountXPos, creditsCountYPos, creditsCountWidth, creditsCountHeight), ""+UserManager.MyUser.credits, textCreditsStyle );
		
        GUI.color = new Color( original_color.r, original_color.g, original_color.b, original_color.a * creditsButtonAlpha ); 
		// Follows the same wait pattern as the profile button. The metrics report and the panel
		// opening happen only once the panels have loaded.
		if ( GUI.Button(new Rect(addCreditsXPos,addCreditsYPos,addCreditsWidth,addCreditsHeight), addCreditsContent, addCreditsStyle) ) {
            if ( ! PanelManager.PanelsAreLoaded() ) {
                GUIFloatingPanel.SetupPanelLoadingHelpPanel();
            }
            creditsButtonAlpha = 0.25f;
			PanelManager.WhenPanelsAreLoaded( delegate() {
				Metrics.Report( new string[] { "CreditFlow", "OpenPage", "Unity-PersonalPanel" } );
				GUIStateManager.OpenCreditsPanel();
                creditsButtonAlpha = 1f;
			});
		}
		// Set after the button so it only applies when no earlier control in this draw has set a
		// tooltip.
		if ( ! GUIMasterManager.IsTooltipSetup() ) {
			GUIMasterManager.SetupToolTip( addCreditsXPos, addCreditsYPos - 18.0f, addCreditsWidth, "Add Credits" );
		}
		GUI.color = original_color;
		
		GUI.EndGroup();
		// Drawn in screen coordinates with 50 extra width, after the group has closed.
		GUIMasterManager.DrawTooltipAfterGroup( group4XOrigin, group4YOrigin, group4Width + 50.0f, group4Height );
	}
	
	public static void UpdateProfileImage( Texture2D texture ) {
		// A null texture falls back to the default picture rather than drawing nothing.
		if ( texture == null ) {
			singleton.currentProfileImg = singleton.defaultProfileImg;
		} else {
			DebugDisplay.AddDebugText( "UPDATED PROFILE IMAGE" );
			singleton.currentProfileImg = texture;	
			
		}
	}

	/// <summary>
	/// Returns whichever texture is showing, the default one included.
	/// </summary>
	public static Texture2D GetProfileImage(){
 		return singleton.currentProfileImg;
	}
    #endregion //public functions
}

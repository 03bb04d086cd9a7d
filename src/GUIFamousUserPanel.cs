/*
 * Shows a tutorial panel that lists users fetched from the server, each with an avatar, a flag and
 * a follow toggle. Start hooks LoadUserData to the tutorial load events. The server list is stored
 * in famousUserArray as hashtables, and StartLoadingNextUserData then starts one avatar download
 * every 0.6 seconds. The coroutines write textures into the same hashtables that
 * DrawFamousUserPanel reads every frame. Starting the panel registers a click area, fades in and
 * hooks Render. Stopping fades out and, two seconds later, removes every hook.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIFamousUserPanel : GUIManagerBase {
	
	//------------------------------------------------
	// PUBLIC DELEGATES
	//------------------------------------------------
	
	public FamousUserPanelDestroyedDelegate FamousUserPanelDestroyed;
	public FamousUserPanelStartedDelegate FamousUserPanelStarted;
	
	//------------------------------------------------
    // STATIC REFERENCES
    //------------------------------------------------
	
	private static GUIFamousUserPanel singleton;
	
	//------------------------------------------------
    // PUBLIC OBJECT REFERENCES
    //------------------------------------------------
	
	public GUISkin GUISkinRef;

	//------------------------------------------------
    // PUBLIC VARIABLES
    //------------------------------------------------
	
	public float defaultVertBuffer = 20.0f;
	public float defaultHorizontalBuffer = 50.0f;
	
	
	
	/// <summary>
	/// The background size is set externally, and its position is computed when drawing starts.
	/// </summary>
	public float bgWidth;
	public float bgHeight;
	public float bgXPos;
	public float bgYPos;
	
	
	/// <summary>
	/// DrawFamousUserPanel overwrites most position and width fields each frame. Set externally are
	/// the heights, the avatar, flag, follow, following, next and skip sizes, controlGroupHeight
	/// and numCols.
	/// </summary>
	public float titleYPos;
	public float titleWidth;
	public float titleHeight;
	public string titleTxt;
	
	public float userGroupXPos;
	public float userGroupYPos;
	public float userGroupWidth;
	public float userGroupHeight;
	public float userGroupVertBuffer;
	/// <summary>
	/// Must be positive; it divides the usable width and decides when a row of users wraps.
	/// </summary>
	public int numCols;
	
	
	public float avatarXPos;
	public float avatarYPos;
	public float avatarWidth;
	public float avatarHeight;
	
	public float flagXPos;
	public float flagYPos;
	public float flagWidth;
	public float flagHeight;
	
	
	public float nicknameXPos;
	public float nicknameYPos;
	public float nicknameWidth;
	public float nicknameHeight;
	
	public float followXPos;
	public float followYPos;
	public float followWidth;
	public float followHeight;
	
	public float followingWidth;
	public float followingHeight;
	
	public float controlGroupXPos;
	public float controlGroupYPos;
	public float controlGroupWidth;
	public float controlGroupHeight;
	
	
	public float nextWidth;
	public float nextHeight;
	public float nextXPos;
	public float nextYPos;
	/// <summary>
	/// Only the follow branch sets this, and unfollowing does not clear it, so Next stays active
	/// after the first follow.
	/// </summary>
	public bool isFollowingFamousUser;
	
	public float skipWidth;
	public float skipHeight;
	public float skipXPos;
	public float skipYPos;
	
	//------------------------------------------------
    // PRIVATE VARIABLES
    //------------------------------------------------
	
	private Rect panelRect;
	/// <summary>
	/// Set on stop so that button clicks during the fade-out are ignored; cleared only when drawing
	/// starts again.
	/// </summary>
	private bool isClosing;
	
	/// <summary>
	/// Null until the celebrities request succeeds; each entry then holds avatarImg, follow and
	/// flagImg keys.
	/// </summary>
	private ArrayList famousUserArray;
	/// <summary>
	/// Index of the next user whose avatar download should start; it is never reset.
	/// </summary>
	public int userLoadingIndex;
	
	
	//------------------------------------------------
    // PRIVATE OBJECT REFERENCES
    //------------------------------------------------
	
	private GUIStyle bgStyle;
	private GUIStyle titleStyle;
	
	private GUIStyle nicknameStyle;
	private GUIStyle followStyle;
	private GUIStyle followingStyle;
	
	private GUIStyle nextStyle;
	private GUIStyle nextInactiveStyle;
	private GUIStyle skipStyle;
	
	//-----------------------------------------------------------------------------------------
	// STATIC PROPERTIES
	//-----------------------------------------------------------------------------------------	
	
	public static GUIFamousUserPanel Singleton {
		get{ return singleton; }
	}
	
	//------------------------------------------------
	// MONOBEHAVIOUR METHODS
	//------------------------------------------------
	
	void Awake() {
		singleton = this;
	}
	
	void Start () {
		// These styles come from GUIGraffitiManager's tutorial skin, so that singleton must exist
		// before Start runs.
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		
		nextStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next");
		nextInactiveStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next-inactive");
		skipStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("skip");
		
		nicknameStyle = GUISkinRef.FindStyle("txt-nickname");
		followStyle = GUISkinRef.FindStyle("follow");
		followingStyle = GUISkinRef.FindStyle("following");
		
		// Either tutorial load event can trigger the fetch; the guard in LoadUserData skips it
		// only once data has arrived.
		MOElneDexIntro.TutorialLoginLoad += LoadUserData;
		MOTutorial.TutorialLoad += LoadUserData;
		MOTutorial.TutorialStart += StartDrawingFamousUserPanel;
		
		// Keeps the panel invisible until a fade-in is started.
		famousUserPanelFader.alpha = 0;
		
	}
	
	
	public void LoadUserData() {
		// A request still in flight leaves the array null, so two quick triggers can both send
		// requests.
		if(famousUserArray != null && famousUserArray.Count > 0) { return; }
		PelranoLog.Ben("GUIFamousUserPanel - LOAD USER DATA");
		
		HTTP.Request celebritiesRequest = new HTTP.Request( "get", NetworkManager.GetAPIURL("celebrities"));
		celebritiesRequest.Send((HTTP.Request request) => {	
			// On a network error the array stays null and no avatars are loaded.
			if(NetworkManager.Singleton.NetworkError(request)){ return; }
			
			famousUserArray = request.response.Array;
			
			if(famousUserArray == null) { Debug.LogWarning("Could not parse famous user reward data!"); return; }
			
			// Missing keys get defaults so the draw loop can cast follow to bool and test the
			// images.
			foreach(Hashtable user in famousUserArray) {
				if(user["avatarImg"] == null) {
					user.Add("avatarImg", null);
				}
				if(user["follow"] == null) {
					user.Add("follow", false);
				}
				if(user["flagImg"] == null) {
					user.Add("flagImg", null);
				}
				// Loads a bundled flag named by the lowercased country code. "us" and "um" are
				// skipped, and an unknown code yields null, so the default flag is drawn.
				if(user["flagImg"] == null) {
					if(!user.ContainsKey("countrycode")) {
						user.Add("countrycode", null);
					}
					string countryCode = (string)user["countrycode"];
					
					if(countryCode != null && countryCode.Length > 0) {
						if(countryCode.ToLower() != "us" && countryCode.ToLower() != "um") {
							user["flagImg"] = Resources.Load("flags/"+countryCode.ToLower(), typeof(Texture2D)) as Texture2D;
						}
					}
				}
			}
			StartLoadingNextUserData();
		});
	}
	
	/// <summary>
	/// Chains itself through a 0.6 s timeout. With 5 users, downloads start at 0, 0.6, 1.2, 1.8 and
	/// 2.4 s, and the call at 3.0 s finds the index equal to the count and stops. It runs only
	/// after famousUserArray has been set.
	/// </summary>
	public void StartLoadingNextUserData() {
		PelranoLog.Ben("Famous User Panel - StartLoadingNextUserData");	
		if(userLoadingIndex < famousUserArray.Count) {					
			StartCoroutine(LoadUserAvatar((Hashtable)famousUserArray[userLoadingIndex]));
			userLoadingIndex++;
			PelranoLog.Ben("LOAD StartLoadingNextUserData - LOADED MESSAGE INDEX AT = " +userLoadingIndex);
			
			TimingManager.setTimeout(0.6f, () => {					
				StartLoadingNextUserData();
			});
		}
	}
	
	
	IEnumerator LoadUserAvatar(Hashtable user_data) {
		PelranoLog.Ben("LoadAvatarForClaimedReward - nickname =" + (string)user_data["nickname"]);
		string avatar_url = (string)user_data["avatar"];
		// URLs starting with "http" in any case are used as given; others are appended to
		// imageAssetsURL, so "a.png" becomes imageAssetsURL + "a.png".
		string fullImageFilePath = avatar_url.IndexOf("http",StringComparison.OrdinalIgnoreCase) == 0 ? avatar_url :  NetworkManager.Singleton.api.imageAssetsURL + avatar_url;
		PelranoLog.Ben("LoadAvatarForClaimedReward - avatar image path ="+fullImageFilePath);
		
		WWW imageBundleRequest = new WWW(fullImageFilePath);
		// Suspends until the download completes.
		yield return imageBundleRequest;
		
		if(NetworkManager.Singleton.NetworkError(imageBundleRequest.error,fullImageFilePath)){
			PelranoLog.Ben("GUIFamousUserPanel - LoadUserAvatar Avatar img load - NETWORK ERROR");
			yield break;
		}
		
		
		
		Texture2D avatar = imageBundleRequest.texture;
		
		// Stores the texture in the first entry with a matching userid; the draw loop shows it on
		// the next frame.
		foreach ( Hashtable user_ref in famousUserArray) {
			if((int)user_ref["userid"] == (int)user_data["userid"]){
				
				PelranoLog.Ben("FOUND CORRECT INVITE TO UPDATE REWARD INFO! = " + (int)user_data["userid"]);
				user_ref["avatarImg"] = avatar;
				break;
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Static so it can be added to and removed from the static tutorial event as the same handler.
	/// </summary>
	public static void StartDrawingFamousUserPanel() { singleton._StartDrawingFamousUserPanel(); }
	public void _StartDrawingFamousUserPanel() {
		
		PelranoLog.Ben("StartDrawingFamousUserPanel - START");
		Metrics.Report("Tutorial","FamousUserPanel","Shown");
		
		// Centers the panel. On a 1024x768 screen with a 600x400 panel and no vertical offset, it
		// is placed at (212, 184).
		bgXPos = CameraManager.ScreenWidth / 2.0f - (bgWidth / 2.0f);
		bgYPos = (CameraManager.ScreenHeight / 2.0f) - (bgHeight / 2.0f) + CameraManager.ScreenVOffset;
		
		panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
		
		// The same panelRect is removed on stop, so it must not change while the panel is shown.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		if(FamousUserPanelStarted != null) {
			FamousUserPanelStarted();
		}
		
		isClosing = false;
		famousUserPanelFader.alpha = 0;
		// The panel fades in over one second.
		famousUserPanelFader.fadeInTime = 1;
		
		// Each call adds another Render handler, so starting twice draws the panel twice per
		// frame.
		GUIMasterManager.Render += DrawFamousUserPanel;
	}
	
	public static void StopDrawingFamousUserPanel() { singleton._StopDrawingFamousUserPanel(); }
	public void _StopDrawingFamousUserPanel() {	
		PelranoLog.Ben("FamousUserPanel - STOP");
		isClosing = true;
		famousUserPanelFader.alpha = 1;
		famousUserPanelFader.fadeOutTime = 1;
		
		// The two-second delay lets the one-second fade-out finish before Render is unhooked.
		// Unsubscribing from the tutorial events stops later reloads or restarts.
		TimingManager.setTimeout(2, () => {				
			MOElneDexIntro.TutorialLoginLoad -= LoadUserData;
			MOTutorial.TutorialLoad -= LoadUserData;
			MOTutorial.TutorialStart -= StartDrawingFamousUserPanel;			
			
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			
			GUIMasterManager.Render -= DrawFamousUserPanel;
			
			if(FamousUserPanelDestroyed != null) {
				FamousUserPanelDestroyed();
			}
			
		});
	}
	
	
		
	private void DrawFamousUserPanel() {

		titleWidth = bgWidth;
		titleYPos = defaultVertBuffer;
		userGroupYPos = titleYPos + titleHeight + defaultVertBuffer;
				
		// With bgWidth 600, a buffer of 50 and 2 columns, each cell is 275 wide, and cells sit at
		// x 50 and 325.
		userGroupWidth = (bgWidth - (defaultHorizontalBuffer)) / numCols;
		userGroupHeight = avatarHeight;
		userGroupXPos = defaultHorizontalBuffer;
		
		avatarXPos = 0;
		avatarYPos = 0;
		
		flagXPos = avatarXPos + avatarWidth - flagWidth;
		// Places the flag over the avatar's bottom-right corner, 4 pixels lower.
		flagYPos = avatarYPos + avatarHeight - flagHeight + 4;
		
		followXPos = avatarXPos + avatarWidth + 10;
		followYPos = 10;
		
		nicknameXPos = avatarXPos + avatarWidth + 15;
		nicknameYPos = 0;
		nicknameHeight = avatarHeight;
		nicknameWidth = userGroupWidth - avatarXPos - avatarWidth;
		
		controlGroupYPos = bgHeight - controlGroupHeight;
		controlGroupXPos = 0;
		
		controlGroupWidth = bgWidth;
		
		skipXPos = 15;
		skipYPos = controlGroupHeight - skipHeight - 15;
		
		nextXPos = controlGroupWidth - nextWidth - 15;
		nextYPos = controlGroupHeight - nextHeight - 15;
		
		GUI.skin = GUISkinRef;
		
		// The fader's alpha tints everything drawn after this, so the whole panel fades together.
		GUI.color = new Color(1f, 1f, 1f, famousUserPanelFader.alpha);
		
		// Everything until the matching EndGroup is positioned relative to panelRect.
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);
		
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		
		int colIndex = 0;
		if(famousUserArray != null && famousUserArray.Count > 0) {
			foreach(Hashtable user in famousUserArray) {
				GUI.BeginGroup(new Rect(userGroupXPos, userGroupYPos, userGroupWidth, userGroupHeight));
					// The default avatar is shown until the download coroutine fills avatarImg.
					GUI.DrawTexture(new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight), (Texture2D)user["avatarImg"] != null ? (Texture2D)user["avatarImg"] : GUIMasterManager.singleton.defaultAvatar);
					GUI.DrawTexture(new Rect(flagXPos, flagYPos, flagWidth, flagHeight), (Texture2D)user["flagImg"] != null ? (Texture2D)user["flagImg"] : GUIMasterManager.singleton.defaultFlagImage);
					
					
					// The local flag flips at once, and the request is sent without a callback, so
					// the toggle does not wait for the server.
					if( !((bool)user["follow"]) ) {
					if(GUI.Button(new Rect(followXPos, followYPos, followWidth, followHeight), string.Empty, followStyle)) {
						Metrics.Report("Tutorial","FamousUserPanel","FollowedFamousUser");
						user["follow"] = true;	
						isFollowingFamousUser = true;
						
						HTTP.Request request = new HTTP.Request( "post",NetworkManager.Singleton.api.baseURL + "/api/1.0/User/" + UserManager.MyUser.userID + "/Connection/" + (int)user["userid"]);
						request.Send();
					}
					}
					else {
					if(GUI.Button(new Rect(followXPos, followYPos, followingWidth, followingHeight), string.Empty, followingStyle)) {
						Metrics.Report("Tutorial","FamousUserPanel","UnfollowedFamousUser");
						user["follow"] = false;	
						
						HTTP.Request request = new HTTP.Request( "delete",NetworkManager.Singleton.api.baseURL + "/api/1.0/User/" + UserManager.MyUser.userID + "/Connection/" + (int)user["userid"]);
						
						request.Send();
					}
					}
					
					// Falls back to "User" when the entry has no nickname.
					GUI.Label(new Rect(nicknameXPos, nicknameYPos, nicknameWidth, nicknameHeight), ((string)user["nickname"]) != null ? (string)user["nickname"] : "User", nicknameStyle);
					
				GUI.EndGroup();
				
				
				colIndex++;
				
				// With 2 columns, the second user resets colIndex to 0, moves x back to the buffer
				// and moves down by avatarHeight plus 20.
				if(colIndex >= numCols) {
					colIndex = 0;
					userGroupXPos = defaultHorizontalBuffer;
					userGroupYPos = userGroupYPos + userGroupHeight + defaultVertBuffer;
				}
				else {
					userGroupXPos = userGroupXPos + userGroupWidth;
				}
				
			}
			
		}
		
		
		
		
		
		
		
		
		// The control strip sits at the bottom of the panel, with Skip inset 15 pixels at the left
		// and Next inset 15 pixels at the right.
		GUI.BeginGroup(new Rect(controlGroupXPos, controlGroupYPos, controlGroupWidth, controlGroupHeight));
			// Skip and Next clicks during the 2-second fade-out are ignored, so the panel stops once.
			if(GUI.Button(new Rect(skipXPos, skipYPos, skipWidth, skipHeight), string.Empty, skipStyle) && !isClosing) {
				PelranoLog.Ben("GUIFAMOUSUSER - SKIP THIS PANEL!");
				StopDrawingFamousUserPanel();
				Metrics.Report("Tutorial","FamousUserPanel","Skipped");
			}
			
			// Next becomes clickable only after a follow; until then an inactive label is shown in
			// its place.
			if(isFollowingFamousUser) {
				if(GUI.Button(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextStyle) && !isClosing) {
					PelranoLog.Ben("GUIFAMOUSUSER - FOLLOWING USERS!!! NEXT PANEL PLEASE!!");
					StopDrawingFamousUserPanel();
					Metrics.Report("Tutorial","FamousUserPanel","Next");
				}
			}
			else {
				GUI.Label(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextInactiveStyle);
			}
		
		GUI.EndGroup();
		
		// Closes the outer panel group; every BeginGroup above needs its matching EndGroup.
		GUI.EndGroup();
		
	}
	
	
	
}

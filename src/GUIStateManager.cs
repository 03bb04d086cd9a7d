/// <summary>
/// Keeps the on-screen UI state in static flags and sends each panel open, close and travel request
/// through methods that update those flags and call the drawing managers. OpenWebview closes the
/// info panel, the login/signup view and usually the floating panel before setting a webview flag,
/// while OpenFloatingPanel closes the webviews, so the two overlay kinds normally replace each
/// other. An error or update message blocks both of these open paths until it is closed.
/// DisableCastForPanels and IsAnyNonUpdatePanelOpen read the flags so other code can test whether
/// an overlay covers the scene. Active message ids are kept in a shared list, and isMessageVisible
/// drops only once that list is empty.
/// </summary>
public class GUIStateManager {
	private static bool _isTutorialActive = false;
	/// <summary>
	/// Ids of messages currently shown. Add does not check for duplicates, so an id activated twice
	/// needs two MessageRemoved calls before isMessageVisible clears.
	/// </summary>
	public static System.Collections.Generic.List<int> messageActiveArray = new System.Collections.Generic.List<int>();
	
	public static TravelToCinematicDelegate TravelToCinematic;
	public static InfoPanelClosedDelegate InfoPanelClosed;

	// Whether any overlays are visible on the screen
	public static bool isLargeWebviewVisible;
	public static bool isSmallWebviewVisible;
	public static bool isFloatingPanelVisible;
	public static bool isMessageVisible;
	public static bool isSmallMessageVisible;
	/// <summary>
	/// Set by HideMessage when a webview or floating panel opens, and cleared by MakeMessageVisible
	/// when one closes. This is separate from isMessageVisible, which tracks whether any message
	/// exists at all.
	/// </summary>
	public static bool hideMessage;
	public static bool isUpdateMessageVisible;
	public static bool isErrorMessageVisible;

    // Individual interface components
	public static bool isInfoPanelVisible;
    public static bool isLoginPanelVisible;
    public static bool isSignupPanelVisible;
	public static bool isPhotoPanelVisible;
    /// <summary>
    /// Read only by OpenWebview here. Together with the photo panel flag, it decides whether a
    /// small webview may open over the floating panel.
    /// </summary>
    public static bool holdPhotoPanelOpenForLogin;

	public static bool isTravelingAfterSpherePurchase;
	public static bool isOwnershipMomentForAGift;

    // Hard-coded logic for traveling to user sphere
    public static bool isVisitingUserGallery;
    /// <summary>
    /// Set by TravelToUserSphere. TravelToSphere clears it, together with isVisitingUserGallery,
    /// when leaving a gallery.
    /// </summary>
    public static bool startVisitingUserGallery;

	// controls the ability to hide/show full interface or fish
	public static bool forceHideFishUIElements;

	// controls the ability to travel to a coming soon sphere
	public static bool isTravelingToComingSoonSphere;
	public static bool isInComingSoonSphere;
	// force cinematic override
	public static bool forceCinematic;
    public static bool facebookConnectToEmailAttempt;
    /// <summary>
    /// Cleared by CloseWebkitView whenever an open info panel is closed.
    /// </summary>
    public static bool socialVariantTagCreditsIncoming;


    // STATUSES
    public static bool isTutorialActive
    {
        get { return _isTutorialActive;  }
        set { _isTutorialActive = value; }
    }

    // OPEN COMPONENT FUNCTIONS
    public static void OpenWebview(bool is_large)
    {
        // With an error or update message up, the method returns without changing any flag or
        // playing a sound.
        if (isErrorMessageVisible == false && isUpdateMessageVisible == false)
        {
            // Only one of the two webview sizes is flagged at a time.
            if (is_large)
            {
                isSmallWebviewVisible = false;
                isLargeWebviewVisible = true;
            }
            else
            {
                isSmallWebviewVisible = true;
                isLargeWebviewVisible = false;
            }
            if (isInfoPanelVisible)
            {
                InfoPanelMessageManager.Singleton.RemoveMessages();
                isInfoPanelVisible = false;
            }
            if (isLoginPanelVisible || isSignupPanelVisible)
            {
                CloseLoginSignupView();
            }

            // a login started from the photo panel keeps that panel open
            if (holdPhotoPanelOpenForLogin == false || isPhotoPanelVisible == false || isLargeWebviewVisible == true)
            {
                CloseFloatingPanel();
            }

            // Messages stay hidden behind the webview until a close path calls MakeMessageVisible.
            HideMessage();
            AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
        }
    }


    // MEMBER PANELS
    // store
    public static void OpenStore()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenStore();
    }

	public static void OpenInventory()
	{
		OpenWebview(true);
		GUIGraffitiManager.OpenIntentory();
		AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
	}

    public static void OpenAndFocusLargeWebview(string js, string panel) {
        OpenWebview(true);
        AudioManager.PlayInGameAudio(SoundFXID.PanelClick);

        // The script runs in the panel before the panel is shown.
        JSBridge.ExecuteJavascriptInPanel(panel, js);

        PanelManager.ShowPanel( panel );
    }

    // tag, deposit, hide & seek, withdraw
    public static void OpenTagging()
    {
        OpenWebview( true );
        GUIGraffitiManager.OpenTagging();
        AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
    }

    // faq
    public static void OpenFAQ()
    {
        OpenWebview(true);
        PanelManager.ShowPanel("FAQ");
    }

    // credits page
    public static void OpenCreditsPanel()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenCreditsPanel();
    }

    // connection / install login
    public static void OpenConnectionPanel()
    {
        OpenWebview(true);
        GUIGraffitiManager.OpenConnectionPanel();
    }

    // door hanger
    public static void OpenStoreToSphereItem(int id = 0)
    {
        OpenWebview(true);
        // Only a positive id is passed through. For example, id 12 runs "theStore.ShowSpheres( 12
        // );", while 0 or a negative id runs the call with no argument.
        if (id > 0)
        {
            JSBridge.ExecuteJavascriptInPanel("Store", "theStore.ShowSpheres( " + id + " );");
        }
        else
        {
            JSBridge.ExecuteJavascriptInPanel("Store", "theStore.ShowSpheres( );");
        }

        PanelManager.ShowPanel("Store");
    }

    // advertising door hanger
    public static void OpenStoreToUpgrade()
    {
        OpenWebview(true);
        JSBridge.ExecuteJavascriptInPanel("Store", "theStore.ShowUpgradeOptions( );");
        PanelManager.ShowPanel("Store");
    }

    // donation popup
    public static void OpenStoreToDonate()
    {
        OpenWebview(true);
        JSBridge.ExecuteJavascriptInPanel("Store", "theStore.ShowDonate();");
        PanelManager.ShowPanel("Store");
    }


    // small webviews

    public static void OpenLogin()
    {
        // Does not go through OpenWebview, so it is not blocked by error or update messages and
        // closes no other panel. It only sets the flag that OpenWebview and CloseWebkitView check
        // later.
        isLoginPanelVisible = true;
        AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
        GUILoginSignupPanel.StartDrawingLoginPanel(false);
    }

    public static void OpenSignUp()
    {
        isSignupPanelVisible = true;
        AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
        GUILoginSignupPanel.StartDrawingSignupPanel(false);
    }

    public static void OpenInfo()
    {
        // When the panels are still loading, a loading help panel is set up in the meantime. The
        // deferred action then opens the small webview and shows the fish info panel.
        if (!PanelManager.PanelsAreLoaded())
            GUIFloatingPanel.SetupPanelLoadingHelpPanel();

        PanelManager.WhenPanelsAreLoaded(() => {
            // OpenWebview runs before isInfoPanelVisible is set, so its info-panel cleanup only
            // affects an info panel that was already open.
            OpenWebview(false);
            isInfoPanelVisible = true;
            PanelManager.ShowPanel("FishInfo");
        });
    }

    public static void OpenUserSettings()
    {
        OpenWebview(true);
        JSBridge.ClickUserAvatar(UserManager.MyUser.userID);
        PanelManager.ShowPanel("Inventory");
    }

    // open someone else's profile from a comment
    public static void OpenUserProfile(int user_id)
    {
        OpenWebview( true );
        JSBridge.ClickUserAvatar( user_id );
        PanelManager.ShowPanel( "Inventory" );
    }

    public static void UpdateInfo(int new_var_id, int owned_userid, int variant_owned_id, bool first_time_click)
    {
        // Passes variant_owned_id second and owned_userid third, which differs from this method's
        // own parameter order.
        JSBridge.RaiseClickedVariant(new_var_id, variant_owned_id, owned_userid, first_time_click);
    }


    // FLOATING PANELS

    public static void OpenFloatingPanel()
    {
        if (isErrorMessageVisible == false && isUpdateMessageVisible == false)
        {
            isFloatingPanelVisible = true;
            // CloseWebkitView ends with MakeMessageVisible. The HideMessage call that follows
            // hides messages again, so hideMessage ends up true.
            CloseWebkitView();
            HideMessage();
            AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
        }
    }

    public static void OpenAboutPanel()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupAboutPanel();
    }

    public static void OpenCreditsHelpPanel()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupCreditsHelpPanel();
    }

    public static void ShowPhotoPanel()
    {
		// Undoes what TakePhoto did, revealing the UI and clearing forceHideFishUIElements, before
		// the photo panel is set up.
		GUIMasterManager.RevealEntireUI();
        OpenFloatingPanel();
        GUIFloatingPanel.SetupPhotoPanel();
        forceHideFishUIElements = false;
		isPhotoPanelVisible = true;
    }

    public static void OpenAppSettings()
    {
        OpenFloatingPanel();
        GUIFloatingPanel.SetupSettingsPanel();
    }

    // Invite a Friend Menu
    public static void OpenInvite()
    {
        Metrics.Report(new string[] { "Invite", "InviteMainPanelOpen" });

        OpenFloatingPanel();
        GUIFloatingPanel.SetupInvitePanel();
    }



    public static void OpenErrorMessage()
    {
        // Not gated by any flag. Every floating panel and webview is closed before the error flag
        // is set.
        CloseFloatingPanel();
        CloseWebkitView();
        isErrorMessageVisible = true;
    }

    public static void OpenUpdateMessage()
    {
        // Sets only the flag. Open panels stay open, but new webviews and floating panels are
        // blocked until CloseUpdateMessage.
        isUpdateMessageVisible = true;
    }

    // CLOSE COMPONENT FUNCTIONS
    // floating panel
    public static void CloseFloatingPanelWithAudio()
    {
        CloseFloatingPanel();
        AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
    }

    public static void CloseFloatingPanel()
    {
        GUIFloatingPanel.CloseFloatingPanel();
        isFloatingPanelVisible = false;
		// The photo panel flag is cleared here because the photo panel is drawn as a floating
		// panel.
		isPhotoPanelVisible = false;
        MakeMessageVisible();
    }

    // login signup panel
    public static void CloseWebkitViewWithAudio()
    {
        CloseWebkitView();
        AudioManager.PlayInGameAudio( SoundFXID.PanelClick );
    }

    public static void CloseWebkitView()
    {
        // Messages are removed before the flags reset, since the check depends on the flag still
        // being set. A tag credit still to come has no info panel left to show in.
        if (isInfoPanelVisible)
        {
            InfoPanelMessageManager.Singleton.RemoveMessages();
            socialVariantTagCreditsIncoming = false;
        }

        if (isLoginPanelVisible || isSignupPanelVisible)
        {
            GUILoginSignupPanel.StopDrawingLoginSignupPanel();
        }

        // Hides every webview panel, whichever one was shown.
        PanelManager.HidePanels();
        isLargeWebviewVisible = false;
        isSmallWebviewVisible = false;
        isInfoPanelVisible = false;
        isLoginPanelVisible = false;
        isSignupPanelVisible = false;
        MakeMessageVisible();
    }

    public static void CloseLoginSignupView()
    {
        // Clears only the login and signup state. Unlike CloseWebkitView, it leaves the other
        // webview panels and the message state untouched.
        isLoginPanelVisible = false;
        isSignupPanelVisible = false;
        GUILoginSignupPanel.StopDrawingLoginSignupPanel();
    }


    public static void CloseErrorMessage()
    {
        isErrorMessageVisible = false;
    }

    public static void CloseUpdateMessage()
    {
        isUpdateMessageVisible = false;
    }

    public static void CloseInfoPanel()
    {
        // Does nothing unless the info panel is shown; otherwise the whole webview closes.
        if (isInfoPanelVisible)
        {
            CloseWebkitView();
        }
    }

    public static void CloseAllFloatingAndWebviewUI()
    {
        CloseFloatingPanel();
        CloseWebkitView();
    }

    public static void TravelToUserSphere(int user_id)
    {
        PelranoLog.Ben("TRAVEL TO USER SPHERE");
        // No travel happens while the travel camera is active, or when visitHabitatUserID already
        // equals this user.
        if (!CameraManager.IsInTravelCamera() && DynamicCritterManager.visitHabitatUserID != user_id)
        {
            PelranoLog.Ben("TRAVEL TO USER SPHERE - GOOGOGOGOGOGOGOG");
            CloseFloatingPanel();
            CloseWebkitView();
            GUIVisitingSphere.CloseVisitingSphereUI();
            // The visited user travels in visitHabitatUserID, while the target is always the
            // shared galleryBaseSphereID. TravelToSphere resets the id to -1.
            DynamicCritterManager.visitHabitatUserID = user_id;
            isVisitingUserGallery = false;
            startVisitingUserGallery = true;
            GUIVisitingSphere.SetupInfoPanel();
            GUIGraffitiManager.ExternalFadeEntireGUIOut();
            GUIMasterManager.TravelToSphere(SphereDataManager.galleryBaseSphereID);
        }
        else
        {
            PelranoLog.Ben("TRAVEL TO USER SPHERE - FAIL - IS IN TRAVEL CAMERA AND/OR VISITHABITATUSERID IS THE SAME");
        }
    }

    public static void TravelToSphere(int sphere_id)
    {
        Log.Main.Trace("Attempting to travel :: " + sphere_id + " :: " + CameraManager.IsInTravelCamera());
        // Skipped while the travel camera is active, or when this sphere is already the one
        // loading.
        if (!CameraManager.IsInTravelCamera() && SphereManager.startLoadingSphereID != sphere_id)
        {
            // Only the first matching branch runs. For example, leaving a user gallery for a
            // coming-soon sphere closes the gallery UI but does not start the coming-soon frame.
            if (isVisitingUserGallery)
            {
                DynamicCritterManager.visitHabitatUserID = -1;
                startVisitingUserGallery = false;
                isVisitingUserGallery = false;
                GUIVisitingSphere.CloseVisitingSphereUI();
            }
            else if (SphereDataManager.IsSphereComingSoon(sphere_id))
            {
                GUIComingSoon.StartDrawingFrame(SphereDataManager.GetName(sphere_id));
                isTravelingToComingSoonSphere = true;
            }
            else if (isInComingSoonSphere)
            {
                GUIComingSoon.StopDrawingFrame();
            }
            else if (sphere_id == DatabaseManager.JALAPAGOS_SPHERE_ID)
            {
                // The cinematic plays when the sphere is not owned, or when forceCinematic was set
                // for this trip.
                if (!SphereDataManager.GetOwned(sphere_id) || forceCinematic)
                {
                    PelranoLog.Ben("TRAVELING TO WHALE CINEMATIC");
                    WMWhaleMigrationCinematic.playCinematic = true;
                }
            }
            // forceCinematic is used up by every travel that passes the guard.
            forceCinematic = false;
            CloseFloatingPanel();
            CloseWebkitView();
            GUIGraffitiManager.ExternalFadeEntireGUIOut();
            GUIMasterManager.TravelToSphere(sphere_id);            
        }
    }

    // free cast fish action
    public static void FollowRandomFish()
    {
        GUIGraffitiManager.RemoveVariantAndMakerInfo();
        CloseWebkitView();
        CameraManager.SwitchToTarget(SimManager.GetRandomCameraTarget(true, false), CameraType.FollowBehindCamera);
    }

    // moved from buttons to here so we could enable the keys
    public static void GotoNextCamera()
    {
        GUIGraffitiManager.RemoveVariantAndMakerInfo();
        CloseWebkitView();
        CameraManager.GotoNextCamera(true);
    }

    // take photo
    public static void TakePhoto()
    {
		// The UI is hidden and overlays closed before the screenshot; ShowPhotoPanel later reveals
		// the UI again.
		GUIMasterManager.HideEntireUI();
		CloseAllFloatingAndWebviewUI();
		forceHideFishUIElements = true;
		PhotoManager.TakeScreenshot();
    }

    // quit app
    public static void QuitApp()
    {
        StartupObject.singleton.DelayedFrameQuit(5);
    }

    public static bool DisableCastForPanels()
    {
        // Counts the update message but not the small webview, the reverse of
        // IsAnyNonUpdatePanelOpen. Neither method looks at small messages.
        if (isErrorMessageVisible == true || isFloatingPanelVisible == true || isLargeWebviewVisible == true || isMessageVisible == true || isUpdateMessageVisible == true)
            return true;
        else
            return false;
    }

    public static bool IsAnyNonUpdatePanelOpen()
    {
        if (isErrorMessageVisible == true || isFloatingPanelVisible == true || isLargeWebviewVisible == true || isMessageVisible == true || isSmallWebviewVisible == true)
            return true;
        else
            return false;
    }

    public static void HideMessage()
    {
        hideMessage = true;
    }

    public static void MakeMessageVisible()
    {
        hideMessage = false;
    }

    public static void MessageActivated(int message_id)
    {
        messageActiveArray.Add(message_id);
        PelranoLog.Ben("GUISTATEMANAGER - ADDED " + message_id + " TO ARRAY");
        isMessageVisible = true;
    }

    public static void MessageRemoved(int message_id)
    {
        // Removes one occurrence only. For example, with [3, 3], removing 3 leaves [3] and the
        // message stays visible.
        if (messageActiveArray.Contains(message_id))
        {
            messageActiveArray.Remove(message_id);
            PelranoLog.Ben("GUISTATEMANAGER - REMOVED " + message_id + " TO ARRAY");
        }

        // Runs even for an unknown id, so the visibility flag always follows the list count.
        if (messageActiveArray.Count == 0)
        {
            isMessageVisible = false;
        }
        else
        {
            PelranoLog.Ben("GUISTATEMANAGER - MORE THAN ONE MESSAGE ACTIVE!!!!");
        }
    }

    public static void SmallMessageActivated()
    {
        // A plain flag with no count, so one SmallMessageRemoved call clears it however many small
        // messages were activated.
        isSmallMessageVisible = true;
    }

    public static void SmallMessageRemoved()
    {
        isSmallMessageVisible = false;
    }
}

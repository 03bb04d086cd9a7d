/*
 * Connects the UWK-hosted web panels to the Unity side in both directions. Init resets the bridge
 * and binds each callback name under the "Unity" object to a static handler here. When a page
 * calls one of those names, the handler receives the arguments in args.Args, parses them as JSON
 * or integers, and forwards the result to the game's managers. In the other direction,
 * ExecuteJavascript runs a script in every valid panel except the sender, and
 * ExecuteJavascriptInPanel targets a single panel by name. Most outgoing scripts first test that
 * elneDex exists, so a page without it ignores them.
 */
using UnityEngine;
using System.Collections;
using System;
using UWK;

public class JSBridge
{
    static Log log = Log.GetLog( typeof( JSBridge ).FullName );
    /// <summary>
    /// Raised with no arguments after a FacebookInvitesSent callback has hidden the panels and
    /// reloaded the invite panel; it is null while nobody subscribes, which the handler checks
    /// before invoking.
    /// </summary>
    public static FacebookInvitesSentDelegate FacebookInvitesSent; 
    
    /// <summary>
    /// Raised by OnUserDonated only when the player is already in the JALAPAGOS_SPHERE_ID sphere;
    /// without a subscriber the handler travels there itself instead.
    /// </summary>
    public static GenericDelegate UserDonated;

    /// <summary>
    /// Completion handler passed to every EvaluateJavaScript call in this class; it reads the
    /// script's result string from the plugin using the command's first two integer parameters.
    /// </summary>
    private static void HandleResult( object sender, UWK.CommandProcessEventArgs args )
    {
        UWK.Command cmd = args.Cmd;
        string result = UWK.Plugin.GetString( cmd.iParams[ 0 ], cmd.iParams[ 1 ] );
    }


    /// <summary>
    /// Looks the panel up by name and runs the script only if its view is valid; a panel whose view
    /// is not valid yet silently skips the script.
    /// </summary>
    public static void ExecuteJavascriptInPanel( string panelName, string javascript )
    {
        Panel panel = PanelManager.GetPanel( panelName );
        if ( panel.view.View.Valid )
            panel.view.View.EvaluateJavaScript( javascript, new UWK.CommandProcessEventHandler( HandleResult ) );
    }

    /// <summary>
    /// Executes the specifed javascript on the web page if it's not sender
    /// </summary>
    /// <param name="javascript"></param>
    /// <param name="sender"></param>
    public static void ExecuteJavascript( string javascript, object sender )
    {
        Hashtable panels = PanelManager.GetPanels();
        // The cast uses as, so a null or non-view sender matches no panel and the script then
        // reaches every valid panel.
        UWKView uwkview = sender as UWKView;
        foreach ( Panel panel in panels.Values )
        {
            // Skips invalid views and the view that raised the event, so a page that reported a
            // change is not told about it again.
            if ( !panel.view.View.Valid || panel.view.View == uwkview )
                continue;

            panel.view.View.EvaluateJavaScript( javascript, new UWK.CommandProcessEventHandler( HandleResult ) );
        }
    }

    #region Login and Sign Up
    
    /// <summary>
    /// To make it easier to segregate a main thread to bind the JS methods to, adding this method as a sanity check
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public static void OnTestCallback( object sender, UWK.BridgeEventArgs args )
    {
        log.Debug( "Got OnTestCallback" );
    }
    
    public static void OnLoggedIn(object sender, UWK.BridgeEventArgs args)
    {
        // args.Args[0] is the user record as JSON text; authenticated is cleared before
        // UpdateMyUserData runs with true as its second argument, and LoggedInWithinUWK fires only
        // if someone has subscribed.
        log.Trace( "Got a login event from UWK with user data: " + args.Args[0] );
        JSONObject userJson = new JSONObject( args.Args[0] );
        UserManager.Singleton.authenticated = false;
        UserManager.Singleton.UpdateMyUserData( userJson, true );
        if (UserManager.Singleton.LoggedInWithinUWK != null)
        {
            UserManager.Singleton.LoggedInWithinUWK();
        }
    }
    
    public static void OnSignedUp( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got a signup event from UWK with user data: " + args.Args[0] );
        // The JSON is parsed into a fresh UserData only when SignedUp has a subscriber; otherwise
        // nothing happens beyond the log line. Unlike OnLoggedIn, the current user's data is not
        // updated here.
        if ( UserManager.Singleton.SignedUp != null )
        {
            JSONObject userJson = new JSONObject( args.Args[0] );
            UserData userData = new UserData();
            UserManager.ParseUserData( userData, userJson, false );
            UserManager.Singleton.SignedUp( userData );
        }
    }

    #endregion
        
    public static void OnClick( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got OnClick" );
    }
    
    public static void RaiseClickedVariant( int variantId, int ownedVariantId, int userId, bool first_time_click )
    {
        // The script is built by concatenation, and firstClick is sent as 1 or 0. For example,
        // variant 7, owned id 12, user 3 on a first click gives
        // {variantId:7,ownedId:12,userId:3,firstClick:1}. The null sender sends it to every valid
        // panel.
        string javascript = "if(typeof(elneDex)!='undefined'&&elneDex){elneDex.ClickedVariant.Raise({variantId:" + variantId + ",ownedId:" + ownedVariantId + ",userId:" + userId + ",firstClick:" + ( first_time_click ? 1 : 0 ) + "});}";
        ExecuteJavascript( javascript, null );
    }

    public static void OnPurchaseCompleted( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got OnPurchaseCompleted" );
        log.Trace( "  Purchase data: " + args.Args[ 0 ] );
        // One payload can carry a variant, a sphere or both, and each is handled on its own. JSON
        // numbers are read as doubles through n and truncated to int, and ids of zero or below are
        // skipped.
        JSONObject jsonData = new JSONObject( args.Args[ 0 ] );
        JSONObject jsonVariantID = jsonData.GetField( "variantid" );
        JSONObject jsonSphereId = jsonData.GetField( "sphereid" );
        
        if (jsonVariantID != null)
        {
            int variantId = ( int )jsonVariantID.n;
            JSONObject jsonOwnedVariantIDs = jsonData.GetField( "ownedvariants" );
            // With no ownedvariants list, the purchase counts as one item; with a list, the count
            // is its length, so three owned ids give 3.
            int count = 1; // default is 1
            
            if ( jsonOwnedVariantIDs != null )
            {
                count = jsonOwnedVariantIDs.list.Count;
            }
            if ( variantId > 0 )
            {
                NetworkManager.Singleton.PurchaseComplete( variantId, count );
                // Passing sender keeps the page that completed the purchase from being told about
                // its own purchase.
                ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.VariantPurchased.Raise( " + variantId + " ); }", sender );
            }
            
            // The owned list is applied even when variantId is zero or less.
            if ( jsonOwnedVariantIDs != null )
            {
                DatabaseManager.UpdateOwnedItems_OLD(jsonOwnedVariantIDs);
            }
        }
        
        if (jsonSphereId != null)
        {
            int sphereId = ( int )jsonSphereId.n;
            if (sphereId > 0)
            {
                SphereDataManager.SetOwned( sphereId );
                GUIStateManager.isTravelingAfterSpherePurchase = true;
                GUIStateManager.TravelToSphere( sphereId );
                
                ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.SpherePurchased.Raise( " + sphereId + " ); }", sender );
            }
        }
    }

    public static void TravelToSphere( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got TravelToSphere" );
        // Convert.ToInt32 throws on a non-numeric string. Travel is requested only when the id
        // differs from the current sphere, so asking for the current sphere does nothing.
        int sphereId = Convert.ToInt32( args.Args[ 0 ] );
        log.Trace( "  Sphere id: " + sphereId );
        
        if (SphereManager.GetCurrentSphere() != sphereId)
        {
            GUIStateManager.TravelToSphere( sphereId );
        }
    }

    public static void FollowVariant( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got FOLLOWVARIANT " + args.Args.Length );
        int variantId = Convert.ToInt32( args.Args[ 0 ] );
        // The camera switches to follow the given owned variant before all floating and web UI is
        // closed.
        CameraManager.AutoSwitchToFollowOwnedVariant( variantId, false );
        GUIStateManager.CloseAllFloatingAndWebviewUI( );
    }
    
    public static void GiftSent( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got GiftSent" );
        int variantId = Convert.ToInt32( args.Args[ 0 ] );
        
        MessageManager.FacebookPostPromptGeneric( "giftsent", variantId );
    }
    
    public static void ProUpgrade( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got ProUpgrade" );
        // The ownership refresh is requested before the UI closes and the success message is
        // shown.
        UserManager.Singleton.GetSphereOwnershipData();
        // reload sphere ownership data
        
        GUIStateManager.CloseAllFloatingAndWebviewUI( );
        MessageManager.ProUpgradeSuccess( );
    }
    
    public static void ViewWhaleCinematic( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got View Whale Cinematic" );
		// forceCinematic is set before travel starts, so it is already in place when
		// TravelToSphere runs.
		GUIStateManager.forceCinematic = true;
		GUIStateManager.TravelToSphere( DatabaseManager.JALAPAGOS_SPHERE_ID );
    }
    
	
    public static void OnOwnedVariantsLoaded( object sender, UWK.BridgeEventArgs args )
    {
        log.Trace( "Got OwnedVariantsLoaded" );
        Hashtable ownedVariantCounts = new Hashtable();
        // Fills the hashtable with per-variant counts from the current scene, then calls
        // VariantIsNowInScene once per distinct variant key; only the keys are used.
        SimInstance.Instance.GetVariantCountsInScene(ownedVariantCounts);
        foreach(int key in ownedVariantCounts.Keys){
            VariantIsNowInScene(key);
        }
    }

    public static void OnFacebookInvitesSent( object sender, UWK.BridgeEventArgs args )
    {
        // All panels are hidden and the FacebookInvite panel is reloaded before subscribers are
        // notified.
        PanelManager.HidePanels();
        PanelManager.GetPanel( "FacebookInvite" ).Load();
        if ( FacebookInvitesSent != null )
            FacebookInvitesSent();
    }

    public static void UserCreditsUpdated( object sender, UWK.BridgeEventArgs args )
    {
        int credits = Convert.ToInt32( args.Args[ 0 ] );
        log.Trace( "Got UserCreditsUpdated with new value: " + credits );
        // Overwrites the local credit total with the value sent by the page rather than adding to
        // it.
        UserManager.MyUser.credits = credits;
    }

    public static void UserRequestedLogin( object sender, UWK.BridgeEventArgs args )
    {
        GUIStateManager.OpenLogin();
    }

    public static void NicknameUpdated( object sender, UWK.BridgeEventArgs args )
    {
        string nickname = Convert.ToString( args.Args[ 0 ] );
        UserManager.UpdateMyUserNickname( nickname );
    }

    public static void ClickUserAvatar( int user_id )
    {
        PelranoLog.Ben( "CLICK USER AVATAR = " + user_id );
        // Clicking your own avatar raises ClickedUserAvatar with no argument; any other user id is
        // passed in, so user 42 gives ClickedUserAvatar.Raise( 42 ). The script goes to every
        // valid panel.
        if( user_id == UserManager.MyUser.userID )
        {
            ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.ClickedUserAvatar.Raise(); }", null );
        }
        else 
        {
            ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.ClickedUserAvatar.Raise( " + user_id + " ); }", null );
        }
    }
    
    public static void ClickedPanelAvatar( object sender, UWK.BridgeEventArgs args )
    {
        PelranoLog.Ben( " USER CLICKED AVATAR IN PANEL!!" );
        // The page reports a clicked avatar's user id, and that user's profile is opened.
        int user_id = Convert.ToInt32( args.Args[ 0 ] );
        GUIStateManager.OpenUserProfile( user_id );
    }
    
    /// <summary>
    /// Subscribed in Init to DatabaseManager.VariantIsNowInScene and also called from
    /// OnOwnedVariantsLoaded.
    /// </summary>
    public static void VariantIsNowInScene( int variantId )
    {
    }
    
    /// <summary>
    /// Subscribed in Init to DatabaseManager.VariantIsNowNotInScene.
    /// </summary>
    public static void VariantIsNowNotInScene( int variantId )
    {
    }

    public static void VisitUserSphere( object sender, UWK.BridgeEventArgs args )
    {
        int user_id = Convert.ToInt32( args.Args[ 0 ] );
        NetworkManager.Singleton.GetOwnedVariantsForUserId( user_id );
    }

    public static void UserNamedVariant( object sender, UWK.BridgeEventArgs args )
    {
        JSONObject json = new JSONObject( args.Args[ 0 ] );
        // Expects JSON with userownedvariantid and name; a payload that parses to a JSON null is
        // ignored.
        if ( json != null && json.type != JSONObject.Type.NULL )
        {
            int id = JSONObject.LookupInt( json, "userownedvariantid" );
            string name = JSONObject.Lookup( json, "name" );
            DatabaseManager.NameOwnedItem( id, name );
        }
    }

    public static void TrackEvent( object sender, UWK.BridgeEventArgs args )
    {
        // Passes the raw argument array unchanged to Metrics.Report.
        Metrics.Report( args.Args ); 
    }
    
    public static void ChooseAvatar( object sender, UWK.BridgeEventArgs args )
    {
        // Opens the avatar chooser and then subscribes AvatarUploadedComplete to the upload
        // result; the handler removes itself on its first result, so each ChooseAvatar call is
        // paired with one handled result.
        SyncManager.Singleton.ChooseAvatar( );
        SyncManager.Singleton.UploadImageCompleted += new UploadImageResultDelegate( AvatarUploadedComplete );
    }
    
    public static void AvatarUploadedComplete(ImageUploadResult result)
    {
        // Removing a new delegate instance works because delegate equality compares target and
        // method, so this detaches the one added in ChooseAvatar.
        SyncManager.Singleton.UploadImageCompleted -= new UploadImageResultDelegate( AvatarUploadedComplete );
        // Closed and Failure both raise AvatarUploadFailed in every valid panel; Success only
        // refreshes the settings in the Inventory panel; any other value does nothing.
        switch( result )
        {
            case ImageUploadResult.Closed: 
            {
                ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.AvatarUploadFailed.Raise(); }", null );
                break;
            }
            case ImageUploadResult.Success: 
            {
                ExecuteJavascriptInPanel( "Inventory", "invPanel.PopulateSettings();" );
                break;
            }
            case ImageUploadResult.Failure: 
            {
                // this is the error handling case
                ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.AvatarUploadFailed.Raise(); }", null );
                break;
            }
            default: break;
        }
    }
    
    public static void AvatarUploadedWebSuccess( )
    {
        // Web-upload counterpart of the Success case above, with the same script.
        ExecuteJavascriptInPanel( "Inventory", "invPanel.PopulateSettings();" );
    }
    
    public static void AvatarUploadedWebFailure( )
    {
        // Web-upload counterpart of the Failure case above, with the same script.
        ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.AvatarUploadFailed.Raise(); }", null );
    }
    
    public static void FacebookDeniedPermission(object sender, UWK.BridgeEventArgs args)
    {
        // Hides the auth prompt, passing false because permission was denied.
        Facebook.HideAuth(false);
    }
    
    public static void FacebookGrantedPermission(object sender, UWK.BridgeEventArgs args)
    {
        // Hides the auth prompt, passing true because permission was granted.
        Facebook.HideAuth(true);
    }
    
    public static void UserGotPoints( object sender, UWK.BridgeEventArgs args )
    {
        // Guests are ignored entirely, and no points refresh is scheduled for them.
        if (UserManager.MyUser.isGuest)
        {
            return;
        }
        if ( args.Args.Length > 0 )
        {
            int points = Convert.ToInt32( args.Args[ 0 ] );
            log.Trace( "  New Points: " + points );
            // Only a positive first argument is added locally; zero, negative or missing values
            // add nothing. GetPoints is still scheduled through setTimeout with 10 in every
            // non-guest case.
            if ( points > 0 )
                UserManager.Singleton.AddPoints( points );
        }
        TimingManager.setTimeout( 10, UserManager.Singleton.GetPoints );
    }
    
    public static void OnUserDonated( object sender, UWK.BridgeEventArgs args )
    {
        // The subscriber path runs only when there is a subscriber and the player is already in
        // the JALAPAGOS_SPHERE_ID sphere. Otherwise the sphere is marked owned, the cinematic is
        // forced, travel starts, and the other panels are told the sphere was purchased, like the
        // sphere branch of OnPurchaseCompleted.
        if (UserDonated != null && SphereManager.GetCurrentSphere() == DatabaseManager.JALAPAGOS_SPHERE_ID)
        {
            PelranoLog.Ben( "JSBRIDGE - USER DONATED - SUCCESS!!!" );
            PelranoLog.Ben( "JSBRIDGE - USER DONATED - SUCCESS!!!" );
            UserDonated();
        } 
		else 
		{
            PelranoLog.Ben( "JSBRIDGE - USER DONATED - WHALE CINEMATIC CALLBACK FAILED!!!" );
            PelranoLog.Ben( "JSBRIDGE - USER DONATED - WHALE CINEMATIC CALLBACK FAILED!!!" );
            GUIStateManager.forceCinematic = true;
            SphereDataManager.SetOwned( DatabaseManager.JALAPAGOS_SPHERE_ID );
            GUIStateManager.TravelToSphere( DatabaseManager.JALAPAGOS_SPHERE_ID );
            
            ExecuteJavascript( " if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.SpherePurchased.Raise( " + DatabaseManager.JALAPAGOS_SPHERE_ID + " ); }", sender );
        }
    }

    //---------------------------------------------------------------------------------

    public static void Init()
    {
        log.Info( "Binding Javascript Methods..." );
        // Reset runs before any binding, so the callbacks below are bound starting from the
        // bridge's reset state; pages can reach a handler only after its BindCallback line has
        // run.
        UWK.Bridge.Reset();
        UWK.Bridge.SetProperty("Unity","workaround","workaround");
        UWK.Bridge.BindCallback( "Unity", "TestCallback", new UWK.BridgeEventHandler( OnTestCallback ) );
        UWK.Bridge.BindCallback( "Unity", "LoggedIn", new UWK.BridgeEventHandler( OnLoggedIn ) );
        UWK.Bridge.BindCallback( "Unity", "SignedUp", new UWK.BridgeEventHandler( OnSignedUp ) );
        UWK.Bridge.BindCallback( "Unity", "VisitUserSphere", new UWK.BridgeEventHandler( VisitUserSphere ) );
        UWK.Bridge.BindCallback( "Unity", "UserNamedVariant", new UWK.BridgeEventHandler( UserNamedVariant ) );
        UWK.Bridge.BindCallback( "Unity", "Click", new UWK.BridgeEventHandler( OnClick ) );
        UWK.Bridge.BindCallback( "Unity", "PurchaseCompleted", new UWK.BridgeEventHandler( OnPurchaseCompleted ) );
        UWK.Bridge.BindCallback( "Unity", "TravelToSphere", new UWK.BridgeEventHandler( TravelToSphere ) );
        UWK.Bridge.BindCallback( "Unity", "FollowVariant", new UWK.BridgeEventHandler( FollowVariant ) );
        UWK.Bridge.BindCallback( "Unity", "OwnedVariantsLoaded", new UWK.BridgeEventHandler( OnOwnedVariantsLoaded ) );
        UWK.Bridge.BindCallback( "Unity", "FacebookInvitesSent", new UWK.BridgeEventHandler( OnFacebookInvitesSent ) );
        UWK.Bridge.BindCallback( "Unity", "UserCreditsUpdated", new UWK.BridgeEventHandler( UserCreditsUpdated ) );
        UWK.Bridge.BindCallback( "Unity", "UserRequestedLogin", new UWK.BridgeEventHandler( UserRequestedLogin ) );
        UWK.Bridge.BindCallback( "Unity", "NicknameUpdated", new UWK.BridgeEventHandler( NicknameUpdated ) );
        UWK.Bridge.BindCallback( "Unity", "GiftSent", new UWK.BridgeEventHandler( GiftSent ) );
        UWK.Bridge.BindCallback( "Unity", "ProUpgrade", new UWK.BridgeEventHandler( ProUpgrade ) );
        UWK.Bridge.BindCallback( "Unity", "ViewWhaleCinematic", new UWK.BridgeEventHandler( ViewWhaleCinematic ) );
        UWK.Bridge.BindCallback( "Unity", "ChooseAvatar", new UWK.BridgeEventHandler( ChooseAvatar ) );
        UWK.Bridge.BindCallback( "Unity", "ClickedPanelAvatar", new UWK.BridgeEventHandler( ClickedPanelAvatar ) );
        UWK.Bridge.BindCallback( "Unity", "UserGotPoints", new UWK.BridgeEventHandler( UserGotPoints ) );
        UWK.Bridge.BindCallback( "Unity", "UserDonated", new UWK.BridgeEventHandler( OnUserDonated ) );
        UWK.Bridge.BindCallback( "Unity", "TrackEvent", new UWK.BridgeEventHandler( TrackEvent ) );
        UWK.Bridge.BindCallback( "Unity", "FacebookDeniedPermission", new UWK.BridgeEventHandler( FacebookDeniedPermission ) );
        UWK.Bridge.BindCallback( "Unity", "FacebookGrantedPermission", new UWK.BridgeEventHandler( FacebookGrantedPermission ) );
        
        // Each call to Init adds these two handlers once more with +=.
        DatabaseManager.VariantIsNowInScene += new VariantIsNowInSceneDelegate( VariantIsNowInScene );
        DatabaseManager.VariantIsNowNotInScene += new VariantIsNowNotInSceneDelegate( VariantIsNowNotInScene );
    }
}

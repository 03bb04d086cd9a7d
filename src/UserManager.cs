/*
 * UserData holds one user's profile, score counters, owned sphere ids, tag lists and a table of
 * URLs parsed from server JSON. UserManager is a lazily created MonoBehaviour singleton that owns
 * the current user's UserData and talks to the server over HTTP. Login, GetUserData and
 * GetGuestUser each fetch a user JSON object and pass it to UpdateMyUserData, which swaps in a new
 * UserData filled by ParseUserData. Those three then request owned sphere data through a URL from
 * that user's table. ProcessPoints and AddPoints track the score as a server total plus locally
 * added points. Listeners are notified through delegate fields, and GetUserInfo caches other
 * users' info by id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UserData
{
    
    // Social Tagging
    public int itemID = -1;
    public int variantID = -1;

    // Scanning
    public int sphereID = -1;    

    // Standard Profile
    public int userID             = 0;
    /// <summary>
    /// Filled by ParseUserData and appended as a query parameter to session URLs by
    /// UpdateMyUserData and PanelManager.LoginAndReload.
    /// </summary>
    public string authtoken       = null;
    public bool acceptedFriendMessage = false;
    // Score
    public int points             = 0;
    /// <summary>
    /// Points awarded locally by AddPoints that the server total has not yet absorbed;
    /// ProcessPoints subtracts each server increase from it.
    /// </summary>
    public int addedPoints        = 0;

    /// <summary>
    /// Holds any server increase beyond addedPoints; AddPoints uses it up before crediting new
    /// points.
    /// </summary>
    public int pointsPurgatory    = 0;
    public long facebookuserid    = 0;
    public string facebooktoken   = string.Empty;
    /// <summary>
    /// Defaults to true, so a UserData that has not been parsed counts as a guest.
    /// </summary>
    public bool isGuest           = true;
    public bool wasGuest          = false;
    public int credits            = 0;

    // Avatar
    public Texture2D avatarImg  = null;
    public string nickname        = null;
    public string avatarSmallIconUrl = null;
    public bool skipTutorials     = false;
        
    // Friends List cached locally
    public List<UserData> friendsList = null;

    // FacebookUserStatus
    public int numFriends         = -1;

    // Location    
    public float latitude         = 0.0f;
    public float longitude        = 0.0f;
    public string location        = string.Empty;

    /// <summary>
    /// Raised only by the OwnedSphereIds setter; UpdateMyUserData carries its listeners over to the
    /// replacement object.
    /// </summary>
    public OwnedSpheresChangedDelegate OwnedSpheresChanged = null;

    private List<int> ownedSphereIds = new List<int>();
    public List<int> taggedVariantIDs = new List<int>(); // variants tagged by the user
    public List<int> taggedOwnedIDs = new List<int>(); // social tags given or received
    public int fishScoreNeededForNewFish = 30;
    
    // For URL linking.
    public Hashtable urls         = new Hashtable();

    public bool FacebookConnected
    {
        get
        {
            // True only for a non-null, non-empty token.
            return facebooktoken != null && facebooktoken.Length > 0;
        }
    }

    public List<int> OwnedSphereIds
    {
        get
        {
            return this.ownedSphereIds;
        }

        set
        {
            // The list is replaced as given and listeners are notified. Changing the list returned
            // by the getter raises no event.
            this.ownedSphereIds = value;
            if (this.OwnedSpheresChanged != null)
                this.OwnedSpheresChanged();
        }
    }

    public bool OwnsSphere(int sphereId)
    {
        return this.ownedSphereIds.Contains(sphereId);
    }
}


public class UserManager : MonoBehaviour
{
    public static string AudioMuteSetting = "user_setting_audio_mute";
    public static string DisplayNamesSetting = "user_setting_display_names";
    /// <summary>
    // Log object.
    ///</summary>         
    static private Log log = Log.GetLog( typeof( UserManager ).FullName );
    
    /// <summary>
    // Singleton instance.
    ///</summary>         
    static private UserManager singleton = null;	
        
    /// <summary>
    // The singleton's game object.
    ///</summary>         
    static private GameObject singletonGameObject = null;	
    
    /// <summary>
    // Lock for singleton instantiation.
    ///</summary>         
    static private System.Object singletonLock = new System.Object();

    /// <summary>
    // Public singleton instance getter.
    ///</summary>         
    static public UserManager Singleton
    {       
        // The first access creates a GameObject named "UserManagerObject" with this component. The
        // lock and the second null check make sure a single instance is created.
        get
        {       
            // If the singleton isn't yet 
            // instantiated, then instantiate it:
            if (null == singleton)
            {
                lock (singletonLock)
                {
                    // Check if another thread finished instantiating the singleton already:
                    if (null != singleton)
                    {
                        return singleton;
                    }
                    else 
                    {
                        log.Trace( "Instantiating" );
                        singletonGameObject = new GameObject();
                        singleton = singletonGameObject.AddComponent<UserManager>();
                        singletonGameObject.name = "UserManagerObject";
                    }
                }

            }
            return singleton;
        }
    }

    static public UserData MyUser
    {
        get
        {
            // Creates the singleton if needed. UpdateMyUserData replaces myUserData, so a UserData
            // reference taken earlier points to the previous user object.
            return UserManager.Singleton.myUserData;
        }
    }
    
    public bool myUserDataInited       = false;
    public UserData myUserData         = new UserData();   // Default to "guest"
    public bool authenticated          = false;
    public LoggedInWithinUWKDelegate LoggedInWithinUWK = null;
    public LoggedInWithinClientDelegate LoggedInWithinClient = null;
    public MyUserDataLoadedDelegate MyUserDataLoaded = null;
    public SignedUpDelegate SignedUp = null;
    public SphereOwnershipDataLoadedDelegate SphereOwnershipDataLoaded = null;
    public UserPointsUpdatedDelegate UserPointsUpdated = null;

    /// <summary>
    /// Filled by GetUserInfo; nothing shown here removes entries.
    /// </summary>
    private Dictionary<int, Hashtable> userInfoCache = new Dictionary<int, Hashtable>();

    public void Awake()
    {
    }

    public void GetSphereOwnershipData()
    {
        // The URL is the API base plus the "ownedSpheres" entry from the current user's URL table,
        // so user data must have been parsed first.
        HTTP.Request userOwnedSpheresRequest = new HTTP.Request("get", NetworkManager.Singleton.api.baseURL + (string)myUserData.urls["ownedSpheres"]);
        userOwnedSpheresRequest.Send((request) =>
        {
            // On a network error the method returns without changing the user or raising events.
            if (NetworkManager.Singleton.NetworkError(request, false))
                return;

            log.Info("Got owned sphere ids: " + request.response.Text);
            JSONObject jsonOwnedSphereIds = new JSONObject(request.response.Text);
            if (jsonOwnedSphereIds == null)
            {
                log.Error("Could not parse owned sphere ids.");
                return;
            }

            List<int> ownedSphereIds = new List<int>();
            // The response is expected to be a JSON array of numbers; each one is converted to an
            // int.
            foreach (JSONObject jsonOwnedSphereId in jsonOwnedSphereIds.list)
            {
                try
                {
                    ownedSphereIds.Add(Convert.ToInt32(jsonOwnedSphereId.n));
                }
                catch (ArgumentNullException)
                {
                    log.Error("Could not convert sphere id from source json: " + request.response.Text);
                }
            }

            // Assigned through the property, so OwnedSpheresChanged listeners run before
            // SphereOwnershipDataLoaded.
            myUserData.OwnedSphereIds = ownedSphereIds;
            if (SphereOwnershipDataLoaded != null)
                SphereOwnershipDataLoaded();
        });
    }

    public void ProcessPoints(JSONObject jsonPoints)
    {
        JSONObject jsonUser = jsonPoints.GetField("user");
        myUserData.credits = JSONObject.LookupInt(jsonUser, "credits");
        int newPoints = JSONObject.LookupInt(jsonUser, "points");
        // Example: points 100 and addedPoints 15 with a server total of 110 give diff 10, so
        // addedPoints becomes 5. A total of 130 gives diff 30 and addedPoints -15, which turns
        // into pointsPurgatory 15 and addedPoints 0.
        int diff = newPoints - myUserData.points;
        myUserData.addedPoints -= diff;
        if (myUserData.addedPoints < 0)
        {
            // Purgatory is overwritten with the latest excess, not added to it.
            myUserData.pointsPurgatory = -myUserData.addedPoints;
            myUserData.addedPoints = 0;
        }

        myUserData.points = newPoints;
        if (UserPointsUpdated != null)
            UserPointsUpdated(0);
    }

    public void AddPoints(int new_points)
    {
        int pointsAdded = new_points;
        // Example: with purgatory 15, an award of 10 leaves purgatory 5 and reports 10. An award
        // of 20 drives purgatory to -5, so addedPoints is set to 5, purgatory to 0, and 5 is
        // reported.
        if (myUserData.pointsPurgatory > 0)
        {
            myUserData.pointsPurgatory -= new_points;
            if (myUserData.pointsPurgatory < 0)
            {
                pointsAdded = -myUserData.pointsPurgatory;
                myUserData.addedPoints = pointsAdded;
                myUserData.pointsPurgatory = 0;
            }
        }
        else
        {
            myUserData.addedPoints += pointsAdded;
        }

        if (UserPointsUpdated != null)
            UserPointsUpdated(pointsAdded);
    }

    public void GetPoints()
    {
        // Built from the "score" entry of the user's URL table, and answered through
        // ProcessPoints.
        HTTP.Request userPointsRequest = new HTTP.Request("get", NetworkManager.Singleton.api.baseURL + (string)myUserData.urls["score"]);

        userPointsRequest.Send((request) =>
        {
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                return;
            }
            JSONObject jsonPoints = new JSONObject(request.response.Text);

            if (jsonPoints == null)
            {
                log.Error("Could not parse user points response.");
                return;
            }

            ProcessPoints(jsonPoints);
        });
    }

    public void GetGuestUser()
    {
        log.Trace("Creating guest user");
        Metrics.Report(new string[] { "CreateGuestUser" });
        
        // A POST to the user endpoint creates a guest account. The follow-up steps match those in
        // GetUserData.
        HTTP.Request guestUserRequest = new HTTP.Request("post", NetworkManager.GetAPIURL("user"));
        guestUserRequest.Send((request) =>
        {
            if (NetworkManager.Singleton.NetworkError(request, true))
                return;

            // UpdateMyUserData clears this flag while parsing and sets it again on its non-HTTP
            // path.
            this.authenticated = true;

            log.Debug("Got guest user: " + request.response.Text);

            JSONObject jsonUser = new JSONObject(request.response.Text);

            UpdateMyUserData(jsonUser, false);
            GetSphereOwnershipData();

            if (this.LoggedInWithinClient != null)
                this.LoggedInWithinClient();
        });
    }

    public void GetUserData()
    {
        log.Trace("Getting current user");
        HTTP.Request userDataRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("user"));

        userDataRequest.Send((request) =>
        {
            // A 403 or 400 status means no usable session, so a guest user is created instead.
            // This check runs before NetworkError, so these statuses never reach it.
            if (request.response != null && (request.response.status == 403 || userDataRequest.response.status == 400)) { log.Trace("Error getting user, need a guest user..."); GetGuestUser(); return; }

            if (NetworkManager.Singleton.NetworkError(request, true))
                return;

            this.authenticated = true;
            log.Debug( "Got user: " + request.response.Text );

            JSONObject jsonUser = new JSONObject(request.response.Text);

            UpdateMyUserData(jsonUser, false);
            GetSphereOwnershipData();

            if (this.LoggedInWithinClient != null)
                this.LoggedInWithinClient();
        });     
    }

    // For code-based login from the login screen.
    public void Login(string email, string password, Action<bool> callback)
    {
        // Cleared for the duration of the request, and set to true only if it succeeds.
        authenticated = false;
        Hashtable data = new Hashtable();
        
        data["email"] = email;
        data["password"] = password;

        HTTP.Request loginRequest = new HTTP.Request("post", NetworkManager.GetAPIURL("session"), data);
        loginRequest.Send((request) =>
        {
            // On failure the callback gets false and the user data stays unchanged.
            if (NetworkManager.Singleton.NetworkError(loginRequest, false))
            {
                log.Warning("Failed to login as " + email);
                if (callback != null)
                    callback(false);
                return;
            }

            this.authenticated = true;
            log.Trace(loginRequest.response.Text);

            JSONObject jsonUser = new JSONObject(loginRequest.response.Text);
            UpdateMyUserData(jsonUser, false);
            GetSphereOwnershipData();

            if (this.LoggedInWithinClient != null)
                this.LoggedInWithinClient();
            // On success LoggedInWithinClient fires before the callback receives true.
            if (callback != null)
                callback(true);
        });
    }

    //Take jsondata from user/tags/idonly and store in user variable
    public void LoadTagData(JSONObject json)
    {
        PelranoLog.Ben("UserManager - JSONReceivedFunc - LoadTagData - " + (json == null ? "null" : json.print(false)));

        // Since this can be called twice during an award of points, we need to check if we didn't get a
        // null back, and not try to add tag variant IDs twice.
        if(MyUser.taggedVariantIDs.Count > 0)
        {
            MyUser.taggedVariantIDs.Clear();
        }

        // Null input, JSON null or an empty printout leaves the list empty. Otherwise each entry's
        // "itemvariantid" is appended.
        if(json != null && json.type != JSONObject.Type.NULL && json.print(false) != string.Empty)
        {
            foreach (JSONObject entry in json.list)   
            {
                int tagged_variant = JSONObject.LookupInt(entry, "itemvariantid");
                MyUser.taggedVariantIDs.Add(tagged_variant); // add tag to user structure
            }
        }
    }
    
    /// <summary>
    /// Populates taggedOwnedIDs, which is filled from the users/social route and not the tags route.
    /// </summary>
    public void LoadSocialTagData(JSONObject json)
    {
        PelranoLog.Ben("UserManager - JSONReceivedFunc - LoadSocialTagData - " + (json == null ? "null" : json.print(false)));

        if (MyUser.taggedOwnedIDs.Count > 0)
        {
            MyUser.taggedOwnedIDs.Clear();
        }

        // Works the same way as LoadTagData, but reads the "userownedvariantid" field into
        // taggedOwnedIDs.
        if (json != null && json.type != JSONObject.Type.NULL && json.print(false) != string.Empty)
        {
            foreach (JSONObject entry in json.list)
            {
                int tagged_ownedID = JSONObject.LookupInt(entry, "userownedvariantid");
                MyUser.taggedOwnedIDs.Add(tagged_ownedID); // add tag to user structure
            }
        }
    }

    public void TagVariantID(int var_id)
    {
        // The local list decides whether a tag is new. New tags are added and reported with one
        // sound effect; repeats play a different effect.
        if (!MyUser.taggedVariantIDs.Contains(var_id))
        {
            PelranoLog.Ben("USER TAGGED VARIANT = " + var_id);
            MyUser.taggedVariantIDs.Add(var_id);
            NetworkManager.Singleton.UserTaggedVariant(var_id);
            AudioManager.PlayInGameAudio(SoundFXID.FoundWaldo);
        }
        else
        {
            AudioManager.PlayInGameAudio(SoundFXID.GetInfo);
            NetworkManager.Singleton.UserTaggedVariant(var_id); // reported whether or not the variant was seen before
        }
    }

    /// <summary>
    /// This function add an userownedvariant id to the list of ownedIDs (if not in there already),
    /// starts the tag credit timer, plays the found waldo sound, and returns if we added the id to the list
    /// (meaning the in-game popup should show to inform the user).
    /// </summary>
    public bool SocialTagOwnedID(int owned_id)
    {
        if (!MyUser.taggedOwnedIDs.Contains(owned_id))
        {
            PelranoLog.Ben("USER SOCIAL TAGGED VARIANT = " + owned_id);
            GUIStateManager.socialVariantTagCreditsIncoming = true;
            InfoPanelMessageManager.SocialVariantTag();
            MyUser.taggedOwnedIDs.Add(owned_id);
            AudioManager.PlayInGameAudio(SoundFXID.FoundWaldo);
            return true;
        }

        // A repeated id returns false with no sound, message or list change.
        return false;
    }
    

    public static void ParseUserData(UserData user, JSONObject user_json, bool friend)
    {
        user.userID = JSONObject.LookupInt(user_json, "userid");
        // Falls back to the "id" field when "userid" yields 0.
        if (user.userID == 0)
            user.userID = JSONObject.LookupInt(user_json, "id");

        user.authtoken = JSONObject.Lookup(user_json,"authtoken");
        user.isGuest = JSONObject.LookupBool(user_json, "guest");
        user.credits = JSONObject.LookupInt(user_json, "credits");
        
        user.points = JSONObject.LookupInt(user_json, "points");
        
        user.nickname = JSONObject.Lookup(user_json, "nickname");

        if (user.nickname == null || user.nickname.Length == 0)
        {
            // A missing or empty nickname becomes "Anonymous".
            user.nickname = "Anonymous";
        }

        user.location = JSONObject.Lookup(user_json, "location");
        if (user.location == null)
            user.location = string.Empty;

        user.latitude = JSONObject.LookupFloat(user_json, "latitude");
        user.longitude = JSONObject.LookupFloat(user_json, "longitude");

        JSONObject jsonUrls = user_json.GetField("urls");
        if (jsonUrls != null && jsonUrls.type == JSONObject.Type.OBJECT)
        {
            foreach (string key in jsonUrls.keys)
            {
                // Hashtable.Add throws on a duplicate key, so this expects an empty URL table, as
                // a fresh UserData has.
                user.urls.Add(key, JSONObject.Lookup(jsonUrls, key));

            }
        }

        JSONObject jsonAvatar = user_json.GetField("avatars");
        if (jsonAvatar != null && jsonAvatar.type == JSONObject.Type.OBJECT)
        {
            string smallAvatarUrl = JSONObject.Lookup(jsonAvatar, "small");

            // Hack to replace "\/" with "/"
            user.avatarSmallIconUrl = smallAvatarUrl.Replace(@"\", string.Empty);
        }
        else
        {
            // Without an "avatars" object, the flat "avatar" field is used instead.
            user.avatarSmallIconUrl = JSONObject.Lookup(user_json, "avatar");
        }
                
        user.facebookuserid = JSONObject.LookupLong(user_json, "facebookuserid");
        user.facebooktoken = JSONObject.Lookup(user_json, "facebooktoken");
        user.sphereID = JSONObject.LookupInt(user_json, "sphereid");

        if (friend)
        {
            // Only for friends: item and variant ids come from metadata.shared.
            JSONObject jsonMetaData = user_json.GetField("metadata");
            if (jsonMetaData != null)
            {
                JSONObject jsonMetaDataShared = jsonMetaData.GetField("shared");
                if (jsonMetaDataShared != null)
                {
                    user.itemID = JSONObject.LookupInt(jsonMetaDataShared, "itemid");
                    user.variantID = JSONObject.LookupInt(jsonMetaDataShared, "variantid");
                    int userid1 = JSONObject.LookupInt(jsonMetaDataShared, "userid1");
                    int userid2 = JSONObject.LookupInt(jsonMetaDataShared, "userid2");
                    int myUserID = UserManager.Singleton.myUserData.userID;
                    // Example: with a current user id of 42, userid1 0 and userid2 42 set
                    // acceptedFriendMessage. The non-zero checks mean a current user id of 0 never
                    // matches.
                    if((userid1 != 0 && userid1 == myUserID) || (userid2 != 0 && userid2 == myUserID))
                    {
                        user.acceptedFriendMessage = true;
                    }
                }
            }
        }
    }

    public static void UpdateMyUserNickname(string new_name)
    {
        log.Trace("updated username");
        // Uses the singleton field directly, so the singleton must already exist; this method does
        // not create it.
        singleton.myUserData.nickname = new_name;
    }

    public void UpdateMyUserData(JSONObject user_json, bool httpAuth)
    {
        if (user_json == null || user_json.type == JSONObject.Type.NULL)
        {
            log.Error("Attempting to update to null user data.");
            return;
        }
      
        UserData oldUser = myUserData;
        myUserData = new UserData();
        // Only the OwnedSpheresChanged listeners are carried over; every other field starts from
        // the UserData defaults.
        myUserData.OwnedSpheresChanged += oldUser.OwnedSpheresChanged;

        // Check to see if the old user was a guest, for use in the MyUserDataLoaded callback.
        if (this.myUserDataInited)
            myUserData.wasGuest = oldUser.isGuest;

        authenticated = false;
        
        ParseUserData(myUserData,user_json,false);

        // The avatar is fetched by a coroutine, so it may arrive after the callbacks below have
        // run.
        SetUserIcon(myUserData.avatarSmallIconUrl); // Should be specified in friends as well.      

        DebugDisplay.AddDebugText("my user id : " + myUserData.userID + " name " + myUserData.nickname + " avatar " + myUserData.avatarSmallIconUrl + " sphereid " + myUserData.sphereID);
        Metrics.Report(new string[] { "UpdateUserData", ""+myUserData.userID, myUserData.nickname, 
            myUserData.facebooktoken, myUserData.facebookuserid.ToString() });

        // With httpAuth, inited, authenticated and MyUserDataLoaded all wait for the session
        // request. On a network error none of them happen, and authenticated stays false.
        if (httpAuth)
        {
            log.Trace("Logging in with HTTP library.");
            HTTP.Request loginWithCookie = new HTTP.Request("GET", NetworkManager.GetAPIURL("session") + "?authtoken=" + myUserData.authtoken);
            loginWithCookie.Send((request) =>
            {
                if (NetworkManager.Singleton.NetworkError(request, false))
                    return;

                this.authenticated = true;

                log.Trace("Logged in as user id " + myUserData.userID + " using the HTTP library.");

                this.GetSphereOwnershipData();

                if (this.LoggedInWithinClient != null)
                    this.LoggedInWithinClient();

                this.myUserDataInited = true;
                if (this.MyUserDataLoaded != null)
                    this.MyUserDataLoaded(oldUser, myUserData);
            });
        }
        else
        {
            // Without httpAuth the user is marked inited and authenticated at once. The callers
            // shown pass false and request sphere data themselves.
            this.myUserDataInited = true;
            this.authenticated = true;

            if (this.MyUserDataLoaded != null)
                this.MyUserDataLoaded(oldUser, myUserData);
        }
    }

    IEnumerator LoadUserIcon(string image_url)
    {
        WWW texture_image = new WWW(image_url);
        yield return texture_image;
        // On a download error both UI images are cleared and the stored avatar is left as is.
        if (NetworkManager.Singleton.NetworkError(texture_image.error, image_url, false)) {
            GUIPersonalPanel.UpdateProfileImage(null);
            GUIFloatingPanel.UpdateDefaultAvatar(null);
            yield break;
        }

        myUserData.avatarImg = texture_image.texture;
        GUIPersonalPanel.UpdateProfileImage(myUserData.avatarImg);
        GUIFloatingPanel.UpdateDefaultAvatar(myUserData.avatarImg);
    }

    public void SetUserIcon( string image_url )
    { 
        // A null or empty URL clears both images without making a request.
        if( image_url == null || image_url.Length == 0 )
        {
            log.Info( "Loading user avatar = null " );
            GUIPersonalPanel.UpdateProfileImage(null);
            GUIFloatingPanel.UpdateDefaultAvatar(null);
        }
        else
        {
            log.Info( "Loading user avatar: " + image_url );
            StartCoroutine( LoadUserIcon( image_url ) );
        }
    }

    public void GetUserInfo(int userId, Action<Hashtable> callback, bool force = false)
    {
        // Check cache first.
        if (!force && userInfoCache.ContainsKey(userId))
        {
            callback(userInfoCache[userId]);
            return;
        }

        string url = NetworkManager.GetAPIURL("user") + "/" + userId;
        HTTP.Request getUserInfo = new HTTP.Request("get", url);

        getUserInfo.Send((request) =>
        {
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                // Failures are passed to the callback as null and are not cached, so a later call
                // tries again.
                callback(null);
                return;
            }

            Hashtable response = request.response.Object;
            if (response == null)
            {
                log.Warning("Could not parse user info from: " + url);
                callback(null);
                return;
            }

            // Add result to cache.
            if (!userInfoCache.ContainsKey(userId))
                userInfoCache.Add(userId, response);

            callback(response);
        });
    }
}

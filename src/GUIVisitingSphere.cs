/*
 * Shows a small banner naming the owner of the habitat being visited, next to their avatar.
 * SetupInfoPanel seeds defaults and requests that user's data; UserDataReceived accepts a reply
 * only if its id still matches userID, then lays out the banner either at once or after the avatar
 * texture loads. DrawInfoPanel, run from the render event, draws nothing until _SetupInfoPanel
 * sets the ready flag. CloseVisitingSphereUI clears that flag and zeroes userID so that late
 * replies are dropped.
 */
using UnityEngine;


public class GUIVisitingSphere : GUIManagerBase
{
    //--------------------------------------
    //  Public API
    //--------------------------------------
    public static GUIVisitingSphere singleton;
    public GUISkin GUISkinRef;


    //---------Control-----------

    /// <summary>
    /// Size of this panel
    /// </summary>
    public float panelWidth;
    public float panelHeight;
    public float panelXPos;
    public float panelYPos;
    /// <summary>
    /// Set only at the end of _SetupInfoPanel and cleared on close; it gates drawing.
    /// </summary>
    public bool isUserInfoPanelSetupComplete;

    //--------User Info----------

    public int userID;
    public Texture2D avatarImg;
    public string username;

    // CONTENT CONTROL
    public float panelBuffer;


    // avatar
    public float avatarWidth;
    public float avatarHeight;
    public float avatarXPos;
    public float avatarYPos;

    // text
    public string panelText;
    public float panelTextXPos;
    public float panelTextYPos;
    public float panelTextWidth;
    public float panelTextHeight;




    // INIT
    void Awake()
    {
        singleton = this;

        avatarImg = null;
    }

    void Start()
    {
        isUserInfoPanelSetupComplete = false;
    }

    
    //-------------CALLED BY GUISPHERE STUFF (Get User Info Dependency)----------

    public static void SetupInfoPanel()
    {
        // The default avatar and placeholder name stand until the reply arrives, and the banner
        // stays hidden meanwhile.
        singleton.avatarImg = GUIMasterManager.singleton.defaultAvatar;
        singleton.userID = DynamicCritterManager.visitHabitatUserID;
        singleton.username = "Uknown User";

        NetworkManager.Singleton.GetSingleUserData(singleton.userID, singleton.UserDataReceived);
    }

    public void UserDataReceived(int userId, UserData user)
    {
        // A visit closed or replaced meanwhile keeps its banner hidden.
        if (userId != userID)
        {
            return;
        }
        if (user == null)
        {
            Debug.LogWarning("Could not load user data for user with id: " + userID);
            return;
        }

        username = user.nickname;
        if (!string.IsNullOrEmpty(user.avatarSmallIconUrl))
        {
            // The banner appears only when the texture callback runs, for a visit still open. A
            // null texture keeps the default avatar.
            NetworkManager.Singleton.LoadTextureObject(user.avatarSmallIconUrl, avatar => { if (userId == userID) _SetupInfoPanel(avatar); });
        }
        else
        {
			PelranoLog.Ben("GUIVisitingSpheres: no avatar url, using default");
            // Passes the current avatarImg, which still holds the default set in SetupInfoPanel.
            _SetupInfoPanel(avatarImg);
        }
    }

    private void _SetupInfoPanel(Texture2D avatar)
    {
        // A null texture leaves avatarImg unchanged.
        if (avatar != null)
        {
            avatarImg = avatar;
        }

        panelWidth = 230f;
        panelHeight = 70f;
        panelXPos = CameraManager.ScreenLeft + 20;
        // The banner sits 20 px in from the screen's left edge. Vertically it ends 30 px above a
        // band of GUIPersonalPanel.btnHeight at the bottom of the screen, adjusted by
        // ScreenVOffset.
        panelYPos = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - GUIPersonalPanel.btnHeight - panelHeight- 30f;

        panelBuffer = 10f;

        avatarWidth = 50f;
        avatarHeight = 50f;
        avatarXPos = panelBuffer;
        avatarYPos = panelBuffer;

        panelText = "You are currently visiting " + username + "'s Habitat";
        panelTextXPos = avatarXPos + avatarWidth + panelBuffer;
        panelTextYPos = 0f;
        panelTextHeight = panelHeight;
        // The text fills the area right of the avatar: x = 10 + 50 + 10 = 70 and width = 230 - 70
        // - 10 = 150, at full panel height.
        panelTextWidth = panelWidth - panelTextXPos - panelBuffer;

        isUserInfoPanelSetupComplete = true;
    }

    // CALLED FROM GUIMASTERMANAGER Render delegate EVENT
    public static void DrawVisitingSphereUI()
    {
        singleton.DrawInfoPanel();
    }


    //----------------------------------------------------------
   
    private void DrawSharedContent()
    {
        GUI.skin = GUISkinRef;
        // Opens a group that the caller must close with GUI.EndGroup; DrawInfoPanel does so after
        // drawing its content.
        GUI.BeginGroup(new Rect(panelXPos, panelYPos, panelWidth, panelHeight));

        // boundary
        GUI.Label(new Rect(0, 0, panelWidth, panelHeight), string.Empty, "border");  
    }
    
    //----------------------------------------------------------
    // INFO PANEL

    private void DrawInfoPanel()
    {
        if (!isUserInfoPanelSetupComplete)
        {
            return;
        }

        DrawSharedContent();

        // avatar
        GUI.DrawTexture(new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight), avatarImg);

        // text 
        GUI.Label(new Rect(panelTextXPos, panelTextYPos, panelTextWidth, panelTextHeight), panelText, "txt-description");

        GUI.EndGroup();// end of panel
    }

    //------------------------------------
    // Called by GUIVisitHabitatController (Visiting Sphere Class)
    public static void CloseVisitingSphereUI()
    {
        singleton._CloseVisitingSphereUI();
    }

    private void _CloseVisitingSphereUI()
    {
        isUserInfoPanelSetupComplete = false;
        // Zeroing userID makes UserDataReceived and pending texture callbacks for the old visit
        // fail their id check.
        userID = 0;
        username = string.Empty;
        avatarImg = null;
    }
}

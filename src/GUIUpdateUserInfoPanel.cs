/*
 * Runs a tutorial step where the user can change their avatar, edit their name and fill in two
 * free-text answers before moving on. Start caches styles and subscribes the static
 * StartDrawingUserPanel to the famous-user panel's destroyed event, so this panel opens when that
 * one closes. Opening seeds the text fields, centres the panel, registers its area with the click
 * validator and hooks DrawUserPanel into GUIMasterManager.Render, which then redoes the layout and
 * draws on every GUI pass. Next becomes active once both answers change; it sends them with a PUT
 * and stops the panel, which fades out and, two seconds later, unhooks everything and raises
 * UpdateUserInfoPanelDestroyed.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIUpdateUserInfoPanel : GUIManagerBase {
	/// <summary>
	/// Set in Awake; the static wrappers reach the instance through it, so calling them before
	/// Awake has run dereferences null.
	/// </summary>
	private static GUIUpdateUserInfoPanel singleton;

	  /// <summary>
	/// The GUI Skin of this control.
	/// </summary>
	public GUISkin GUISkinRef;

	/// <summary>
	/// Notifies the listener when this panel is destroyed
	/// </summary>
	public UpdateUserInfoPanelDestroyedDelegate UpdateUserInfoPanelDestroyed;

    /// <summary>
    /// Size of the background.
    /// </summary>
    public float bgWidth;
    public float bgHeight;

    /// <summary>
    /// Position of the background.
    /// </summary>
    public float bgXPos;
    public float bgYPos;

    /// <summary>
    /// Left inset of the avatar column inside the panel; DrawUserPanel copies it into avatarXPos on
    /// each pass.
    /// </summary>
    public float defaultHorizontalBuffer; // default spacing of content uses this.. float is good enough for this

    /// <summary>
    /// Kept from opening so the same rectangle can be handed to clickValidator.RemoveArea when the
    /// panel closes.
    /// </summary>
    private Rect panelRect;
    /// <summary>
    /// True from the stop call until the panel is opened again; while true, Skip and Next do
    /// nothing even though they are still drawn during the fade.
    /// </summary>
    private bool isClosing;

    private GUIStyle bgStyle;

    //--------------------
    // Title
    //--------------------
    public float titleYPos;
    public float titleWidth;
    public float titleHeight;

    public string titleTxt;

    private GUIStyle titleStyle;

    //--------------------
    //  Avatar
    //--------------------
    public float avatarXPos;
    public float avatarYPos;
    public float avatarWidth;
    public float avatarHeight;

    public bool isAvatarUploaded;

    public float uploadWidth;
    public float uploadHeight;
    public float uploadXPos;
    public float uploadYPos;

    private GUIStyle uploadStyle;
    private GUIContent uploadGUIContent;

    public string subtitleTxt = "Upload png, jpg, or bmp under 5 mb";

    public float subtitleXPos;
    public float subtitleYPos;
    public float subtitleWidth;
    public float subtitleHeight;

    private GUIStyle subtitleStyle;

    //---------------------
    //  What do you do
    //---------------------
    public float textboxTitleXpos;
    public float textboxTitleWidth;
    public float textboxTitleHeight;

    public GUIStyle textboxTitleStyle;

    public float textboxWidth;
    public float textboxHeight;
    public float textboxXPos;
   

    public float textfieldHeight;

    public GUIStyle textboxStyle;

    public int textboxMaxLength;

    //--------------------
    //  Name
    //--------------------
    public string textfieldTitleTxt;
    public float textfieldTitleYpos;
    public float textfieldYPos;
    public string textfieldDefaultMessage;
    public string textfieldNewMessage;

    public GUIStyle textfieldStyle;

    public int textfieldMaxLength;


    //--------------------
    //  How would you describe
    //--------------------
    public string textboxTitle1Txt;
    public float textboxTitle1Ypos;
    public float textbox1YPos;
    public string textbox1DefaultMessage;
    public string textbox1NewMessage;

    //--------------------
    //  What 3 words would you use to describe me
    //--------------------
    public string textboxTitle2Txt;
    public float textboxTitle2Ypos;
    public float textbox2YPos;
    public string textbox2DefaultMessage;
    public string textbox2NewMessage;
    

    //-------------------------
    //  Control Group
    //-------------------------
    public float controlGroupXPos;
    public float controlGroupYPos;
    public float controlGroupWidth;
    public float controlGroupHeight;

    //------------------
    //  Next Btn
    //------------------
    public float nextWidth;
    public float nextHeight;
    public float nextXPos;
    public float nextYPos;

    /// <summary>
    /// Cleared after the first DrawUserPanel pass and never set back to true in this class, so the
    /// focus request at the end of DrawUserPanel runs once for the component's lifetime, not once
    /// per opening.
    /// </summary>
    public bool firstFrameRender = true;

    /// <summary>
    /// Latches to true once both text areas differ from their defaults; nothing here resets it, so
    /// editing the text back to the defaults later keeps Next active.
    /// </summary>
    public bool isDataEntered = false;

    private GUIStyle nextStyle;
    private GUIStyle nextInactiveStyle;

    //------------------
    //  Skip Btn
    //------------------
    public float skipWidth;
    public float skipHeight;
    public float skipXPos;
    public float skipYPos;

    private GUIStyle skipStyle;

    //----------------------------------------------------------

    public static GUIUpdateUserInfoPanel Singleton
    {
        get { return singleton; }
    }

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {

        // These four styles come from GUIGraffitiManager's shared tutorial skin, so that manager's
        // singleton must exist before this Start runs; the remaining styles come from this panel's
        // own skin.
        bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");

        nextStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next");
        nextInactiveStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next-inactive");
        skipStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("skip");

        titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");

        uploadStyle = GUISkinRef.FindStyle("upload");
        subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
        textboxTitleStyle = GUISkinRef.FindStyle("txt-textboxtitle");
        textboxStyle = GUISkinRef.FindStyle("txt-textbox");
        textfieldStyle = GUISkinRef.FindStyle("txt-textfield");

        // Subscribed here and removed only in the stop timeout, so each time the famous-user panel
        // is destroyed while this subscription stands, this panel starts drawing.
        GUIFamousUserPanel.Singleton.FamousUserPanelDestroyed += StartDrawingUserPanel;

        // Keeps the panel invisible until opening starts the fade-in.
        updateUserInfoPanelFader.alpha = 0f;
    }

    public static void StartDrawingUserPanel()
    {
        singleton._StartDrawingUserPanel();
    }

    public void _StartDrawingUserPanel()
    {
        PelranoLog.Ben("Update User Info Panel - START");
        Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "Shown" });
        
        // The name field starts from the current nickname; the two answers start from their
        // inspector defaults, which the Next check in DrawUserPanel compares against.
        textfieldDefaultMessage = UserManager.MyUser.nickname;
        textfieldNewMessage = textfieldDefaultMessage;
        textbox1NewMessage = textbox1DefaultMessage;
        textbox2NewMessage = textbox2DefaultMessage;

        //---------------------
        // BG
        //---------------------
        bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f;
        // Centres the panel, e.g. a 1024-wide screen and a 600-wide panel give bgXPos 512 - 300 =
        // 212; the vertical centre is shifted by ScreenVOffset.
        bgYPos = CameraManager.ScreenHeight / 2f - bgHeight / 2f + CameraManager.ScreenVOffset;
      

        panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
        // Registers the panel area with the click validator, which receives the same rectangle
        // back in the stop timeout. The LogWarning dumps the validator state after the change.
        AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect)); // can't use GUI.windows
        Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

        isClosing = false;
        updateUserInfoPanelFader.alpha = 0f;
        updateUserInfoPanelFader.fadeInTime = 1f;

        // From here DrawUserPanel runs on each Render pass until the stop timeout removes it.
        GUIMasterManager.Render += DrawUserPanel;
    }

    public static void StopDrawingUserPanel()
    {
        singleton._StopDrawingUserPanel();
    }

    public void _StopDrawingUserPanel()
    {
        PelranoLog.Ben("UpdateUserInfoPanel - STOP");
        isClosing = true;
        // The fade-out starts from full alpha and lasts one second; the two-second timeout lets it
        // finish before the panel stops drawing.
        updateUserInfoPanelFader.alpha = 1f;
        updateUserInfoPanelFader.fadeOutTime = 1f;

        TimingManager.setTimeout(2f, delegate
        {
            // All teardown waits for the timeout, so the panel and its click area stay in place
            // while it is still visible; the destroyed event is raised last, after Render no
            // longer calls DrawUserPanel.
            GUIFamousUserPanel.Singleton.FamousUserPanelDestroyed -= StartDrawingUserPanel;

            AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
            Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

            GUIMasterManager.Render -= DrawUserPanel;

            // notify any listeners that this panel is destroyed
            if (UpdateUserInfoPanelDestroyed != null)
            {
                UpdateUserInfoPanelDestroyed.Invoke();
            }
        });
    }


    /// <summary>
    /// Recomputes the whole layout from the inspector sizes on every call, then draws inside
    /// panelRect, which was fixed at opening. All positions here are relative to the panel group.
    /// </summary>
    private void DrawUserPanel()
    {
        //SPACING CONTROL
        titleYPos = 20f;
        titleWidth = bgWidth;

        avatarXPos = defaultHorizontalBuffer;
        // The layout chains downward: with titleHeight 40, avatarYPos = 20 + 40 + 10 = 70, and
        // with avatarHeight 150 the subtitle sits at 70 + 150 + 5 = 225.
        avatarYPos = titleYPos + titleHeight + 10f;

        subtitleXPos = avatarXPos;
        subtitleWidth = avatarWidth;
        subtitleYPos = avatarYPos + avatarHeight + 5f;

        uploadYPos = subtitleYPos + subtitleHeight + 10f;
        // Centres the upload button under the avatar, e.g. a buffer of 20, an avatar width of 150
        // and a button width of 100 give 20 + 75 - 50 = 45.
        uploadXPos = avatarXPos + avatarWidth / 2f - uploadWidth / 2f;


        // The text column starts 40 px right of the avatar. The three label and field pairs below
        // stack downward from avatarYPos + 20, with each label 10 px above its field and 20 px
        // between pairs.
        textboxTitleXpos = avatarXPos + avatarWidth + 40f; // add 40 for buffer

        textboxXPos = textboxTitleXpos;

        textfieldTitleYpos = avatarYPos + 20f;
        textfieldYPos = textfieldTitleYpos + textboxTitleHeight + 10f;

        textboxTitle1Ypos = textfieldYPos + textfieldHeight + 20f;
        textbox1YPos = textboxTitle1Ypos + textboxTitleHeight + 10f;

        textboxTitle2Ypos = textbox1YPos + textboxHeight + 20f;
        textbox2YPos = textboxTitle2Ypos + textboxTitleHeight + 10f;

        // The button strip is a nested group along the bottom of the panel and spans its full
        // width. Skip sits 15 px from the strip's bottom-left corner and Next 15 px from its
        // bottom-right corner.
        controlGroupYPos = bgHeight - controlGroupHeight;
        controlGroupXPos = 0;
        controlGroupWidth = bgWidth;

        skipXPos = 15f;
        skipYPos = controlGroupHeight - skipHeight - 15f;

        nextXPos = controlGroupWidth - nextWidth - 15f;
        nextYPos = controlGroupHeight - nextHeight - 15f;

        //-----------

        GUI.skin = GUISkinRef;
        // The fader alpha multiplies every control's colour, which produces the fade in and out.
        GUI.color = new Color(1f, 1f, 1f, updateUserInfoPanelFader.alpha);

        GUI.BeginGroup(panelRect);

        //---------------------
        //  Boundary
        //---------------------
        GUI.Label(new Rect(0f, 0f, bgWidth, bgHeight), string.Empty, bgStyle);

        //---------------------
        //  Title
        //---------------------
        GUI.Label(new Rect(0f, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);


        //---------------------
        //  Avatar Customization
        //---------------------

        GUI.DrawTexture(
            new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight),
            GUIPersonalPanel.GetProfileImage() != null ? GUIPersonalPanel.GetProfileImage() : GUIMasterManager.singleton.defaultAvatar
        );

        // Each click calls ChooseAvatar and subscribes AvatarUploadedComplete; that handler
        // removes its subscription when a result arrives.
        if (GUI.Button(new Rect(uploadXPos, uploadYPos, uploadWidth, uploadHeight), string.Empty, uploadStyle))
        {
            Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "AvatarUploadClicked" });
            SyncManager.Singleton.ChooseAvatar();
            SyncManager.Singleton.UploadImageCompleted += AvatarUploadedComplete;
        }

        GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);


        //---------------------
        //  What Name
        //---------------------

        GUI.Label(new Rect(textboxTitleXpos, textfieldTitleYpos, textboxTitleWidth, textboxTitleHeight), textfieldTitleTxt, textboxTitleStyle);
        // Immediate-mode fields: the returned string is stored back on each pass, and the max
        // length argument caps typed input.
        textfieldNewMessage = GUI.TextField(new Rect(textboxXPos, textfieldYPos, textboxWidth, textfieldHeight), textfieldNewMessage, textfieldMaxLength, textfieldStyle);


        //---------------------
        //  What do you do - description
        //---------------------

        GUI.SetNextControlName("bio");

        GUI.Label(new Rect(textboxTitleXpos, textboxTitle1Ypos, textboxTitleWidth, textboxTitleHeight), textboxTitle1Txt, textboxTitleStyle);
        textbox1NewMessage = GUI.TextArea(new Rect(textboxXPos, textbox1YPos, textboxWidth, textboxHeight), textbox1NewMessage, textboxMaxLength, textboxStyle);


        //---------------------
        //  What 3 words would you use to describe me
        //---------------------
        GUI.Label(new Rect(textboxTitleXpos, textboxTitle2Ypos, textboxTitleWidth, textboxTitleHeight), textboxTitle2Txt, textboxTitleStyle);
        textbox2NewMessage = GUI.TextArea(new Rect(textboxXPos, textbox2YPos, textboxWidth, textboxHeight), textbox2NewMessage, textboxMaxLength, textboxStyle);


        //---------------------
        // CONTROL GROUP
        //---------------------
        if (!isDataEntered)
        {
            // check to see if data is entered
            if (!textbox2NewMessage.Equals(textbox2DefaultMessage) && !textbox1NewMessage.Equals(textbox1DefaultMessage))
            {
                // Both answers must differ from their defaults; changing only one keeps Next
                // inactive.
                isDataEntered = true;
            }
        }

        GUI.BeginGroup(new Rect(controlGroupXPos, controlGroupYPos, controlGroupWidth, controlGroupHeight));

        //------------------
        //  Skip Btn
        //------------------
        // Skip and Next clicks during the fade-out are ignored, so the panel uploads and stops once.
        if (GUI.Button(new Rect(skipXPos, skipYPos, skipWidth, skipHeight), string.Empty, skipStyle) && !isClosing)
        {
            PelranoLog.Ben("GUIUpdateUserInfoPanel - SKIP THIS PANEL!");
            StopDrawingUserPanel();

            Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "Skipped" });
        }

        //------------------
        // Next Btn
        //------------------
        if (isDataEntered)
        {
            if (GUI.Button(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextStyle) && !isClosing)
            {
                PelranoLog.Ben("GUIUpdateUserInfoPanel - DATA ENTERED!!! NEXT PANEL PLEASE!!");

                // The coroutine is started before the stop call and sends the request in its first
                // step, so the fade-out does not delay it.
                StartCoroutine(UploadUserData());

                StopDrawingUserPanel();

                Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "Next" });
            }
        }
        else
        {
            //inactive
            GUI.Label(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextInactiveStyle);
        }

        // Closes the button strip group; the next EndGroup closes panelRect, and both must stay
        // paired with their BeginGroup calls.
        GUI.EndGroup(); // "Control Group"


        GUI.EndGroup();// Panel Rect

        // Requests keyboard focus for the control named "bio" on the first pass only.
        if (firstFrameRender)
        {
            firstFrameRender = false;

            //this makes it so the default textfield has the cursor in it on load
            // getting the focus correct
            GUI.FocusControl("bio");
        }
    }

    /// <summary>
    /// Builds a form with the two answers and sends it as a PUT to the user's API path under the
    /// network base URL, e.g. user 42 gives baseURL + "/api/1.0/User/42". The coroutine ends right
    /// after sending, and the callback only logs the outcome.
    /// </summary>
    IEnumerator UploadUserData()
    {
        // APPEND USER ID TO END OF URL
        string upload_userdata_url = "/api/1.0/User/" + UserManager.MyUser.userID;

        WWWForm form = new WWWForm();
        form.AddField("blurb", textbox1NewMessage); // only one allowed
        form.AddField("love_ocean_blurb", textbox2NewMessage);


        PelranoLog.Ben("POST USER DATA URL = " + upload_userdata_url);
        HTTP.Request uploadDataRequest = new HTTP.Request("put", NetworkManager.Singleton.api.baseURL + upload_userdata_url, form);
        uploadDataRequest.Send((request) =>
        {
            // On a network error the callback logs and returns; neither branch changes the panel's
            // state.
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                PelranoLog.Ben("UPLOAD USER DATA FAILLLLLLL");
                return;
            }

            PelranoLog.Ben("UPLOAD USER DATA SUCCESSSSSSS!");
           
        });

       

        yield break;
    }

    public void AvatarUploadedComplete(ImageUploadResult result)
    {
        // Unsubscribes first, so this subscription handles one result.
        SyncManager.Singleton.UploadImageCompleted -= AvatarUploadedComplete;
        if (result == ImageUploadResult.Closed)
        {
            Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "AvatarCancelled" });
            PelranoLog.Ben("AVATAR UPLOAD CLOSED");
        }
        else if (result == ImageUploadResult.Success)
        {
            PelranoLog.Ben("AVATAR UPLOAD SUCCESS");
            Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "AvatarUploaded" });
            // Only Success sets isAvatarUploaded; Closed and Failure just report a metric and log.
            isAvatarUploaded = true;
        }
        else if (result == ImageUploadResult.Failure)
        {
            PelranoLog.Ben("AVATAR UPLOAD FAILURE");
            Metrics.Report(new string[3] { "Tutorial", "UpdateUserInfo", "AvatarUploadFailed" });
        }
    }
}

/*
 * Shows a donation prompt with a title, two images, message texts and Quit and Donate buttons.
 * _StartDrawingPanel computes the layout once, then hooks DrawPanel into GUIMasterManager.Render
 * and listens for JSBridge.UserDonated. Donate opens the store and leaves the panel up; a donation
 * reported through UserDonated, or a Quit click, calls the stop path. Stopping drops the donation
 * listener at once, fades the panel out, and after two seconds unhooks DrawPanel and raises
 * WhaleDonationPanelDestroyed.
 */
using UnityEngine;

public class GUIWhaleDonationPanel : GUIManagerBase {
	private static GUIWhaleDonationPanel singleton;

	  /// <summary>
	/// The GUI Skin of this control.
	/// </summary>
	public GUISkin GUISkinRef;

	/// <summary>
	/// Notifies the listener when this panel is destroyed
	/// </summary>
	public WhaleDonationPanelDestroyedDelegate WhaleDonationPanelDestroyed;

    /// <summary>
    /// Set true when a donation is reported and false when Quit is pressed without owning the
    /// sphere.
    /// </summary>
    private bool isDonationSuccessful;
    /// <summary>
    /// True from the stop call until the next opening; it guards both buttons during the fade.
    /// </summary>
    private bool isClosing;

    public float bgWidth;
    public float bgHeight;
    public float bgXPos;
    public float bgYPos;

    private GUIStyle bgStyle;

    //--------------------
    // close button
    //--------------------

    public float quitBtnWidth;
    public float quitBtnHeight;

    public float quitBtnXPos;
    public float quitBtnYPos;

    private GUIStyle quitStyle;
    private GUIContent quitGUIContent;


    //--------------------
    // Title
    //--------------------
    public float titleWidth;
    public float titleHeight;
    public float titleYPos;

    public string titleTxt = "Save the Oceans Donate Now!";

    private GUIStyle titleStyle;


    //-------------------
    // Image
    //-------------------
    public float imageXPos;
    public float imageYPos;
    public float imageWidth;
    public float imageHeight;

    public Texture2D image;

    //-------------------
    // Cause Description
    //------------------
    public float causeXPos;
    public float causeYPos;
    public float causeWidth;
    public float causeHeight;

    public Texture2D cause;

    //------------------
    // Message
    //------------------

    public string messageTxt = "Make a donation to Wild Aid and make a difference for our oceans!";


    public float messageXPos;
    public float messageYPos;
    public float messageWidth;
    public float messageHeight;

    private GUIStyle messageStyle;

    //------------------
    // Donation description
    //-------------------

    //spacing
    public float donationTitleXPos;
    public float donationTitleYPos;
    public float donationTitleWidth;
    public float donationTitleHeight;

    //text
    public string donationTitleTxt = string.Empty;

    private GUIStyle donationTitleStyle;


    // desription
    public float donationDescriptionXPos;
    public float donationDescriptionYPos;
    public float donationDescriptionWidth;
    public float donationDescriptionHeight;

    public string donationDescriptionTxt = string.Empty;

    private GUIStyle donationDescriptionStyle;

    //----------------------
    // Donate btn
    //----------------------

    public float donateBtnWidth;
    public float donateBtnHeight;

    public float donateBtnXPos;
    public float donateBtnYPos;

    private GUIStyle donateStyle;
    private GUIContent donateGUIContent;

    //---------------------------------------------------------

    public static GUIWhaleDonationPanel Singleton
    {
        get { return singleton; }
    }

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        donateStyle = GUISkinRef.FindStyle("donate");
        // The Donate button's content carries the tooltip "Donate"; the Quit button's content is
        // empty.
        donateGUIContent = new GUIContent(string.Empty, "Donate");

        quitStyle = GUISkinRef.FindStyle("quit");
        quitGUIContent = new GUIContent(string.Empty, string.Empty);

        titleStyle = GUISkinRef.FindStyle("txt-title");


        messageStyle = GUISkinRef.FindStyle("txt-message");
 
        donationTitleStyle = GUISkinRef.FindStyle("txt-donationTitle");

   
        donationDescriptionStyle = GUISkinRef.FindStyle("txt-donationDescription");
      
        // The border style comes from GUIGraffitiManager's message skin, so that manager's
        // singleton must exist when this Start runs.
        bgStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("notificationBorder");
    }

    public static void StartDrawingPanel()
    {
        singleton._StartDrawingPanel();
    }

    public void _StartDrawingPanel()
    {
        PelranoLog.Ben("WHALE DONATION PANEL - START");

        //-----------
        // BACKGROUND 
        //-----------

        bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f;
        // Centres the panel on screen, with the vertical position shifted by ScreenVOffset; every
        // other position computed here is relative to this box.
        bgYPos = CameraManager.ScreenHeight / 2f - bgHeight / 2f + CameraManager.ScreenVOffset;


        //-------------
        // CLOSE BUTTON
        //-------------
        quitBtnXPos = bgWidth - quitBtnWidth - 10f;
        // Quit sits in the top-right corner, 10 px in from the right and top edges.
        quitBtnYPos = 10f;


        //---------
        // TITLE
        //---------
        titleWidth = bgWidth;
        titleYPos = 20f;


        //---------
        // IMAGE 
        //---------
        imageYPos = titleYPos + titleHeight + 20f;
        // The image goes at the left below the title: with titleHeight 40, imageYPos = 20 + 40 +
        // 20 = 80. The cause photo goes 10 px below it in the same column.
        imageXPos = 20f;


        //---------
        // CAUSE (photo)
        //---------
        causeYPos = imageHeight + imageYPos + 10f;
        causeXPos = imageXPos;

        
        //---------
        // MESSAGE
        //---------
        messageYPos = imageYPos;
        messageXPos = imageXPos + imageWidth + 20f;
        // The message column starts 20 px right of the image and ends 20 px before the right edge,
        // e.g. an image width of 200 and a panel width of 700 give x 240 and width 700 - 240 - 20
        // = 440.
        messageWidth = bgWidth - messageXPos - 20f;


        //---------
        // DONATE TITLE
        //---------
        donationTitleYPos = causeYPos;
        donationTitleXPos = messageXPos;

        // The title height is measured from its text in its style and truncated to a whole number,
        // so a taller title moves the description down. This needs donationTitleStyle, which Start
        // sets.
        donationTitleHeight = (int)donationTitleStyle.CalcSize(new GUIContent(donationTitleTxt)).y;

        //---------
        // DONATION DESCRIPTION
        //---------
        donationDescriptionXPos = donationTitleXPos + 15f;
        // The description is indented 15 px and starts 10 px below the title; its width reuses the
        // title's inspector width.
        donationDescriptionYPos = donationTitleHeight + donationTitleYPos + 10f;
        donationDescriptionWidth = donationTitleWidth;

        donateBtnXPos = bgWidth - donateBtnWidth - 30f;
        // Donate sits 30 px in from the panel's bottom-right corner.
        donateBtnYPos = bgHeight - donateBtnHeight - 30f;



        isClosing = false;
        whaleDonationPanelFader.alpha = 0f;
        whaleDonationPanelFader.fadeInTime = 1;

        // Both subscriptions stay until the stop call, which removes UserDonated at once and
        // DrawPanel only after its timeout.
        GUIMasterManager.Render += DrawPanel;
        JSBridge.UserDonated += UserDonated;

        TimingManager.setTimeout(1f, delegate
        {

        });

    }

    public static void StopDrawingPanel()
    {
        singleton._StopDrawingPanel();
    }

    /// <summary>
    /// Fades out over 1 s. The panel keeps drawing until the 2 s timeout removes it from Render,
    /// and its buttons ignore clicks meanwhile.
    /// </summary>
    public void _StopDrawingPanel()
    {
        PelranoLog.Ben("WHALE DONATION PANEL - STOP");
        // Dropping the listener first means a later donation report cannot call stop again during
        // the fade.
        JSBridge.UserDonated -= UserDonated;
        isClosing = true;
        whaleDonationPanelFader.alpha = 1f;
        whaleDonationPanelFader.fadeOutTime = 1f;

        TimingManager.setTimeout(2f, delegate
        {
            GUIMasterManager.Render -= DrawPanel;

            // notify any listeners that this panel is destroyed
            if (WhaleDonationPanelDestroyed != null)
            {
                WhaleDonationPanelDestroyed.Invoke();
            }

        });
    }


    /// <summary>
    /// The page reports a donation while the panel is up: the store view closes with the panel
    /// and the GUI comes back.
    /// </summary>
    private void UserDonated()
    {
        PelranoLog.Ben("WHALE DONATION - USER DONATED");
        isDonationSuccessful = true;
        GUIStateManager.CloseWebkitView();
        GUIGraffitiManager.ExternalFadeEntireGUIIn();
        StopDrawingPanel();
    }

    private void DrawPanel()
    {
        GUI.skin = GUISkinRef;
        // The fader alpha tints every control, so the whole panel fades together.
        GUI.color = new Color(1f, 1f, 1f, whaleDonationPanelFader.alpha);

        GUI.BeginGroup(new Rect(bgXPos, bgYPos, bgWidth, bgHeight));

        //---------------------
        //  Boundary
        //---------------------
        GUI.Label(new Rect(0f, 0f, bgWidth, bgHeight), string.Empty, bgStyle);


        //--------------------
        // quit btn
        //--------------------
        // Quit and Donate clicks during the fade-out are ignored, so the panel closes once and the
        // store does not open after it.
        if (GUI.Button(new Rect(quitBtnXPos, quitBtnYPos, quitBtnWidth, quitBtnHeight), quitGUIContent, quitStyle) && !isClosing)
        {
            // The metric label is the userID, a dash, the nickname (empty when null) and "-guest"
            // for guests, e.g. user 42 with no nickname as a guest gives "42--guest".
            Metrics.Report(new string[3] { "WhaleCinematic", "QuitDonation", UserManager.MyUser.userID + "-" + 
                (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : string.Empty) + (UserManager.MyUser.isGuest ? "-guest" : string.Empty) });

            // A user who does not own that sphere is sent away: to their first owned sphere, or to
            // the previous sphere when that id is 0 or less. An owner just gets the GUI faded back
            // in.
            if (!UserManager.MyUser.OwnsSphere(DatabaseManager.JALAPAGOS_SPHERE_ID))
            {
                PelranoLog.Ben("WHALE DONATION - QUIT - USER DIDNT DONATE :( :(");

                // WHALE TEMP FIX :(
                int sphereId = SphereDataManager.GetFirstOwned(false);
                if (sphereId <= 0)
                {
                    sphereId = SphereManager.GetPreviousSphere();
                }
                GUIStateManager.TravelToSphere(sphereId);

                isDonationSuccessful = false;
            }
            else // if the user has bought whales, fade the app back into view - they've already used their free spheres
            {
                PelranoLog.Ben("WHALE DONATION - QUIT - USER OWNS WHALE SPHERE - CHILL OUT");
                GUIGraffitiManager.ExternalFadeEntireGUIIn();
            }

            // Both Quit branches end with the same stop call.
            StopDrawingPanel();
        }


        //-------------------
        // TITLE
        //-------------------
        GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);


        //----------------------
        // IMAGE 
        //----------------------
        GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);


        //-----------------------
        // CAUSE (PHOTO)
        //-----------------------
        GUI.DrawTexture(new Rect(causeXPos, causeYPos, causeWidth, causeHeight), cause);


        //-----------------------
        // MESSAGE
        //-----------------------
        GUI.Label(new Rect(messageXPos, messageYPos, messageWidth, messageHeight), messageTxt, messageStyle);


        //-----------------------
        // DONATION TITLE
        //-----------------------
        GUI.Label(new Rect(donationTitleXPos, donationTitleYPos, donationTitleWidth, donationTitleHeight), donationTitleTxt, donationTitleStyle);

        //-----------------------
        // DONATION DESCRIPTION
        //-----------------------
        GUI.Label(new Rect(donationDescriptionXPos, donationDescriptionYPos, donationDescriptionWidth, donationDescriptionHeight), donationDescriptionTxt, donationDescriptionStyle);

        //-----------------------
        // DONATE BTN
        //-----------------------
        if (GUI.Button(new Rect(donateBtnXPos, donateBtnYPos, donateBtnWidth, donateBtnHeight), donateGUIContent, donateStyle) && !isClosing)
        {
            Metrics.Report(new string[3] { "WhaleCinematic", "ClickedDonate", UserManager.MyUser.userID + "-" + 
                (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : string.Empty) + (UserManager.MyUser.isGuest ? "-guest" : string.Empty) });
            PelranoLog.Ben("DONATE TO THE WHALE!");
            // take them to the store BRO

            GUIGraffitiManager.ExternalFadeEntireGUIIn();
            // Opens the store without stopping the panel; the panel closes when UserDonated fires
            // or Quit is pressed.
            GUIStateManager.OpenStoreToDonate();
        }

        // Closes the group opened at the start of DrawPanel.
        GUI.EndGroup();// end of panel

    }
}

/*
 * Runs the top-level immediate-mode GUI as a singleton MonoBehaviour. On each OnGUI event it first
 * calls the Render delegate. It then either draws debug labels and hands drawing to the
 * GUIGraffitiManager component, or, while the GUI is hidden, draws only the Times Square feed and
 * countdown panels with a fading alpha. After that it draws the network failure image, records the
 * tooltip on Repaint and draws the camera fade last. Widgets call SetupToolTip and then
 * DrawTooltipForGroup or DrawTooltipAfterGroup, which share the tooltip fields. Static helpers
 * reach instance state through `singleton`, which Awake assigns.
 */
using System;

using UnityEngine;

public class GUIMasterManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Only GetMenuHeight and StaticUpdateNetworkStatusDot check it for null;
    /// the other static helpers throw if they run before Awake.
    /// </summary>
    public static GUIMasterManager singleton;

	/// <summary>
	/// Index n holds the text for n, from 0 through 14. Any other index throws.
	/// </summary>
	public static string[] numberStrings = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14"};

    /// <summary>
    /// Fetched in Start as the GUIGraffitiManager component on this same GameObject. OnGUI calls
    /// PelranoOnGUI on it.
    /// </summary>
    private GUIManagerBase CurrentUIObject;

    /// <summary>
    /// Static, so StaticNetworkFailureInicator can set it even when no singleton exists yet.
    /// </summary>
    private static bool networkFailureDetected = false;

    public GUISkin GUIMasterSkinRef;

    // These variables get used every frame to check if we need to rescale our gui for smaller res screens.
    private bool isGUIScaledForLowerRes;

    public static bool isCursorOverUIButton()
    {
        // In preview mode this is always false, and GUIGraffitiManager is not asked.
        return !AppBase.Instance.RunningAsPreview() && GUIGraffitiManager.isCursorOverUIButton();
    }

    public static void RemoveVariantAndMakerInfo()
    {
        GUIGraffitiManager.RemoveVariantAndMakerInfo();
    }

	/// <summary>
	/// Invoked at the very start of every OnGUI event, even while the GUI is hidden.
	/// </summary>
	public static RenderDelegate Render;

    // Temporarily Hide the entire GUI
    public bool HIDE_ENTIRE_GUI = false;
    /// <summary>
    /// Holds the last non-empty GUI.tooltip seen at the end of a Repaint, or null. _SetupToolTip
    /// reads it on the next frame to keep a tooltip up while the mouse button is in use.
    /// </summary>
    private string previousTooltip;

    /// <summary>
    /// Set by _SetupToolTip and cleared by both DrawTooltip methods, so a tooltip must be set up
    /// again on every event.
    /// </summary>
    private bool isTooltipVisible = false;
    private float tooltipDisplayHeight = 15f;
    private float tooltipDisplayXOrigin;
    private float tooltipDisplayYOrigin;
    private float tooltipDisplayWidth;
    /// <summary>
    /// Padding used to enlarge the group in DrawTooltipAfterGroup and the label in the expanded
    /// DrawToolTip.
    /// </summary>
    private float expandedBuffer = 25f;
    private GUIStyle fpsDebugStyle;
    private GUIStyle animationDebugStyle;
    private bool displayFishNameLables;
    private CameraFade CameraFadeObject;
    public GameObject CameraFadeObjectPrefabRef;
    /// <summary>
    /// Set true to start the Times Square feed fade; FadeElementDown clears it once feedAlpha
    /// reaches 0. This class only ever lowers feedAlpha.
    /// </summary>
    public bool fadeFeedOut = false;
    public float feedAlpha = 1.0f;

    /// <summary>
    /// Returned by GetMenuHeight and used to shift the paused-animation debug labels left of
    /// centre.
    /// </summary>
    private int MenuHeight;

	/// <summary>
	/// Closes open rollouts and panels, unpauses critters and records the target sphere. It clears
	/// the visited user unless a gallery visit is starting. It also blocks and clears the event
	/// stream, then sets up the travel destination panel.
	/// </summary>
	public static void TravelToSphere(int sphere_id)
	{
		PelranoLog.Ben("travel to sphere - mastermanager " + sphere_id);

		GUIGraffitiManager.CloseSettingsRollout();
		GUIGraffitiManager.CloseSocialRollout();
		GUIGraffitiManager.ClosePanels();

        DynamicCritterManager.paused = false;
        // In Times Square the feed emitter is not told about the trip.
        if (!TimesSquareManager.isTimesSquare)
        {
            FeedEventEmitter.Singleton.TravelToHabitat(sphere_id);
        }
        SphereManager.startLoadingSphereID = sphere_id;

        if (!GUIStateManager.startVisitingUserGallery)
        {
            // -1 clears the visited user, so only a gallery visit keeps its target user.
            DynamicCritterManager.visitHabitatUserID = -1;
        }
        EventStreamManager.BlockAndClearEventStream();
        GUITravel.SetupDestinationPanel(sphere_id);
    }

    public Texture2D greyPixel;
    public Texture2D defaultAvatar;
    public Texture2D defaultGiftImage;
    public Texture2D defaultFlagImage;
    public Texture2D defaultFishImage;
    public Texture2D defaultSideMessageIcon;
    public Texture2D defaultSmallMessageIcon;
    public Texture2D defaultSmallFishMessageIcon;
    public Texture2D defaultSphereImage;
    public GUIContent emptyContent;

    private GUIStyle textTooltipStyle;

    void Awake()
    {
        // If several instances exist, the last one to run Awake becomes the singleton.
        singleton = this;
    }
    
    void Start()
    {
        CurrentUIObject = (GUIManagerBase)gameObject.GetComponent("GUIGraffitiManager");

        // CameraFadeObject comes from this prefab. DrawFullScreenFade calls DoOnGUI on it every
        // event, so the prefab must be assigned.
        GameObject cameraFadeGameObject = (GameObject)GameObject.Instantiate(CameraFadeObjectPrefabRef);
        CameraFadeObject = cameraFadeGameObject.GetComponent<CameraFade>();

        fpsDebugStyle = new GUIStyle();
        animationDebugStyle = new GUIStyle();

        // Missing preference defaults to 0, which means hidden. SetFishNameLabels writes the value
        // straight back and needs singleton, which Awake has already set.
        SetFishNameLabels(PlayerPrefs.GetInt(UserManager.DisplayNamesSetting, 0) > 0 ? true : false);
        textTooltipStyle = GUIMasterSkinRef.FindStyle("txt-tooltip-front");

        emptyContent = new GUIContent(String.Empty, String.Empty);
    }

    public static void InitGUI()
    {
        GUITravelWidget.InitializeTravelButtonData();
    }

    /// <summary>
    /// Unity calls this several times per frame, once per GUI event (Layout, Repaint, input). Only
    /// the steps guarded by a Repaint check run once per frame.
    /// </summary>
    void OnGUI()
    {
        if (Render != null)
        {
            Render();
        }
        
        if (!HIDE_ENTIRE_GUI)              
        {
            DrawDebugData();
            
            // Runs only once. For example, an x scale of 0.9 triggers the resize, and the flag is
            // never cleared, so a later larger scale does not undo it.
            if (!isGUIScaledForLowerRes && GUIGraffitiManager.GetXScale() <= 0.92)
            {
                UpdateMainUIForLowerResScreen();                
            }            
            CurrentUIObject.PelranoOnGUI();
        }
        else
        {
            // While the GUI is hidden, only Times Square screens with a countdown or feeds panel
            // draw anything here, and not during the intro camera.
            if (TimesSquareManager.isTimesSquare)
            {
                if (TimesSquareManager.hasCountdownPanel || TimesSquareManager.hasFeedsPanel)
                {
                    if (!CameraManager.IsInIntroCamMode())
                    {
                        // feedAlpha is lowered by FadeElementDown once a frame, on the Repaint
                        // event, so the fade runs at 0.9 per second however many events arrive.
                        if (fadeFeedOut && Event.current.type == EventType.Repaint)
                        {
                            feedAlpha = FadeElementDown(feedAlpha);
                        }

                        // Applying feedAlpha to GUI.color fades the activity panel. At 60 fps each
                        // Repaint subtracts about 0.015, so a fade from 1.0 takes about 1.1
                        // seconds.
                        Color c = GUI.color;
                        c.a = feedAlpha;
                        GUI.color = c;


                        GUIActivityPanel.DrawActivityPanel();
                        // With feeds only, just the ticker is drawn; when a countdown panel
                        // exists, the countdown wins.
                        if (TimesSquareManager.hasFeedsPanel && !TimesSquareManager.hasCountdownPanel)
                        {
                            GUICountdown.DrawTickerOnly(feedAlpha);
                        }
                        else if (TimesSquareManager.hasCountdownPanel)
                        {
                            GUICountdown.DrawCountdown(feedAlpha);
                            c.a = 1f;
                            GUI.color = c;
                        }
                        
                        // Restores opaque white so the alpha does not leak into later drawing.
                        GUI.color = new Color(1f, 1f, 1f, 1f);
                    }
                }
            }
        }
        // Drawn whether or not the GUI is hidden.
        DrawNetworkFailureImage();

        if (Event.current.type == EventType.Repaint)
        {
            // Read on Repaint because GUI.tooltip is filled in while controls draw. An empty value
            // is stored as null.
            if (GUI.tooltip != String.Empty)
            {
                previousTooltip = GUI.tooltip;
            }
            else
            {
                previousTooltip = null;
            }
        }

        // force this stuff to draw on top always 
        DrawFullScreenFade();
    }

    private void UpdateMainUIForLowerResScreen()
    {
        isGUIScaledForLowerRes = true;        

        GUIPersonalPanel.UpdateButtonSizeForLowerRes();
        GUITopRow.UpdateForLowerResolution();
    }
    
    #region Debug Display
    /// <summary>
    /// The FPS label sits 65 pixels above the bottom of the screen area, coloured from the FPS
    /// text's material. The animation name and time labels appear only while the simulation is
    /// paused and the intro camera is off.
    /// </summary>
    private void DrawDebugData()
    {
        if (DebugDisplay.getFPSGuiText() != null)
        {
            fpsDebugStyle.normal.textColor = DebugDisplay.getFPSGuiText().material.color;
            GUI.Label(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset + CameraManager.ScreenHeight - 15 - 50f, 100, 20), new GUIContent(DebugDisplay.getFPSGuiText().text), fpsDebugStyle);
        }

        if (!CameraManager.IsInIntroCamMode())
        {
            if (SimInstance.Instance.IsSimPaused())
            {
                animationDebugStyle.normal.textColor = Color.green;
                animationDebugStyle.fontSize = 20;
                GUI.Label(new Rect(CameraManager.ScreenWidth * 0.5f - MenuHeight, CameraManager.ScreenHeight - 90, 400, 20), new GUIContent(CritterAnimationBase.animationString), animationDebugStyle);
                GUI.Label(new Rect(CameraManager.ScreenWidth * 0.5f - MenuHeight, CameraManager.ScreenHeight - 70, 400, 20), new GUIContent(CritterAnimationBase.animationTime), animationDebugStyle);
            }
        }
    }
    #endregion

    #region FullScreen Camera Fade
    private void DrawFullScreenFade()
    {
        // Resets colour first so the fade is not tinted by alpha left over from earlier drawing.
        GUI.color = Color.white;
        CameraFadeObject.DoOnGUI();
    }

    /// <summary>
    /// In preview no fade happens and finished_func runs immediately with arg; otherwise the
    /// callback and arg are handed to CameraFade.StartFade.
    /// </summary>
    public static void StartCameraFadeToBlack(float fade_time, FadeFinishedFunc finished_func, object arg)
    {
        if (AppBase.Instance.RunningAsPreview())
        {
            if (finished_func != null)
            {
                finished_func(arg);
            }
        }
        else
        {
            singleton.CameraFadeObject.StartFade(Color.black, fade_time, finished_func, arg);
        }
    }

    public static void StartCameraFadeFromBlack(float fade_time, FadeFinishedFunc finished_func, object arg)
    {
        if (AppBase.Instance.RunningAsPreview())
        {
            if (finished_func != null)
            {
                finished_func(arg);
            }
        }
        else
        {
            // Fading toward Color.clear uncovers the scene again.
            singleton.CameraFadeObject.StartFade(Color.clear, fade_time, finished_func, arg);
        }
    }

    public static bool IsCameraFadeActive()
    {
        return singleton.CameraFadeObject.IsCameraFadeActive();
    }
    /// <summary>
    /// Switches OnGUI to the hidden branch, which draws only the Times Square panels.
    /// </summary>
    public static void HideEntireUI()
    {
        singleton.HIDE_ENTIRE_GUI = true;
    }

    public static void RevealEntireUI()
    {
        singleton.HIDE_ENTIRE_GUI = false;
    }

    /// <summary>
    /// Every call sets fadeFeedOut, so calling it also starts a fade. For example, 0.01 minus 0.9 ×
    /// 0.02 gives -0.008, which is clamped to 0 and clears the flag. A result of exactly 0 keeps
    /// the flag set until the next call.
    /// </summary>
    public float FadeElementDown(float frameAlpha)
    {
        fadeFeedOut = true;
        frameAlpha -= 0.9f * Time.deltaTime;
        if (frameAlpha < 0f)
        {
            frameAlpha = 0f;
            fadeFeedOut = false;
        }

        return frameAlpha;
    }
    #endregion

    #region Helper Functions
    public static int GetMenuHeight()
    {
        // Returns 0 when no singleton exists yet.
        if (singleton == null)
        {
            return 0;
        }

        return singleton.MenuHeight;
    }

	/// <summary>
	/// Saves the choice to PlayerPrefs as 1 or 0 and caches it on the singleton.
	/// </summary>
	public static void SetFishNameLabels(bool isVisible)
	{
        PlayerPrefs.SetInt(UserManager.DisplayNamesSetting, isVisible? 1: 0);
		singleton.displayFishNameLables = isVisible;
	}
	
	public static bool DisplayFishNameLabels()
	{
		return singleton.displayFishNameLables;
	}
    
    
    public static bool IsTooltipSetup()
    {
        return (singleton.isTooltipVisible);
    }

    /// <summary>
    /// Draws the tooltip at its recorded position unless its text is "NO HOVER". It always clears
    /// the flag afterwards.
    /// </summary>
    public static void DrawTooltipForGroup()
    {
        if (singleton.isTooltipVisible && GUI.tooltip != "NO HOVER")
        {
            singleton.DrawToolTip(false);
        }
        singleton.isTooltipVisible = false;
    }

	/// <summary>
	/// The group is shifted up and left by expandedBuffer and enlarged by it. For example,
	/// (100,200,300,40) with a buffer of 25 becomes (75,175,325,65).
	/// </summary>
	public static void DrawTooltipAfterGroup(float groupXOrigin, float groupYOrigin, float groupWidth, float groupHeight)
    {
		if (singleton.isTooltipVisible)
		{
			GUI.BeginGroup(new Rect(groupXOrigin - singleton.expandedBuffer, groupYOrigin - singleton.expandedBuffer, groupWidth + singleton.expandedBuffer, groupHeight + singleton.expandedBuffer));
			singleton.DrawToolTip(true);
			GUI.EndGroup();
		}
        singleton.isTooltipVisible = false;
    }

    public static void SetupToolTip(float Xorigin, float Yorigin, float iconWidth, string intendedTooltip)
    {
        singleton._SetupToolTip( Xorigin, Yorigin, iconWidth, intendedTooltip);
    }
    
    private void _SetupToolTip(float Xorigin, float Yorigin, float iconWidth, string intendedTooltip)
    {
        // Layout events leave all tooltip state untouched.
        if (Event.current.type == EventType.Layout)
        {
            return;
        }

        isTooltipVisible = true;
        
        // Keep tooltip around after mouse is gone (so we can mouse buttons linked to tooltips)        
        if (Event.current.type == EventType.Repaint)
        {
            if (GUI.tooltip != String.Empty)
            {
                GUIGraffitiManager.SetCursorOverUIButton();
                GUIGraffitiManager.SetMouseHoverSetTooltip(true);
            }
            else
            {
                if (!String.IsNullOrEmpty(previousTooltip))
                {
                    if (AgentInteractionManager.isPlayedHoldingDownMouseButton()
                        || InputManager.GetKeyDown("mouse 0") || Input.GetKeyUp("mouse 0"))
                    {
                        // Restoring the text lets the intendedTooltip comparison below match.
                        GUI.tooltip = previousTooltip;
                        GUIGraffitiManager.SetCursorOverUIButton();
                        GUIGraffitiManager.SetMouseHoverSetTooltip(true);
                    }
                    else
                    {
                        GUIGraffitiManager.SetMouseHoverSetTooltip(false);
                        isTooltipVisible = false;
                        return;
                    }
                }
                else
                {
                    GUIGraffitiManager.SetMouseHoverSetTooltip(false);
                    isTooltipVisible = false;
                    return;
                }
            }
        }

        // Each call overwrites isTooltipVisible, so a later call that does not match hides the
        // tooltip. The draw call must follow the matching setup directly.
        if (GUI.tooltip == intendedTooltip)
        {
            tooltipDisplayWidth = iconWidth;
            tooltipDisplayXOrigin = Xorigin;
            tooltipDisplayYOrigin = Yorigin;
            isTooltipVisible = true;
        }
        else
        {
            isTooltipVisible = false;
        }

    }
    
    private void DrawToolTip(bool expanded)
    {
        if (expanded)
        {
            // The buffers cancel on x. For example, width 80, origin (10,20), height 15 and buffer
            // 25 give the rect (10,32.5,130,40), placed inside the group that
            // DrawTooltipAfterGroup opens.
            float x_size = tooltipDisplayWidth + expandedBuffer * 2;
            float xOrigin = tooltipDisplayXOrigin + expandedBuffer - expandedBuffer;
            
            float y_size = tooltipDisplayHeight + expandedBuffer;
            float yOrigin = tooltipDisplayYOrigin + expandedBuffer - (expandedBuffer / 2);

            GUI.Label(new Rect(xOrigin, yOrigin, x_size, y_size), GUI.tooltip, textTooltipStyle);
        }
        else
        {
            GUI.Label(new Rect(tooltipDisplayXOrigin, tooltipDisplayYOrigin, tooltipDisplayWidth, tooltipDisplayHeight), GUI.tooltip, textTooltipStyle);
        }
    }
    #endregion

    private void DrawNetworkFailureImage()
    {
        // The screen must be larger than 900 by 600 on both axes for the full-size image. For
        // example, 1280x720 gives (190,60,900,600), while 900x700 gives the 450x300 size.
        // GUI.color stays at 0.65 alpha until DrawFullScreenFade resets it.
        if (networkFailureDetected && CameraManager.IsInIntroCamMode())
        {
            GUI.color = new Color(1, 1, 1, 0.65f);
            int screenwidth = CameraManager.ScreenWidth;
            int screenheight = CameraManager.ScreenHeight;

            int center_x = screenwidth / 2;
            int center_y = screenheight / 2;

            Rect rect;
            if (screenwidth > 900 && screenheight > 600)
            {
                rect = new Rect(center_x - 450, center_y - 300, 900, 600);
            }
            else
            {
                rect = new Rect(center_x - 225, center_y - 150, 450, 300);
            }

            GUI.Label(rect, failureTexture);
        }        
    }

    public Texture2D failureTexture;



    private void UpdateNetworkDot(int status)
    {
        GUIActivityPanel.UpdateConnectionState(status);
    }

    /// <summary>
    /// Does nothing before Awake and passes the status on as an int.
    /// </summary>
    public static void StaticUpdateNetworkStatusDot(PingStatus status)
    {
        if (singleton == null)
        {
            return;
        }

        singleton.UpdateNetworkDot((int)status);
    }

    public static void StaticNetworkFailureInicator(bool state)
    {
        networkFailureDetected = state;
    }
}

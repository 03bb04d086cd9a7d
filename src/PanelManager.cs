/*
 * Panel pairs a WebBrowserView with a default URL and tracks whether its page has finished
 * loading. PanelManager keeps a static, name-keyed table of such panels and a hidden view kept
 * apart from that table. InitDefaultPanels fills the table from named scene objects and creates
 * the hidden view. LoginAndReload then loads a session URL carrying the user's auth token in the
 * hidden view, and when that finishes it calls Load on every panel. WhenPanelsAreLoaded polls
 * until every panel reports Loaded, and ShowPanel hides all panels before showing the one
 * requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Panel
{
    public WebBrowserView view;
    public string defaultUrl = string.Empty;
    public bool Loaded = false;
    private bool previousActiveState = false;

    public Panel(string url, WebBrowserView v)
    {
        defaultUrl = url;
        
        view = v;
        // New panels start inactive, and Load switches the view on only for the duration of a page
        // load.
        view.View.Active = false;
    }

    /// <summary>
    /// Restores the active state saved by Load, keeping a panel shown meanwhile active, and
    /// unsubscribes, so each Load handles exactly one finish event.
    /// </summary>
    private void LoadFinished(UWKView theView)
    {
        // A mismatch is only logged; the method still restores the view state and marks the panel
        // loaded.
        if (theView != view.View)
        {
            Debug.LogError("Mismatched view objects.");
        }

        // Example: a panel that was inactive before Load and that ShowPanel made visible during
        // loading stays active, while one that stayed hidden is switched back off.
        view.View.Active = previousActiveState || view.Visible;
        view.View.LoadFinished -= LoadFinished;

        Loaded = true;
    }

    /// <summary>
    /// The view is activated during loading so the page can finish, then returned to its earlier
    /// state, or left active if the panel was shown meanwhile.
    /// </summary>
    public void Load()
    {
        // The state is read before it is forced on, so that LoadFinished has something to restore.
        previousActiveState = view.View.Active;
        view.View.Active = true;
        // Cleared so PanelsAreLoaded reports false until this load's finish event arrives.
        Loaded = false;
        
        // The handler is attached before the load starts, so the finish event of this load reaches
        // it.
        view.View.LoadFinished += LoadFinished;
        view.LoadURL(defaultUrl);
    }
}

public class PanelManager
{
    public static LoginCompleteDelegate LoginComplete = null;
    /// <summary>
    /// Raised at the end of InitDefaultPanels, after the panel table has been filled.
    /// </summary>
    public static GenericDelegate DefaultPanelsInitialized = null;

    /// <summary>
    /// Stores web browser view panels.
    /// </summary>
    private static Hashtable panels = new Hashtable();
    
    // Log object.
    static private Log log = Log.GetLog(typeof(PanelManager).FullName);
    
    // We keep a hidden view around just for logging in.
	// Always do WhenPanelsAreLoaded() before LoginAndReload().
    static private GameObject hiddenViewObject = null;
    static private UWKView hiddenView = null;
    /// <summary>
    /// Set by InitDefaultPanels even when some or all panel objects could not be found;
    /// PanelsAreReady checks it first.
    /// </summary>
    static public bool Initialized = false;

    public static bool PanelIsVisible()
    {
        // Returns true as soon as any registered panel is visible, and false for an empty table.
        foreach(Panel p in panels.Values)
        {
            if (p.view.Visible)
            {
                return true;
            }
        }

        return false;
    }

    public static void UpdatePersonalPanelSize()
    {
        PelranoLog.Ben("UPDATE PERSONAL PANEL SIZES!!!!!");

        foreach (Panel panel in panels.Values)
        {
            WebBrowserView browser = panel.view;
            // Only panels flagged with linkToPersonalPanelWidth are resized; others keep their
            // size.
            if (browser.linkToPersonalPanelWidth)
            {
                // The vertical space taken above the panel; heights are reduced by it. Example:
                // baseOffset 40 and headerHeight 60 give 100.
                int panelVertOffset = browser.baseOffset + browser.headerHeight;
                // The whole resize is skipped when the width already equals half the screen width.
                // Example: on a 1920x1080 screen with an offset of 100, the width becomes 960, and
                // a height-linked panel gets 1024 - 100 = 924. On a 2560-wide screen the width of
                // 1280 is capped to 1024.
                if (browser.Width != CameraManager.ScreenWidth / 2)
                {
                    browser.Width = CameraManager.ScreenWidth / 2;

                    // 720p
                    if (browser.linkToPersonalPanelHeight && CameraManager.ScreenHeight >= 1024)
                        browser.Height = 1024 - panelVertOffset;
                    //1536p
                    else if(browser.Height > CameraManager.ScreenHeight - panelVertOffset)
                        browser.Height = CameraManager.ScreenHeight - panelVertOffset;

                    // Cap height at 1024
                    // Cap width at 1024
                    if (browser.Width >= 1024)
                        browser.Width = 1024;

                    // This final cap holds whichever height branch ran above, so the height never
                    // exceeds 1024 minus the offset.
                    if (browser.Height >= 1024 - panelVertOffset)
                        browser.Height = 1024 - panelVertOffset;

                    // The final sizes are copied onto the underlying view so that it matches the
                    // browser window.
                    browser.View.Width = browser.Width;
                    browser.View.Height = browser.Height;
                }
            }
        }
    }

    public static bool IsLargePanelVisible()
    {
        // Reads only the GUIStateManager flag and does not consult the panel table.
        if (GUIStateManager.isLargeWebviewVisible)
        {
            return true;
        }
        return false;
    }

    public static void HidePanels()
    {
        foreach (Panel p in panels.Values)
        {
            // Each panel is both hidden and deactivated; ShowPanel sets both back for the chosen
            // panel.
            p.view.Visible = false;
            p.view.View.Active = false;
        }
    }

    public static void PanelWasDrawn(WebBrowserView view)
    {
        // One-shot handler: on the first draw after ShowPanel it unsubscribes itself and brings
        // that view to the front.
        view.WindowWasDrawn -= PanelWasDrawn;
        view.View.BringToFront();
    }

    public static void ShowPanel(string panelName)
    {
        // Unknown names throw here, whereas GetPanel and IsVisible return null or false.
        if (!panels.ContainsKey(panelName))
            throw new System.Exception("No such panel:" + panelName);

        // Showing a panel that is already visible does nothing, so it is not subscribed to
        // WindowWasDrawn a second time.
        if (((Panel)panels[panelName]).view.Visible)
            return;

        // Hiding every panel first leaves the requested one as the only visible panel.
        HidePanels();

        ((Panel)panels[panelName]).view.WindowWasDrawn += PanelWasDrawn;
        ((Panel)panels[panelName]).view.View.Active = true;
        ((Panel)panels[panelName]).view.Visible = true;
    }

    public static void AddPanel(string panelName, WebBrowserView view, string defaultUrl)
    {
        // Hashtable.Add throws on a duplicate key, so each panel name can be registered only once.
        panels.Add(panelName, new Panel(defaultUrl, view));
    }

    public static Panel GetPanel(string panelName)
    {
        if (panels.ContainsKey(panelName))
        {
            return (Panel)panels[panelName];
        }
        
        return null;
    }

    public static bool IsVisible(string panelName)
    {
        if (panels.ContainsKey(panelName))
        {
            return ((Panel)panels[panelName]).view.Visible;
        }

        return false;
    }

    public static Hashtable GetPanels()
    {
        // Returns the live table rather than a copy, so any change a caller makes affects the
        // manager.
        return panels;
    }

    static private void OnWindowShown(Rect rect)
    {
        // While a panel window is shown, its rectangle is registered with the click validator;
        // OnWindowHidden removes the same rectangle.
        AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, rect));
    }

    static private void OnWindowHidden(Rect rect)
    {
        AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
    }

    static private void OnCloseButtonClicked()
    {
        GUIStateManager.CloseWebkitViewWithAudio();
    }

    public static void InitDefaultPanels()
    {
        log.Trace("Initializing default panels.");

        // Reuses a scene object named "PanelManager" if one exists; otherwise it creates one to
        // hold the hidden view.
        hiddenViewObject = GameObject.Find("PanelManager");
        if (hiddenViewObject == null)
            hiddenViewObject = new GameObject("PanelManager");

        hiddenView = hiddenViewObject.GetComponent<UWKView>();
        // The hidden view is configured only when it is first added, so later calls keep the
        // existing component and its settings.
        if (hiddenView == null)
        {
            hiddenView = hiddenViewObject.AddComponent<UWKView>();
            hiddenView.Name = "HiddenView";
            // Views must have a non-zero size to work on Android!
            hiddenView.Width = 256;
            hiddenView.Height = 256;
            hiddenView.SmartRects = true;
            hiddenView.URL = string.Empty;
            hiddenView.Active = false;
        }

        // Panel names map to URLs under the API base URL. Each name also gives the scene object to
        // look for, e.g. "Store" looks up "StorePanel".
        Dictionary<string, string> tempDictionary = new Dictionary<string, string>();
        tempDictionary["Store"] = NetworkManager.Singleton.api.baseURL + "/store";
        tempDictionary["Inventory"] = NetworkManager.Singleton.api.baseURL + "/inventory";
        tempDictionary["FacebookInvite"] = NetworkManager.Singleton.api.baseURL + "/facebookinvite";
        tempDictionary["FishInfo"] = NetworkManager.Singleton.api.baseURL + "/infopanel";
        tempDictionary["FAQ"] = NetworkManager.Singleton.api.baseURL + "/faq";

        foreach (KeyValuePair<string, string> panelEntry in tempDictionary)
        {
            GameObject go = GameObject.Find(panelEntry.Key + "Panel");
            // A missing object or component skips only that panel with a warning, so the table may
            // end up with fewer than five panels.
            if (go == null)
            {
                log.Warning("Could not locate a panel game object with name: " + panelEntry.Key + "Panel");
                continue;
            }

            WebBrowserView panelView = go.GetComponent<WebBrowserView>();
            if (panelView == null)
            {
                log.Warning("Panel game object " + panelEntry.Key + "Panel has no WebBrowserView component!");
                continue;
            }

            // Visibility and close events are wired before the panel is registered.
            panelView.WindowShown += OnWindowShown;
            panelView.WindowHidden += OnWindowHidden;
            panelView.CloseButtonClicked += OnCloseButtonClicked;
            AddPanel(panelEntry.Key, panelView, panelEntry.Value);
        }

        Initialized = true;

        if (DefaultPanelsInitialized != null)
            DefaultPanelsInitialized();
    }

    public static void LoadAllPanels()
    {
        log.Trace("Loading all panels...");

        // Starts a load on every registered panel; each Loaded flag turns true as that panel's
        // finish event arrives.
        foreach (Panel p in panels.Values)
        {
            log.Debug("Loading panel with url: " + p.defaultUrl);
            p.Load();
        }
    }

    private static void LoginFinished(UWKView view)
    {
        log.Trace("LoginFinished");
        // One-shot: the handler removes itself and deactivates the hidden view, then loads the
        // panels, so they load only after the session page has finished.
        hiddenView.LoadFinished -= LoginFinished;
        hiddenView.Active = false;

        LoadAllPanels();
    }

    public static void LoginAndReload()
    {
        log.Trace("Logging in in UWK with authtoken.");
        
        // InitDefaultPanels must have run first; otherwise the method logs an error and nothing is
        // loaded.
        if (hiddenView == null || !hiddenView.Valid)
        {
            log.Error("hiddenView is null or invalid!");
            return;
        }

        hiddenView.Active = true;
        hiddenView.LoadFinished += LoginFinished;
        // The auth token of the current user is passed as a query parameter on the session URL.
        hiddenView.LoadURL(NetworkManager.GetAPIURL("session") + "?authtoken=" + UserManager.MyUser.authtoken);
    }

    public static bool PanelsAreReady()
    {
        // Ready means initialized, with the hidden view and every panel view valid; load status is
        // not checked here.
        if (!Initialized || hiddenView == null || !hiddenView.Valid)
            return false;

        foreach (Panel p in panels.Values)
        {
            if (!p.view.View.Valid)
                return false;
        }

        return true;
    }

    public static bool PanelsAreLoaded()
    {
        // Loaded requires readiness plus the Loaded flag of every panel.
        if (!PanelsAreReady())
            return false;

        foreach (Panel p in panels.Values)
        {
            if (!p.Loaded)
                return false;
        }

        return true;
    }

    public static void WhenPanelsAreLoaded(Action callback)
    {
        // If the panels are already loaded, the callback runs synchronously. Otherwise the check
        // is rescheduled every 0.1 seconds through TimingManager, with no limit on retries.
        if (PanelsAreLoaded())
        {
            callback();
        }
        else
        {
            TimingManager.setTimeout(0.1f, () => { PanelManager.WhenPanelsAreLoaded(callback); });
        }
    }
}

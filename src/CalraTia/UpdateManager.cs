/*
 * Checks the running client's version and build against the server's versions list, sorts the
 * result into no update, optional or required, and shows a centered update prompt. VersionCheck's
 * response callback rebuilds versionCheckResult, starts EngageDownload when the chosen build has a
 * PC installer, and sets guiRespondToVersionChange to open the prompt. A required update, or one
 * without an installer, opens the prompt at once. EngageDownload saves the installer into a
 * per-user cache folder, and Completed records the file path, or clears the install URL, before
 * opening the prompt. OnGUI reads versionCheckResult on every pass, drawing the prompt and
 * reporting each choice to Metrics.
 */
using System;
using System.Collections;
using System.Net;
using System.IO;
using System.Linq;

using System.ComponentModel;

using System.Diagnostics;

namespace CalraTia
{

public class UpdateManager : PelranoBehavior
{
    /// <summary>
    /// Milliseconds a prompt stays up when the update is not required and no installer file is
    /// ready, measured with guiRespondToVersionTimer.
    /// </summary>
    private const int UITimeout = 15000;
    /// <summary>
    /// Raised with the new result at the end of every version response that gets past the fatal
    /// checks, whether or not an update was found.
    /// </summary>
    public VersionCheckResultChangedDelegate VersionCheckResultChanged;

    /// <summary>
    /// Master gate for OnGUI. It is set when VersionCheck or Completed opens the prompt, and
    /// cleared on timeout or when the user picks later.
    /// </summary>
    public bool guiRespondToVersionChange = false;

    /// <summary>
    /// Replaced with a fresh instance on every version response; Completed changes the instance
    /// carried in the download's user state rather than reading this field.
    /// </summary>
    public VersionCheckResult versionCheckResult = new VersionCheckResult();
    /// <summary>
    /// When false, OnGUI draws nothing for optional updates and returns before any GUI group is
    /// begun.
    /// </summary>
    public bool surfaceOptionalUpgrades = true;

   
    // GUI - Required and Optional Update Display
    Stopwatch guiRespondToVersionTimer = new Stopwatch();
    /// <summary>
    /// Set by the continue button while a required installer is still downloading. It hides the
    /// prompt only in that downloading state, so the prompt reappears once installFile is set.
    /// </summary>
    private bool haveDismissedRequiredInformMessage = false;
    public UnityEngine.GUISkin GUISkinRef;
    private int messageXPos;
    private int messageYPos;
    /// <summary>
    /// Prompt size in pixels; OnGUI derives every other position from these on each pass.
    /// </summary>
    public int messageWidth = 650;
    public int messageHeight = 440;
    
    /// <summary>
    /// OnGUI recomputes the button and text geometry each pass, so these fields hold only the last
    /// layout computed.
    /// </summary>
    private int button1XPos;
    private int button1YPos;
    private int button1Width = 140;
    private int button2XPos;
    private int button2YPos;
    private int button2Width = 106;
    private int buttonHeight = 50;
    private int buttonBuffer = 20;

    private int title_x_pos;
    private int title_y_pos = 15;
    private int title_width;
    private int title_height = 40;
    public string message_txt;
    private int message_txt_x_pos;
    private int message_txt_y_pos;
    private int message_txt_width;
    private int message_txt_height;

    /// <summary>
    /// Set only when VersionCheck opens the prompt immediately; download progress reaches the
    /// loading bar only while this is true.
    /// </summary>
    public bool showDownloadProgress = false; 


    // SINGLETON PATTERN
	private static Log log = Log.GetLog(typeof(UpdateManager).FullName);
	/// <summary>
	/// Created lazily by Singleton; the lock ensures that simultaneous first accesses build only
	/// one instance.
	/// </summary>
	static UpdateManager singleton = null;
	static object singletonLock = new object();

    public override void Start()
    {
        // The as-cast leaves GUISkinRef null if the UpdateSkin resource is missing or is not a
        // GUISkin.
        GUISkinRef = UnityEngine.Resources.Load("UpdateSkin") as UnityEngine.GUISkin; 
    }

    public override void Update()
    {

    }

	public static UpdateManager Singleton
	{
		get
		{
			// Double-checked locking. The unlocked test skips the lock once the instance exists,
			// and the test inside the lock stops a second thread from creating another instance.
			if (singleton == null)
			{
				lock (singletonLock)
				{
					if (singleton != null)
						return singleton;

					log.Trace ("Instantiating");
					singleton = new UpdateManager();
				}
			}

			return singleton;
		}
	}

	/// <summary>
	/// Draws a fixed box and makes the whole window a drag handle, since the drag rect is far
	/// larger than any window.
	/// </summary>
	void DoMyWindow (int windowID)
	{
		UnityEngine.GUI.Box (new UnityEngine.Rect (10, 10, 100, 90), "Loader Menu");
		UnityEngine.GUI.DragWindow(new UnityEngine.Rect (0, 0, 10000, 10000));
	}

    public override void OnGUI()
    {
        // Early exits, in order: prompt not engaged, nothing to update, another panel open, or a
        // required download that the user has already dismissed.
        if (!guiRespondToVersionChange) { return; }
        if (versionCheckResult.updateType == UpdateType.None) { return; }
        if (GUIStateManager.IsAnyNonUpdatePanelOpen()) { return; }

        if (versionCheckResult.updateType == UpdateType.Required 
            && versionCheckResult.installURL != null && versionCheckResult.installFile == null
            && haveDismissedRequiredInformMessage) {
            return; 
        }

        // timeout UI when not required. 
        long millisToTimeout = 0;
        // Only non-required prompts without a ready installer time out. Stopwatch.Start resumes
        // rather than resets, so time counts from the first start. Example: 4,200 ms elapsed
        // leaves 10,800 ms, which integer division shows as 10 seconds.
        if (versionCheckResult.updateType != UpdateType.Required
            && versionCheckResult.installFile == null )
        {
            millisToTimeout = UITimeout - guiRespondToVersionTimer.ElapsedMilliseconds;
            // On timeout the choice is reported as TimeoutNo and the prompt closes until another
            // check or a download completion reopens it.
            if (millisToTimeout <= 0) {
                Metrics.Report(new string[] {"UpdateChoice", "TimeoutNo"});
                guiRespondToVersionChange = false;
                GUIStateManager.CloseUpdateMessage();
                return; 
            }
        }

        message_txt = versionCheckResult.updateMessage ?? string.Empty;

        string title = null;
        string actionDescription = "Unknown";
        switch (versionCheckResult.updateType) 
        {
        // Optional updates place two buttons on either side of the center. With width 650, button
        // width 140 and buffer 20, button 1 starts at x 165 and button 2 at x 345.
        case UpdateType.Optional:
            if (! surfaceOptionalUpgrades) 
            {
                return;
            }

            if (versionCheckResult.installFile != null) 
            {
                title = "Update Ready to Install";
                actionDescription = "OptionalInstallYes";
            } 
            else 
            {
                title = "New Update Available!";
                message_txt += "\n\n(will timeout in " + millisToTimeout / 1000 + " seconds)";
                actionDescription = "OptionalYes";
            }
            button1XPos = (messageWidth / 2) - button1Width - buttonBuffer;
            button2XPos = (messageWidth / 2) + buttonBuffer;
            break;

        // Required updates center a single button (650/2 - 140/2 = 255) and pick one of three
        // states: no installer, installer downloading, or installer ready.
        case UpdateType.Required:
            button1XPos = (messageWidth / 2) - button1Width / 2;
            button2XPos = 0;
            if ( versionCheckResult.installURL == null )
            {
                title = "Update Required!";
                message_txt += "\n\n";
                actionDescription = "RequiredYes";
            }
            else if ( versionCheckResult.installFile == null ) 
            {
                title = "Required Update Downloading.";
                message_txt += "\n\n";
                actionDescription = "RequiredInstallDismiss";
            } 
            else
            {
                title = "Required Update Ready!";
                message_txt += "\n\nUpdate is now ready to install.";
                actionDescription = "RequiredInstallYes";
            }
            break;

        // Any other update type draws nothing.
        default:
            return;
        }

        // fix any created through TV 
        message_txt = message_txt.Replace("\\r", string.Empty);


		// Applies the skin to every GUI call in this pass; the named styles below, such as border,
		// install and later, are looked up in it.
		UnityEngine.GUI.skin = GUISkinRef; 


        // Centers the prompt on the screen size reported by CameraManager.
        messageXPos = (CameraManager.ScreenWidth / 2) - (messageWidth / 2);
        messageYPos = (CameraManager.ScreenHeight / 2) - (messageHeight / 2);

        // With the default height 440, button height 50 and buffer 20, the buttons sit at y 370.
        // The text starts at y 70 (15 + 40 + 15) and gets 300 pixels of height.
        button1YPos = messageHeight - buttonHeight - buttonBuffer;
        button2YPos = button1YPos;


        title_width = messageWidth;

        message_txt_x_pos = 0;
        message_txt_y_pos = title_y_pos + title_height + 15;    
        message_txt_width = messageWidth;
        message_txt_height = messageHeight - message_txt_y_pos - buttonHeight - buttonBuffer;

        // All later rects are relative to this group. No return occurs between here and EndGroup,
        // which keeps the two calls paired.
        UnityEngine.GUI.BeginGroup(new UnityEngine.Rect ((float)messageXPos, (float)messageYPos, (float)messageWidth, (float)messageHeight));

        // A full-size label draws the frame and carries the tooltip string NO HOVER.
        UnityEngine.GUI.Label(new UnityEngine.Rect(0, 0, (float)messageWidth, (float) messageHeight), new UnityEngine.GUIContent(string.Empty, "NO HOVER"), "border");

        // The tooltip area, just below the prompt, is set up only while GUIMasterManager reports
        // that none exists.
        if(! GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(0, 0+messageHeight, messageWidth, "NO HOVER");
        }

        UnityEngine.GUI.Label(new UnityEngine.Rect (title_x_pos, title_y_pos, title_width, title_height), title, (UnityEngine.GUIStyle) "txt-title");
        UnityEngine.GUI.Label(new UnityEngine.Rect (message_txt_x_pos, message_txt_y_pos, message_txt_width, message_txt_height), message_txt, (UnityEngine.GUIStyle) "txt-description");

        // While a required installer downloads, button 1 (continue) hides the prompt until the
        // file arrives, and both buttons move to side-by-side positions. Setting button2Width here
        // changes the field for all later passes.
        if (versionCheckResult.updateType == UpdateType.Required && 
            versionCheckResult.installURL != null && versionCheckResult.installFile == null)
        {
            button1XPos = (messageWidth / 2) - button1Width - buttonBuffer;
            button2XPos = (messageWidth / 2) + buttonBuffer;

            button2Width = button1Width;
            if(UnityEngine.GUI.Button(new UnityEngine.Rect(button1XPos, button1YPos, button1Width, buttonHeight), new UnityEngine.GUIContent(string.Empty, "NO HOVER"), "continue"))
            {
                Metrics.Report(new[] {"UpdateChoice", "RequiredInstallerPendingDismiss"});
                haveDismissedRequiredInformMessage = true;
            }
        } 
        else if (versionCheckResult.installFile != null)
        {
            // With a downloaded installer, the install button opens the local file through
            // ClientBrowser and then asks StartupObject for DelayedFrameQuit(10).
            if (UnityEngine.GUI.Button(new UnityEngine.Rect (button1XPos, button1YPos, button1Width, buttonHeight),
                new UnityEngine.GUIContent(string.Empty, "NO HOVER"), "install"))
            {
                Metrics.Report(new[] {"UpdateChoice", actionDescription});
				ClientBrowser.OpenLink(versionCheckResult.installFile);
                StartupObject.singleton.DelayedFrameQuit(10);
            }
        }
        else
        {
            // Without an installer, the upgrade button opens the server base URL joined with
            // updateURL, then requests the same delayed quit.
            if (UnityEngine.GUI.Button (new UnityEngine.Rect (button1XPos, button1YPos, button1Width, buttonHeight), 
                new UnityEngine.GUIContent(string.Empty, "NO HOVER"), "upgrade"))
            {
                Metrics.Report(new[] {"UpdateChoice", actionDescription});
				ClientBrowser.OpenLink(NetworkManager.Singleton.api.baseURL + versionCheckResult.updateURL);
                StartupObject.singleton.DelayedFrameQuit(10);
            }
        }

        // Second button: quit while a required installer downloads, later for optional updates,
        // and none for the other required states. Because && short-circuits, the later button is
        // never drawn for required updates.
        if (versionCheckResult.updateType == UpdateType.Required 
            && versionCheckResult.installURL != null && versionCheckResult.installFile == null)
        {
            if(UnityEngine.GUI.Button(new UnityEngine.Rect(button2XPos, button2YPos, button2Width, buttonHeight), new UnityEngine.GUIContent(string.Empty, "NO HOVER"), "quit"))
            {
                Metrics.Report(new[] {"UpdateChoice", "RequiredInstallerPendingQuit"});

                ClientBrowser.OpenLink(NetworkManager.Singleton.api.baseURL + versionCheckResult.updateURL);
                StartupObject.singleton.DelayedFrameQuit(10);
            }
        }
        else if (versionCheckResult.updateType != UpdateType.Required 
                 && UnityEngine.GUI.Button(new UnityEngine.Rect (button2XPos, button2YPos, button2Width, buttonHeight), new UnityEngine.GUIContent(string.Empty, "NO HOVER"), "later"))
        {
            // Later is reported as OptionalInstallNo when an installer was ready, otherwise as
            // OptionalNo.
            if (versionCheckResult.installFile != null)
            {
                Metrics.Report(new[] {"UpdateChoice", "OptionalInstallNo"});
            } 
            else 
            {
                Metrics.Report(new[] {"UpdateChoice", "OptionalNo"});
            }

            guiRespondToVersionChange = false;
            GUIStateManager.CloseUpdateMessage();
        }

        // The tooltip is drawn before EndGroup, so it uses the group's coordinates.
        GUIMasterManager.DrawTooltipForGroup();
        UnityEngine.GUI.EndGroup ();      

    }
		
    // return -1 if a < b, 1 if greater, 0 if same
    public static int VersionComparison(string va, string vb)
    {
        string[] aa = va.Split('.');
        string[] bb = vb.Split('.');
        for (int i = 0; i < 3; i++)
        {
            int a = 0;
            int b = 0;
            if (aa.Length > i) {Int32.TryParse(aa[i], out a);}
            if (bb.Length > i) {Int32.TryParse(bb[i], out b);}
            if (a < b)
            {
                return -1;
            }
            else if (a > b) {
                return 1;
            }
        }
        return 0;
    }

    public static bool ServerMeetsMinimumRequirements(string serverVersion, string minAllowedVersion)
    {
        // True when serverVersion equals or exceeds minAllowedVersion; for example, 3.1 against
        // 3.0.9 is true.
        return (VersionComparison(serverVersion, minAllowedVersion) >= 0);
    }

    /// <summary>
    /// Returns as soon as the request is sent; all the work happens in the response callback. A
    /// network failure, an unparseable body, a missing group version or an empty versions list each
    /// end the game through GameStateManager.Fatal with a Quit resolution.
    /// </summary>
    public void VersionCheck(string groupName, string myVersion, string myBuild)
    {
		HTTP.Request request = new HTTP.Request("get", NetworkManager.GetAPIURL("versions"));
        request.Send((HTTP.Request r) => {
            if (NetworkManager.Singleton.NetworkError(r)) {
                GameStateManager.SetErrorResolutionType(ErrorResolutionType.Quit);
                GameStateManager.Fatal("VersionCheck failed, cannot continue.");
                return;
            }

            Hashtable ht = r.response.Object;
            if (ht == null)
            {
                GameStateManager.SetErrorResolutionType(ErrorResolutionType.Quit);
                GameStateManager.Fatal("Could not parse versions from server, cannot continue.");
                return;
            }

            // An unknown group falls back to public, with an error logged; if public is missing
            // too, the check is fatal.
            string assignedVersion = (string)ht[groupName];
            if (assignedVersion == null) {
                if (groupName != "public") {
                    log.Error("Could not locate version groupName (" + groupName + ") in the versions response from the server; using public.");
                    groupName = "public";
                    assignedVersion = (string)ht[groupName];
                }
                if (assignedVersion == null) {
                    GameStateManager.SetErrorResolutionType(ErrorResolutionType.Quit);
                    GameStateManager.Fatal("Could not find group information in the versions response from the server; cannot continue.");
                    return;
                }
            }

            log.Trace("Looking for version [" + assignedVersion + "] for group: " + groupName);

            ArrayList versions = (ArrayList)ht["versions"];
            if (versions == null || versions.Count < 1) {
                GameStateManager.SetErrorResolutionType(ErrorResolutionType.Quit);
                GameStateManager.Fatal("Could not check version - no valid versions to compare to.");
                return;
            }

            // The previous result is dropped here, including any installFile from an earlier
            // download.
            versionCheckResult = new VersionCheckResult();

            // Loop through the versions in the response data.  For each version after the matched version, iterate through the build information, checking for matches between group's assigned verion/build, and the version & build of the running client.  
            // Once found, stop - the client doesn't need data for any version/build later than its own
            bool foundMatchingVersion = false;
            bool comparisonComplete = true;

            // short circuit if the compiled version number is newer than where we're trying to be; 
            int cmp = VersionComparison(myVersion, assignedVersion);
            log.Trace("Result of comparing myself (" + myVersion + ") to assigned (" + assignedVersion + ") is:"  + cmp);
            // A client newer than its assigned version skips the scan, so no update is recorded,
            // though the change callback still runs.
            if (cmp > 0)
            {
                log.Info("Skipping version check because we are running " + myVersion + ", which is newer than " + assignedVersion);
                comparisonComplete = false;
            }
                        
            // Entries before the assigned version are skipped; from there on, each build is
            // scanned until the client's own version and build are met. Example: client 1.2 build
            // 7, assigned 1.2 with builds 9, 8, 7. Build 9 supplies the URLs and its changes,
            // build 8 adds its changes, and build 7 ends the scan.
            for (int i = 0; comparisonComplete && i < versions.Count; i++) {
                Hashtable vht = (Hashtable)versions[i];

                string version = (string)vht["version"];
                if (version == assignedVersion) {
                    foundMatchingVersion = true;
                }

                if (!foundMatchingVersion) {
                    continue;
                }

                // Every scanned version and build entry needs a boolean required value; the
                // unboxing cast throws if that value is absent or of another type.
                bool versionRequired = (bool)vht["required"];
                bool myVersionMatchesAssigned = (myVersion == version);

                ArrayList builds = (ArrayList)vht["builds"];
                if (builds == null) {
                    continue;
                }

                for (int k = 0; comparisonComplete && k < builds.Count; k++) {
                    Hashtable bht = (Hashtable)builds[k];
                    string b = (string)bht["id"];
                    bool buildRequired = (bool)bht["required"];
                    bool myBuildMatchesAssigned = (b == myBuild); 

                    // Reaching the client's own build ends both loops. That build's force-upgrade
                    // flag alone can make the update required, even when nothing newer was
                    // scanned.
                    if (myVersionMatchesAssigned && myBuildMatchesAssigned) {
                        comparisonComplete = false;
                        bool forceUpgrade = false;

                        if (bht.ContainsKey("force-upgrade")) {
                            forceUpgrade = (bool)bht["force-upgrade"];
                        }
                        if(forceUpgrade)
                        {
                            versionCheckResult.updateType = UpdateType.Required;
                            log.Trace("Forcing upgrade: " + forceUpgrade);
                        }
                        break;
                    }

                    // Only the first scanned build fills in the URLs, since the type is no longer
                    // None afterwards; the installer URL is taken from the pc entry.
                    if (versionCheckResult.updateType == UpdateType.None) {
                        versionCheckResult.updateURL = (string)bht["url"];

                        Hashtable installht = (Hashtable)bht["installer"];
                        string iu = null;
                        if (installht != null) {
                            iu = (string)installht["pc"];
                            if (iu != null) {
                                versionCheckResult.installURL = NetworkManager.GetAssetURL(iu);
                            }
                        }
                        if (versionCheckResult.installURL != null) {
                            log.Trace("install URL is " + versionCheckResult.installURL);
                        }
                        versionCheckResult.updateType = UpdateType.Optional;
                    }

                    // A required flag counts at version level for other versions and at build
                    // level within the client's own version.
                    if ((!myVersionMatchesAssigned && versionRequired) || (myVersionMatchesAssigned && buildRequired)) {
                        versionCheckResult.updateType = UpdateType.Required;
                    }


                    // Changes from every scanned build accumulate, one per line, each with a
                    // two-space indent.
                    ArrayList changes = (ArrayList)bht["changes"];
                    if (changes != null) {
                        for (int l = 0; l < changes.Count; l++) {
                            if (versionCheckResult.updateMessage == null) {
                                versionCheckResult.updateMessage = string.Empty;
                            }
                            versionCheckResult.updateMessage += "  " + (string)changes[l] + "\n";
                        }
                    }
                }

                // After the client's own version has been processed the scan stops, even if its
                // build was not listed.
                if (myVersionMatchesAssigned) {
                    comparisonComplete = false;
                }
            }

            // Tell GUIStateManager what's up, if it cares; 
            if (versionCheckResult.updateType != UpdateType.None)
            {

                // A found installer starts downloading immediately, even for an optional update.
                if (versionCheckResult.installURL != null)
                {
                    EngageDownload (versionCheckResult);

                }

                // The prompt opens now for required updates or when there is no installer; an
                // optional update with an installer waits for Completed. Opening here also turns
                // on the loading bar, so a required download shows its progress.
                if (versionCheckResult.updateType != UpdateType.Optional || versionCheckResult.installURL == null)
                {
                    showDownloadProgress = true; 
                    GUIGraffitiManager.SetLoadingPercentageActive (true);
                    GUIGraffitiManager.SetLoadingPercentage(0.0f);
                    log.Trace ("Engaging version UI...");
                    guiRespondToVersionChange = true;
                    guiRespondToVersionTimer.Start();
                    GUIStateManager.OpenUpdateMessage();
                }
            }

            // Runs after any update handling, including when no update was found.
            if (VersionCheckResultChanged != null)
            {
                log.Trace ("Engaging version change callback...");
                VersionCheckResultChanged (versionCheckResult);
            }

            log.Trace("Version Response:\n" +
                versionCheckResult.ToString());
        });
    }

    /// <summary>
    /// Saves the installer into elneDexCache under the user's application-data folder, named after
    /// the last URL segment, and creates the folder if needed. The URL is read from the
    /// versionCheckResult field. The result object and target path travel as the download's user
    /// state for Completed.
    /// </summary>
    public void EngageDownload(VersionCheckResult result)
    {
        log.Trace ("EngageDownload:" + versionCheckResult.installURL);
        WebClient wc = new WebClient();


        // store in Application/elneDexCache (Mac requires app/supports folder, anywhere on windows)


        string userPersistentPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        string installerFileName = versionCheckResult.installURL.Split('/').Last();
        string newCacheFolder = System.IO.Path.Combine(userPersistentPath, "elneDexCache");
        
        if (!Directory.Exists(newCacheFolder))
        {
            Directory.CreateDirectory(newCacheFolder);
        }
       

        newCacheFolder = System.IO.Path.Combine(newCacheFolder, installerFileName);

        Object[] list = {result, newCacheFolder};
        wc.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
        wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
        wc.DownloadFileAsync(new System.Uri(versionCheckResult.installURL), newCacheFolder, list);
    }

    /// <summary>
    /// Converts the 0-100 percentage to the 0-1 range for the loading bar; for example, 45 becomes
    /// 0.45.
    /// </summary>
    void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        log.Trace ("Progress downloading: " + e.BytesReceived + "," + e.TotalBytesToReceive + "," + e.ProgressPercentage);
        if (showDownloadProgress) {
            GUIGraffitiManager.SetLoadingPercentage (e.ProgressPercentage/100.0f);
        }
    }

    /// <summary>
    /// Runs once the download ends. It disposes the client, hides the loading bar if it was shown,
    /// records the outcome on the result taken from the user state, and reopens the prompt.
    /// </summary>
    void Completed(object sender, AsyncCompletedEventArgs e)
    {
        ((WebClient)sender).Dispose();
        if (showDownloadProgress) {
            GUIGraffitiManager.SetLoadingPercentageActive(false);
        }

        object[] list = e.UserState as object[];
        //in above completion event passed the same object that came in the main passed to the callback
        VersionCheckResult vcr = list[0] as VersionCheckResult;
        if (e.Error != null)
        {
            log.Warning("Download of installer failed: " + e.Error);
            // Clearing installURL makes OnGUI treat the update as having no installer, so it
            // offers the web update link instead.
            vcr.installURL = null; 
        }
        else
        {
		    // A non-null installFile switches OnGUI to the install button and turns off the
		    // timeout.
		    vcr.installFile = list[1] as string;
		    log.Info("THE Download completed successfully"); 
        }
        log.Trace("NOW Engaging version UI to open installer...");
        // Opens the prompt whether or not the download succeeded.
        guiRespondToVersionChange = true;
        guiRespondToVersionTimer.Start();
        GUIStateManager.OpenUpdateMessage();
    }
}

}

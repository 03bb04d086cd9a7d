using System;
using UnityEngine;

/// <summary>
/// Game state manager.
/// </summary>

//---------------------------------------------------------------------------------------------------------------
// S I N G L E T O N   C L A S S   M E T H O D S
//---------------------------------------------------------------------------------------------------------------

public class GameStateManager : SingletonBehaviour<GameStateManager>
{
	/// <summary>
	/// Runs before any static member of this class is first used, so the flag is set before the
	/// static error methods below reach Instance.
	/// </summary>
	static GameStateManager()
	{
		SingletonBehaviour<GameStateManager>.IsCreateInstance = true;
	}

	/// <summary>
	/// Restarting listeners always run before Restarted listeners.
	/// </summary>
	static public void Restart()
	{
		if( Restarting != null) 
			Restarting();

		// restarted effectively includes areas starting at the (rightful) spawn point and being first interactive.
		if( Restarted != null)
			Restarted();
	}

	static Log log = Log.GetLog(typeof(GameStateManager).FullName);
	
	private string errorMessage = null;
	private bool doRestart = false;
	private bool firstFatalHappened = false;
	private long numSubsequentFatals = 0;
	
	private ErrorResolutionType ResolutionType = ErrorResolutionType.Continue;
	public GUISkin GUISkinRef;
	
	private int messageXPos;
	private int messageYPos;
	private int buttonXPos;
	private int buttonYPos;
	
	public int messageWidth = 540;
	public int messageHeight = 240;
	public int buttonWidth = 140;
	public int buttonHeight = 51;
	
	private string buttonStyle = "continue";
	
	public bool surfaceErrors = true;
	
	private void Update()
	{
		// The flag is cleared before calling Restart, so a Restart that throws is not retried
		// every frame.
		if( doRestart)
		{
			doRestart = false;
			Restart();
		}
	}
	
	// metrics reporting and first fatal detection:
	static public FatalDelegate FatalOccurred;
	static public BasicDelegate UserAcknowledgedFatal;
	static public BasicDelegate Restarting;
	static public BasicDelegate Restarted;

	//---------------------------------------------------------------------------------------------------------------
	// S T A T I C   E R R O R   M E T H O D S
	//---------------------------------------------------------------------------------------------------------------
	// Fatal errors are reported to metrics, and can optionally present UI to user
	static public void Fatal(object obj)
	{
		// Uses the same text for the box and the log; a null obj throws here.
		Fatal(obj.ToString(), obj.ToString());
	}
	
	//---------------------------------------------------------------------------------------------------------------
	// Fatal errors are reported to metrics, and can optionally present UI to user
	static public void FatalQuit(object obj)
	{
		// The resolution is set first so that Fatal builds the button style from Quit. It stays
		// Quit for later errors until set again.
		SetErrorResolutionType(ErrorResolutionType.Quit);
		Fatal(obj);
	}
	
	//---------------------------------------------------------------------------------------------------------------
	// Fatal errors are reported to metrics, and can optionally present UI to user
	static public void Fatal(string uiMessage, string logMessage)
	{
		// metrics and game-level notification:
		if( SingletonBehaviour<GameStateManager>.Instance.firstFatalHappened == false)
		{
			// The flag is set before reporting, so a listener that calls Fatal again is only
			// counted. It is never cleared in this class, so only the first fatal opens the box.
			SingletonBehaviour<GameStateManager>.Instance.firstFatalHappened = true;
			Metrics.Report("FirstFatal", uiMessage, logMessage);
				
			if( FatalOccurred != null)
				FatalOccurred(uiMessage);
			
			// ui
			if( SingletonBehaviour<GameStateManager>.Instance.surfaceErrors)
			{
				SingletonBehaviour<GameStateManager>.Instance.errorMessage = uiMessage;
				GUIStateManager.OpenErrorMessage();
			}
		}
		else
		{
			// Later fatals keep the first message on screen; only their count shows.
			SingletonBehaviour<GameStateManager>.Instance.numSubsequentFatals++;
		}
		
		// Recomputed on every call and used as a GUIStyle name, e.g. Retry gives "retry".
		SingletonBehaviour<GameStateManager>.Instance.buttonStyle = SingletonBehaviour<GameStateManager>.Instance.ResolutionType.ToString().ToLower();
		log.Fatal(logMessage);
	}
	
	//---------------------------------------------------------------------------------------------------------------
	// Errors that quit can optionally present UI to user
	static public void ErrorQuit(string uiMessage)
	{
		SetErrorResolutionType(ErrorResolutionType.Quit);
		SingletonBehaviour<GameStateManager>.Instance.buttonStyle = SingletonBehaviour<GameStateManager>.Instance.ResolutionType.ToString().ToLower();
		
		// Later Fatal calls are then only counted, with no FatalOccurred and no metrics report.
		SingletonBehaviour<GameStateManager>.Instance.firstFatalHappened = true;
		if( SingletonBehaviour<GameStateManager>.Instance.surfaceErrors)
		{
			SingletonBehaviour<GameStateManager>.Instance.errorMessage = uiMessage;
			GUIStateManager.OpenErrorMessage();
		}
		
		log.Error(uiMessage);
	}
	
	//---------------------------------------------------------------------------------------------------------------
	public static void SetErrorResolutionType( ErrorResolutionType resolution_type)
	{
		SingletonBehaviour<GameStateManager>.Instance.ResolutionType = resolution_type;
	}
	
	//---------------------------------------------------------------------------------------------------------------
	// O N G U I   R E N D E R   A N D   I N P U T   M E T H O D S
	//---------------------------------------------------------------------------------------------------------------
	public void OnGUI()
	{
		// The skin is set before the null check, so it applies even when no box is drawn.
		GUI.skin = GUISkinRef;
		if( errorMessage == null)
			return;
		
		DrawErrorMessage();
	}
	
	//---------------------------------------------------------------------------------------------------------------
	private void DrawErrorMessage()
	{
		// Centres the box, e.g. a 1280 screen with width 540 gives 640 - 270 = 370.
		messageXPos = ((CameraManager.ScreenWidth/2) - (messageWidth/2));
		messageYPos = ((CameraManager.ScreenHeight/2) - (messageHeight/2));
		
		int padding = 20;
		
		// Group-relative, with the defaults: x = 270 - 70 = 200, y = 240 - 51 - 20 = 169.
		buttonXPos = (messageWidth/2)-(buttonWidth/2);
		buttonYPos = (messageHeight - buttonHeight) - padding;
		
		string titleString  = "ERROR";
		int titleXPos 		= 0;
		int titleYPos 		= 15;
		int titleWidth 		= messageWidth;
		int titleHeight 	= 30;
		
		string contentString = errorMessage;
		int contentXPos 	= 0;
		int contentYPos 	= titleYPos + titleHeight + 15;
		int contentWidth 	= messageWidth;
		// With the defaults, content starts at 60 and is 240 - 60 - 51 - 20 = 109 high.
		int contentHeight 	= (messageHeight - contentYPos) - buttonHeight - padding;
		
		// Appended to a local copy each frame, so errorMessage itself is left unchanged.
		if( numSubsequentFatals > 0)
			contentString += "\n\n (" + numSubsequentFatals + " additional issues) ";

		GUI.BeginGroup(new Rect(messageXPos,messageYPos,messageWidth,messageHeight));
		
			// add the action frame...
			GUI.Label(new Rect(0, 0, messageWidth, messageHeight), new GUIContent(string.Empty, "NO HOVER"), "border" );

			if( GUIMasterManager.IsTooltipSetup() == false )
				GUIMasterManager.SetupToolTip( 0, messageHeight, messageWidth, "NO HOVER");
			
			GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), titleString, "txt-title" );
			GUI.Label(new Rect(contentXPos, contentYPos, contentWidth, contentHeight), contentString, "txt-description" );
			
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, buttonWidth, buttonHeight), new GUIContent(string.Empty,"NO HOVER"), buttonStyle) )
		{
			ResolveErrorMessage();
		}
		
		GUIMasterManager.DrawTooltipForGroup();
		GUI.EndGroup();
	}
	
	//---------------------------------------------------------------------------------------------------------------
	private void ResolveErrorMessage()
	{
		// Listeners run while the message is still set.
		if( UserAcknowledgedFatal != null)
			UserAcknowledgedFatal();
		
		errorMessage = null;
		GUIStateManager.CloseErrorMessage();
		
		if( ResolutionType == ErrorResolutionType.Continue)
		{
			// Continue also cancels a restart that is still pending.
			doRestart = false;
		}
		else if( ResolutionType == ErrorResolutionType.Restart)
		{
			// The restart runs on the next Update, outside OnGUI.
			doRestart = true;
		}
		else if( ResolutionType  == ErrorResolutionType.Quit)
		{
			StartupObject.singleton.DelayedFrameQuit(20);
		}
	}
}

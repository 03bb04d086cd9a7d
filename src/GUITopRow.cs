using UnityEngine;

/// <summary>
/// Top row of buttons drawn as five IMGUI groups laid out left to right, except the last group,
/// which is pinned to the right screen edge.
/// </summary>
public class GUITopRow : GUIManagerBase
{
	private static GUITopRow singleton;
	
	public GUISkin GUISkinRef;

	public static float topRowVerticalBuffer = 25f;
	
	public float iconBufferHorizontal = 10f;
	
	public static float bigIconWidth = 69f;
	public static float bigIconHeight = 69f;
		
	public static float smallBtnWidth = 51f;
	public static float smallBtnHeight = 47f;
	
	/// <summary>
	/// Static initialisers run in declaration order, so the button sizes must be declared above the
	/// fields that copy them.
	/// </summary>
	private static float aboutBluWidth = smallBtnWidth;
	private static float aboutBluHeight = smallBtnHeight;
	public float aboutBluXPos;
	public float aboutBluYPos;
	
	private static float storeIconWidth = bigIconWidth;
	private static float storeIconHeight = bigIconHeight;
	public float storeIconXPos;
	public float storeIconYPos;
		
	private float group1Width;
	private float group1Height;
	public float group1XOrigin;
	public float group1YOrigin;
	public float group1HorizontalModifier = -1f;
	public float group1VerticalModifier = -1f;
		
	private float group2Width;
	private float group2Height;
	public float group2XOrigin;
	public float group2YOrigin;
	public float group2HorizontalModifier = 59f;
	public float group2VerticalModifier = -1f;
	
	public Texture2D cameraMiniFish;
	
	private static float randomCamWidth = bigIconWidth;
	private static float randomCamHeight = bigIconHeight;
	public float randomCamXPos;
	public float randomCamYPos;
		
	public float nextCamXPos;
	public float nextCamYPos;
	private static float nextCamWidth = bigIconWidth;
	private static float nextCamHeight = bigIconHeight;
	
	private string cameraIdentifier = string.Empty;
		
	private float group3Width;
	private float group3Height;
	public float group3XOrigin;
	public float group3YOrigin;
	public float group3HorizontalModifier = 59f;
	public float group3VerticalModifier = -1f;
		
	private static float photoWidth = bigIconWidth;
	private static float photoHeight = bigIconHeight;
	public float photoXPos;
	public float photoYPos;
	
	private float group4Width;
	private float group4Height;
	public float group4XOrigin;
	public float group4YOrigin;
	public float group4HorizontalModifier = 59f;
	public float group4VerticalModifier = -1f;
		
	private static float helpWidth = smallBtnWidth;
	private static float helpHeight = smallBtnHeight;
	public float helpXPos;
	public float helpYPos;
	
	private static float settingsWidth = smallBtnWidth;
	private static float settingsHeight = smallBtnHeight;
	public float settingsXPos;
	public float settingsYPos;
	
	private static float quitWidth = smallBtnWidth;
	private static float quitHeight = smallBtnHeight;
	public float quitXPos;
	public float quitYPos;
		
	private float group5Width;
	private float group5Height;
	public float group5XOrigin;
	public float group5YOrigin;
	public float group5HorizontalModifier = 59f;
	public float group5VerticalModifier = -1f;
		
	private GUIStyle aboutElneDexStyle;
	private GUIStyle storeStyle;
	private GUIStyle randomCamStyle;
	private GUIStyle nextCamStyle;
	private GUIStyle textCamNumStyle;
	private GUIStyle photoStyle;
	private GUIStyle helpStyle;
	private GUIStyle settingsStyle;
	private GUIStyle quitStyle;
	private GUIStyle travelOwnedStyle;
	private GUIStyle travelLockedStyle;
	
	private GUIContent aboutContent;
	private GUIContent storeContent;
	private GUIContent helpContent;
	private GUIContent followFishContent;
	private GUIContent nextViewContent;
	private GUIContent takePhotoContent;
	private GUIContent settingsContent;
	private GUIContent quitContent;

	/// <summary>
	/// Dims the store button to 0.25 while panels load and restores it to 1 once the load callback
	/// runs.
	/// </summary>
	private float storeButtonAlpha = 1f;	//susses out the 'store' button when the Store panel is opening, but still downloading.
	private float faqButtonAlpha = 1f;   	//susses out the 'help' button when the Help panel is opening, but still downloading.

	//-----------------------------------------
	// Unity's member functions
	//-----------------------------------------
	void Awake()
	{
		// The static draw entry points go through this instance, so only one GUITopRow may exist
		// in the scene.
		singleton = this;
		
		useGUILayout = false;
	}

	void Start()
	{
		//calculate positional data

		//group 1 -----------
		storeIconXPos = aboutBluXPos + aboutBluWidth + iconBufferHorizontal;
		
		group1Width = storeIconXPos + storeIconWidth;
		group1Height = storeIconHeight + GUITopRow.topRowVerticalBuffer;
		
		//group 2 -----------
		group2Width = GUITravelWidget.travelWidth * GUITravelWidget.singleton.numTravelBtns + (iconBufferHorizontal * (GUITravelWidget.singleton.numTravelBtns-1));
		GUITravelWidget.singleton.group2Width = group2Width;
		// Twice the travel button height plus the buffer, so the group has room for content below
		// the buttons.
		group2Height = (GUITravelWidget.travelHeight*2) + GUITopRow.topRowVerticalBuffer;
		GUITravelWidget.singleton.group2Height = group2Height;
		
		//group 3 -----------	
		nextCamXPos = randomCamXPos + randomCamWidth + iconBufferHorizontal;
		
		group3Width = nextCamXPos + nextCamWidth;
		group3Height = nextCamHeight + GUITopRow.topRowVerticalBuffer;

		//group 4 -----------
		group4Width = photoXPos + photoWidth;
		group4Height = photoHeight + GUITopRow.topRowVerticalBuffer;
		
		//group 5 -----------
		settingsXPos = helpXPos + helpWidth + iconBufferHorizontal;
		quitXPos = settingsXPos + settingsWidth + iconBufferHorizontal;
		
		group5Width = quitXPos + quitWidth;
		group5Height = nextCamHeight + GUITopRow.topRowVerticalBuffer;
		
		
		aboutElneDexStyle = GUISkinRef.FindStyle("abouttheblu");
		storeStyle = GUISkinRef.FindStyle("store");
		
		randomCamStyle = GUISkinRef.FindStyle("randomcam");
		nextCamStyle = GUISkinRef.FindStyle("nextcam");
		textCamNumStyle = GUISkinRef.FindStyle("txt-camnum");
		
		photoStyle = GUISkinRef.FindStyle("photo");
		helpStyle = GUISkinRef.FindStyle("help");
		settingsStyle = GUISkinRef.FindStyle("settings");
		quitStyle = GUISkinRef.FindStyle("quit");
				
		aboutContent = new GUIContent(string.Empty, "About");
		storeContent = new GUIContent(string.Empty, "Store");
		
		followFishContent = new GUIContent(string.Empty, "Follow Fish");
		nextViewContent = new GUIContent(string.Empty, "Next View");
		
		takePhotoContent = new GUIContent(string.Empty, "Take Photo");
		
		helpContent = new GUIContent(string.Empty, "Help");
		settingsContent = new GUIContent(string.Empty, "Settings");
		quitContent = new GUIContent(string.Empty, "Quit");
	}

	public static void UpdateForLowerResolution()
	{
		singleton._UpdateForLowerResolution();
	}

	void _UpdateForLowerResolution()
	{

		PelranoLog.Ben("UPDATE FOR LOWER RES");

        // Uses the travel widget's own buffer between buttons plus one icon buffer, in place of
        // the icon buffer used in Start.
        group2Width = (GUITravelWidget.travelWidth * GUITravelWidget.singleton.numTravelBtns) + iconBufferHorizontal + (GUITravelWidget.singleton.travelBufferHorizontal * (GUITravelWidget.singleton.numTravelBtns - 1));
        GUITravelWidget.singleton.group2Width = group2Width;

        // Removes the extra gaps between groups 1 to 4; group 5 keeps its own position because it
        // is anchored to the right edge.
        group4HorizontalModifier = 0f;
        group3HorizontalModifier = 0f;
        group2HorizontalModifier = 0f;
        group1HorizontalModifier = 0f;
        
		// Drops the gap between the two camera buttons, so group 3 narrows by
		// iconBufferHorizontal.
		nextCamXPos = randomCamXPos + randomCamWidth;

		group3Width = nextCamXPos + nextCamWidth;

		GUIPersonalPanel.UpdateButtonSizeForLowerRes();

    }


	//-----------------------------------------
	// Drawing functions
	//-----------------------------------------
	public static void DrawTopRow()
	{
		singleton._DrawTopRow();
	}

	void _DrawTopRow()
	{
		GUI.skin = GUISkinRef;

		// Kept so the dimmed alpha for store and help can be undone before the following controls
		// draw.
		Color originalGUIColor = GUI.color;


		group1XOrigin = CameraManager.ScreenLeft + group1HorizontalModifier;	
		group1YOrigin = CameraManager.ScreenVOffset + group1VerticalModifier;
		
		GUI.BeginGroup( new Rect(group1XOrigin, group1YOrigin, group1Width, group1Height) );
		{			
			if( GUI.Button( new Rect(aboutBluXPos, aboutBluYPos, aboutBluWidth, aboutBluHeight), aboutContent, aboutElneDexStyle) )
			{
				GUIStateManager.OpenAboutPanel();
			}
			
			// if there are no tool tips, setup About tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(aboutBluXPos, 	//x origin
											  aboutBluYPos + aboutBluHeight + 2, 	//y origin
											  aboutBluWidth, 	//width of either the title or the desc
											  "About");	//title text
			}

			// Scales the current alpha rather than replacing it, so any fade already applied to
			// the GUI still holds.
			GUI.color = new Color(originalGUIColor.r, originalGUIColor.g, originalGUIColor.b, originalGUIColor.a * storeButtonAlpha);

			if (GUI.Button(new Rect(storeIconXPos, storeIconYPos, storeIconWidth, storeIconHeight), storeContent, storeStyle))
			{
				// The loading notice is shown only when panels aren't ready yet; the store itself
				// opens from the callback in either case.
				if (!PanelManager.PanelsAreLoaded())
					GUIFloatingPanel.SetupPanelLoadingHelpPanel();

				storeButtonAlpha = 0.25f;

				
				PanelManager.WhenPanelsAreLoaded(() =>
				{
					GUIStateManager.OpenStore();

					storeButtonAlpha = 1;
				});
				
			}


			GUI.color = originalGUIColor;
			// if there are no tool tips, setup Store tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				// Unlike the other buttons, this tooltip sits 2 px above the icon's bottom edge
				// instead of 2 px below it.
				GUIMasterManager.SetupToolTip(storeIconXPos, 	//x origin
											  storeIconYPos + storeIconHeight - 2, 	//y origin
											  storeIconWidth, 	//width of either the title or the desc
											  "Store");	//title text
			}
			
			GUIMasterManager.DrawTooltipForGroup();	// the tool tip draws for this group, if there is one	
		}
		GUI.EndGroup();
		
		//	draw travle buttons group
		group2XOrigin = group1XOrigin + group1Width + (group2HorizontalModifier*GUIGraffitiManager.GetXScale());
		group2YOrigin = CameraManager.ScreenVOffset + group2VerticalModifier;		// vOffset corrects for screen height changes on iPods etc.	
			
		GUI.BeginGroup( new Rect(group2XOrigin, group2YOrigin, group2Width, group2Height) );
		{
			// Travel buttons are skipped until their data has loaded, leaving the group empty but
			// still taking up its space.
			if( GUITravelWidget.singleton.isTravelDataLoaded )
			{
				// travel earth, travel life or make a pet
				GUITravelWidget.DrawTravelButtons();
			}	
		}
		GUI.EndGroup();
		
		// the tool tip draws for this group, if there is one
		GUIMasterManager.DrawTooltipAfterGroup(group2XOrigin, group2YOrigin, group2Width, group2Height);
		
		//	draw camera buttons group
		group3XOrigin = group2XOrigin + group2Width + (group3HorizontalModifier*GUIGraffitiManager.GetXScale());
		group3YOrigin = CameraManager.ScreenVOffset + group3VerticalModifier;		// vOffset corrects for screen height changes on iPods etc.	
			
		GUI.BeginGroup( new Rect(group3XOrigin, group3YOrigin, group3Width, group3Height) );
		{	
			if( GUI.Button( new Rect(randomCamXPos, randomCamYPos, randomCamWidth, randomCamHeight), followFishContent, randomCamStyle))
			{
				GUIStateManager.FollowRandomFish();
			}
			
			// if there are no tool tips, setup Follow Fish tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(randomCamXPos, 	//x origin
											  randomCamYPos + randomCamHeight + 2, 	//y origin
											  randomCamWidth, 	//width of either the title or the desc
											  "Follow Fish");	//title text
			}

			if( GUI.Button( new Rect(nextCamXPos, nextCamYPos, nextCamWidth, nextCamHeight), nextViewContent, nextCamStyle))
			{
				GUIStateManager.GotoNextCamera();
			}

			// if there are no tool tips, setup Next View tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(nextCamXPos, 	//x origin
											  nextCamYPos + nextCamHeight + 2, 	//y origin
											  nextCamWidth, 	//width of either the title or the desc
											  "Next View");	//title text
			}
			
			if( !CameraManager.CurrentCameraFollowsTargets() )
			{		
				//	draw off-screen number
				int camNumber = CameraManager.GetCurrentCameraOrder() + 1;
				if( camNumber == -1 || camNumber == 0 )
					cameraIdentifier = string.Empty;
				else
					cameraIdentifier = GUIMasterManager.numberStrings[camNumber];
									
				GUI.Label(new Rect(nextCamXPos, nextCamYPos, nextCamWidth, nextCamHeight), cameraIdentifier, textCamNumStyle);
			}
			else
			{
				//	draw off-screen mini fish thumbnail
				float imgWidth = 17f;
				float imgHeight = 7f;
				
				float imgXPos = (nextCamXPos + (nextCamWidth/2)) - (imgWidth / 2);
				// Centred on the button's middle, as the X position is.
				float imgYPos = (nextCamYPos + (nextCamHeight/2)) - (imgHeight/2);			
				
				GUI.DrawTexture(new Rect(imgXPos, imgYPos, imgWidth, imgHeight), cameraMiniFish);
			}
			
			GUIMasterManager.DrawTooltipForGroup();	// the tool tip draws for this group, if there is one	
		}
		GUI.EndGroup();
	
		//	draw photo group
		group4XOrigin = group3XOrigin + group3Width + (group4HorizontalModifier*GUIGraffitiManager.GetXScale());
		group4YOrigin = CameraManager.ScreenVOffset + group4VerticalModifier;		// vOffset corrects for screen height changes on iPods etc.	
			
		GUI.BeginGroup( new Rect(group4XOrigin, group4YOrigin, group4Width, group4Height) );
		{	
			if( GUI.Button( new Rect(photoXPos, photoYPos, photoWidth, photoHeight), takePhotoContent, photoStyle))
			{
						
				// The report is sent before the photo is taken, so it is logged even if the
				// capture later fails.
				Metrics.Report(new string[]{
						"Photo",
						"Captured",
						string.Empty + UserManager.MyUser.userID.ToString() + " - " + UserManager.MyUser.nickname
					});
				
				GUIStateManager.TakePhoto();
			}
			
			// if there are no tool tips, setup Take Photo tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(photoXPos, 	//x origin
											  photoYPos + photoHeight + 2, 	//y origin
											  photoWidth, 	//width of either the title or the desc
											  "Take Photo");	//title text
			}
			
			GUIMasterManager.DrawTooltipForGroup();	// the tool tip draws for this group, if there is one	
		}
		GUI.EndGroup();
	
		//	draw bogey group
		group5XOrigin = CameraManager.ScreenWidth - group5Width + 5;	
		group5YOrigin = CameraManager.ScreenVOffset + group5VerticalModifier;
		
		GUI.BeginGroup( new Rect(group5XOrigin, group5YOrigin, group5Width, group5Height) );
		{

			GUI.color = new Color(originalGUIColor.r, originalGUIColor.g, originalGUIColor.b, originalGUIColor.a * faqButtonAlpha);

			if (GUI.Button(new Rect(helpXPos, helpYPos, helpWidth, helpHeight), helpContent, helpStyle))
			{
				if (!PanelManager.PanelsAreLoaded())
					GUIFloatingPanel.SetupPanelLoadingHelpPanel();

				faqButtonAlpha = 0.25f;
				
				PanelManager.WhenPanelsAreLoaded(()=>
				{
					GUIStateManager.OpenFAQ();
					faqButtonAlpha = 1;
				});
				
			}
			
			GUI.color = originalGUIColor;
			// if there are no tool tips, setup Help tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(helpXPos, 	//x origin
											  helpYPos + helpHeight + 2, 	//y origin
											  helpWidth, 	//width of either the title or the desc
											  "Help");	//title text
			}
			
			if( GUI.Button( new Rect(settingsXPos, settingsYPos, settingsWidth, settingsHeight), settingsContent, settingsStyle))
			{
				GUIStateManager.OpenAppSettings();
			}
			
			// if there are no tool tips, setup Settings tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(settingsXPos, 	//x origin
											  settingsYPos + settingsHeight + 2, 	//y origin
											  settingsWidth, 	//width of either the title or the desc
											  "Settings");	//title text
			}
			
			if( GUI.Button( new Rect(quitXPos, quitYPos, quitWidth, quitHeight), quitContent, quitStyle))
			{
				GUIStateManager.QuitApp();
			}	
			
			// if there are no tool tips, setup Quit tool tip
			if( !GUIMasterManager.IsTooltipSetup() )
			{
				GUIMasterManager.SetupToolTip(quitXPos, 	//x origin
											  quitYPos + quitHeight + 2, 	//y origin
											  quitWidth - 5, 	//width of either the title or the desc
											  "Quit");	//title text
			}
			
			GUIMasterManager.DrawTooltipForGroup();	// the tool tip draws for this group, if there is one	
		}
		GUI.EndGroup();
	}
}

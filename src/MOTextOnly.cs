/*
 * Defines six message objects for the message system: a plain text box with an OK button, a
 * variant that dismisses itself, two tutorial messages driven by events, a roamer-arrival card
 * with a fish image, and a World Ocean Day travel prompt. StartLoadingMessageData lays out the
 * message and fetches any asset. It then marks the message Loaded and passes its ID to
 * MessageManager.SendMessageToDisplay, or it leaves the start to outside events.
 * MessageDisplayManager then calls OnStart when the message becomes current, DrawMessage through
 * DrawUserMessage, and OnRemoval once the fade-out started by OnClick has finished. The tutorial
 * classes set GUIStateManager.isTutorialActive and fire static tutorial delegates, which the
 * ocean-day prompt watches to hold itself back until the tutorial is over.
 */
using System;
using UnityEngine;
using Ese.Utility;

/// <summary>
/// Plain message with a title, a description and an OK button inside the message rectangle.
/// DrawMessage opens a GUI group that only DrawTooltips closes, so each pass must run DrawMessage,
/// DrawButtons and DrawTooltips in that order, as MOTextOnlyFade does.
/// </summary>
public class MOTextOnly : MessageObjectBase
{
	/// <summary>
	/// Button geometry is recomputed by DrawMessage on each pass and read by DrawButtons; btnHeight
	/// keeps its default of 51.
	/// </summary>
	public float btnWidth;
	public float ok_btn_x_origin;
	public float ok_btn_y_origin;
	public float btnHeight = 51f;

	/// <summary>
	/// Nothing is fetched, so the message is marked Loaded and sent to display in the same call.
	/// InitMessageVisuals clears messageLoaded and reads size and priority from the metadata before
	/// the flag is set true here.
	/// </summary>
	public override void StartLoadingMessageData()
	{
		this.InitMessageVisuals ();
		PelranoLog.Ben ("MOTextOnly - CreateLoginMessageSuccess");
		this.messageInfo.Status = MessageStatus.Loaded;
		this.messageLoaded = true;
		MessageManager.SendMessageToDisplay (this.messageInfo.ID);
	}

	/// <summary>
	/// Left empty because this class goes to display straight from StartLoadingMessageData.
	/// </summary>
	public override void SendMessageToDisplayAfterDelay()
	{
	}

	/// <summary>
	/// All coordinates are relative to the group opened below. For a 400 x 300 message the OK
	/// button sits at x = 200 - 38 = 162 and y = 300 - 51 - 20 = 229. The description starts at
	/// (20, 55), is 360 wide and 300 - 55 - 51 - 20 = 174 high, so it ends 20 px above the button.
	/// </summary>
	public override void DrawMessage()
	{
		float titleX = 0f;
		float titleY = 15f;
		float titleWidth = this.messageInfo.Width;
		float titleHeight = 30f;
		this.btnWidth = 76f;
		this.ok_btn_x_origin = this.messageInfo.Width / 2f - this.btnWidth / 2f;
		this.ok_btn_y_origin = this.messageInfo.Height - this.btnHeight - 20f;
		float descriptionX = 20f;
		float descriptionY = titleY + titleHeight + 10f;
		float descriptionWidth = this.messageInfo.Width - 40f;
		float descriptionHeight = this.messageInfo.Height - descriptionY - this.btnHeight - 20f;
		// Opened here and closed in DrawTooltips, so every pass that draws this message must also
		// reach DrawTooltips.
		GUI.BeginGroup (new Rect (this.messageInfo.XPos, this.messageInfo.YPos, this.messageInfo.Width, this.messageInfo.Height));
		// The border label carries the NO HOVER tooltip, and the tooltip area below the message is
		// registered only when no tooltip is set up yet.
		GUI.Label (new Rect (0f, 0f, this.messageInfo.Width, this.messageInfo.Height), new GUIContent (string.Empty, "NO HOVER"), "notificationBorder");
		if (!GUIMasterManager.IsTooltipSetup ()) {
			GUIMasterManager.SetupToolTip (0f, 0f + this.messageInfo.Height, this.messageInfo.Width, "NO HOVER");
		}
		GUI.Label (new Rect (titleX, titleY, titleWidth, titleHeight), this.messageInfo.Title, "txt-title");
		GUI.Label (new Rect (descriptionX, descriptionY, descriptionWidth, descriptionHeight), this.messageInfo.Description, "txt-description");
	}

	/// <summary>
	/// Virtual so that MOTextOnlyFade can replace the OK button with a click area covering the
	/// whole message.
	/// </summary>
	public virtual void DrawButtons()
	{
		if (GUI.Button (new Rect (ok_btn_x_origin, ok_btn_y_origin, this.btnWidth, this.btnHeight), new GUIContent (string.Empty, "NO HOVER"), "ok")) {
			OnClick ();
		}
		if (!GUIMasterManager.IsTooltipSetup ()) {
			GUIMasterManager.SetupToolTip (ok_btn_x_origin, ok_btn_y_origin + btnHeight, btnWidth, "NO HOVER");
		}
	}

	/// <summary>
	/// Draws the group's tooltip and ends the group that DrawMessage opened.
	/// </summary>
	public void DrawTooltips()
	{
		GUIMasterManager.DrawTooltipForGroup ();
		GUI.EndGroup ();
	}

	public override void OnStart()
	{
		base.OnStart ();
	}

	/// <summary>
	/// isMessageBeingRemoved turns repeat clicks into a log line, so the fade-out starts and
	/// MessageCallback runs only on the first click. FadeCurrentMessageOut sets messageIsFadingOut.
	/// After that, MessageDisplayManager.UpdateMessages keeps the fade running and calls OnRemoval
	/// when it ends.
	/// </summary>
	public override void OnClick()
	{
		if (!this.isMessageBeingRemoved) {
			DebugDisplay.AddDebugText ("CLICKED ON A MOTextOnly MESSAGE");
			this.isMessageBeingRemoved = true;
			MessageDisplayManager.FadeCurrentMessageOut ();
			if (this.messageInfo.MessageCallback != null) {
				this.messageInfo.MessageCallback ();
			}
		} else {
			DebugDisplay.AddDebugText ("MOTextOnly ALREADY BEING REMOVED!");
		}
	}

	public override void OnRemoval()
	{
		DebugDisplay.AddDebugText ("MOTextOnly MESSAGE REMOVED!");
		base.OnRemoval ();
	}
}

/// <summary>
/// Text message that closes on a click anywhere on it, or by itself 8 seconds after it starts.
/// </summary>
public class MOTextOnlyFade : MOTextOnly
{
	public override void StartLoadingMessageData()
	{
		PelranoLog.Ben ("MOTextOnlyFade - CreateLoginMessageSuccess");
		base.StartLoadingMessageData ();
	}

	/// <summary>
	/// Completes the group sequence that the base DrawMessage leaves open.
	/// </summary>
	public override void DrawMessage()
	{
		base.DrawMessage ();
		DrawButtons ();
		DrawTooltips ();
	}

	public override void DrawButtons()
	{
		// GUIStyle.none makes the button invisible while it spans the whole message.
		if (GUI.Button (new Rect (0f, 0f, MessageInfo.Width, MessageInfo.Height), new GUIContent (string.Empty, "NO HOVER"), GUIStyle.none)) {
			OnClick ();
		}
		if (!GUIMasterManager.IsTooltipSetup ()) {
			GUIMasterManager.SetupToolTip (0f, 0f + MessageInfo.Height, MessageInfo.Width, "NO HOVER");
		}
	}

	public override void OnStart()
	{
		base.OnStart ();
		PelranoLog.Ben ("TextOnlyFade Fade Engage");
		// Binds to MOTextOnly.OnClick. If the user has already clicked, isMessageBeingRemoved is
		// set and the timed call only logs.
		GUIGraffitiManager.ExecuteFuncAfterDelay (8f, new GUIGraffitiManager.DelayedFunction (base.OnClick));
	}

	public override void OnClick()
	{
		base.OnClick ();
	}

	public override void OnRemoval()
	{
		base.OnRemoval ();
	}
}

/// <summary>
/// Login tutorial intro that draws nothing itself. It runs from events: ElneDexApp.FirstDiveInStart
/// calls OnStart, and the destruction of the first-dive-in prompt calls OnRemoval.
/// </summary>
public class MOElneDexIntro : MessageObjectBase
{
	/// <summary>
	/// Static hooks assigned by other code; each one is invoked only when it is non-null.
	/// </summary>
	public static TutorialLoginLoadDelegate TutorialLoginLoad;
	public static TutorialLoginStartDelegate TutorialLoginStart;
	public static TutorialReStartDelegate TutorialReStart;

	/// <summary>
	/// Subscribes to both events, then fades the whole GUI out. Setting isTutorialActive also makes
	/// MOWorldOceanDay hold back its display. This method neither sets messageLoaded nor calls
	/// SendMessageToDisplay.
	/// </summary>
	public override void StartLoadingMessageData()
	{
		PelranoLog.Ben ("MOElneDexIntro - CreateLoginMessageSuccess");
		if (MOElneDexIntro.TutorialLoginLoad != null) {
			MOElneDexIntro.TutorialLoginLoad ();
		}
		ElneDexApp.FirstDiveInStart += new FirstDiveInStartDelegate (this.OnStart);
		// OnRemoval unsubscribes this again, so a later prompt does not complete this message.
		GUIFirstDiveInPrompt.Singleton.GUIFirstDiveInPromptDestroyed += new GUIFirstDiveInPromptDestroyedDelegate (this.OnRemoval);
		PelranoLog.Ben ("GUI ACTIVE TUTORIAL - ENABLE - START BLU INTRO");
		GUIStateManager.isTutorialActive = true;
		GUIGraffitiManager.ExternalFadeEntireGUIOut ();
		this.messageInfo.Status = MessageStatus.Loaded;
	}

	public override void DrawMessage()
	{
		PelranoLog.Ben ("DRAWING BLU INTRO!!");
	}

	/// <summary>
	/// Only guests get the login tutorial. For other users the message removes itself at once, and
	/// base.OnStart still runs after that.
	/// </summary>
	public override void OnStart()
	{
		PelranoLog.Ben ("MOElneDexIntro - OnStart");
		if (UserManager.MyUser.isGuest) {
			if (MOElneDexIntro.TutorialLoginStart != null) {
				PelranoLog.Ben ("MOElneDexIntro - TutorialLoginStart START");
				MOElneDexIntro.TutorialLoginStart ();
			}
		} else {
			PelranoLog.Ben ("MOElneDexIntro - OnStart - USER IS NOT A GUEST - BAIL");
			OnRemoval ();
		}
		base.OnStart ();
	}

	public override void OnClick()
	{
	}

	/// <summary>
	/// Reports completion directly instead of calling base.OnRemoval. It also drops both event
	/// subscriptions, so those events no longer start or remove this message.
	/// </summary>
	public override void OnRemoval()
	{
		PelranoLog.Ben ("MOElneDexInto - OnRemoval");
		if (this.messageInfo != null) {
			MessageManager.MessageCompleted (this.messageInfo.ID);
			GUIStateManager.MessageRemoved (this.messageInfo.ID);
		} else {
			PelranoLog.Ben ("MOElneDexInto OnRemoval - MESSAGE INFO == NULL!!");
		}
		ElneDexApp.FirstDiveInStart -= new FirstDiveInStartDelegate (this.OnStart);
		GUIFirstDiveInPrompt.Singleton.GUIFirstDiveInPromptDestroyed -= new GUIFirstDiveInPromptDestroyedDelegate (this.OnRemoval);
	}
}

/// <summary>
/// Tutorial message for signed-in users. It starts in the same call that loads it and is removed
/// when the click prompt is destroyed.
/// </summary>
public class MOTutorial : MessageObjectBase {
	public static TutorialLoadDelegate TutorialLoad;
	public static TutorialStartDelegate TutorialStart;
	public static TutorialFinishDelegate TutorialFinish;

	public override void StartLoadingMessageData()
	{
		// Guests return here without subscribing and without the status being set to Loaded.
		if ( UserManager.MyUser.isGuest ) {
			PelranoLog.Ben ("MOTutorial - StartTutorialLoadingMessage - AS GUEST - BAIL");	
			return;
		}

		PelranoLog.Ben ("MOTutorial - CreateLoginMessageSuccess");
		if (MOTutorial.TutorialLoad != null) {
			MOTutorial.TutorialLoad ();
		}
		GUIClickPrompt.Singleton.GUIClickPromptDestroyed += new GUIClickPromptDestroyedDelegate (this.OnRemoval);
		GUIGraffitiManager.ExternalFadeEntireGUIOut ();
		this.messageInfo.Status = MessageStatus.Loaded;
		PelranoLog.Ben ("GUI ACTIVE TUTORIAL - ENABLE - START TUTORIAL");
		GUIStateManager.isTutorialActive = true;
		// OnStart is called directly, so TutorialStart fires in the same call as TutorialLoad.
		OnStart ();
	}

	public override void DrawMessage()
	{
	}

	public override void OnStart()
	{
		PelranoLog.Ben ("MOTutorial - OnStart");
		if (MOTutorial.TutorialStart != null) {
			PelranoLog.Ben ("MOTutorial - TUTORIAL START");
			MOTutorial.TutorialStart ();
		}
		base.OnStart ();
	}

	public override void OnClick()
	{
	}

	/// <summary>
	/// Fires TutorialFinish after reporting completion. MOWorldOceanDay subscribes to
	/// TutorialFinish to resume a display it has held back.
	/// </summary>
	public override void OnRemoval()
	{
		PelranoLog.Ben ("MOTutorial - OnRemoval");
		if (this.messageInfo != null) {
			MessageManager.MessageCompleted (this.messageInfo.ID);
			GUIStateManager.MessageRemoved (this.messageInfo.ID);
		} else {
			PelranoLog.Ben ("MOTutorial OnRemoval - MESSAGE INFO == NULL!!");
		}
		if (MOTutorial.TutorialFinish != null) {
			MOTutorial.TutorialFinish ();
		}
		GUIClickPrompt.Singleton.GUIClickPromptDestroyed -= new GUIClickPromptDestroyedDelegate (this.OnRemoval);
	}
}

/// <summary>
/// Card announcing a roamer, with a title, a fish image on the left, a description to its right and
/// an OK button. The layout is fixed at load time; the image arrives asynchronously, and only its
/// callback marks the message Loaded.
/// </summary>
public class MOUniqueRoamerArrival : MessageObjectBase
{
	public float btnHeight = 51f;
	public float btnWidth = 76f;

	/// <summary>
	/// Read from the variantid metadata key and used to look up the item whose image is shown.
	/// </summary>
	private int variantID;

	private float title_y_origin = 15f;

	private float title_height = 30f;

	private float fish_x_origin = 20f;

	private float fish_width = 170f;

	private float fish_height = 100f;

	public float ok_btn_x_origin;

	public float ok_btn_y_origin;

	/// <summary>
	/// Never assigned, so it stays 0 and the title starts at the left edge.
	/// </summary>
	private float title_x_origin;

	private float title_width;

	private float fish_y_origin;

	private float description_x_origin;

	private float description_y_origin;

	private float description_width;

	private float description_height;

	/// <summary>
	/// Starts as the default fish image and is replaced only by a non-null loaded texture.
	/// </summary>
	private Texture2D roamingImage;

	private static Log log = Log.GetLog (typeof(MOUniqueRoamerArrival).FullName);

	/// <summary>
	/// For a 500 x 300 message the fish box is at (20, 55) and 170 x 100. The description starts at
	/// x = 20 + 170 + 10 = 200 and is 500 - 200 - 40 = 260 wide and 300 - 55 - 51 - 20 = 174 high.
	/// The OK button sits at (212, 229).
	/// </summary>
	public override void StartLoadingMessageData()
	{
		InitMessageVisuals();
		roamingImage = GUIMasterManager.singleton.defaultFishImage;
		title_width = messageInfo.Width;
		btnWidth = 76f;
		ok_btn_x_origin = MessageInfo.Width / 2f - btnWidth / 2f;
		ok_btn_y_origin = MessageInfo.Height - btnHeight - 20f;
		fish_y_origin = title_y_origin + title_height + 10f;
		description_x_origin = fish_x_origin + fish_width + 10f;
		description_y_origin =  fish_y_origin;
		description_width = MessageInfo.Width - description_x_origin - 40f;
		description_height = MessageInfo.Height - description_y_origin - btnHeight - 20f;
		PelranoLog.Ben ("MOUniqueRoamerArrival - Load message success");

		string imageURL = null;
		variantID = JSONObject.LookupInt (messageInfo.Metadata, "variantid");
		PelranoLog.Ben ("MOUniqueRoamerArrival - VARIANT TO VIEW!" + variantID);
		ItemData item = DatabaseManager.GetItemDataForVariant (variantID);
		// If no item is found, imageURL stays null and the default image is used.
		if (item != null) {
			PelranoLog.Ben ("MOUniqueRoamerArrival - VARIANT IMAGE URL = " + item.variantImageURL);
			// The %s placeholder in the stored URL is replaced with 140x140.
			imageURL = item.variantImageURL.Replace ("%s", "140x140");
		}

		// A null or empty URL skips the network and calls the callback directly with the default
		// image, so both paths finish in ReleasedFishImageLoaded.
		if (imageURL != null && imageURL != string.Empty) {
			PelranoLog.Ben ("MOUniqueRoamerArrival - FINAL IMAGE URL = " + imageURL);
			NetworkManager.Singleton.LoadTextureObjectFromBaseAssets (imageURL, new Texture2DReceivedFunc (this.ReleasedFishImageLoaded));
		} else {
			log.Trace ("MOUniqueRoamerArrival - VARIANT IMAGE URL IS NULLLLLL");
			this.ReleasedFishImageLoaded (roamingImage);
		}
	}

	/// <summary>
	/// Completes loading whether or not a texture arrived. A null keeps the current image; in both
	/// cases the message is then marked Loaded and handed to MessageManager for display.
	/// </summary>
	public void ReleasedFishImageLoaded(Texture2D released_fish_image)
	{
		if( released_fish_image != null ) {
			roamingImage = released_fish_image;
			PelranoLog.Ben ("Released Fish MESSAGE - FISH TEXTURE LOADED");
		}
		else
		{
			PelranoLog.Ben("MOUniqueRoamerArrival: null gift image, using default");
		}
		this.messageInfo.Status = MessageStatus.Loaded;
		this.messageLoaded = true;
		MessageManager.SendMessageToDisplay(this.messageInfo.ID);
	}

	public override void DrawMessage()
	{
		GUI.BeginGroup( new Rect(this.messageInfo.XPos, this.messageInfo.YPos, this.messageInfo.Width, this.messageInfo.Height) );

		GUI.Label( new Rect(0, 0, this.messageInfo.Width, this.messageInfo.Height), new GUIContent(string.Empty,"NO HOVER"), "notificationBorder" );
		if( !GUIMasterManager.IsTooltipSetup() )
		{
			GUIMasterManager.SetupToolTip(0, 0 + this.messageInfo.Height, this.messageInfo.Width, "NO HOVER");
		}

		GUI.Label( new Rect( title_x_origin, title_y_origin, title_width, title_height), this.messageInfo.Title, "txt-title" );
		GUI.DrawTexture( new Rect(fish_x_origin, fish_y_origin, fish_width, fish_height), roamingImage);
		GUI.Label( new Rect( description_x_origin, description_y_origin, description_width, description_height), this.messageInfo.Description, "txt-description" );

		if (GUI.Button ( new Rect ( ok_btn_x_origin, ok_btn_y_origin, btnWidth, btnHeight ), new GUIContent( string.Empty, "NO HOVER" ), "ok"))
		{
			// Cleared again by MessageDisplayManager.RemoveMessage once the message is removed.
			MessageDisplayManager.forceMessageFadingOut = true;
			// MessageCallback is optional. It runs before OnClick, on the first click only, as
			// MOTextOnly's does.
			if (!isMessageBeingRemoved && this.messageInfo.MessageCallback != null) {
				this.messageInfo.MessageCallback();
			}
			OnClick();
		}
		if( !GUIMasterManager.IsTooltipSetup() )
		{
			GUIMasterManager.SetupToolTip(ok_btn_x_origin, ok_btn_y_origin + btnHeight, btnWidth, "NO HOVER");
		}

		GUIMasterManager.DrawTooltipForGroup();
		GUI.EndGroup ();
	}

	public override void OnStart()
	{
		base.OnStart ();
	}

	/// <summary>
	/// Unlike MOTextOnly.OnClick, this runs no callback, because DrawMessage invokes the callback
	/// before calling here.
	/// </summary>
	public override void OnClick()
	{
		if (!isMessageBeingRemoved) {
			DebugDisplay.AddDebugText("CLICKED ON A MOUniqueRoamerArrival MESSAGE");
			isMessageBeingRemoved = true;
			MessageDisplayManager.FadeCurrentMessageOut ();
		} else {
			DebugDisplay.AddDebugText("MOUniqueRoamerArrival ALREADY BEING REMOVED!");
		}
	}

	public override void OnRemoval()
	{
		DebugDisplay.AddDebugText("MOUniqueRoamerArrival MESSAGE REMOVED!");
		base.OnRemoval ();
	}
}

/// <summary>
/// World Ocean Day prompt with an icon, a travel button and a close button. Display waits while a
/// tutorial is active and then a further 30 seconds. Removal locally unlocks the sphere with
/// DatabaseManager.JALAPAGOS_SPHERE_ID.
/// </summary>
public class MOWorldOceanDay : MessageObjectBase
{
	private float xBuffer;
	private float yBuffer;
	private float closeXPos;
	private float closeYPos;
	private float closeWidth;
	private float closeHeight;
	private float buttonWidth;
	private float buttonHeight;

	private float buttonYOrigin;
	private float descriptionWidth;
	private float descriptionHeight;
	private float descriptionXPos;
	private float descriptionYPos;
	private float titleWidth;
	private float titleHeight;
	private float titleXPos;
	private float titleYPos;
	private float later_btn_xorigin;
	private float travel_btn_xorigin;

	private float iconXPos;
	private float iconYPos;
	private float iconWidth;
	private float iconHeight;

	private Texture2D icon;

	private GUIStyle borderStyle;
	private GUIStyle travelStyle;
	private GUIStyle notnowStyle;
	private GUIStyle descriptionStyle;
	private GUIStyle titleStyle;
	private GUIStyle closeStyle;

	private GUIContent borderContent;
	private GUIContent travelContent;
	private GUIContent notnowContent;
	private GUIContent closeContent;

	/// <summary>
	/// Set only when the travel button actually starts a trip; OnRemoval posts a side message when
	/// it is still false.
	/// </summary>
	private bool userTraveledToWhale;
	/// <summary>
	/// True while display is held back for a tutorial; the 30 s timer clears it.
	/// </summary>
	private bool toDelay;

	/// <summary>
	/// For a 500 x 400 message the icon is 306 x 172 at (97, 50). The description runs from y = 222
	/// down to the buttons at y = 400 - 42 - 15 = 343, so it is 121 high. The travel button is at x
	/// = 250 - 48.5 = 201.5 and the close button at (471, 10).
	/// </summary>
	public override void StartLoadingMessageData()
	{
		InitMessageVisuals ();
		DebugDisplay.AddDebugText ("UMLoginPrompt - CreateLoginPrompt");
		titleXPos = 0f;
		titleYPos = 10f;
		titleWidth = this.messageInfo.Width;
		titleHeight = 30f;
		iconWidth = 306f;
		iconHeight = 172f;
		iconXPos = MessageInfo.Width / 2f - iconWidth / 2f;
		iconYPos = titleHeight + titleYPos + 10f;
		xBuffer = 10f;
		yBuffer = 15f;
		buttonWidth = 97f;
		buttonHeight = 42f;
		buttonYOrigin = MessageInfo.Height - buttonHeight - yBuffer;
		closeWidth = 19f;
		closeHeight = 19f;
		closeXPos = this.MessageInfo.Width - closeWidth - 10f;
		closeYPos = 10f;
		float btnsWidth = MessageInfo.Width / 2f - (buttonWidth*3 + xBuffer * 2) / 2;
		travel_btn_xorigin = MessageInfo.Width/2f - (buttonWidth/2);
		descriptionWidth = MessageInfo.Width;
		descriptionXPos = 0f;
		descriptionYPos = iconHeight + iconYPos;
		descriptionHeight = buttonYOrigin - descriptionYPos;
		string url = JSONObject.Lookup (messageInfo.Metadata, "icon-url");

		// Styles and empty contents are looked up once here and reused on every DrawMessage pass.
		borderStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle ("notificationBorder");
		travelStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle ("travel");
		notnowStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle ("notnow");
		descriptionStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle ("txt-description-center-big");
		titleStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle ("txt-title");
		closeStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle ("close");

		borderContent = new GUIContent (string.Empty, "NO HOVER");
		travelContent = new GUIContent (string.Empty, "NO HOVER");
		notnowContent = new GUIContent (string.Empty, "NO HOVER");
		closeContent = new GUIContent (string.Empty, "NO HOVER");

		// Loading ends in MessageTextureLoaded, which decides when the message is shown.
		NetworkManager.Singleton.LoadTextureObject (url, new Texture2DReceivedFunc (this.MessageTextureLoaded));
	}

	/// <summary>
	/// A null texture falls back to the default sphere image before display is attempted.
	/// </summary>
	public void MessageTextureLoaded(Texture2D icon_texture)
	{
		if (icon_texture == null) {
			icon_texture = GUIMasterManager.singleton.defaultSphereImage;
		} 
		icon = icon_texture;
		DebugDisplay.AddDebugText ("CREATE MOWORLDOCEANDAY GOOOOOOOOOO");
		SendMessageToDisplay ();
	}

	/// <summary>
	/// With no tutorial active and toDelay false, as on first load, the message is shown at once.
	/// While a tutorial is active, the method subscribes to five tutorial-end events and sets
	/// toDelay. When one of those events fires after the tutorial is over, it waits 30 s. After
	/// that it shows the message, or, if MessageManager no longer treats it as current, removes it
	/// and restarts the World Ocean Day flow; in both cases it then unsubscribes all five handlers.
	/// </summary>
	public void SendMessageToDisplay()
	{
		PelranoLog.Ben ("MOWORLDOCEANDAY - SEND MESSAGE TO DISPLAY = " + toDelay);
		if (GUIStateManager.isTutorialActive){
			PelranoLog.Ben ("MOWORLDOCEANDAY - SEND MESSAGE TO DISPLAY STOPPED");
			// Any of these events can mark the end of a tutorial, and each one re-enters this
			// method.
			MOTutorial.TutorialFinish += new TutorialFinishDelegate(this.SendMessageToDisplay);
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly += new GUILoginSignupPanelExitTutorialEarlyDelegate(this.SendMessageToDisplay);
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelDestroyed += new GUILoginSignupPanelDestroyedDelegate (this.SendMessageToDisplay);
			GUIFirstDiveInPrompt.StartTutorialGuest += new StartTutorialGuestDelegate (this.SendMessageToDisplay);
			GUILoginSignupPanel.Singleton.CompleteLoginTutorialPreviouslyCompleted += new CompleteLoginTutorialPreviouslyCompletedDelegate (this.SendMessageToDisplay);
			toDelay = true;

		}else if (toDelay){
			PelranoLog.Ben ("MOWORLDOCEANDAY - DELAY MSG");
			// The 30 s timer clears toDelay first, so the re-entry takes the display branch. Each
			// tutorial-end event starts a timer; only the first to run finds toDelay still set.
			TimingManager.setTimeout(30, delegate{
				if (!toDelay) {
					return;
				}
				toDelay = false;
				SendMessageToDisplay();
			});
		}else{
			PelranoLog.Ben ("MOWORLDOCEANDAY - DRAW MSG");
			if( MessageManager.IsMessageCurrent(messageInfo.ID) ){
				messageInfo.Status = MessageStatus.Loaded;
				messageLoaded = true;
				MessageManager.SendMessageToDisplay(messageInfo.ID);
			}else{
				// Calls the base removal directly, so this class's OnRemoval, with its side
				// message and sphere unlock, does not run on this path.
				base.OnRemoval(); 
				MessageManager.StartWorldOceanDay();
			}
			// Removing a handler that was never added has no effect, so this also runs safely on
			// the immediate-display path.
			MOTutorial.TutorialFinish -= new TutorialFinishDelegate(this.SendMessageToDisplay);
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= new GUILoginSignupPanelExitTutorialEarlyDelegate(this.SendMessageToDisplay);
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelDestroyed -= new GUILoginSignupPanelDestroyedDelegate (this.SendMessageToDisplay);	
			GUIFirstDiveInPrompt.StartTutorialGuest -= new StartTutorialGuestDelegate (this.SendMessageToDisplay);
			GUILoginSignupPanel.Singleton.CompleteLoginTutorialPreviouslyCompleted -= new CompleteLoginTutorialPreviouslyCompletedDelegate (this.SendMessageToDisplay);
		}
	}

	public override void OnStart ()
	{
		base.OnStart ();
	}

	public override void OnClick ()
	{
		// A second click during the fade-out does not restart it.
		if (!this.isMessageBeingRemoved) {
			this.isMessageBeingRemoved = true;
			MessageDisplayManager.FadeCurrentMessageOut ();
			base.OnClick ();
		}
	}

	/// <summary>
	/// Runs at the end of the fade-out. The sphere is unlocked locally whether or not the user
	/// travelled.
	/// </summary>
	public override void OnRemoval ()
	{
		PelranoLog.Ben ("MOWORLDOCEANDAY - MESSAGE - REMOVAL");

		if( !userTraveledToWhale ){
			SideMessageManager.WorldOceanDay();
		}

		GUITravelWidget.LocalUnlockSphere (DatabaseManager.JALAPAGOS_SPHERE_ID);	

		base.OnRemoval ();
	}

	public override void DrawMessage()
	{
		GUI.BeginGroup(new Rect(this.messageInfo.XPos, this.messageInfo.YPos, this.messageInfo.Width, this.messageInfo.Height));

		GUI.Label( new Rect(0, 0, this.messageInfo.Width, this.messageInfo.Height), borderContent, borderStyle);
		if( !GUIMasterManager.IsTooltipSetup() ) {
			GUIMasterManager.SetupToolTip(0, 0 + this.messageInfo.Height, this.messageInfo.Width, "NO HOVER");
		}

		GUI.Label( new Rect(titleXPos, titleYPos, titleWidth, titleHeight), this.messageInfo.Title, titleStyle);
		GUI.Label( new Rect( iconXPos, iconYPos, iconWidth, iconHeight), icon);
		GUI.Label(new Rect(descriptionXPos, descriptionYPos, descriptionWidth, descriptionHeight), this.messageInfo.Description, descriptionStyle);

		// Travel starts only when the user is in another sphere. Pressing the button while already
		// there just closes the prompt, and userTraveledToWhale stays false.
		if ( GUI.Button( new Rect(travel_btn_xorigin, buttonYOrigin, buttonWidth, buttonHeight), travelContent, travelStyle))
		{
			if( SphereManager.GetCurrentSphere() != DatabaseManager.JALAPAGOS_SPHERE_ID ){
				GUIStateManager.forceCinematic = true;
				GUIStateManager.TravelToSphere( DatabaseManager.JALAPAGOS_SPHERE_ID );
				userTraveledToWhale = true;
			}
			OnClick ();
			Metrics.Report(new string[]{"WOD","Prompt","Yes"});
		}
		if( !GUIMasterManager.IsTooltipSetup() ) {
			GUIMasterManager.SetupToolTip(later_btn_xorigin, buttonYOrigin + buttonHeight, buttonWidth, "NO HOVER");
		}

		// Closing clears forceCinematic, which the travel path sets before TravelToSphere.
		if (GUI.Button ( new Rect (closeXPos, closeYPos, closeWidth, closeHeight ), closeContent, closeStyle ) )
		{
			GUIStateManager.forceCinematic = false;
			OnClick ();
			Metrics.Report(new string[]{"WOD","Prompt","No"});
		}
		if( !GUIMasterManager.IsTooltipSetup() ) {
			GUIMasterManager.SetupToolTip(travel_btn_xorigin, buttonYOrigin + buttonHeight, buttonWidth, "NO HOVER");
		}


		GUIMasterManager.DrawTooltipForGroup ();
		GUI.EndGroup();
	}
}

/*
 * Runs the game's queued messages (prompts, missions, notices), using a per-user list of available
 * messages loaded from the server, a list of completed ones, and a static dictionary of live
 * message GameObjects. LoadMessages drives loading: it resets the lists, then _LoadMessages
 * fetches available and completed messages in turn, picks the tutorial or intro, and finishes in
 * AllMessagesLoaded. Static triggers such as DiveInComplete or GiftReceived find available
 * messages by MissionType and queue _InitMessage, which builds a handler object and starts its
 * loading. Display callbacks move a message through Loaded, Activated and Complete, and
 * MessageCompleted then hands it to Deactivate, which destroys its object and may return it to the
 * available list. Shared boolean flags act as busy markers that coroutines poll every 0.1 or 0.25
 * seconds before they touch a list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ese.Unity;

/// <summary>
/// One instance serves the whole game; the Singleton getter builds its own host GameObject when no
/// instance is set, and every static member works through that instance.
/// </summary>
public class MessageManager : MonoBehaviour {
	private static MessageManager singleton = null;
	private static GameObject singletonGameObject = null;
	/// <summary>
	/// Guards only the creation step in the Singleton getter; Unity calls these members from its
	/// main thread.
	/// </summary>
	private static object singletonLock = new object();

	private static Log log = Log.GetLog(typeof(MessageManager).FullName);

	/// <summary>
	/// Busy markers shared by the methods below: a method sets one while it walks or changes a list
	/// or the dictionary, and the waiting coroutines check the relevant ones before they start,
	/// yielding until all are false.
	/// </summary>
	private bool kickoffMessageInProgress 							 = false;
	private bool destroyingMessageInProgress						 = false;
	private bool addingMessageInProgress							 = false;
	private bool modifyingAvailableMessageArray						 = false;
	private bool viewingAvailableMessageArray						 = false;
	private bool viewingCurrentMessageArray							 = false;
	/// <summary>
	/// A counter rather than a flag: each live non-completable message that LoadMessages hands back
	/// to the available list adds one, _MakeMessageAvailable takes one off, and _LoadMessages does
	/// not start fetching until it is back at 0.
	/// </summary>
	private int  removingCurrentMissionsBeforeSwitchingUser			 = 0;
	/// <summary>
	/// True only while LoadMessages is clearing the lists; _LoadMessages waits on it, so the new
	/// fetch cannot begin during the reset.
	/// </summary>
	private bool prepMessageArraysForReloading						 = false;
	/// <summary>
	/// Set when LoadMessages finds messages already loaded, which marks this load as a reload for a
	/// new or switched user. While true, ProcessAvailableMessages keeps only completable messages,
	/// PromptUserToPurchase does nothing, and _LoadMessages shows LoginSuccess; AllMessagesLoaded
	/// clears it.
	/// </summary>
	private bool reloadingUserData 									 = false;
	
	/// <summary>
	/// Set by _LoadMessages before each server fetch and cleared by MessageLoadingCompleted; the
	/// coroutine polls it to know that the fetch's callback has finished.
	/// </summary>
	public 	bool messagesLoading				 					 = false;

	/// <summary>
	/// Messages that can still be shown. _InitMessage removes a message once its object exists, and
	/// _MakeMessageAvailable puts non-completable ones back after they are deactivated.
	/// </summary>
	private List<MessageInfo> availableMessageArray					 = new List<MessageInfo>();
	private List<MessageInfo> completedMessageArray					 = new List<MessageInfo>();
	/// <summary>
	/// Queue of progress posts: CompleteMessageServerCall appends or merges entries, and
	/// _UpdateServerMessageStatus posts the head entry and removes it only after the request
	/// succeeds.
	/// </summary>
	private List<MissionProgressAPIData> missionProgressAPICalls 	 = new List<MissionProgressAPIData>();
	
	/// <summary>
	/// Live message objects mapped to the handler component type added to each, so
	/// GetComponent(entry.Value) retrieves its MessageObjectBase. The dictionary is static, so it
	/// is shared beyond any one instance and is cleared only by LoadMessages.
	/// </summary>
	private static Dictionary<GameObject, System.Type> currentMessageObjectArray 	 = new Dictionary<GameObject, System.Type>();
	/// <summary>
	/// Count of completed messages. It is reset to 0 on a reload, rebuilt from the server's
	/// completed list, and raised by MessageCompleted for completable messages; StartTutorial reads
	/// it to choose between the intro and nothing for guests.
	/// </summary>
	public static int messagesCompleted											 = 0;

	[HideInInspector]
	public bool internalTutorialActive = false;

	public HelpMessages helpMessages = new HelpMessages();

	/// <summary>
	/// Called from AllMessagesLoaded only at the end of a reload, not on the first load.
	/// </summary>
	public NewAccountLoginCompleteDelegate NewAccountLoginComplete;

	/// <summary>
	/// Callback type that the subtype-matching initializers store on MessageInfo.MessageCallback.
	/// </summary>
	public delegate void MessageCallbackFunc ();

	/// <summary>
	/// Double-checked creation: the outer null test skips the lock once an instance exists, and the
	/// inner test stops a second caller that waited on the lock from creating another object. Unity
	/// runs Awake inside AddComponent, but Start, and with it the event subscriptions, only runs
	/// later.
	/// </summary>
	public static MessageManager Singleton
	{
		get
		{
			if( singleton == null )
			{
				lock (singletonLock)
				{
					if( singleton != null )
					{
						return singleton;
					}
					log.Trace("Instantiating");
					singletonGameObject = new GameObject();
					singleton = singletonGameObject.AddComponent<MessageManager>();
					singletonGameObject.name = "MessageManagerObject";
				}
			}
			return singleton;
		}
	}
	
	void OnApplicationQuit()
	{
		// Clears the static reference on quit, so a Singleton access during shutdown builds a new
		// object instead of returning the one being torn down.
		singleton = null;
	}

	void Awake ()
	{
		MessageDisplayManager.InitOnAwake();
	}
	
	void Start () 
	{
		// Subscribed in Start and removed in OnDestroy so the static events do not keep calling
		// into a destroyed instance.
		MOTutorial.TutorialStart += TutorialStarted;
		MOTutorial.TutorialFinish += TutorialFinished;
		NetworkManager.LoadedAPI += LoadHelperMessages;
	}

	void OnDestroy()
	{
		MOTutorial.TutorialStart -= TutorialStarted;
		MOTutorial.TutorialFinish -= TutorialFinished;
		NetworkManager.LoadedAPI -= LoadHelperMessages;
	}

	/// <summary>
	/// Starts a first load or a reload. A non-empty available list means a reload: completable
	/// messages are dropped because the server list sends them back, while non-completable ones are
	/// kept. The completed list is cleared, and unless the tutorial is running every live message
	/// is taken off the display and the non-completable ones are queued to return to the available
	/// list. Then the fetch coroutine, the side-message loads and the tag-data requests start.
	/// </summary>
	public static void LoadMessages()
	{		
		log.Trace("LOAD MESSSAGESSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSS!");
		
		if( Singleton.availableMessageArray.Count > 0 )
		{
			log.Trace("RELOADINGGGGGGGGGGGGGGGGGGGGGGGGGG!");
			Singleton.prepMessageArraysForReloading = true;
			Singleton.reloadingUserData      		= true;

			// Matches are gathered first and removed in a second loop, because removing from a
			// List while a foreach walks it throws InvalidOperationException.
			List<MessageInfo> completableMessageList = new List<MessageInfo>();

			Singleton.modifyingAvailableMessageArray	 = true;
			
			//cycle through available messages and remove all that have CanComplete == true - but store them in a list first
			foreach(MessageInfo message in Singleton.availableMessageArray )
			{
				if( message.CanComplete )
				{
					completableMessageList.Add(message);
				}
			}
						
			foreach( MessageInfo completableMessage in completableMessageList )
			{
				log.Trace("REMOVE MESSAGE FROM AVAILABLE ARRAY -" + completableMessage.Title ); 
				Singleton.availableMessageArray.Remove( completableMessage );
			}

			Singleton.modifyingAvailableMessageArray	 = false;
		}
		
		// ProcessCompletedMessages rebuilds this list from the server, so old entries would
		// otherwise be counted twice.
		if( Singleton.completedMessageArray.Count > 0 )
		{
			log.Trace("CLEAR AVAILABLE ARRAYS!");
			Singleton.completedMessageArray.Clear();
		}
				
		// The field is already set by the Singleton calls above, so using it directly here does
		// not meet null.
		if( currentMessageObjectArray.Count > 0 && !singleton.internalTutorialActive )
		{	
			PelranoLog.Ben("CLEAR CURRENT ARRAYS!");
			singleton.viewingCurrentMessageArray = true;

			foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
			{
				MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
				
				PelranoLog.Ben("FORCE COMPLETE MISSION - " + message.MessageInfo.Title);
				MessageDisplayManager.RemoveMessage(message.MessageInfo.ID);
				// Completable messages come back from the server's list, as above; only the others
				// are re-added here. Counts one pending re-add each: _MakeMessageAvailable
				// decrements it, and _LoadMessages waits until it returns to 0.
				if( !message.MessageInfo.CanComplete )
				{
					singleton.removingCurrentMissionsBeforeSwitchingUser++;
					singleton.MakeMessageAvailable(message.MessageInfo);
				}
			}
			
			singleton.viewingCurrentMessageArray = false;
			// The dictionary is cleared only after the loop, since changing it during enumeration
			// throws; this method removes the entries but does not destroy their GameObjects.
			currentMessageObjectArray.Clear();
		}

		// Lowering this lets _LoadMessages proceed once the re-add counter also reaches 0.
		Singleton.prepMessageArraysForReloading = false;
				
		// The tag-data requests below are sent at once and do not wait for the message fetch to
		// finish.
		Singleton.StartCoroutine( Singleton._LoadMessages() );
		SideMessageManager.LoadSideMessages();
		InfoPanelMessageManager.LoadSideMessages();

		
		NetworkManager.Singleton._LoadMyUserTagData( UserManager.Singleton.LoadTagData );
		NetworkManager.Singleton._LoadMyUserSocialTagData( UserManager.Singleton.LoadSocialTagData );
	}
	
	/// <summary>
	/// Loads in a fixed order: it waits for the reset and pending re-adds, fetches available
	/// messages, then completed messages, and only then calls StartTutorial, which needs
	/// messagesCompleted from the second fetch. ProcessAvailableMessages reads reloadingUserData,
	/// so that flag must still be set during the first fetch; AllMessagesLoaded clears it at the
	/// end.
	/// </summary>
	IEnumerator _LoadMessages()
	{
		while( removingCurrentMissionsBeforeSwitchingUser > 0 || prepMessageArraysForReloading || addingMessageInProgress || viewingCurrentMessageArray )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		log.Trace ("LOAD AVAILABLE MESSAGES");
		
		log.Trace ("LOGGED INTO PROFILE MESSAGE");
		if( reloadingUserData )
		{
			if(!GUIStateManager.isTutorialActive)
			{
				LoginSuccess();
			}
			messagesCompleted = 0;
		}
		
		messagesLoading = true;		
		// The loop below ends only when MessageLoadingCompleted is called after the callback runs.
		NetworkManager.Singleton.LoadAvailableMessages(Singleton.ProcessAvailableMessages);
		while( messagesLoading )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		
		log.Trace ("LOAD COMPLETED MESSAGES");		
		messagesLoading = true;	
		NetworkManager.Singleton.LoadCompletedMessages( Singleton.ProcessCompletedMessages );
		while( messagesLoading )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// Runs before AllMessagesLoaded so the tutorial or intro message is already queued when
		// display activation happens.
		StartTutorial();
		
		while( viewingCurrentMessageArray )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		AllMessagesLoaded();
	}
	
	void AllMessagesLoaded()
	{
		// The reload check comes first because reloadingUserData is cleared a few lines below.
		if( reloadingUserData && NewAccountLoginComplete != null ) 
		{
			NewAccountLoginComplete();
		}	
		
		log.Trace("ALL MESSAGES LOADED!");
		reloadingUserData = false;
		NetworkManager.Singleton.CheckForNewConnections();
		// Drawing and the gift poll start once, when the first user's messages are in.
		if( !MessageDisplayManager.isMessageDisplayManagerActive )
			MessageDisplayManager.ActivateMessageDisplayManager();
	}
	
	public static void MessageLoadingCompleted()
	{
		Singleton.messagesLoading = false;
	}
	
	/// <summary>
	/// Turns each server entry into a MessageInfo. On a first load every entry is added; on a
	/// reload only completable ones are, because non-completable messages were kept or re-added by
	/// LoadMessages. Example: the server sends A (completable) and B (not) on a reload; B is
	/// already in the list, so only A is added and B is not duplicated.
	/// </summary>
	public void ProcessAvailableMessages( JSONObject messagesJSON )
	{
		log.Trace("ProcessAvailableMessages - LOAD AVAILABLE MESSAGES!!!! RELOADING USER DATA = " + reloadingUserData ); 
	
		modifyingAvailableMessageArray = true;
		foreach( JSONObject messageJSON in messagesJSON.list ) 
		{						
			MessageInfo new_message = new MessageInfo( messageJSON );
		
			if( !reloadingUserData || new_message.CanComplete )
			{
				availableMessageArray.Add( new_message );
			}
		}
		modifyingAvailableMessageArray = false;
	}
	
	public void ProcessCompletedMessages( JSONObject missonJSONObjs )
	{	
		log.Trace("LOAD COMPLETED MISSIONS!!!!"); 
		// Every entry is added and counted, so after a reload messagesCompleted equals the number
		// of entries the server returned.
		foreach( JSONObject missionJSON in missonJSONObjs.list ) 
		{						
			MessageInfo new_message = new MessageInfo( missionJSON );

			completedMessageArray.Add( new_message );
			
			messagesCompleted++;
		}
		log.Trace("LOAD COMPLETED MISSIONS == " + messagesCompleted); 
	}

	public static void StartTutorialExternally()
	{
		log.Trace ("START TUTORIAL CHECK!!!!");
		singleton.StartTutorial();
	}
	
	/// <summary>
	/// Three cases: a guest with 0 completed messages gets the ElneDexIntro message, a registered
	/// user gets Tutorial, and a guest with any completed messages gets neither. Each is started
	/// only if a message of that type is in the available list.
	/// </summary>
	public void StartTutorial()
	{
		log.Trace ("START TUTORIAL CHECK!!!!");
		if( messagesCompleted > 0 )
		{
			log.Trace ("Messages Completed = " + messagesCompleted);
			PrintCompletedMessageQueue();
		}
		
		//a guest with no completed messages gets the first dive in prompt - a registered user gets the tutorial
		if( messagesCompleted == 0 && UserManager.MyUser.isGuest )
		{
			log.Trace ("START FIRST DIVE IN PROMPT!!!!");
			singleton.InitializeMessage("ElneDexIntro");
		}
		else if( !UserManager.MyUser.isGuest )
		{
			log.Trace ("START TUTORIAL!!!!");
			singleton.InitializeMessage("Tutorial");
		}
	}
	
	/// <summary>
	/// Chooses one follow-up prompt after a dive, and nothing while the tutorial is active. Guests
	/// get RegisterPrompt if available, else PurchasePrompt if available, else NewRelease.
	/// Registered users with 0 owned items and an available PurchasePrompt get that; everyone else
	/// gets NewRelease.
	/// </summary>
	public static void DiveInComplete()
	{	
		if(GUIStateManager.isTutorialActive)
		{
			return;
		}

		if( UserManager.MyUser.isGuest  )
		{
			if( singleton.IsMessageAvailable("RegisterPrompt") )
			{
				log.Trace ("INIT REGISTER PROMPT ON DIVE IN");
				PromptUserToRegister();
			}
			else if( singleton.IsMessageAvailable("PurchasePrompt") )
			{
				PromptUserToPurchase();
			}
			else
			{
				CheckForNewRelease();
			}
		}
		else if( DatabaseManager.GetTotalOwnedItems() == 0 && singleton.IsMessageAvailable("PurchasePrompt") )
		{
			PelranoLog.Ben("MOGUEST LOGIN - PROMPT USER TO PURCHASE");
			PromptUserToPurchase();
		}
		else
		{
			CheckForNewRelease();
		}
	}

	public static void PromptUserToRegister()
	{
		PelranoLog.Ben("PROMPT USER TO REGISTER");
		singleton.InitializeMessage("RegisterPrompt");
	}
	
	public static void PromptUserToPurchase()
	{
		// Suppressed during a reload so the purchase prompt does not compete with the LoginSuccess
		// message queued for the new user.
		if (!singleton.reloadingUserData)
		{
			PelranoLog.Ben("PROMPT USER TO PURCHASE");
			singleton.InitializeMessage("PurchasePrompt");
		}
	}
	
	public static void NewConnectionsFound(int new_connections)
	{
		PelranoLog.Ben("NEW CONNECTIONS FOUND - SHOW THE SMALL MESSAGE");
		// The connection count travels to the message handler as its AdditionalIntData.
		singleton.InitializeMessageWithInt("SmallMessage",new_connections);
	}
	
	public static void CheckForNewRelease()
	{
		PelranoLog.Ben("NEW RELEASE IDENTIFIED");
		singleton.InitializeMessage("NewRelease");
	}
	
	public static void StartWorldOceanDay()
	{
		PelranoLog.Ben("NEW RELEASE IDENTIFIED");
		singleton.InitializeMessage("WorldOceanDay");
	}
	
	public static void GuestLoginOnDive()
	{	
		singleton.InitializeMessage("GuestLogin");
	}
	
	public static void LoginSuccess()
	{		
		PelranoLog.Ben("LOGIN SUCCESS GOOOOOOOOOOOOOOOOOOOOO");
		singleton.InitializeMessage("LoginSuccess");
	}

	public static void GiftReceived( System.Collections.Hashtable gift )
	{	
		PelranoLog.Ben("MOMessageManager - CREATE GIFT MESSAGE OBJECT");
		singleton.InitializeMessageWithHashtable("GiftReceived", gift);
	}
	
	public static void FacebookPostPromptGeneric( string subtype, int image_data )
	{	
		// Needs both the type and the subtype to match, and is skipped entirely for users without
		// a connected Facebook account.
		if( UserManager.MyUser.FacebookConnected )
		{
			singleton.InitializeGenericFacebookMessage("FacebookStory", subtype, image_data); //with image
		}
	}
	
	public static void TextMessageGeneric( string subtype, MessageCallbackFunc func )
	{
		PelranoLog.Ben("InitializeMessageWithMatchingSubtype - TEXT ONLY" + subtype);

		singleton.InitializeMessageWithMatchingSubtype("TextOnlyFade", subtype, func);
	}
	
	public static void ProUpgradeSuccess()
	{		
		singleton.InitializeMessage("ProUpgradeSuccess");
	}

	public static void ProUpgradeFacebookPrompt()
	{
		if (UserManager.MyUser.FacebookConnected) 
		{
			singleton.InitializeMessage("ProUpgrade");
		}
	}
	
	public static void SpherePurchased( int sphere_id )
	{	
		if( UserManager.MyUser.FacebookConnected ) 
		{
			singleton.InitializeMessageWithInt("SpherePurchased",sphere_id);
		}
	}
	
	public static void MyGalleryDiveIn()
	{		
		// Runs only on the user's own gallery, where visitHabitatUserID is -1. With a newly
		// acquired item the intro is held back by 10 seconds, otherwise it is queued at once.
		if( DynamicCritterManager.visitHabitatUserID == -1 )
		{
			if( DatabaseManager.IsOwnedItemNewlyAquired() )
			{
				singleton.WaitForGalleryDiveIn(10.0f);
			}
			else 
			{
				singleton.InitializeMessage("GalleryIntro");
			}
		}
	}
		
	public static void InviteSent()
	{		
		singleton.InitializeMessage("InviteSent");
	}

	public static void UniqueIndependentRoamerArrived( string sub_type, MessageCallbackFunc func )
	{	
		singleton.InitializeMessageWithMatchingSubtype("UniqueRoamerArrival", sub_type, func);
	}
	
	/// <summary>
	/// Queues every available message whose MissionType matches, so two entries of one type are
	/// both started. The flag stays set for the whole loop, which makes each _InitMessage just
	/// started wait at least one tick, so its removal from this list cannot happen while the
	/// foreach is still walking it.
	/// </summary>
	private void InitializeMessage( string message_type )
	{		
		PelranoLog.Ben("INIT MESSAGE - " + message_type); 
		
		Singleton.viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			if (string.Equals(message.MissionType, message_type))
			{
				PelranoLog.Ben("MESSAGE FOUND - INIT MESSAGE FURTHER - " + message_type);
				Singleton.InitMessage(message, MessageStatus.Init);
			}
		}
		PelranoLog.Ben("MESSAGE NOT FOUND - " + message_type);
		Singleton.viewingAvailableMessageArray = false;
	}
	
	private void InitializeMessageWithHashtable( string message_type, System.Collections.Hashtable data )
	{
		Singleton.viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			// Skips messages already on show, so a second gift does not overwrite the data of a
			// gift message that is still displayed.
			if( string.Equals(message.MissionType, message_type) && !IsMessageCurrent(message.ID) )
			{
				message.AdditionalHashtableData = data;
				Singleton.InitMessage( message, MessageStatus.Init );
			}
		}		
		PelranoLog.Ben("Init Mission with Hashtable - NO MESSAGE FOUND IN AVAILABLE ARRAY");
		Singleton.viewingAvailableMessageArray = false;
	}
	
	private void InitializeMessageWithJSON( string message_type, JSONObject json_data )
	{
		Singleton.viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			if( string.Equals(message.MissionType, message_type) && !IsMessageCurrent(message.ID) )
			{
				message.AdditionalJSONData = json_data;
				Singleton.InitMessage( message, MessageStatus.Init );
			}
		}		
		PelranoLog.Ben("Init Mission with JSON - NO MESSAGE FOUND IN AVAILABLE ARRAY");
		Singleton.viewingAvailableMessageArray = false;
	}
	
	private void InitializeMessageWithInt( string message_type, int int_data )
	{
		Singleton.viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			if( string.Equals(message.MissionType, message_type) )
			{
				// Unlike the hashtable and JSON variants, there is no IsMessageCurrent test here;
				// _InitMessage still blocks a second object for a live message.
				message.AdditionalIntData = int_data;
				Singleton.InitMessage( message, MessageStatus.Init );
			}
		}	
		Singleton.viewingAvailableMessageArray = false;
	}
	
	private void InitializeMessageWithString(string message_type, string text_data)
	{
		Singleton.viewingAvailableMessageArray = true;
		foreach (MessageInfo message in Singleton.availableMessageArray)
		{
			if (string.Equals(message.MissionType, message_type))
			{
				message.AdditionalStringData = text_data;
				Singleton.InitMessage(message, MessageStatus.Init);
			}
		}
		Singleton.viewingAvailableMessageArray = false;
	}

	private void InitializeGenericFacebookMessage( string message_type, string sub_type, int int_data )
	{
		PelranoLog.Ben("InitializeGenericFacebookMessage GO!"); 
		Singleton.viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			if( string.Equals(message.MissionType, message_type) && string.Equals(message.MissionSubType, sub_type) )
			{
				message.AdditionalIntData  = int_data;
				PelranoLog.Ben("InitializeGenericFacebookMessage INIT - " + message.Title); 
				Singleton.InitMessage( message, MessageStatus.Init );
			}
		}
		Singleton.viewingAvailableMessageArray = false;
	}
	
	private void InitializeMessageWithMatchingSubtype( string message_type, string sub_type, MessageCallbackFunc func=null )
	{
		PelranoLog.Ben("InitializeMessageWithMatchingSubtype GO!"); 
		Singleton.viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			if( string.Equals(message.MissionType, message_type) && string.Equals(message.MissionSubType, sub_type) )
			{
				// A null func leaves any callback already stored on the message in place rather
				// than clearing it.
				if( func != null ) {
					PelranoLog.Ben("CALLBACK SET!");
					message.MessageCallback = func;
				}
				PelranoLog.Ben("InitializeMessageWithMatchingSubtype INIT - " + message.Title); 
				Singleton.InitMessage( message, MessageStatus.Init );
			}
		}
		Singleton.viewingAvailableMessageArray = false;
	}
	
	void InitMessage( MessageInfo message, MessageStatus status )
	{
		PelranoLog.Ben("INIT NEW message: " + message.Title);
		// The coroutine runs synchronously up to its first yield, which it always reaches when a
		// caller still holds viewingAvailableMessageArray.
		StartCoroutine( _InitMessage(message, status) );
	}
	
	/// <summary>
	/// Waits until no list is busy, drops the request if the message is already live, sets the
	/// given status, builds its object and takes it out of the available list.
	/// addingMessageInProgress is raised here and lowered at the end of CreateCurrentMissionObject,
	/// so other creations wait.
	/// </summary>
	IEnumerator _InitMessage( MessageInfo new_message, MessageStatus status )
	{	
		DebugDisplay.AddDebugText("_INIT NEW message: " + new_message.Title);
		
		
		while( kickoffMessageInProgress || destroyingMessageInProgress || addingMessageInProgress  || modifyingAvailableMessageArray ||
			   viewingAvailableMessageArray )
		{
			yield return new WaitForSeconds(0.25f);
			DebugDisplay.AddDebugText("WAITING TO Create MESSAGE - " + new_message.Title);
		}
		
		// Checked after waiting, with no yield before the creation below, so a message already on
		// show is never created twice, also when a second call for it came during the wait.
		if( IsMessageCurrent( new_message.ID ) )
		{
			yield break;
		}
		
		addingMessageInProgress = true;
		
		new_message.Status = status;
		CreateCurrentMissionObject(new_message);
		PelranoLog.Ben("CREATED NEW MESSAGE: " + new_message.ID);
		// Removed only after its object exists; while the message is live it is absent from the
		// available list, and Deactivate decides whether it comes back.
		Singleton.availableMessageArray.Remove( new_message );
	}
	
	private void CreateCurrentMissionObject(MessageInfo newMessageObjectInfo)
	{
		// Each live message gets its own new GameObject named from its ID, so the dictionary key
		// is never a duplicate. MessageMapping maps MissionType to the handler component type, and
		// the same type is stored as the value so later lookups can find that component again.
		GameObject 		 newMessageObject       = new GameObject("Message." + newMessageObjectInfo.ID);

		MessageObjectBase msgBaseClass          = (MessageObjectBase)newMessageObject.AddComponent( MessageMapping.GetMessageHandlerType(newMessageObjectInfo.MissionType) );
		msgBaseClass.SetMessageInfo(newMessageObjectInfo);
		
		currentMessageObjectArray.Add( newMessageObject, MessageMapping.GetMessageHandlerType(newMessageObjectInfo.MissionType) );
			
		// Started while addingMessageInProgress is still true, so the loader waits at least one
		// tick and runs after this call has finished.
		StartCoroutine( StartLoadingMessageData() );
		
		addingMessageInProgress = false;
	}
	
	/// <summary>
	/// Kicks off every live message still in Init status, not only the one just created. Setting
	/// Loading before StartLoadingMessageData means a later run skips it. Example: two messages
	/// created during one wait both start on the first run, and the second run finds none in Init.
	/// </summary>
	IEnumerator StartLoadingMessageData()
	{
		while( destroyingMessageInProgress || addingMessageInProgress || kickoffMessageInProgress || modifyingAvailableMessageArray || viewingAvailableMessageArray )
		{
			yield return new WaitForSeconds(0.25f);
			DebugDisplay.AddDebugText("KICKOFF - WAITING TO KICK OFF MESSAGE");
		}

		kickoffMessageInProgress = true;
		
		DebugDisplay.AddDebugText("StartLoadingMessageData called");
		
		viewingCurrentMessageArray = true;
		
		foreach( KeyValuePair<GameObject, System.Type> pair in currentMessageObjectArray )
		{
			MessageObjectBase tempMissionObj = (MessageObjectBase)pair.Key.GetComponent( pair.Value );
			
			if( tempMissionObj.MessageInfo.Status == MessageStatus.Init )
			{
				tempMissionObj.MessageInfo.Status = MessageStatus.Loading;
				PelranoLog.Ben("SEND MESSAGE TO DISPLAY MANAGER: " + tempMissionObj.MessageInfo.Title);
				tempMissionObj.StartLoadingMessageData();
			}
		}
		
		viewingCurrentMessageArray = false;
		kickoffMessageInProgress = false;
		
		PelranoLog.Ben("StartLoadingMessageData FINISHED!!!");
	}

	/// <summary>
	/// Linear scan by ID over the live objects; the busy flag is lowered on both return paths so
	/// waiters are not left blocked.
	/// </summary>
	public static bool IsMessageCurrent( int messageID )
	{
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			if( message.MessageInfo.ID == messageID )
			{
				DebugDisplay.AddDebugText("MESSAGE CURRENTLY ACTIVE #" + messageID);
				singleton.viewingCurrentMessageArray = false;				
				return true;
			}
		}
		singleton.viewingCurrentMessageArray = false;
		DebugDisplay.AddDebugText("MESSAGE NOT CURRENT #" + messageID);
		return false;
	}
	
	/// <summary>
	/// True when a Tutorial message is live or still waiting in the available list.
	/// </summary>
	public static bool IsTutorialAvailableOrCurrent()
	{
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			if( message.MessageInfo.MissionType == "Tutorial" )
			{
				DebugDisplay.AddDebugText("TUTORIAL ACTIVE!!!");
				singleton.viewingCurrentMessageArray = false;				
				return true;
			}
		}
		singleton.viewingCurrentMessageArray = false;
		DebugDisplay.AddDebugText("TUTORIAL NOT CURRENT");
		return singleton.IsMessageAvailable("Tutorial") ;
	}
	
	/// <summary>
	/// Calls OnStart on every live match, whatever its status.
	/// </summary>
	public static void StartMessage( int messageID )
	{	
		PelranoLog.Ben("MESSAGE MANAGER - START MESSAGE");
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			if( message.MessageInfo.ID == messageID )
			{
				message.OnStart();			
				log.Trace("MESSAGE STARTED!!!! = " + messageID);
			}
		}
		singleton.viewingCurrentMessageArray = false;
	}
	
    public static void SendMessageToDisplay(int messageID)
    {
        log.Trace("SEND MESSAGE TO DISPLAY = " + messageID);

        singleton.viewingCurrentMessageArray = true;
        // Stops at the first match, so only one object is passed to the display manager even if
        // two share an ID.
        foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
        {
            MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
                        
            if( message.MessageInfo.ID == messageID )
            {

                MessageDisplayManager.DisplayMessage(message);
                break;
            }
        }
        singleton.viewingCurrentMessageArray = false;
    }

	public static void StartMessageAfterDelay( string message_type )
	{
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			
			// Only a Loaded message of the given type is chosen, and only the first one found.
			if( string.Equals(message.MessageInfo.MissionType, message_type) && message.MessageInfo.Status == MessageStatus.Loaded )
			{
				message.SendMessageToDisplayAfterDelay();
				break; //  break because currently one per!
			}
		}
		singleton.viewingCurrentMessageArray = false;
	}
	
    public static void SendSmallMessageToDisplay(int messageID)
    {
        log.Trace("SEND SMALL MESSAGE TO DISPLAY = " + messageID);

        singleton.viewingCurrentMessageArray = true;
        foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
        {
            MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
                        
            if( message.MessageInfo.ID == messageID )
            {
                
                // Small messages go to SideMessageManager as a Facebook prompt instead of to
                // MessageDisplayManager.
                SideMessageManager.FacebookPrompt(message);
                break;
            }
        }
        singleton.viewingCurrentMessageArray = false;
    }
	

	
	/// <summary>
	/// Moves a message from Loaded to Activated; messages in any other status are left as they are,
	/// so a repeated call has no effect.
	/// </summary>
	public static void MessageActivated( int messageID )
	{	
		log.Trace("ACTIVATE MESSAGE = " + messageID);		

		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			if( message.MessageInfo.ID == messageID && message.MessageInfo.Status == MessageStatus.Loaded )
			{
				message.MessageInfo.Status = MessageStatus.Activated;
				log.Trace("MESSAGE ACTIVATED!!!! = " + messageID);
			}
		}
		singleton.viewingCurrentMessageArray = false;
	}

	public static void MessageClicked( int messageID )
	{	
		log.Trace("MESSAGE CLICK TRYTRYTRY = " + messageID);	
	
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			// Only Activated messages react; a click before activation is ignored.
			if( message.MessageInfo.ID == messageID && message.MessageInfo.Status == MessageStatus.Activated )
			{				
				message.OnClick();
				log.Trace("MESSAGE CLICKED!!!! = " + messageID);
			}
		}
		singleton.viewingCurrentMessageArray = false;
	}

	public static void SmallMessageClicked(int messageID)
	{	
		log.Trace( "SMALL MESSAGE CLICK TRYTRYTRY! " + messageID ); 
	
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			// Unlike MessageClicked, small messages react while still Loaded, since this path does
			// not require an activation step.
			if( message.MessageInfo.ID == messageID && message.MessageInfo.Status == MessageStatus.Loaded )
			{
				message.OnClick();
				log.Trace( "SMALL MESSAGE CLICKED!!!! = " + messageID ); 
			}
		}
		singleton.viewingCurrentMessageArray = false;
	}
	
	public static void RemoveSmallMessage( int messageID )
	{	
		log.Trace( "MESSAGE REMOVE TRYTRTRY = " + messageID );	
	
		singleton.viewingCurrentMessageArray = true;
		bool messageSet = false;
		MessageObjectBase lastObjectsChecked = null;
		// The outer loop runs once: OnRemoval is called on the matched entry only, and only once,
		// because its object may stay listed until a deferred removal runs.
		while (!messageSet)
		{
			lastObjectsChecked = null;

			foreach (KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray)
			{
				lastObjectsChecked = (MessageObjectBase)entry.Key.GetComponent(entry.Value);

				// if message exists in dictionary, it has not really been removed yet
				if (lastObjectsChecked != null){
					if (lastObjectsChecked.MessageInfo.ID == messageID && lastObjectsChecked.MessageInfo.Status == MessageStatus.Loaded)
					{
						// mark for deletion so that in OnNext call has chance to find out we're in the process of going away
						lastObjectsChecked.isMessageBeingRemoved = true;
						log.Trace("MESSAGE REMOVED!!!! = " + messageID);
						break;
					}
				}
			}
			// lastObjectsChecked holds the last entry visited even when nothing matched, so the
			// match is tested again here. Example: with no entry for the ID, the last entry's ID
			// differs and OnRemoval is not called.
			if (lastObjectsChecked != null && lastObjectsChecked.isMessageBeingRemoved && lastObjectsChecked.MessageInfo.ID == messageID && lastObjectsChecked.MessageInfo.Status == MessageStatus.Loaded) {
				lastObjectsChecked.OnRemoval();
			}
			messageSet = true;
			singleton.viewingCurrentMessageArray = false;
		}
	}
	
	/// <summary>
	/// Completes a message only if it is Activated or Failed. It then becomes Complete and goes to
	/// the completed list; only completable ones raise messagesCompleted and are queued for the
	/// server. Deactivation waits until after the scan because Deactivate can, with no flag set,
	/// remove the dictionary entry at once, which would break the running foreach.
	/// </summary>
	public static void MessageCompleted( int messageID )
	{		
		log.Trace("MISSION COMPLETED!!! = " + messageID); 
		log.Trace("MISSION COMPLETED!!! = " + messageID); 
		log.Trace("MISSION COMPLETED!!! = " + messageID); 

		List<int> messagesToDeactivate      = new List<int>();

		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			
			if( message.MessageInfo.ID == messageID )
			{
				log.Trace("MISSION FOUND!!! = " + messageID); 
				//only activated messages can be completed or failed messages (since they are still displayed)
				if( message.MessageInfo.Status == MessageStatus.Activated || message.MessageInfo.Status == MessageStatus.Failed )
				{
					message.MessageInfo.Status = MessageStatus.Complete; 
					messagesToDeactivate.Add( message.MessageInfo.ID );

					//only count the message as completed if it is "completeable"
					if( message.MessageInfo.CanComplete  )
					{
						messagesCompleted++;
						Singleton.CompleteMessageServerCall( messageID, message.MessageInfo.ProgressMetadata );
					}
					else 
					{
						log.Trace( "MISSION NOT COMPLETEABLE" );
					}
					Singleton.completedMessageArray.Add( message.MessageInfo );
				}
				else 
				{
					log.Trace( "MISSION NOT COMPLETED BECAUSE NOT ACTIVE/FAILED" );
					log.Trace( "MISSION NOT COMPLETED BECAUSE NOT ACTIVE/FAILED" );
					log.Trace( "MISSION NOT COMPLETED BECAUSE NOT ACTIVE/FAILED" );
				}
			}
		}
		singleton.viewingCurrentMessageArray = false;

		if( messagesToDeactivate.Count > 0 )
		{
			foreach( int id in messagesToDeactivate )
			{
				MessageManager.Deactivate( id );
			}
		}
	}
	
	/// <summary>
	/// Schedules removal of the live object with this ID. A non-completable message goes back to
	/// the available list so it can be shown again, unless its status is ForceQuit. Example: a
	/// finished message with CanComplete false and status Complete is re-added, while the same
	/// message closed as ForceQuit is not.
	/// </summary>
	public static void Deactivate(int messageID)
	{		
		PelranoLog.Ben("DEACTIVATE MISSION = " + messageID); 
		PelranoLog.Ben("DEACTIVATE MISSION = " + messageID); 
		PelranoLog.Ben("DEACTIVATE MISSION = " + messageID);
		
		GameObject gameObjectToRemove              = null;
		MessageInfo failedNotCompletedMessageToReAdd    = null;
		
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			
			if( message.MessageInfo.ID == messageID )
			{
				log.Trace("MM - DEACTIVATE - " + message.MessageInfo.Title); 
				gameObjectToRemove = entry.Key;
								
				if( !message.MessageInfo.CanComplete && message.MessageInfo.Status != MessageStatus.ForceQuit )
				{
					failedNotCompletedMessageToReAdd = message.MessageInfo;
				}
			}
		}
		singleton.viewingCurrentMessageArray = false;
		
		if( gameObjectToRemove != null )
		{
			Singleton.RemoveCurrentMessageObjectFromArray( gameObjectToRemove );
		}
		
		if( failedNotCompletedMessageToReAdd != null )
		{
			Singleton.MakeMessageAvailable( failedNotCompletedMessageToReAdd );
		}
	}
	
	private void MakeMessageAvailable(MessageInfo message)
	{
		log.Trace("REACTIVATE MESSAGE"); 
		
		StartCoroutine( _MakeMessageAvailable(message) );
	}
	
	/// <summary>
	/// Waits for the list to be free, returns the message to the available list, and pays off one
	/// pending re-add counted by LoadMessages. The counter is never taken below 0, so re-adds from
	/// Deactivate do not affect it.
	/// </summary>
	IEnumerator _MakeMessageAvailable( MessageInfo message )
	{
		while( kickoffMessageInProgress || addingMessageInProgress || modifyingAvailableMessageArray || viewingAvailableMessageArray )
		{
			log.Trace("DEACTIVATE - WAITING TO DEACTIVATE MISSION");
			yield return new WaitForSeconds(0.25f);
		}
		
		addingMessageInProgress = true;
		
		PelranoLog.Ben("message re-added to available array = " + message.Title );
		availableMessageArray.Add(message);
		
		if( singleton.removingCurrentMissionsBeforeSwitchingUser > 0 )
			singleton.removingCurrentMissionsBeforeSwitchingUser--;
	
		addingMessageInProgress = false;
	}
	
	private  void RemoveCurrentMessageObjectFromArray( GameObject messageToRemove )
	{
		DebugDisplay.AddDebugText("DEACTIVATE - TRY TO REMOVE MISSION FROM ARRAY");
		
		StartCoroutine(RemoveCurrentMessageWhenArrayIsNotAccessed( messageToRemove ));
	}	
	
	/// <summary>
	/// Waits until no creation, kickoff, removal or available-list work is in progress, then drops
	/// the dictionary entry before destroying the object, so no scan finds an entry whose object is
	/// gone. If no flag is set, this runs inside the StartCoroutine call, before Deactivate
	/// returns.
	/// </summary>
	IEnumerator RemoveCurrentMessageWhenArrayIsNotAccessed(GameObject messageToRemove)
	{
		while( kickoffMessageInProgress || addingMessageInProgress || destroyingMessageInProgress || modifyingAvailableMessageArray 
			   || viewingAvailableMessageArray )
		{
			yield return new WaitForSeconds(0.25f);
		}
		
		destroyingMessageInProgress = true;
		
		currentMessageObjectArray.Remove(messageToRemove); 
		DestroyImmediate(messageToRemove);
		
		DebugDisplay.AddDebugText("MISSION DEACTIVATED - DESTROYEDDDDDD - ");
		
		destroyingMessageInProgress = false;
	}
	
	//API USE
	//Sends to server
	//Can only accept one job per mission ID
	private void CompleteMessageServerCall(int messageID, JSONObject metaData)
	{
		bool isListEmpty           = missionProgressAPICalls.Count == 0;
		
		//look to see if this mission is already in the list
		if( !isListEmpty )
		{
			foreach( MissionProgressAPIData missionProgressTemp in missionProgressAPICalls)
			{
				// Entries marked active are being posted, so a completion for the same ID gets a
				// new entry instead of changing the one in flight.
				if( missionProgressTemp != null && !missionProgressTemp.active && missionProgressTemp.id == messageID )
				{
					missionProgressTemp.progress = 4;
					missionProgressTemp.complete = true;
					missionProgressTemp.metadata = metaData;
					return;
				}
			}
		}
		
		//if we get here, then no tasks were found - so we assume that we are adding it as a unique server call
		MissionProgressAPIData newServerCallMissionData = new MissionProgressAPIData();
		newServerCallMissionData.id     = messageID;
		newServerCallMissionData.progress = 4;
		newServerCallMissionData.complete = true;
		newServerCallMissionData.metadata = metaData;
		newServerCallMissionData.active   = false;
		
		missionProgressAPICalls.Add(newServerCallMissionData);
		
		if( isListEmpty )
		{
			NetworkManager.Singleton.SaveMessageData( missionProgressAPICalls, SaveMessageDataNetworkCallComplete );
		}
	}
	
	public void SaveMessageDataNetworkCallComplete()
	{
		log.Trace( "\tSaveMessageDataNetworkCallComplete" );
	}
	
	/// <summary>
	/// Posts queued entries one at a time, head first, to the missions progress URL with the
	/// progress, complete as 1 or 0, and each metadata key sent as metadata[key] with its int
	/// value. Example: metadata {"trackingval":3} adds the field metadata[trackingval]=3. When
	/// setselectedid reads as 0, trackingval is also read for the debug line.
	/// </summary>
	IEnumerator _UpdateServerMessageStatus()
	{
		while( missionProgressAPICalls.Count > 0 )
		{
			MissionProgressAPIData api_data = missionProgressAPICalls[0];
			api_data.active = true;
			string url = NetworkManager.Singleton.api.baseURL + "/api/missions/progress/" + api_data.id + ".json";
			
			WWWForm form = new WWWForm();
			form.AddField( "progress", api_data.progress );
			form.AddField( "complete", (api_data.complete ? 1 : 0) );
			
			//check for metaData - only int values are supported
			if( api_data.metadata != null )
			{
				DebugDisplay.AddDebugText("POST PROGRESSION METADATA - MISSION#" + api_data.id + " - "  + api_data.metadata.print(true) );
				int tracking_val                        = 0;
				int set_link                            = JSONObject.LookupInt(api_data.metadata, "setselectedid");
				
				if( set_link == 0 )
				{
					tracking_val = JSONObject.LookupInt(api_data.metadata, "trackingval");
					DebugDisplay.AddDebugText("POST PROGRESSION TRACKING VAL DATA - " + tracking_val);
					foreach (string metaDaraTempKey in api_data.metadata.keys) 
					{
						string key = "metadata[" + metaDaraTempKey + "]";
						form.AddField( key, JSONObject.LookupInt(api_data.metadata, metaDaraTempKey) );
					}
				} 
				else
				{
					foreach (string metaDaraTempKey in api_data.metadata.keys) 
					{
						string key = "metadata[" + metaDaraTempKey + "]";
						form.AddField( key, JSONObject.LookupInt(api_data.metadata, metaDaraTempKey) );
					}
				}
			}
			DebugDisplay.AddDebugText("URL FOR DB PUSH = " + url); 
			WWW updateMissionProgressionRequest = new WWW( url, form ); //URL and the form - this pushes it to the server
			yield return updateMissionProgressionRequest; //wait for response
			
			// On a network error the loop stops and the head entry stays queued with active still
			// true, so CompleteMessageServerCall will not merge into it.
			if( NetworkManager.Singleton.NetworkError( updateMissionProgressionRequest.error, url, false ) )
			{
				break;
			}
			else
			{
				// Removed only after success, so the head entry is the one still in flight during
				// the yield.
				missionProgressAPICalls.RemoveAt(0);
			}
		}
	}

	//debugging
	public static void PrintCurrentMessageQueue()
	{
		DebugDisplay.AddDebugText("CURRENT Message QUEUE");
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			MessageObjectBase message = (MessageObjectBase)entry.Key.GetComponent(entry.Value);
			DebugDisplay.AddDebugText ("Message #" + message.MessageInfo.ID + " Message TITLE =" + message.MessageInfo.Title );
		}
		singleton.viewingCurrentMessageArray = false;
	}
	
	public static void PrintUnstartedMessageQueue()
	{
		PelranoLog.Ben("UNSTARTED Message QUEUE");
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			PelranoLog.Ben ("Message #" + message.ID + " Message TITLE =" + message.Title );
		}
	}
	
	/// <summary>
	/// Stops at the first available message of the type; the busy flag is lowered on both return
	/// paths.
	/// </summary>
	private bool IsMessageAvailable( string message_type )
	{
		viewingAvailableMessageArray = true;
		foreach( MessageInfo message in Singleton.availableMessageArray )
		{
			if( message.MissionType == message_type )
			{
				viewingAvailableMessageArray = false;
				return true;
			}
		}
		viewingAvailableMessageArray = false;
		return false;
	}
	
	public static void PrintCompletedMessageQueue()
	{
		DebugDisplay.AddDebugText("COMPLETED Message QUEUE");
		foreach( MessageInfo message in Singleton.completedMessageArray )
		{
			DebugDisplay.AddDebugText ("Message #" + message.ID + " Message TITLE =" + message.Title );
		}
	}

	private static List<GameObject> FindMessageObjectsOfType(System.Type type) 
	{
		List<GameObject> messageObjectsToReturn = new List<GameObject>();
		singleton.viewingCurrentMessageArray = true;
		foreach( KeyValuePair<GameObject, System.Type> entry in currentMessageObjectArray )
		{
			// Compares the exact handler type stored at creation, so objects whose handler is a
			// subclass of the given type are not returned.
			if( entry.Value == type )
			{
				messageObjectsToReturn.Add (entry.Key);
			}
		}
		singleton.viewingCurrentMessageArray = false;
		return messageObjectsToReturn;
	}
	
	private void WaitForGalleryDiveIn( float delay )
	{
		singleton.StartCoroutine( _WaitForGalleryDiveIn(delay) );
	}
	
	IEnumerator _WaitForGalleryDiveIn( float delay )
	{
		// GalleryIntro is queued only after the delay, so by then the message may already be live
		// or gone from the available list.
		yield return new WaitForSeconds(delay);
		singleton.InitializeMessage("GalleryIntro");
	}
	
	/// <summary>
	/// Fetches the help texts. On a network error the current texts stay as they are. Each of the
	/// about, credits and panel-help texts falls back to a fixed string when its key is missing or
	/// empty, and all three fall back when the response is not an object.
	/// </summary>
	public void LoadHelperMessages()
	{
		PelranoLog.Ben("LOAD HELPER MESSAGES"); 
		PelranoLog.Ben("LOAD HELPER MESSAGES"); 
		PelranoLog.Ben("LOAD HELPER MESSAGES");
		
		HTTP.Request helperRequest = new HTTP.Request( "get", NetworkManager.GetAPIURL("helperMessages", null) );					

		helperRequest.Send( (request) => 
		{			
			if( NetworkManager.Singleton.NetworkError(request, false) )
			{
				return;
			}
			
			PelranoLog.Ben("DATE CHECK JSON HELPER MESSAGE LIST = " + request.response.Text);
			
			Hashtable messages = request.response.Object;
			if(messages != null) 
			{					
				helpMessages.aboutTxt = (string)messages["about"];
				// A Hashtable returns null for a missing key, so this test also covers a response
				// without the field.
				if(helpMessages.aboutTxt.IsNullOrEmpty())
				{
					PelranoLog.Ben("HELPER MESSAGES - ABOUT TXT IS NULL OR EMPTY!");
					helpMessages.aboutTxt = "An error occurred loading this help meessage - please reference the About section of the FAQ for more details.";
				}
				else
				{
					PelranoLog.Ben("HELPER MESSAGES - ABOUT TXT  = " + helpMessages.aboutTxt);
				}
				
				helpMessages.creditsTxt = (string)messages["credits"];
				if(helpMessages.creditsTxt.IsNullOrEmpty())
				{
					PelranoLog.Ben("HELPER MESSAGES - CREDITS TXT IS NULL OR EMPTY!");
					helpMessages.creditsTxt = "An error occurred loading this help meessage - please reference the Credits section of the FAQ for more details.";
				}
				else
				{
					PelranoLog.Ben("HELPER MESSAGES - CREDITS TXT  = " + helpMessages.creditsTxt);
				}
				
				helpMessages.panelLoadingTxt = (string)messages["panelhelp"];
				if(helpMessages.panelLoadingTxt.IsNullOrEmpty())
				{
					PelranoLog.Ben("HELPER MESSAGES - panelLoadingTxt TXT IS NULL OR EMPTY!");
					helpMessages.panelLoadingTxt = "Panel loading...";
				}
				else
				{
					PelranoLog.Ben("HELPER MESSAGES - panelLoadingTxt TXT  = " + helpMessages.panelLoadingTxt);
				}
			}
			else 
			{
				PelranoLog.Ben("HELP MESSAGE DATA JSON IS NULL/BLANK");
				helpMessages.creditsTxt = "An error occurred loading this help meessage - please reference the Credits section of the FAQ for more details.";
				helpMessages.aboutTxt = "An error occurred loading this help meessage - please reference the About section of the FAQ for more details.";
				helpMessages.panelLoadingTxt = "Panel loading...";
				return;
			}
		});
	}

	private void TutorialStarted()
	{
		// Raised as soon as the tutorial starts; TutorialFinished lowers it only after its delay.
		internalTutorialActive = true;
	}

	private void TutorialFinished()
	{
		// The tutorial has lots of async popups in it.
		// Don't let another message manager stuff in till we're out done.
		TimingManager.setTimeout(30.0f, () => {
			internalTutorialActive = false;
		});
	}
}

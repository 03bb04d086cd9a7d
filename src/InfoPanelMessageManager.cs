/*
 * Loads side-message templates from the server, then fetches each template's icon image one at a
 * time. SocialVariantTag and PointsReward copy a template by its "type", stamp it with an id and
 * removal flags, and queue it in the future list. Each UpdateSideMessages call moves queued
 * messages into the current list when updateNow is set, draws them stacked inside one GUI group,
 * advances their removal state and collects removed ones into the delete list. That list is
 * emptied only after the loop. The Singleton getter creates the hosting GameObject on first use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfoPanelMessageManager : MonoBehaviour {
	
	public delegate void SideMessageCallbackFunc();
	
	//Simple Singleton.
	private static InfoPanelMessageManager singleton=null;
	private static GameObject singletonGameObject=null;
	private static object singletonLock=new object();
	
	private static Log log = Log.GetLog(typeof(InfoPanelMessageManager).FullName);
	
	public static InfoPanelMessageManager Singleton
	{
		get
		{
			// The outer check skips the lock on every call once the instance exists.
			if(singleton == null)
			{

				lock (singletonLock)
				{
					// A second check inside the lock returns an instance that another caller
					// created between the outer check and taking the lock.
					if (singleton!=null) { return singleton; }

					log.Trace("Instantiating - INFOPANELMESSAGEMANAGER");
					singletonGameObject = new GameObject();
					// AddComponent runs Awake at once, but Start, which sets the layout and
					// styles, runs later. Until then the layout fields hold their defaults and the
					// styles are null.
					singleton = singletonGameObject.AddComponent<InfoPanelMessageManager>();
					singletonGameObject.name = "InfoPanelMessageManagerObject";
				}
			}
			
			return singleton;
		}
	}
	
	#region Properties

	public int sideMsgGroupXPos;
	public int sideMsgGroupYPos;
	public int sideMsgGroupWidth;
	public int sideMsgGroupHeight;

	public int sideMsgObjXPos;
	public int sideMsgObjYPos;
	public int sideMsgObjCurrentWidth;

	public int sideMsgCloseBtnXPos;
	public int sideMsgCloseBtnYPos;

	public int sideMsgIconXPos;
	public int sideMsgIconYPos;

	public int sideMsgTxtXPos;
	public int sideMsgTxtYPos;
	public int sideMsgTxtWidth;
	public int sideMsgTxtHeight;
	
	
	/// <summary>
	/// Copied into each queued message's "id" and then incremented, so ids run 1, 2, 3 in queue
	/// order.
	/// </summary>
	public int uniqueMessageID = 1;
	
	public float killCountLimit = 10f;
	
	#endregion
	
	#region Style
	
	public int sideMsgGroupXBuffer = 30;
	public int sideMsgGroupYBuffer = 30;
	public int sideMsgObjSmallWidth = 150;
	public int sideMsgObjNormalWidth = 225;
	public int sideMsgObjHeight = 45;
	public int sideMsgCloseBtnWidth = 20;
	public int sideMsgCloseBtnHeight = 20;
	public int sideMsgIconWidth = 60;
	public int sideMsgIconHeight = 60;
	
	public int sideMsgInitialXPos;
	
	//Graphical    
	private GUIStyle borderStyle;
	private GUIStyle txtNormalStyle;
	private GUIStyle txtPointsStyle;
	private GUIStyle closeStyle;
	private GUIStyle txtCurrent;
	
	#endregion

	#region Arrays
	
	//Messages
	ArrayList sideMessageList;
	private List<Hashtable> futureSideMessageArray = new List<Hashtable>();			//holds items until state update ready
	private List<Hashtable> deleteSideMessageArray = new List<Hashtable>();			//items that have now finished and need to be deleted
	private List<Hashtable> currentSideMessageArray = new List<Hashtable>();			//current items that need state update checks so they can delete themselves
	
	#endregion
	
	#region Status
	public bool updateComplete;
	/// <summary>
	/// Starts true so that the first update pass moves queued messages in.
	/// </summary>
	public bool updateNow = true;
	
	#endregion

	private void Awake() {
		
	}

	private void OnApplicationQuit() {
		// Clears the static reference so that a later Singleton access builds a new object instead
		// of returning the one being torn down.
		singleton = null;
	}

	private void Start () {
		// With the defaults this is 225 + 30 = 255.
		sideMsgGroupWidth = sideMsgObjNormalWidth + sideMsgGroupXBuffer;
		sideMsgGroupYPos	= CameraManager.ScreenVOffset + (int)GUITopRow.bigIconHeight + sideMsgGroupYBuffer;
		sideMsgGroupHeight  = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - sideMsgGroupYPos - (int)GUIPersonalPanel.btnHeight;
		
		sideMsgGroupXPos	= CameraManager.ScreenWidth / 2;
		
		sideMsgGroupHeight =  260;
		// Anchors the 260-high group above the bottom button row. For example, with ScreenVOffset
		// 0, ScreenHeight 768 and btnHeight 40, the Y position is 768 - 260 - 40 = 468.
		sideMsgGroupYPos	= CameraManager.ScreenVOffset + CameraManager.ScreenHeight - sideMsgGroupHeight - (int)GUIPersonalPanel.btnHeight;
		
		sideMsgIconXPos = 10;
		// Centres the icon vertically. With the defaults, (45 - 60) / 2 truncates to -7, so the
		// icon overhangs the message top.
		sideMsgIconYPos = (sideMsgObjHeight - sideMsgIconHeight) / 2;
		
		sideMsgTxtHeight = sideMsgObjHeight;
		sideMsgTxtXPos = 5;
		// 225 - 5 = 220, so the text ends at the message's right edge.
		sideMsgTxtWidth = sideMsgObjNormalWidth - sideMsgTxtXPos;
		sideMsgTxtYPos = 0;
    	
		sideMsgInitialXPos = CameraManager.ScreenLeft + CameraManager.ScreenWidth / 2;
    	
		closeStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("close");
    	borderStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("border");
    	txtNormalStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("txt-description");
    	txtPointsStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("txt-points");
    }
    
	public static void LoadSideMessages() {
        Singleton._LoadSideMessages();
    }

    public void _LoadSideMessages() {
        log.Trace("LOAD INFO PANEL Side Messages!");
	
		HTTP.Request loadSideMessages = new HTTP.Request("get", NetworkManager.GetAPIURL("sideMessages", null));
		loadSideMessages.Send( (request) => {
			// On a network error the callback stops here, and the list keeps its previous value.
			if (NetworkManager.Singleton.NetworkError(request, false)) return;

			sideMessageList = request.response.Array;
			// A response that is not a JSON array ends up here. The list stays null, and
			// GetBasicMessageData then finds no template.
			if (sideMessageList == null)
			{
				Debug.LogWarning("Could not parse side message JSON!");
				return; 
			}

			// Image loading starts only after the list has parsed, because the coroutine
			// enumerates it.
			StartCoroutine(LoadSideMessageImages());

		});
    }

	IEnumerator LoadSideMessageImages() {
    	PelranoLog.Ben("LOAD INFO PANEL SIDE MESSAGE IMAGES ENTERED");
		// Icons load one at a time. A network error leaves that message's iconImg null, and the
		// loop goes on to the next.
		foreach (Hashtable msg in sideMessageList)
		{
    	  // The key is added as null first, so every message has it even when its image fails to
    	  // load.
    	  msg.Add("iconImg",null);

		  string fileName = (string)msg["iconUrl"];
		  // A name that starts with "http" in any case is used as a full URL. Any other name, such
		  // as "icons/a.png", is appended to imageAssetsURL.
		  string fullImageFilePath = (fileName.IndexOf("http", System.StringComparison.OrdinalIgnoreCase)==0) ? fileName : NetworkManager.Singleton.api.imageAssetsURL + fileName; 

		  WWW imageBundleRequest = new WWW(fullImageFilePath);
		  // Suspends the coroutine until the download finishes, so only one request is open at a
		  // time.
		  yield return imageBundleRequest;

		  if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
	    	PelranoLog.Ben("SIDE MESSAGE MANAGER - message icon img load - NETWORK ERROR");
		    continue;
		  }
		 
		  msg["iconImg"] = imageBundleRequest.texture;
		
		} 
		AllMessagesLoaded();
    }
    
    private void AllMessagesLoaded() {
    	log.Trace("ALL INFO PANEL SIDE MESSAGES LOADED!");
    }

    
    #region Friend/points
    
    public static void SocialVariantTag() {
    	PelranoLog.Ben("INFO PANEL SIDE MSG - USER TAGGED OWNED FISH");
    	// GetBasicMessageData returns a shallow copy, so the keys added below do not change the
    	// stored template.
    	Hashtable messageData = Singleton.GetBasicMessageData("socialtag");
    	if (messageData == null) {
    		UnityEngine.Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
    		return;
    	}
    	
		// Hashtable.Add throws on an existing key, so the template must not already contain id,
		// remove, xpos or setToRemove.
		messageData.Add("id",Singleton.uniqueMessageID);
    	messageData.Add("remove",false);
    	messageData.Add("xpos",0);
    	messageData.Add("setToRemove",false);
    	
    	Singleton.uniqueMessageID++;
		// The message stays invisible until the next update pass that runs with updateNow set.
		Singleton.futureSideMessageArray.Add(messageData);
    }
    
    public static void PointsReward(int points) {
    	Hashtable messageData = Singleton.GetBasicMessageData("pointsreward");
    	if (messageData == null) {
    		UnityEngine.Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
    		return;
    	}
    	
		messageData.Add("id",Singleton.uniqueMessageID);
    	messageData.Add("remove",false);
    	messageData.Add("xpos",0);
    	messageData.Add("setToRemove",false);
    	// Fills in the point count. With 50 points, "You earned [n] points" becomes "You earned 50
    	// points".
    	messageData["text"] = ((string)messageData["text"]).Replace("[n]",points.ToString());
    	     	
    	Singleton.uniqueMessageID++;
		Singleton.futureSideMessageArray.Add(messageData);
    }

    private Hashtable GetBasicMessageData(string message_type) {
    	
    	PelranoLog.Ben("GetBasicMessageData - " + message_type);
    	// Null until the list has loaded, and after an answer that is not a list.
    	if (sideMessageList == null) {
    		return null;
    	}
    	PelranoLog.Ben("sideMessageList COUNT - " + sideMessageList.Count);
    	// Templates are matched by their "type" value, and the first match wins if types repeat.
    	foreach (Hashtable msg in sideMessageList) {
    		if (message_type == (string)msg["type"]) {
    			return new Hashtable(msg);
    		}
    	}
    	
    	return null;

    }
    
    #endregion
    
    #region GUI
    public static void UpdateSideMessages() {
    	Singleton._UpdateSideMessages();
    }
    
    private void _UpdateSideMessages() {
    	// Snapshots the flag so that the whole pass uses one value, even though the pass clears
    	// updateNow at its end.
    	bool updateState = this.updateNow;
  	
    	if (updateState) {
    		AddNewMessagesToArray();
    	}
    	
    	if (Singleton.currentSideMessageArray.Count == 0) {
    		return;
    	}
    	
    	//CONTINUE UPDATE POSITIONS
    	
    	sideMsgObjYPos = 0;
    	
    	GUI.BeginGroup(new Rect(sideMsgGroupXPos,sideMsgGroupYPos,sideMsgGroupWidth,sideMsgGroupHeight));
	  	
		foreach (Hashtable side_msg in currentSideMessageArray) {
	    	if(side_msg == null)
	    	{
				PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
				return;
	    	}
		
			if (updateState) {
				UpdateMessageState(side_msg);
			}
			
			// State still advances while the panel is hidden. Only the drawing is skipped.
			if (GUIStateManager.isInfoPanelVisible) {
				DrawSideMessage(side_msg);
			}
		
			sideMsgObjYPos = sideMsgObjYPos + sideMsgObjHeight + 5;
			
			// Removal is deferred to the delete list because removing from currentSideMessageArray
			// inside this foreach would break the enumeration.
			if ((bool)side_msg["remove"] == true) {
				if (!this.deleteSideMessageArray.Contains(side_msg)) {
					this.deleteSideMessageArray.Add(side_msg);
				}
			}
		
		}//End Foreach
    
    	GUI.EndGroup();
    
    	// Runs after EndGroup, once the enumeration is over.
    	RemoveMessagesFromCurrentArray();
		
		if (updateState) {
			this.updateNow = false;
			// updateComplete stays true from here on, so Update sets updateNow back every frame
			// after the first pass.
			this.updateComplete = true;
		}
		
    }
	
	private void AddNewMessagesToArray() {
		
		if (this.futureSideMessageArray.Count == 0) {
			return;
		} 
		
		// Messages that carry a "MessageObject" are announced to MessageManager by their
		// "messageId" as they become current.
		foreach (Hashtable side_msg in futureSideMessageArray) {
			currentSideMessageArray.Add(side_msg);

			if (side_msg["MessageObject"] != null) {
				MessageManager.StartMessage((int)side_msg["messageId"]);
			}
		}
		
		// The list is cleared after the loop, for the same enumeration reason as the delete list.
		this.futureSideMessageArray.Clear();
	}
	
	public void Update() {
		if (this.updateComplete) {
			this.updateNow = true;
		}
	}	
	
	public void RemoveMessages() {
    	
		if (this.currentSideMessageArray.Count > 0) {
			PelranoLog.Ben("REMOVE THE MESSAGES!!!!");
	    	// This only marks messages. UpdateMessageState turns the mark into "remove" on a later
	    	// pass, and the message is then deleted at the end of that pass.
	    	foreach (Hashtable side_msg in currentSideMessageArray) {
		    	if(side_msg == null)
		    	{
					PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
				} else {
					side_msg["setToRemove"] = true;
				}
			}
			
		}
	}
	
    private void UpdateMessageState(Hashtable side_msg) {
    	
        // Messages are always drawn at the left edge of the group.
        side_msg["xpos"] = 0;
    	
    	// A message with a non-null "rooted" value ignores setToRemove. Only a click on it sets
    	// its "remove" flag.
    	if (side_msg["rooted"] != null) {
    		return;
    	}
    	 
    	if ((bool)side_msg["setToRemove"] == true) {
    		side_msg["remove"] = true;
    	}
		
    }
    
    private void DrawSideMessage(Hashtable side_msg) {
    	// Only the text style depends on the type. Both branches use the normal width.
    	if ((string)side_msg["type"] == "pointsreward") {
			txtCurrent = txtPointsStyle; 
    		sideMsgObjCurrentWidth = sideMsgObjNormalWidth;
		} else {
			txtCurrent = txtNormalStyle; 
    		sideMsgObjCurrentWidth = sideMsgObjNormalWidth;
		}
		
    	// With the defaults this is 0 + 225 - 20 = 205.
    	sideMsgCloseBtnXPos = (int)side_msg["xpos"] + sideMsgObjCurrentWidth - sideMsgCloseBtnWidth;
    	sideMsgCloseBtnYPos = 0;
    	
    	GUI.BeginGroup(new Rect((int)side_msg["xpos"],sideMsgObjYPos,sideMsgGroupWidth,sideMsgObjHeight));
    
    	// An empty label draws only the border style behind the text.
    	GUI.Label(new Rect(0,0,sideMsgObjCurrentWidth,sideMsgObjHeight), string.Empty, borderStyle);
    	GUI.Label(new Rect(sideMsgTxtXPos,sideMsgTxtYPos,sideMsgTxtWidth,sideMsgTxtHeight), (string)side_msg["text"], txtCurrent);
    	
		bool btn_pressed = false;
		
		// Two invisible buttons together cover the message. This top strip is 205 by 20 and leaves
		// a 20-wide corner at the right. The strip below it is 225 by 25. A click on either sets
		// btn_pressed.
		if (GUI.Button(new Rect(0,0,sideMsgObjCurrentWidth - sideMsgCloseBtnWidth,sideMsgCloseBtnHeight),new GUIContent(string.Empty,"NO HOVER"), GUIStyle.none)) {
			btn_pressed = true;
		}
		
		// The tooltip is registered only if none has been set up yet.
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0,sideMsgCloseBtnHeight,sideMsgObjCurrentWidth,"NO HOVER");
		}
	
		if (GUI.Button(new Rect(0,sideMsgCloseBtnHeight,sideMsgObjCurrentWidth,sideMsgObjHeight - sideMsgCloseBtnHeight),new GUIContent(string.Empty,"NO HOVER"), GUIStyle.none)) {
			btn_pressed = true;
		}
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0,sideMsgObjHeight - sideMsgCloseBtnHeight,sideMsgObjCurrentWidth,"NO HOVER");
		}        	
	
		// The "remove" check keeps the actions from running twice for a message that is already
		// finishing.
		if (btn_pressed == true && (bool)side_msg["remove"] == false) {
			PelranoLog.Ben("SIDEMESSAGE - EXECUTE ACTION BRAVO");

			if (side_msg["travel"] != null) {
				int sphereToTravelTo = (int)side_msg["travel"];
				PelranoLog.Ben("SIDEMESSAGE - TRAVEL TO SPHERE = " + sphereToTravelTo);
				bool okToTravel = true;
				
				// Travel to this sphere is skipped while it is already the current or loading
				// sphere. Otherwise travel forces the cinematic. Travel to any other sphere
				// happens directly.
				if (sphereToTravelTo == DatabaseManager.JALAPAGOS_SPHERE_ID) {
					if (SphereManager.GetCurrentSphere() == DatabaseManager.JALAPAGOS_SPHERE_ID || SphereManager.GetLoadingSphere() == DatabaseManager.JALAPAGOS_SPHERE_ID) {
						okToTravel = false;
					} else {
						GUIStateManager.forceCinematic = true;
					}
				}

				if (okToTravel) {
					GUIStateManager.TravelToSphere(sphereToTravelTo);
				}
			}
           	if (side_msg["js"] != null) {
	    		GUIStateManager.OpenAndFocusLargeWebview((string)side_msg["js"],(string)side_msg["panel"]);
           	}
           	if (side_msg["MessageObject"] != null) {
				MessageManager.SmallMessageClicked((int)side_msg["messageId"]);
    		} else {
    			PelranoLog.Ben("SIDE MESSAGE NOT A FACEBOOK MESSAGE BOOOO");
    		}
           	if ((string)side_msg["type"] == "pointsreward") {
    			GUIStateManager.OpenCreditsHelpPanel();
    		}
           	// This is set before returning to the update loop, which checks "remove" after
           	// drawing, so the clicked message joins the delete list on this same pass.
           	side_msg["remove"] = true;
		}
		
        GUIMasterManager.DrawTooltipForGroup();
		
    	GUI.EndGroup();
    }
    
    private void RemoveMessagesFromCurrentArray(){
    	foreach (Hashtable side_msg in deleteSideMessageArray) {
			if (side_msg["MessageObject"] != null) {
				// Messages that MessageManager was told about in AddNewMessagesToArray are
				// withdrawn from it here as well.
				MessageManager.RemoveSmallMessage((int)side_msg["messageId"]);
    		}
    		currentSideMessageArray.Remove(side_msg);
          	PelranoLog.Ben("MESSAGE SUCCESSFULLY REMOVED");
    	}
    	deleteSideMessageArray.Clear();
    }
    #endregion
	
	public void OnDestroy() {
	}
	
}

// This class tracks all side messages
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PieceType = BoardPieceController.PieceType;

/// <summary>
/// A side message is a Hashtable copied from a server template. It is queued by one of the static
/// creators, moved into the current list on an update pass, drawn with a timer each GUI pass, and
/// removed when it times out or is clicked or closed.
/// </summary>
public class SideMessageManager : MonoBehaviour
{
  /// <summary>
  /// Invoked after the icon loop over every template has finished, whether or not each icon loaded.
  /// It is never reached if the list request reports an error or the response does not parse as an
  /// array.
  /// </summary>
  public SideMessagesLoadedDelegate SideMessagesLoaded;
  /// <summary>
  /// Server templates. Keys read here are type, iconUrl and text, plus optional travel, js, panel
  /// and rooted; icon loading adds iconImg.
  /// </summary>
  public ArrayList sideMessageList;
  public GUISkin GUISkinRefNEW;
  /// <summary>
  /// Next id for a created side message. It starts at 1 and rises by one per message, so ids are
  /// not reused.
  /// </summary>
  public int uniqueMessageID = 1;
  
  
  /// <summary>
  /// Upper bound for killcount. Since killcount starts at 1.0 and grows by frame time, an unrooted
  /// message lasts roughly 9 seconds.
  /// </summary>
  public float killCountLimit = 10.0f;
  public int sideMsgGroupXBuffer = 30;
  public int sideMsgGroupYBuffer = 30;
  public int sideMsgGroupXPos, sideMsgGroupYPos, sideMsgGroupWidth, sideMsgGroupHeight;
  public int sideMsgObjWidth = 300;
  public int sideMsgObjHeight = 80;
  public int sideMsgObjXPos, sideMsgObjYPos;
  public int sideMsgCloseBtnWidth = 20;
  public int sideMsgCloseBtnHeight = 20;
  public int sideMsgCloseBtnXPos, sideMsgCloseBtnYPos;
  public int sideMsgIconWidth = 60;
  public int sideMsgIconHeight = 60;
  public int sideMsgIconXPos, sideMsgIconYPos;
  public int sideMsgTxtXPos, sideMsgTxtYPos, sideMsgTxtWidth, sideMsgTxtHeight;

  /// <summary>
  /// updateNow gates queue intake and timers, and _UpdateSideMessages clears it after a full pass.
  /// updateComplete is never cleared, so after the first full pass Update re-arms updateNow every
  /// frame and several GUI passes in one frame advance timers only once.
  /// </summary>
  public bool updateNow = true;
  public bool updateComplete = false;

  /// <summary>
  /// Creators append to the future list, an update pass moves entries into current, and removals
  /// are gathered in the delete list. The removals are applied after the draw loop, because
  /// removing from current while enumerating it would throw.
  /// </summary>
  List<Hashtable> futureSideMessageArray = new List<Hashtable>();
  List<Hashtable> deleteSideMessageArray = new List<Hashtable>();
  List<Hashtable> currentSideMessageArray = new List<Hashtable>();

  private GUIStyle currentTxtStyle;
  private GUIStyle creditsTxtStyle;
  private GUIStyle normalTxtStyle;
  
  // define singleton
  private static SideMessageManager singleton = null;
  private static GameObject singletonGameObject = null;
  private static object singletonLock = new object();
  private static Log log = Log.GetLog(typeof(SideMessageManager).FullName);
  
  // access singleton
  public static SideMessageManager Singleton {
    // On first access this creates a new GameObject carrying the component. The second null check
    // inside the lock stops two racing callers from creating two instances.
    get {
      // instantiate singleton
      if (singleton == null) {
        lock (singletonLock) {
          if (singleton != null) { return singleton; }
          log.Trace("Instantiating");
          singletonGameObject = new GameObject();
          singleton = singletonGameObject.AddComponent<SideMessageManager>();
                    singletonGameObject.name = "SideMessageManagerObject";
        }
      }
      return singleton;
    }
  }
  
  void OnApplicationQuit(){
    // Clearing the static reference means a later access builds a new instance instead of
    // returning this one.
    singleton = null;
  }
  
  // init
  void Awake(){
  }
  
  void Start(){
    // With the defaults the group is 300 + 30 = 330 wide and sits flush with the right screen
    // edge.
    sideMsgGroupWidth = sideMsgObjWidth + sideMsgGroupXBuffer;
    sideMsgGroupXPos = CameraManager.ScreenWidth - sideMsgGroupWidth;
    sideMsgGroupYPos = CameraManager.ScreenVOffset + (int)GUITopRow.bigIconHeight + sideMsgGroupYBuffer;
    // The height runs from the group top down to the bottom of the screen, less the personal panel
    // button height.
    sideMsgGroupHeight = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - sideMsgGroupYPos - (int)GUIPersonalPanel.btnHeight;
      
      sideMsgIconXPos = 10;
      // This centres the icon vertically: (80 - 60) / 2 = 10.
      sideMsgIconYPos = (sideMsgObjHeight - sideMsgIconHeight) / 2;
      
      sideMsgTxtHeight = sideMsgObjHeight;
      // The text starts after the icon at 10 + 60 = 70 and fills the rest, 300 - 70 = 230 wide.
      sideMsgTxtXPos = sideMsgIconXPos + sideMsgIconWidth;
      sideMsgTxtWidth = sideMsgObjWidth - sideMsgTxtXPos;
      sideMsgTxtYPos = 0;
      normalTxtStyle = GUIGraffitiManager.Singleton.GUISideMessageSkinRef.FindStyle("txt-description1");
      creditsTxtStyle = GUIGraffitiManager.Singleton.GUISideMessageSkinRef.FindStyle("txt-credits");
    }
    
    // static accessor for LOADING SIDE MESSAGES
    public static void LoadSideMessages() {
      Singleton._LoadSideMessages();
    }

    // define loading function
    public void _LoadSideMessages() {
      log.Trace("LOAD Side Messages!");
      HTTP.Request sideMessagesRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("sideMessages"));
      
      sideMessagesRequest.Send((request) => {
        // If NetworkManager reports an error, the previous list is kept and no icons load.
        if(NetworkManager.Singleton.NetworkError(request, false))
          return;
        
        // sideMessageList stays null until this succeeds; GetBasicMessageData finds no template
        // until then.
        sideMessageList = request.response.Array;
        if(sideMessageList == null) {
          Debug.LogWarning("Could not parse side message JSON!");
          return;
        }
        StartCoroutine(LoadSideMessageImages());
      });
    }
    
    IEnumerator LoadSideMessageImages() {
      PelranoLog.Ben ("LOAD SIDE MESSAGE IMAGES ENTERED");
      // Icons are fetched one after another, and each yield waits for its request. A message
      // copied before its icon arrives keeps null in its own copy and draws the default icon.
      foreach (Hashtable msg in sideMessageList) {
        // Hashtable.Add throws if a template already has an iconImg key. The null entry remains
        // when loading fails, which makes drawing fall back to the default icon.
        msg.Add("iconImg", null);
        
        string fileName = (string)msg["iconUrl"];
        // iconUrl property may contain a full url (absolute), if so, use that, if not, try relative url
        string fullImageFilePath = fileName.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0 ? fileName : NetworkManager.Singleton.api.imageAssetsURL + fileName;
        
        WWW imageBundleRequest = new WWW(fullImageFilePath);
        yield return imageBundleRequest;
        
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath)) {
          PelranoLog.Ben ("SIDE MESSAGE MANAGER - message icon img load - NETWORK ERROR");
          // A failed icon stays null; the other icons still load and the callback still fires.
          continue;
        }
        
        msg ["iconImg"] = imageBundleRequest.texture;
      }
      AllMessagesLoaded();
      
    }
    
    // all requests completed
    void AllMessagesLoaded() {
      log.Trace("ALL SIDE MESSAGES LOADED!");
      if (SideMessagesLoaded != null)
        SideMessagesLoaded();
    }
    
    // delegate to be called when side message is destroyed
    public delegate void SideMessageCallbackFunc();
    
    
    public static void TaggedVariant()
    {
      PelranoLog.Ben ("SIDE MSG - USER TAGGED NEW VARIANT");
        Hashtable msg_data = Singleton.GetBasicMessageData("tag");
        
        // check for proper message
        if(msg_data == null)
        {
            UnityEngine.Debug.LogWarning("COULD NOT FIND TAGGED VARIANT SIDE MESSAGE DATA");
            return;
        }
        
        // set specific params
        msg_data.Add("id", Singleton.uniqueMessageID);
        // killcount starts at 1.0 and UpdateMessageState adds frame time to it until it passes
        // killCountLimit.
        msg_data.Add("killcount", 1.0f);
        msg_data.Add("remove", false);
        // The update pass that moves a message into the current list sets xpos to 0 before the
        // message is first drawn. This means the int cast in DrawSideMessage always finds a value.
        msg_data.Add("xpos", null);
        Singleton.uniqueMessageID++;
        
        // add it to array
        Singleton.futureSideMessageArray.Add(msg_data);
    }

    public static void SocialVariantTag()
    {
            PelranoLog.Ben ("SIDE MSG - USER TAGGED OWNED FISH");
            Hashtable msg_data = Singleton.GetBasicMessageData("socialtag");

            // check for proper message
            if(msg_data == null)
            {
                UnityEngine.Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
                return;
            }

            // set specific params
            msg_data.Add("id", Singleton.uniqueMessageID);
            msg_data.Add("killcount", 1.0f);
            msg_data.Add("remove", false);
            msg_data.Add("xpos", null);
            Singleton.uniqueMessageID++;

            // add it to array
            Singleton.futureSideMessageArray.Add(msg_data);
    }


    public static void CreditsReward(int credits)
    {
            PelranoLog.Ben ("SIDE MSG - USER Leveled Up. ");
            Hashtable msg_data = Singleton.GetBasicMessageData("creditsreward");

            // check for proper message
            if(msg_data == null)
            {
                UnityEngine.Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
                return;
            }

            // set specific params
            msg_data.Add("id", Singleton.uniqueMessageID);
            msg_data.Add("killcount", 1.0f);
            msg_data.Add("remove", false);
            msg_data.Add("xpos", null);


          // Each [n] in the template text becomes the number, so 25 credits turns "Earned [n]"
          // into "Earned 25". The template text must not be null.
          msg_data["text"] = ((string)msg_data["text"]).Replace("[n]", credits.ToString());

            Singleton.uniqueMessageID++;

            // add it to array
            Singleton.futureSideMessageArray.Add(msg_data);
    }
  
    public static void WhaleMigration(string zone_name) {
      PelranoLog.Ben ("SIDE MSG - WHALE MIGRATED - " + zone_name);

      Hashtable msg_data = Singleton.GetBasicMessageData("whalemigration");
      
      // check for proper message
      if(msg_data == null)
      {
        UnityEngine.Debug.LogWarning("COULD NOT FIND WHALE MIGRATION SIDEMESSAGE DATA");
        return;
      }
      
      // set specific params
      msg_data.Add("id", Singleton.uniqueMessageID);
      msg_data.Add("killcount", 1.0f);
      msg_data.Add("remove", false);
      msg_data.Add("xpos", null);


      // Each [n] is replaced by the zone name as given.
      msg_data["text"] = ((string)msg_data["text"]).Replace("[n]", zone_name);

      Singleton.uniqueMessageID++;
      
      // add it to array
      Singleton.futureSideMessageArray.Add(msg_data);
    }
  
    public static void PointsReward(int points)
    {
      Hashtable msg_data = Singleton.GetBasicMessageData("pointsreward");
      
      // check for proper message
      if(msg_data == null)
      {
        UnityEngine.Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
        return;
      }
      
      // set specific params
      msg_data.Add("id", Singleton.uniqueMessageID);
      msg_data.Add("killcount", 1.0f);
      msg_data.Add("remove", false);
      msg_data.Add("xpos", null);
      
      
      msg_data["text"] = ((string)msg_data["text"]).Replace("[n]", points.ToString());
      
      Singleton.uniqueMessageID++;
      
      // add it to array
      Singleton.futureSideMessageArray.Add(msg_data);
    }
  
    public static void FacebookPrompt(MessageObjectBase message_data)
    {
      PelranoLog.Ben ("SIDE MSG - NEW CONNECTIONS FOUND - SHOW THE SMALL MESSAGE");
      Hashtable msg_data = Singleton.GetBasicMessageData("facebook");
      
      // check for proper message
      if(msg_data == null)
      {
        UnityEngine.Debug.LogWarning("COULD NOT FIND FACEBOOK VARIANT SIDE MESSAGE DATA");
        return;
      }
      
      // set specific params
      msg_data.Add("id", Singleton.uniqueMessageID);
      msg_data.Add("killcount", 1.0f);
      msg_data.Add("remove", false);
      msg_data.Add("xpos", null);
      // messageId and MessageObject link this side message to MessageManager: it is started when
      // shown, notified on click and removed when the side message goes.
      msg_data.Add("messageId", message_data.MessageInfo.ID);
      msg_data.Add("MessageObject", message_data);
      
      // The template text is discarded and replaced by the message's own small-msg-text metadata
      // entry.
      msg_data["text"] = JSONObject.Lookup(message_data.MessageInfo.Metadata, "small-msg-text");
      
      // add it to array
      Singleton.uniqueMessageID++;
      Singleton.futureSideMessageArray.Add (msg_data);
    }

    public static void NewConnection(int connection_count)
    {
      PelranoLog.Ben ("SIDE MSG - USER TAGGED NEW VARIANT");
      Hashtable msg_data = Singleton.GetBasicMessageData("connection");
      
      // check for proper message
      if(msg_data == null)
      {
        UnityEngine.Debug.LogWarning("COULD NOT FIND TAGGED VARIANT SIDE MESSAGE DATA");
        return;
      }
      
      // set specific params
      msg_data.Add("id", Singleton.uniqueMessageID);
      msg_data.Add("killcount", 1.0f);
      msg_data.Add("remove", false);
      msg_data.Add("xpos", null); 
      
      // Each [n] is replaced by the connection count.
      msg_data ["text"] = ((string)msg_data ["text"]).Replace ("[n]", connection_count.ToString());
      
      
      Singleton.uniqueMessageID++;
      
      // add it to array
      Singleton.futureSideMessageArray.Add(msg_data);
    }
    
    public static void WorldOceanDay()
    {      
      // Skipped while in the travel camera or already in the A_ELNEDEX sphere.
      if(CameraManager.IsInTravelCamera() || SphereManager.GetCurrentSphere() == (int)PieceType.A_ELNEDEX)
        return;
      
      PelranoLog.Ben ("SIDE MSG - WORLD OCEAN DAY");
      Hashtable msg_data = Singleton.GetBasicMessageData("worldoceanday");
      
      // check for proper message
      if(msg_data == null)
      {
        UnityEngine.Debug.LogWarning("COULD NOT FIND worldoceanday SIDE MESSAGE DATA");
        return;
      }
      
      // set specific params
      msg_data.Add("id", Singleton.uniqueMessageID);
      msg_data.Add("killcount", 1.0f);
      msg_data.Add("remove", false);
      msg_data.Add("xpos", null);
      
      Singleton.uniqueMessageID++;
      
      // add it to array
      Singleton.futureSideMessageArray.Add(msg_data);
    }
    
    /// <summary>
    /// Returns a shallow copy of the first template whose type matches, so per-message keys never
    /// land in the shared template. Returns null before the list has loaded or when no template
    /// matches.
    /// </summary>
    Hashtable GetBasicMessageData(string message_type)
    {
      PelranoLog.Ben ("GetBasicMessageData - " + message_type);
      if(sideMessageList == null)
        return null;
      foreach (Hashtable msg in sideMessageList)
      {
        if(message_type == (string)msg["type"])
        {
          PelranoLog.Ben ("SIDE MESSAGE FOUND - RETURN DATA - " + message_type);
          return new Hashtable(msg);
        }
          
      }
          
      return null;
    }

   public static void UpdateSideMessages()
  {
    // This issues GUI calls, so it belongs in an OnGUI pass.
    Singleton._UpdateSideMessages();
  }

  void _UpdateSideMessages()
  {
    // The flag is read once, so intake, timer updates and the final reset all follow the same
    // decision.
    bool update_now = updateNow;

    // add new side messages
    
    if (update_now)
    {
      AddNewMessagesToArray ();
    }

    // if no current side messages - bail
    if (Singleton.currentSideMessageArray.Count == 0)
    {
      // Returning here leaves updateNow set, so the next pass still takes in newly queued
      // messages.
      return;
    }

    // With a group height of 500 the first message sits at 500 - 80 - 20 = 400, and each following
    // one 100 higher.
    sideMsgObjYPos = sideMsgGroupHeight - sideMsgObjHeight - 20;

    GUI.BeginGroup(new Rect(sideMsgGroupXPos, sideMsgGroupYPos, sideMsgGroupWidth, sideMsgGroupHeight));

    // loop through each message
    foreach (Hashtable side_msg in currentSideMessageArray)
    {
      if (side_msg == null)
      {
        PelranoLog.Ben ("SIDE MESSAGE == NULL - BAIL");
        return;
      }

      // List order puts the oldest message at the bottom and newer ones above it.
      if (update_now)
      {
        // update message state
        UpdateMessageState (side_msg);
      }

      // draw message
      DrawSideMessage(side_msg);

      // adjust yoffset
      sideMsgObjYPos -= (sideMsgObjHeight + 20);

      // set for delete if "remove" is true
      if ((bool)side_msg["remove"] &&
          !deleteSideMessageArray.Contains(side_msg))
      {
        // The Contains check queues a message only once, even if several conditions mark it for
        // removal.
        deleteSideMessageArray.Add (side_msg);
      }
    }

    GUI.EndGroup();

    // Removal runs after EndGroup so the enumeration above has finished.
    RemoveMessagesFromCurrentArray ();

    if (update_now)
    {
      updateNow = false;
      updateComplete = true;
    }
  }

  void AddNewMessagesToArray()
  {
    if (futureSideMessageArray.Count == 0)
    {
      return;
    }

    foreach (Hashtable new_msg in futureSideMessageArray)
    {
      currentSideMessageArray.Add(new_msg);

      // A missing key reads as null from a Hashtable. Only messages carrying a MessageObject, as
      // FacebookPrompt sets, are started in MessageManager.
      if (new_msg ["MessageObject"] != null)
      {
        // The unboxing cast requires messageId to be stored as an int.
        MessageManager.StartMessage((int)new_msg ["messageId"]);
      }
    }

    futureSideMessageArray.Clear();
  }

  public void Update()
  {
    // Re-arming happens at most once per frame, so timers advance once per frame no matter how
    // many GUI passes run.
    if (updateComplete)
      updateNow = true;
  }

  void UpdateMessageState(Hashtable side_msg)
  {
    // xpos is reset to 0 on every update pass; nothing shown here moves it.
    side_msg["xpos"] = 0;

    // Any non-null rooted value pins the message with no timeout, so only a click or the close
    // button removes it.
    if (side_msg["rooted"] != null)
      return;

    // At 60 frames per second each step adds about 0.0167. Starting from 1.0, the count passes 10
    // after about 9 seconds.
    side_msg["killcount"] = (float)side_msg["killcount"] + Time.deltaTime;
    if ((float)side_msg["killcount"] > killCountLimit)
    {
      side_msg ["remove"] = true;
      PelranoLog.Ben ("REMOVE SIDE MESSAGE");
    }
  }

  void DrawSideMessage(Hashtable side_msg)
  {
    // Credit rewards use their own text style; every other type uses the description style.
    if ((string)side_msg["type"] == "creditsreward")
      currentTxtStyle = creditsTxtStyle;
    else
      currentTxtStyle = normalTxtStyle;
            
    // CONTROL ICON POSITION
    sideMsgCloseBtnXPos = (int)side_msg ["xpos"] + sideMsgObjWidth - sideMsgCloseBtnWidth;

    sideMsgCloseBtnYPos = 0;

    GUI.BeginGroup(new Rect((int)side_msg["xpos"], sideMsgObjYPos, sideMsgObjWidth, sideMsgObjHeight));

    // MESSAGE BG DEF
    GUI.Label (new Rect(0,0,sideMsgObjWidth,sideMsgObjHeight), "", "notificationBorder1");
					
    // UNIQUE ROAMER ICON DEF
    GUI.DrawTexture(new Rect(sideMsgIconXPos, sideMsgIconYPos, sideMsgIconWidth, sideMsgIconHeight), side_msg["iconImg"] != null ? (Texture2D) side_msg["iconImg"] : GUIMasterManager.singleton.defaultSideMessageIcon);
    
    // MESSAGE TEXT DEF
    GUI.Label (new Rect (sideMsgTxtXPos, 
                         sideMsgTxtYPos, 
                         sideMsgTxtWidth, 
                         sideMsgTxtHeight), (string)side_msg ["text"],
               currentTxtStyle);


    // Two invisible buttons cover the body except the close button: the 280 x 20 strip to its left
    // and the 300 x 60 band below.
    bool clicked = false;
    if (GUI.Button (new Rect (0, 
                              0, 
                              (float)(sideMsgObjWidth - sideMsgCloseBtnWidth), 
                              (float)sideMsgCloseBtnHeight), new GUIContent("", "NO HOVER"), GUIStyle.none)) {
        clicked = true;
    }
    // set tooltip
    if (!GUIMasterManager.IsTooltipSetup())
        GUIMasterManager.SetupToolTip(0, sideMsgCloseBtnHeight, sideMsgObjWidth, "NO HOVER");
        
    if (GUI.Button (new Rect (0, 
                              (float)sideMsgCloseBtnHeight, 
                              (float)sideMsgObjWidth, 
                              (float)(sideMsgObjHeight - sideMsgCloseBtnHeight)), new GUIContent("", "NO HOVER"), GUIStyle.none)) {
        clicked = true;
    }
    // set tooltip
    if (!GUIMasterManager.IsTooltipSetup())
        GUIMasterManager.SetupToolTip(0, (sideMsgObjHeight - sideMsgCloseBtnHeight), sideMsgObjWidth, "NO HOVER");


    // STEP 1 - DETECT IF USER CLICKED ON THE OBJECT
    if(clicked && !(bool)side_msg["remove"])
    {
      PelranoLog.Ben ("SIDEMESSAGE - EXECUTE ACTION BRAVO");
      
      // determine what next step is by message type
      
      // determine what the message does - currently - only travel!
      if (side_msg ["travel"] != null)
      {
        // travel must hold a boxed int sphere id for this unboxing cast.
        int sphere = (int)side_msg ["travel"];
        
        PelranoLog.Ben ("SIDEMESSAGE - TRAVEL TO SPHERE = " + sphere);
        
        // Travel to A_ELNEDEX is blocked when it is already current or loading; otherwise the
        // cinematic is forced for that trip.
        bool isAllowedTravelToElneDex = true;
        if(sphere == (int)PieceType.A_ELNEDEX)
        {
          if(SphereManager.GetCurrentSphere() == (int)PieceType.A_ELNEDEX ||
             SphereManager.GetLoadingSphere() == (int)PieceType.A_ELNEDEX)
            isAllowedTravelToElneDex = false;
          else
            GUIStateManager.forceCinematic = true;
        }
        
        if(isAllowedTravelToElneDex)
          GUIStateManager.TravelToSphere(sphere);
      }
      
      if (side_msg ["js"] != null)
      {
        // A js entry opens the large webview, and panel is passed along unchecked.
        GUIStateManager.OpenAndFocusLargeWebview ((string)side_msg ["js"], (string)side_msg ["panel"]);
      }

      if (side_msg ["MessageObject"] != null)
      {
        // MessageManager hears of the click only for messages linked through MessageObject.
        MessageManager.SmallMessageClicked ((int)side_msg ["messageId"]);
      }
      else
      {
        PelranoLog.Ben ("SIDE MESSAGE NOT A FACEBOOK MESSAGE BOOOO");
      }

      // Marking the message is enough; the update pass queues it for deletion after drawing.
      side_msg ["remove"] = true;
    }

    
    // STEP 2 - DETECT IF USER CLICKED ON THE "X"
    if (GUI.Button (new Rect (sideMsgCloseBtnXPos,
                              sideMsgCloseBtnYPos, 
                              sideMsgCloseBtnWidth, 
                              sideMsgCloseBtnHeight), new GUIContent("", "NO HOVER") , "close1") && !(bool)side_msg ["remove"])
    {
      PelranoLog.Ben ("SIDEMESSAGE - CLOSE ACTION ALPHA");
      side_msg ["remove"] = true;
    }
    // set tooltip
    if (!GUIMasterManager.IsTooltipSetup())
        GUIMasterManager.SetupToolTip(sideMsgCloseBtnXPos, sideMsgCloseBtnHeight, sideMsgCloseBtnWidth, "NO HOVER");
      GUIMasterManager.DrawTooltipForGroup();

      GUI.EndGroup();

  }

  void RemoveMessagesFromCurrentArray()
  {
    // Linked messages are removed from MessageManager too, then every entry leaves the current
    // list and the delete list is emptied for the next pass.
    foreach (Hashtable delete_msg in deleteSideMessageArray)
    {
      if (delete_msg ["MessageObject"] != null)
        MessageManager.RemoveSmallMessage ((int)delete_msg ["messageId"]);

      currentSideMessageArray.Remove(delete_msg);

      PelranoLog.Ben ("MESSAGE SUCCESSFULLY REMOVED");
    }
    
    deleteSideMessageArray.Clear();
  }
}

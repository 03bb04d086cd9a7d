/*
 * Shows a grid of user messages (avatar, country flag, nickname) along the bottom of the screen
 * and scrolls it upward one row at a time. LoadInitialMessageList loads a first batch from a
 * master list, and LoadSingleMessage then adds one more every 0.3 s. Each message goes through
 * LoadMessageAndAddToFeed, which drops repeat userids, fills in missing keys, gives the message an
 * increasing MyFeedID and starts an asynchronous avatar download. _ShowFeedPanel hooks drawing
 * into GUIMasterManager.Render and starts the MoveEventsUpwards timer, which turns on
 * isFeedAnimating. Update then raises the scroll offset, and DrawFeedEvents drops the oldest row
 * once that offset passes one row pitch. The loaders hold off while isFeedCulling is set, and
 * topFeedID makes late avatar responses for dropped messages do nothing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIFeedPanel : GUIManagerBase
{
		/// <summary>
		/// Awake sets this field, and every static entry point dereferences it, so those entry
		/// points can only be called after Awake has run.
		/// </summary>
		public static GUIFeedPanel singleton;
		
		/// <summary>
		/// The removal timeout invokes this without a null check, so a handler must be attached
		/// before RemoveFeedPanel is called.
		/// </summary>
		public FeedPanelDestroyedDelegate FeedPanelDestroyed;
		public GUISkin GUISkinRef;
		public float iconBufferHorizontal = 5;	
		/// <summary>
		/// Seconds between the MoveEventsUpwards checks that may start the next one-row scroll.
		/// </summary>
		public float messageHoldInterval;
		
		public Texture2D bgImg;
		public float bgImgXPos;
		public float bgImgYPos;
		
		public float group1HorizontalModifier;
		public float group1VerticalModifier;
		float group1Width;
		float group1Height;
		public float group1XOrigin;
		public float group1YOrigin;
		
		float feedWidth;
		/// <summary>
		/// Static initializers run in textual order, so this reads btnHeight before its declaration
		/// below sets it and gets 0, not 40.
		/// </summary>
		static float feedHeight = btnHeight;
		public float feedXPos;
		public float feedYPos;
		public float feedTimeTxtWidth = 75;
		/// <summary>
		/// Instance field initializers run after all static fields are set, so this reads btnHeight
		/// as 40.
		/// </summary>
		public float feedTimeTxtHeight = btnHeight;
		public float feedTimeTxtXPos;
		public float feedTimeTxtYPos;
		
		public float group2HorizontalModifier;
		public float group2VerticalModifier;
		float group2Width;
		float group2Height;
		public float group2XOrigin;
		public float group2YOrigin;
		public bool isFeedAnimating;
		public bool isFeedCulling;

    public static float btnHeight = 40;    
    /// <summary>
    /// This is declared after btnHeight, so it gets 40.
    /// </summary>
    public static float bottomRowYPos = btnHeight;
		
		public float feedGroupObjHeight;
		public float feedGroupObjWidth;
		/// <summary>
		/// The upward scroll offset in pixels. Update raises it, and DrawFeedEvents resets it to 0
		/// once it passes feedGroupObjHeight + 25.
		/// </summary>
		public float feedGroupAnimYBuffer;
		/// <summary>
		/// Scroll speed in pixels per second; Update multiplies it by Time.deltaTime.
		/// </summary>
		public float feedGroupAnimDelta;
		
		/// <summary>
		/// Messages on screen, oldest first. Drawing starts at index 0, and culling removes from
		/// the front.
		/// </summary>
		List<Hashtable> feedMessages = new List<Hashtable>();
		/// <summary>
		/// Scrolling starts only when there are more messages than this. It also caps how many
		/// cells are drawn (plus one extra row of colDisplayCount) and the first batch size (plus
		/// 10).
		/// </summary>
		public int messageDisplayCount = 0;
		public int rowDisplayCount;
		public int colDisplayCount;
		public float timesSquareFeedHeight;
		
		/// <summary>
		/// Holds the list passed to LoadInitialMessageList by reference; messageMasterListIndex is
		/// where LoadSingleMessage reads next.
		/// </summary>
		ArrayList messageMasterList;
		int messageMasterListIndex;
		/// <summary>
		/// Userids already added. A later message from the same userid is skipped until
		/// _RemoveFeedPanel clears this list.
		/// </summary>
		List<int> messageMasterAddedList = new List<int>();
		
		public float feedIconWidth = 28;
		public float feedIconHeight = 28;
		public float feedIcon1XPos;
		public float feedIcon2XPos;
		public float feedIconGroupLeftXPos;
		public float feedIconGroupRightXPos;
		public float feedIconGroupYPos;
		public float feedIconGroupWidth;
		public float feedIconGroupHeight;
		public float feedIconVertBuffer;
		public float feedIconHBuffer;
		public float feedIconYPos;
		
		public float flagWidth = 16;
		public float flagHeight = 11;
		public float flagXPos;
		public float flagYPos;
		
		public float feedTypeIconWidth = 48;
		public float feedTypeIconHeight = btnHeight;
		public float feedTypeIconXPos;
		public float feedTypeIconYPos;
		
		public int maxFeedLength;
		GUIStyle activityFeedLoadingStyle;
		GUIStyle feedDebugStyle;
		GUIStyle feedTitleMessageStyle;
		
		static Log log = Log.GetLog(typeof(GUIFeedPanel).FullName);
		
		// MASTER ID
		static int masterFeedID = 0;
		/// <summary>
		/// topFeedID is the lowest MyFeedID whose avatar download may still be applied, and
		/// masterFeedID is the last ID issued. For example, if messages 1–8 are culled, topFeedID
		/// becomes 9, and a late avatar for message 5 is dropped.
		/// </summary>
		static int topFeedID = 0;
		
		public static GUIFeedPanel Singleton{
				get{
						return singleton;
				}
		}
		
		public void Awake(){
				singleton = this;
		}
		
	public void Start() 
	{
		group1Width = CameraManager.ScreenWidth;
		group1Height = btnHeight;
        feedWidth = group1Width;
        
		group2Width = feedWidth;
		group2Height = group1Height;
        
        feedIconHBuffer = 20;
        // Splits the width left after two 20 px margins evenly among the columns; for example,
        // (1024 − 40) / 8 = 123 px per cell.
        feedGroupObjWidth = (group2Width- feedIconHBuffer * 2) / colDisplayCount;
        // Centers a 28 px icon in a 40 px row: (40 − 28) / 2 = 6.
        feedIconVertBuffer = (btnHeight - feedIconHeight) / 2;
				
        activityFeedLoadingStyle = GUISkinRef.FindStyle("txt-activityfeed-loading");
		feedDebugStyle = GUISkinRef.FindStyle("txt-feedDebugStyle");
		feedTitleMessageStyle = GUISkinRef.FindStyle( "txt-feedTitle" );
    }
    
		void Update(){
				// Scrolling advances only after MoveEventsUpwards has set isFeedAnimating and
				// while the feed is not empty.
				if(feedMessages.Count > 0 && isFeedAnimating)
				{
					feedGroupAnimYBuffer += feedGroupAnimDelta * Time.deltaTime;
				}
		}
		
	public override void FixedUpdate() 
	{
		base.FixedUpdate();
	}
		
		bool isFeedRunning;
		bool isFeedLoaded;
		/// <summary>
		/// On the first call, loads a batch directly and then, if keep_loading is true, starts the
		/// one-by-one chain. Later calls, while the loaded flag is still set, only restart that
		/// chain.
		/// </summary>
		public static void LoadInitialMessageList( ArrayList messages , bool keep_loading )
		{
				PelranoLog.Ben("LOAD LoadInitialMessageList - INDEX AT = " + singleton.messageMasterListIndex);
				if( singleton.isFeedLoaded )
				{
						if( keep_loading )
						{
								LoadSingleMessage();	
						}
						PelranoLog.Ben("LOAD LoadInitialMessageList - FEED IS LOADED! - BAILLL");
						return;
				}
				singleton.isFeedRunning = true;
				singleton.messageMasterList = messages;
				// Loads from the current index up to min(Count, messageDisplayCount + 10) − 1. For
				// example, with index 0, messageDisplayCount 16 and 40 messages, items 0–25 load
				// and the index stays at 25. LoadSingleMessage then revisits item 25, and the
				// userid check skips it.
				for( int i = singleton.messageMasterListIndex ; i < Math.Min(singleton.messageMasterList.Count, singleton.messageDisplayCount + 10); i++ )
				{
						singleton.LoadMessageAndAddToFeed((Hashtable)singleton.messageMasterList[i]);
						singleton.messageMasterListIndex = i;
				}
				singleton.isFeedLoaded = true;
				if( keep_loading )
				{
						LoadSingleMessage();	
				}
		}
		
		/// <summary>
		/// Each call adds one message and schedules the next in 0.3 s, so a chain runs until the
		/// list is used up or isFeedRunning is false. While culling, it retries every 0.2 s without
		/// advancing the index.
		/// </summary>
		public static void LoadSingleMessage()
		{
				if( !singleton.isFeedRunning ) return;
				if( !singleton.isFeedCulling )
				{
						if( singleton.messageMasterListIndex < singleton.messageMasterList.Count )
						{
								singleton.LoadMessageAndAddToFeed((Hashtable)singleton.messageMasterList[singleton.messageMasterListIndex]);		
								singleton.messageMasterListIndex++;
								TimingManager.setTimeout(0.3f, delegate {
										LoadSingleMessage();
								});
						}
						else{
								PelranoLog.Ben("LOAD LoadInitialMessageList - OUT OF MESSAGES!");
								// Clearing the flag sends the next LoadInitialMessageList call
								// down the batch path again, starting from the current index.
								singleton.isFeedLoaded = false;
						}
				}
				else{
						PelranoLog.Ben("FEED CULLING - DONT LOAD SINGLE MESSAGE!!");
						TimingManager.setTimeout(0.2f, delegate {
								LoadSingleMessage();
						});
				}
		}
		
		public static void ShowFeedPanel()
		{
				singleton._ShowFeedPanel();
		}
		
		public void _ShowFeedPanel()
		{
				// Repeats the layout from Start using the current screen width.
				group1Width = CameraManager.ScreenWidth;
				group1Height = btnHeight;
        feedWidth = group1Width;
        
        group2Width = feedWidth;
        group2Height = group1Height;
        feedGroupObjWidth = (group2Width- feedIconHBuffer * 2) / colDisplayCount;
        feedIconVertBuffer = (btnHeight - feedIconHeight) / 2;
				
				PelranoLog.Ben("FEED - START");
				isFeedRunning = true;
				// The fader starts at 0 and fades in over 1 s. The first MoveEventsUpwards check
				// comes 0.5 s after drawing starts.
				feedPanelFader.alpha = 0;
				feedPanelFader.fadeInTime = 1;
				GUIMasterManager.Render += DrawFeedPanel;
				TimingManager.setTimeout( 0.5f , delegate{
					MoveEventsUpwards();
				});
		}
		
		public static void RemoveFeedPanel(){
				singleton._RemoveFeedPanel();
		}
		
		public void _RemoveFeedPanel(){
				PelranoLog.Ben("FEED - STOP");
				// The fade-out takes 1 s, and teardown waits 2 s, so the panel keeps drawing until
				// it has faded.
				feedPanelFader.alpha = 1;
				feedPanelFader.fadeOutTime = 1;
				TimingManager.setTimeout( 2 , delegate{
						PelranoLog.Ben("REMOVE - FEED");
						PelranoLog.Ben("REMOVE - FEED");
						PelranoLog.Ben("REMOVE - FEED");
						GUIMasterManager.Render -= DrawFeedPanel;
						FeedPanelDestroyed();
						isFeedRunning = false;
						// Resetting the index, the loaded flag and the added-user list lets the same
						// messages show again on the next run.
						messageMasterListIndex = 0;
						isFeedLoaded = false;
						// The avatars go with their messages, and any still coming in are ignored.
						foreach (Hashtable m in feedMessages)
						{
								if (m["AvatarImg"] != null) {
										Destroy((Texture2D) m["AvatarImg"]);
										m["AvatarImg"] = null;
								}
						}
						// This moves topFeedID past every ID issued so far. For example, with
						// masterFeedID at 57, it becomes 58, and any avatar request still in
						// flight returns early.
						topFeedID = masterFeedID + 1;
						feedMessages.Clear();	
						messageMasterAddedList.Clear();
				});
				  	
		}
		
		/// <summary>
		/// Runs every messageHoldInterval until the panel is removed. It only starts scrolling
		/// once there are more messages than fit on screen, and it holds off while culling.
		/// </summary>
		void MoveEventsUpwards()
		{
				if( !isFeedRunning ) return;
				if( !isFeedCulling )
				{
						// For example, with messageDisplayCount 16, the 17th message starts the
						// first scroll. DrawFeedEvents clears isFeedAnimating after each row
						// leaves, so each check can start at most one more row.
						if( feedMessages.Count > messageDisplayCount )
						{
								isFeedAnimating = true;
						}	
						TimingManager.setTimeout(messageHoldInterval, MoveEventsUpwards);
				}
				else{
						PelranoLog.Ben("FEED CULLING - DONT START MOVING EVENTS UPWARDS!!");
						TimingManager.setTimeout(0.1f, MoveEventsUpwards);
				}
		}
		
		/// <summary>
		/// Changes the given Hashtable in place and appends that same instance to feedMessages. It
		/// returns early on a null message, a missing or repeated userid, or a null type. The
		/// userid is recorded before the type check, so a typeless message still blocks later ones
		/// from that user.
		/// </summary>
		public void LoadMessageAndAddToFeed( Hashtable messageToAdd )
		{
				if (messageToAdd == null) {
					log.Warning("Aborting. Got null message.");
					return;
				}
				if (messageToAdd.ContainsKey("userid") == false) return;
				// The cast unboxes, so a userid stored as anything other than a boxed int throws
				// InvalidCastException here.
				if (messageMasterAddedList.Contains((int)messageToAdd["userid"])) {
						return;
				}
				
				messageMasterAddedList.Add((int)messageToAdd["userid"]);
				
				Hashtable message = messageToAdd;
				
				
				// Adding AvatarImg even when empty matters because the avatar callback checks that
				// the key exists.
				if (message.ContainsKey("AvatarImg") == false) message.Add("AvatarImg", null);
				if (message.ContainsKey("Image") == false) message.Add("Image", null);
				if (message.ContainsKey("CountryFlag") == false) message.Add("CountryFlag", null);
				if (message.ContainsKey("FeedTxt") == false) message.Add("FeedTxt", null);
				
				if (message.ContainsKey("type") == false) message.Add("type", null);
				string type = (string)message["type"];
				if (type == null)
				{
					return;
				}
			
				// Each accepted message gets the next ID, which replaces any MyFeedID it already
				// had. The local copy is captured for the avatar callback.
				masterFeedID ++;
				int my_top_feed_id = masterFeedID;
				if ( message.ContainsKey( "MyFeedID" ) == false )
				{
						message.Add( "MyFeedID" , my_top_feed_id );	
				}
				else
				{
						message[ "MyFeedID" ] = my_top_feed_id;	
				}
				
				if ( message["FeedTxt"] == null )
				{
    				if (message.ContainsKey("nickname") == false) message.Add("nickname", null);
    				if (message.ContainsKey("content") == false) message.Add("content", null);
					
					// Builds the text only when there is both a nickname and content and the type
					// does not start with "sim"; IndexOf equal to 0 means a match at the start.
					// For example, "chat" yields "nick - content", while "simchat" gets no text.
					if ( (string)message["nickname"] != null && (string)message["content"] != null && ((string)message["type"]).IndexOf("sim") != 0)
					{
							message["FeedTxt"] = ((string)message["nickname"]) + " - " + ((string)message["content"]);
					}
				}	
				
				if ( message["CountryFlag"] == null )
				{ 
					if (message.ContainsKey("countrycode") == false) message.Add("countrycode", null);
					string countrycode  = (string)message["countrycode"];
					if (countrycode != null && countrycode.Length > 0) {
						// "us" and "um" get no flag here, so drawing falls back to
						// defaultFlagImage. Other codes load flags/<code> from Resources, and a
						// missing asset gives null, which also falls back.
						if(countrycode.ToLower() != "us" && countrycode.ToLower() != "um")
						{
								message["CountryFlag"] = (Texture2D)Resources.Load("flags/" + countrycode.ToLower(), typeof(Texture2D));
						}
					}
				}
				
	    		if (message["AvatarImg"] == null)
	    		{
		    		if (message.ContainsKey("avatar") == false) message.Add("avatar", null);
					string avatar = (string)message["avatar"];
		    		if (avatar != null && avatar.Length > 0){
							try{
							// Exceptions thrown while building or sending the request are
							// swallowed. The message is still added and shows the default avatar.
							HTTP.Request avatarRequest = new HTTP.Request("get", avatar);
							avatarRequest.Send((request) => {
									// If the message was culled or the panel removed after the
									// request went out, its ID is below topFeedID and the image is
									// dropped.
									if (my_top_feed_id < topFeedID) {
										log.Trace("Feed message avatar error. Top feed is old.");
										return;
									}
									if (message == null) {
										log.Trace("Feed message avatar error. Message is null.");
										return;
									}
									if (message.ContainsKey("AvatarImg") == false) {
										log.Trace("Feed message avatar error. AvatarImg is gone.");
										return;
									}
									if (NetworkManager.Singleton.NetworkError(request, false))
									{
											PelranoLog.Ben("FEED - NET ERROR - ADD MESSAGE TO ARRAY COUNT = " + feedMessages.Count);
											return;
									}
									// LoadImage replaces the texture's contents with the decoded
									// bytes; the 28×28 size is only the starting size.
									Texture2D img = new Texture2D((int)feedIconWidth, (int)feedIconHeight);
										img.LoadImage(request.response.bytes);
										message["AvatarImg"] = img;
								});							
							}catch{}
		    		}
					
	    		}
				PelranoLog.Ben("ADD MESSAGE # = " +  (int)message["MyFeedID"]);
				// Appended before the avatar arrives, so it draws with the default avatar until
				// the callback fills AvatarImg.
				feedMessages.Add(message);
		}
		
		//  ------------- DRAWING ------------- //
		
		public static void DrawFeedPanel()
		{
				singleton._DrawFeedPanel();
		}
		void _DrawFeedPanel()
		{
				
				
				GUI.skin = GUISkinRef;
				GUI.color = new Color(1, 1, 1, feedPanelFader.alpha);
                
                // Background height is one pitch (feedGroupObjHeight) per visible row plus 25. For
                // example, 60 × 2 + 25 = 145 px, placed so its bottom sits at ScreenHeight +
                // ScreenVOffset, with the title drawn in the 40 px above it.
                timesSquareFeedHeight = (feedGroupObjHeight * rowDisplayCount) + 25;
                group1Height = timesSquareFeedHeight;
                group1Width = CameraManager.ScreenWidth;
                
                group1XOrigin = CameraManager.ScreenLeft;
                group1YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - timesSquareFeedHeight;
                GUI.Label( new Rect(group1XOrigin,group1YOrigin-40, group1Width, 40), "People across the globe following Big Blu as she roams around the world" , feedTitleMessageStyle );
                GUI.BeginGroup(new Rect(group1XOrigin,group1YOrigin, group1Width, group1Height));
                        GUI.DrawTexture(new Rect(bgImgXPos, bgImgYPos, group1Width, group1Height), bgImg);
                GUI.EndGroup();
               
                DrawFeedEvents();
		}

    
	void DrawFeedEvents()
	{
			// When the offset passes one row pitch (for example, 86 > 60 + 25), this removes the
			// oldest colDisplayCount messages, one row, and resets the offset so the next row
			// takes its place. A removal happens only while more than colDisplayCount messages
			// remain.
			if(feedGroupAnimYBuffer > feedGroupObjHeight + 25)
			{
					isFeedAnimating = false;
					isFeedCulling = true;
					feedGroupAnimYBuffer = 0;
					for(int i = 0; i < colDisplayCount; i++)
					{
							if( feedMessages.Count > colDisplayCount )
							{
									Hashtable m = feedMessages[ 0 ];
									m["CountryFlag"] = null;
									if (m["Image"] != null) {
											Destroy((Texture2D) m["Image"]);
									}
									if (m["AvatarImg"] != null) {
											Destroy((Texture2D) m["AvatarImg"]);
									}
									// Raising topFeedID past each removed message makes its
									// pending avatar download do nothing once the texture is
									// destroyed.
									topFeedID = (int) m[ "MyFeedID" ] + 1;
									feedMessages.RemoveAt(0);
							}
							else{
									PelranoLog.Ben("DESTROY MESSAGE FAILED!!!!");
									PelranoLog.Ben("DESTROY MESSAGE FAILED!!!!");
									PelranoLog.Ben("DESTROY MESSAGE FAILED!!!!");
							}
					}
					isFeedCulling = false;
			}
		                
        group2Width = group1Width;
        group2Height = group1Height;
        
        // ACTIVITY FEED
        feedTypeIconXPos = (group2XOrigin + group2Width) - feedTypeIconWidth;
        
        group2XOrigin = group1XOrigin;
        // group2VerticalModifier shifts the grid up or down from the screen's bottom edge.
        group2YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group2Height + group2VerticalModifier;
			
				// The first cell's x position centers the icon in its column: 123 / 2 − 28 / 2 =
				// 47.5.
				float curFeedGroupObjWidth = feedGroupObjWidth/2 - feedIconWidth/2;;
				float curFeedGroupObjHeight = 0;
				int messageColumn = 1;
				int messageRow = 1;
				
        GUI.BeginGroup(new Rect(group2XOrigin, group2YOrigin , group2Width, group2Height));
			if(feedMessages.Count > 0)
			{
								
				// Draws up to one row more than messageDisplayCount; that extra row is what
				// scrolls in from below.
				for(int i = 0; i < Math.Min(feedMessages.Count, messageDisplayCount + colDisplayCount); i++)
				{
						if( messageRow > rowDisplayCount + 2) continue;
						Hashtable m = feedMessages[ i ];
						
						// After colDisplayCount cells, drawing wraps to a new row one pitch
						// (height + 25) lower.
						if( messageColumn > colDisplayCount )
						{
								messageColumn = 1;
								messageRow++;
								curFeedGroupObjHeight += feedGroupObjHeight + 25;
								curFeedGroupObjWidth = feedGroupObjWidth/2 - feedIconWidth/2;;
						}
						
						// Subtracting the shared offset moves every cell up together. The outer
						// group clips cells that leave the panel.
						GUI.BeginGroup(new Rect(curFeedGroupObjWidth, curFeedGroupObjHeight - feedGroupAnimYBuffer , feedGroupObjWidth, feedGroupObjHeight));
								string styleName = "txt-activityfeed";
								GUIStyle feedGroupRowStyle = GUI.skin.FindStyle(styleName);
								if( feedGroupRowStyle == null )
								{
									feedGroupRowStyle = GUI.skin.FindStyle(styleName);	
								}
								
								
								feedIcon1XPos = feedIconHBuffer;
								feedIconYPos = 0;
								
								// Places the flag on the avatar's lower right: x = 20 + 28 − 16 +
								// 1 = 33, y = 0 + 28 − 11 + 5 = 22.
								flagXPos = (feedIcon1XPos + feedIconWidth) - flagWidth + 1;
								flagYPos = (feedIconYPos + feedIconHeight) - flagHeight + 5;

								GUI.DrawTexture(new Rect(feedIcon1XPos, feedIconYPos, feedIconWidth, feedIconHeight), (Texture2D) m["AvatarImg"] != null ? (Texture2D) m["AvatarImg"] : GUIMasterManager.singleton.defaultAvatar);
								GUI.DrawTexture(new Rect(flagXPos, flagYPos, flagWidth, flagHeight), (Texture2D) m["CountryFlag"] != null ? (Texture2D) m["CountryFlag"] : GUIMasterManager.singleton.defaultFlagImage);
								
								// Draws the nickname in a 15 px strip under the avatar, or an
								// empty string if there is none.
								GUI.Label(new Rect(feedIcon1XPos, feedIconYPos + feedIconHeight, feedIconWidth, 15), ((string) m["nickname"]) != null ? (string) m["nickname"] : "", "txt-tooltip-front");


						GUI.EndGroup();
						
						messageColumn ++;
						curFeedGroupObjWidth += feedGroupObjWidth;
				}				
			}
			else{
					// With no messages, this draws the loading label instead of the grid.
					feedTypeIconXPos = group2Width - feedTypeIconWidth;
					feedWidth = group2Width - feedTypeIconXPos;
					feedXPos = feedIconHBuffer;
					
					string loadingTxt = "";
					GUI.Label(new Rect(feedXPos, feedYPos, feedWidth, feedHeight), loadingTxt, activityFeedLoadingStyle);
			}
        GUI.EndGroup();
		// The tooltip is drawn after the group closes, with the group's screen rectangle passed
		// in.
		GUIMasterManager.DrawTooltipAfterGroup(group2XOrigin, group2YOrigin, group2Width, group2Height);
	}
}

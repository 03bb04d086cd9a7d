/*
 * Draws a tutorial step that asks the player to invite friends, using Unity's immediate-mode GUI.
 * When the tutorial pages panel raises its destroyed event, the panel centres itself, registers
 * its rect with the click validator and subscribes DrawInvitePanel to GUIMasterManager.Render.
 * Closing fades it out, then after two seconds removes the click area, unsubscribes and raises
 * InvitePanelDestroyed. The email button adds a second Render subscriber, DrawPopUp, which
 * validates a small form, posts it to the invite API and then shows a message view with the
 * outcome. Next stays inactive until isInviteSent is set, either by a successful email post or by
 * the Facebook invites callback.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Only one instance is expected: Awake overwrites the static singleton, and the static start and
/// stop methods forward to whatever instance set it last.
/// </summary>
public class GUIInvitePanel : GUIManagerBase {
  private static GUIInvitePanel singleton;
  public GUISkin GUISkinRef;

  /// <summary>
  /// Raised from the delayed cleanup in _StopDrawingInvitePanel, after drawing has stopped, so
  /// listeners can start the next step.
  /// </summary>
  public InvitePanelDestroyedDelegate InvitePanelDestroyed;

  /// <summary>
  /// Width and height come from the inspector; the two positions are recomputed each time the panel
  /// opens so it sits centred on screen.
  /// </summary>
  public float bgWidth;
  public float bgHeight;
  public float bgXPos;
  public float bgYPos;
  
  public float defaultHorizontalBuffer;
  public float rewardInviteHorizontalBuffer;
  public float defaultPopupHorizontalBuffer;
  
  /// <summary>
  /// Screen rect of the panel, fixed when the panel opens; it is both the outer GUI group and the
  /// click area, so RemoveArea at close is passed the same rect.
  /// </summary>
  private Rect panelRect;
  /// <summary>
  /// Set while fading out so the Skip and Next buttons cannot trigger a second stop.
  /// </summary>
  private bool isClosing;
  private GUIStyle bgStyle;
  
  /// <summary>
  /// Gates the Next button; set by a successful email post or by InvitesSent.
  /// </summary>
  public bool isInviteSent = false;
  public bool isPopupVisible = false;
  /// <summary>
  /// While true the popup shows the title/content message view in place of the form.
  /// </summary>
  public bool isErrorLogged = false;
  /// <summary>
  /// While true the popup shows only a sending label until the HTTP callback clears it.
  /// </summary>
  public bool isSendingEmailInvite = false;
  
  public float titleYPos;
  public float titleWidth;
  public float titleHeight;
  public string titleTxt;
  private GUIStyle titleStyle;
  
  public float rewardGroupXPos;
  public float rewardGroupYPos;
  public float rewardGroupWidth;
  public float rewardGroupHeight;
  
  /// <summary>
  /// Read for the keys "name" and "variantImg"; either may be missing, and fallbacks are drawn.
  /// </summary>
  public Hashtable rewardData;
  
  public float rewardNameXPos;
  public float rewardNameYPos;
  public float rewardNameWidth;
  public float rewardNameHeight;
  public string rewardNameTxt;
  private GUIStyle rewardNameStyle;
  
  public float rewardXPos;
  public float rewardYPos;
  public float rewardWidth;
  public float rewardHeight;
  
  public bool isRewardUploaded = false;
  
  public float rewardDetailsXPos;
  public float rewardDetailsYPos;
  public float rewardDetailsWidth;
  public float rewardDetailsHeight;
  public string rewardDetailsTxt = "Earn a unique fish for every successful invite";
  private GUIStyle rewardDetailsStyle;

  private GUIStyle containerStyle;
  
  public float facebookGroupXPos;
  public float facebookGroupYPos;
  public float facebookGroupWidth;
  public float facebookGroupHeight;
  
  public float inviteGroupLabelXPos;
  public float inviteGroupLabelYPos;
  public float inviteGroupLabelWidth;
  public float inviteGroupLabelHeight;
  
  public string inviteGroupLabelTxt = "Send invites:";
  
  public float facebookLabelXPos;
  public float facebookLabelYPos;
  public float facebookLabelWidth;
  public float facebookLabelHeight;
  public string facebookLabelTxt = "facebook";
  private GUIStyle facebookLabelStyle;

  public float facebookXPos;
  public float facebookYPos;
  public float facebookWidth;
  public float facebookHeight;
  public GUIStyle facebookStyle;
  
  public float emailGroupXPos;
  public float emailGroupYPos;
  public float emailGroupWidth;
  public float emailGroupHeight;
  
  public float emailXPos;
  public float emailYPos;
  public float emailWidth;
  public float emailHeight;
  public GUIStyle emailStyle;
  
  public float emailLabelXPos;
  public float emailLabelYPos;
  public float emailLabelWidth;
  public float emailLabelHeight;
  public string emailLabelTxt = "email";
  private GUIStyle emailLabelStyle;
  
  public float sendWidth;
  public float sendHeight;
  public float sendXPos;
  public float sendYPos;
  private GUIStyle sendStyle;
  private GUIContent sendGUIContent;
  
  public float okWidth;
  public float okHeight;
  public float okXPos;
  public float okYPos;
  private GUIStyle okStyle;
  
  public float popupWidth;
  public float popupHeight;
  public float popupXPos;
  public float popupYPos;
  public float sendingLabelYPos;
  
  public float poptitleYPos;
  public float poptitleWidth;
  public float poptitleHeight;
  public string poptitleTxt;
  private GUIStyle poptitleStyle;
  
  public float textfieldWidth;
  public float textfieldHeight;
  public float textfieldXPos;
  private GUIStyle textfieldStyle;
  public int textfieldMaxLength;
  public int textareaMaxLength;
  
  public float textfieldEmailYPos;
  /// <summary>
  /// Default text shown in the email field; IsInviteDataValid treats an unchanged value as an empty
  /// field, and the edited copy is reset to it after each send.
  /// </summary>
  public string textfieldEmailMessage;
  private string textfieldEmailNewMessage;

  public float textfieldNameYPos;
  public string textfieldNameMessage;
  private string textfieldNameNewMessage;

  public float textareaMessageYPos;
  public float textareaMessageHeight;
  public string textareaMessageMessage;
  private string textareaMessageNewMessage;
  private GUIStyle textareaStyle;
  
  public float textfieldTitleXPos;
  public float textfieldTitleYPos;
  public float textfieldTitleWidth;
  public float textfieldTitleHeight;
  public float textfieldTitleTxt;
  private GUIStyle textfieldTitleStyle;
  
  public string errorTitleTxt;
  public float errorTitleXPos;
  public float errorTitleYPos;
  public float errorTitleWidth;
  public float errorTitleHeight;
  private GUIStyle errorTitleStyle;
  
  public string errorContentTxt;
  public float errorContentXPos;
  public float errorContentYPos;
  public float errorContentWidth;
  public float errorContentHeight;
  private GUIStyle errorContentStyle;
  
  public float controlGroupXPos;
  public float controlGroupYPos;
  public float controlGroupWidth;
  public float controlGroupHeight;
  
  public float nextWidth;
  public float nextHeight;
  public float nextXPos;
  public float nextYPos;
  public bool isDataEntered = false;
  private GUIStyle nextStyle;
  private GUIStyle nextInactiveStyle;
  
  // skip reg button
  public float skipWidth;
  public float skipHeight;
  public float skipXPos;
  public float skipYPos;
  private GUIStyle skipStyle;

  public float closeXPos;
  public float closeYPos;
  public float closeWidth;
  public float closeHeight;
  private GUIStyle closeStyle;

  /// <summary>
  /// Shared by both draw methods: the first one to check it in a frame clears it and requests
  /// focus; StopDrawingPopUp sets it back to true.
  /// </summary>
  public bool firstFrameRender = true;

  public static GUIInvitePanel Singleton {
    get { return singleton; }
  }
  
  void Awake() {
    // Set in Awake so the singleton exists before any other object's Start subscribes to or calls
    // through it.
    singleton = this;
  }
  
  // Use this for initialization
  void Start() {	

    // Shared tutorial styles come from the graffiti manager's tutorial skin, so that singleton
    // must already exist when this Start runs.
    bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
    nextStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next");
    nextInactiveStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next-inactive");
    skipStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("skip");
    titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
    textfieldStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textfield");
    poptitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-popuptitle");
    errorTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errortitle");
    errorContentStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errorcontent");
    textareaStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textarea");
    closeStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("close");
    textfieldTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-textfieldtitle");
    
    // Styles specific to this panel come from its own skin; facebookStyle and emailStyle are
    // public but are overwritten here.
    containerStyle = GUISkinRef.FindStyle("container");
    facebookStyle = GUISkinRef.FindStyle("facebook");
    emailStyle = GUISkinRef.FindStyle("email");
    sendStyle = GUISkinRef.FindStyle("send");
    rewardNameStyle = GUISkinRef.FindStyle("txt-rewardname");
    rewardDetailsStyle = GUISkinRef.FindStyle("txt-rewarddetails");
    facebookLabelStyle = GUISkinRef.FindStyle("txt-facebook");
    emailLabelStyle = GUISkinRef.FindStyle("txt-email");
    okStyle = GUISkinRef.FindStyle("ok");
    
    // The invite step starts when the tutorial pages panel reports that it has been destroyed.
    // The Facebook invite callback also marks an invite as sent.
    GUITutorialPanel.Singleton.TutorialPanelDestroyed += StartDrawingInvitePanel;
    JSBridge.FacebookInvitesSent += InvitesSent;

    // DrawInvitePanel applies this alpha to GUI.color, so the panel is drawn transparent until the
    // fader raises it.
    invitePanelFader.alpha = 0f;
  }

  /// <summary>
  /// Parameterless static forwarder so it can be added to and removed from the
  /// TutorialPanelDestroyed event; it relies on singleton already being set.
  /// </summary>
  public static void StartDrawingInvitePanel() {
    singleton._StartDrawingInvitePanel();
  }
  public void _StartDrawingInvitePanel() {
    PelranoLog.Ben("INVITE PANEL - START");
    Metrics.Report(new string[]{"Tutorial", "InvitePanel", "Shown"});
    // Centres the panel: with a 1024 wide screen and bgWidth 600, bgXPos is 512 - 300 = 212; the
    // vertical position also adds ScreenVOffset.
    bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2;
    bgYPos = CameraManager.ScreenHeight / 2f - bgHeight / 2 + CameraManager.ScreenVOffset;
    panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
    // The panel rect is registered with the click validator here and removed by the same rect in
    // the delayed cleanup.
    AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
    Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
    
    // Reward data is fetched once per opening and only read while drawing.
    rewardData = GUIFloatingPanel.GetInitialRewardData();
    
    isClosing = false;
    invitePanelFader.alpha = 0f;
    invitePanelFader.fadeInTime = 1f;
    // From here DrawInvitePanel runs on every Render event until the delayed cleanup unsubscribes
    // it.
    GUIMasterManager.Render += DrawInvitePanel;
  }
  public static void StopDrawingInvitePanel() {
    singleton._StopDrawingInvitePanel();
  }
  public void _StopDrawingInvitePanel() {
    PelranoLog.Ben("INVITE PANEL - STOP");
    
    isClosing = true;
    invitePanelFader.alpha = 1f;
    invitePanelFader.fadeOutTime = 1f;
    // The two-second delay is longer than the one-second fadeOutTime, so DrawInvitePanel keeps
    // rendering through the fade before it is removed.
    TimingManager.setTimeout(2f, () => {
      // Unsubscribing stops a later TutorialPanelDestroyed event from opening this panel
      // again.
      GUITutorialPanel.Singleton.TutorialPanelDestroyed -= StartDrawingInvitePanel;
      AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
      Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
      GUIMasterManager.Render -= DrawInvitePanel;
      // Null check because the event may have no subscribers.
      if(InvitePanelDestroyed != null) {
        InvitePanelDestroyed();
      }
    });
  }

  public void StartDrawingPopUp() {
    PelranoLog.Ben("INVITE PANEL - POPUP - START");
    // The edit buffers start from the default texts, so opening the popup again brings back the
    // placeholders.
    textfieldNameNewMessage = textfieldNameMessage;
    textfieldEmailNewMessage = textfieldEmailMessage;
    textareaMessageNewMessage = textareaMessageMessage;
    
    // Each "[n]" token in the default message becomes a space and two newlines, so the text area
    // shows paragraph breaks.
    textareaMessageNewMessage = textareaMessageMessage.Replace("[n]", " \n\n");
    
    isPopupVisible = true;
    // Dims the panel behind the popup; DrawPopUp draws at full opacity regardless of this value.
    invitePanelFader.alpha = 0.5f;
    
    // Added after DrawInvitePanel, so on each Render the popup draws on top of the panel.
    GUIMasterManager.Render += DrawPopUp;
  }
  public void StopDrawingPopUp() {
    PelranoLog.Ben("INVITE PANEL - POPUP - STOP");

    // Restores full opacity and clears both popup flags, so the next opening starts with the form
    // and not a stale message.
    invitePanelFader.alpha = 1f;
    firstFrameRender = true;
    isPopupVisible = false;
    isErrorLogged = false;
    GUIMasterManager.Render -= DrawPopUp;
  }

  /// <summary>
  /// Layout is recomputed every frame from the inspector sizes, so size changes take effect live;
  /// every position below is relative to its enclosing GUI group.
  /// </summary>
  void DrawInvitePanel() {
    titleYPos = 20;
    titleWidth = bgWidth;
    rewardGroupXPos = defaultHorizontalBuffer;
    // The group is 20 wider than the image, so the centred image gets a 10 margin on each side:
    // for rewardWidth 128 the group is 148 and rewardXPos is 74 - 64 = 10.
    rewardGroupWidth = rewardWidth + 20;
    // Stacks name, image and details; the 25 covers the two 5-pixel gaps plus bottom room.
    rewardGroupHeight = rewardNameHeight + rewardHeight + rewardDetailsHeight + 25;
    rewardGroupYPos = titleYPos + titleHeight + 50;
    
    rewardNameXPos = 0f;
    rewardNameYPos = 0;
    rewardNameWidth = rewardGroupWidth;
    rewardYPos = rewardNameYPos + rewardNameHeight + 5f;
    rewardXPos = rewardGroupWidth / 2 - rewardWidth / 2;
    rewardDetailsXPos = rewardNameXPos;
    rewardDetailsYPos = rewardYPos + rewardHeight + 5f;
    rewardDetailsWidth = rewardNameWidth;
    
    // The invite group starts to the right of the reward group, separated by
    // rewardInviteHorizontalBuffer.
    facebookGroupXPos = rewardGroupXPos + rewardGroupWidth + rewardInviteHorizontalBuffer;
    // Centres the invite group vertically inside the panel.
    facebookGroupYPos = bgHeight / 2 - facebookGroupHeight / 2;
    inviteGroupLabelXPos = facebookGroupXPos;
    inviteGroupLabelYPos = facebookGroupYPos - inviteGroupLabelHeight;
    inviteGroupLabelWidth = facebookGroupWidth;
    inviteGroupLabelHeight = 30f;
		
    // The two buttons sit 25 either side of the group's centre: for group width 300 and
    // facebookWidth 80, facebookXPos is 150 - 80 - 25 = 45 and emailXPos is 175.
    facebookXPos = (facebookGroupWidth / 2 - facebookWidth) - 25f;
    facebookYPos = facebookGroupHeight / 2 - facebookHeight / 2;
    facebookLabelXPos = facebookXPos;
    facebookLabelYPos = facebookYPos + facebookHeight + 5;
		
    emailXPos = facebookGroupWidth / 2 + 25f;
    emailYPos = facebookYPos; 
    emailLabelXPos = emailXPos;
    emailLabelYPos = emailYPos + emailHeight + 5;
		
    // The control strip spans the bottom of the panel, with Skip 15 in from the left and Next 15
    // in from the right, both 15 above the strip's bottom.
    controlGroupYPos = bgHeight - controlGroupHeight;
    controlGroupXPos = 0;
    controlGroupWidth = bgWidth;
    skipXPos = 15;
    skipYPos = controlGroupHeight - skipHeight - 15;
    nextXPos = controlGroupWidth - nextWidth - 15;
    nextYPos = controlGroupHeight - nextHeight - 15;
    
    // START
    GUI.skin = GUISkinRef;
    // Tints everything drawn this frame with the fader's alpha, which is how the fade in and out
    // become visible.
    GUI.color = new Color(1f, 1f, 1f, invitePanelFader.alpha);
    // Every rect drawn before the matching EndGroup is relative to panelRect.
    GUI.BeginGroup(panelRect);
    
    // BACKGROUND
    GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);
    
    // TITLE
    GUI.Label(new Rect(0f, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
    
    // REWARD
    GUI.BeginGroup(new Rect(rewardGroupXPos, rewardGroupYPos, rewardGroupWidth, rewardGroupHeight));
    // Falls back to a fixed name when reward data or its "name" entry is missing.
    GUI.Label(new Rect(rewardNameXPos, rewardNameYPos, rewardNameWidth, rewardNameHeight), rewardData != null && rewardData["name"] != null ? (string)rewardData["name"] : "A Unique Species", rewardNameStyle);
    // Falls back to the manager's default fish image when no variant image is available.
    GUI.DrawTexture(new Rect(rewardXPos, rewardYPos, rewardWidth, rewardHeight), rewardData != null && rewardData["variantImg"] != null ? (Texture2D)rewardData["variantImg"] : GUIMasterManager.singleton.defaultFishImage);
    GUI.Label(new Rect(rewardDetailsXPos, rewardDetailsYPos, rewardDetailsWidth, rewardDetailsHeight), rewardDetailsTxt, rewardDetailsStyle);
    GUI.EndGroup();
    
    // INVITE LABEL
    GUI.Label(new Rect(inviteGroupLabelXPos, inviteGroupLabelYPos, inviteGroupLabelWidth, inviteGroupLabelHeight), inviteGroupLabelTxt, facebookLabelStyle);

    // SOCIAL MEDIA INVITES
    GUI.BeginGroup(new Rect(facebookGroupXPos, facebookGroupYPos, facebookGroupWidth, facebookGroupHeight));
    GUI.Label(new Rect(0, 0, facebookGroupWidth, facebookGroupHeight), string.Empty, containerStyle);

    // FACEBOOK	
    GUI.Label(new Rect(facebookLabelXPos, facebookLabelYPos, facebookLabelWidth, facebookLabelHeight), facebookLabelTxt, facebookLabelStyle);
    // While the popup is open both invite buttons are drawn as plain labels with the same style,
    // so they look unchanged but cannot be clicked.
    if(isPopupVisible) {
      GUI.Label(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, facebookStyle);
    } else {
      if(GUI.Button(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, facebookStyle)) {
        // The Facebook flow runs in a separate panel; its completion reaches this class through
        // InvitesSent.
        PanelManager.ShowPanel("FacebookInvite");
        Metrics.Report(new string[]{"Invite", "OpenPanel", "Facebook"});
        Metrics.Report(new string[]{"Tutorial", "InvitePanel", "FacebookClicked"});
      }
    }
		
    // EMAIL
    GUI.Label(new Rect(emailLabelXPos, emailLabelYPos, emailLabelWidth, emailLabelHeight), emailLabelTxt, emailLabelStyle);
    if(isPopupVisible) {
      GUI.Label(new Rect(emailXPos, emailYPos, emailWidth, emailHeight), string.Empty, emailStyle);
    } else {
      if(GUI.Button(new Rect(emailXPos, emailYPos, emailWidth, emailHeight), string.Empty, emailStyle)) {
        // Opens the email popup; from the next frame these buttons become labels.
        StartDrawingPopUp();
        Metrics.Report(new string[]{"Tutorial", "InvitePanel", "EmailClicked"});
      }
    }
    GUI.EndGroup();

    // GROUP
    GUI.BeginGroup(new Rect(controlGroupXPos, controlGroupYPos, controlGroupWidth, controlGroupHeight));
    
    // SKIP STEP BUTTON
    // Skip and Next clicks during the fade-out are ignored, so the panel stops once.
    if (GUI.Button(new Rect(skipXPos, skipYPos, skipWidth, skipHeight), string.Empty, skipStyle) && !isClosing) {
      PelranoLog.Ben("GUIInvitePanel - SKIP THIS PANEL!");
      StopDrawingInvitePanel();
      Metrics.Report(new string[]{"Tutorial", "InvitePanel", "Skipped"});
    }
    
    // NEXT STEP BUTTON
    if(isInviteSent) {
      if (GUI.Button(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextStyle) && !isClosing) {
        PelranoLog.Ben("GUIInvitePanel - DATA ENTERED!!! NEXT PANEL PLEASE!!");
        StopDrawingInvitePanel();
        Metrics.Report(new string[]{"Tutorial", "InvitePanel", "Next"});
      }
    } else {
      GUI.Label(new Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextInactiveStyle);
    }
    GUI.EndGroup();
    
    // END
    GUI.EndGroup();
    
    // Focus is requested only once after the flag is set, so the player can move focus freely
    // afterwards. "email" is the control name that DrawPopUp assigns to its email label.
    if(firstFrameRender) {
      firstFrameRender = false;
      GUI.FocusControl("email");
    }
  }

  /// <summary>
  /// Draws the email popup centred inside the panel; like DrawInvitePanel it recomputes its layout
  /// every frame and nests its group inside panelRect.
  /// </summary>
  void DrawPopUp() {
    // POPUP
    popupXPos = bgWidth / 2 - popupWidth / 2;
    popupYPos = bgHeight / 2 - popupHeight / 2;
    // Centres the sending label vertically, using the main title's height for its row.
    sendingLabelYPos = popupHeight / 2 - titleHeight / 2;
    
    poptitleYPos = 10;
    poptitleWidth = popupWidth;

    // Fields are right-aligned and titles left-aligned: for popupWidth 500, textfieldWidth 300 and
    // a buffer of 20, textfieldXPos is 180 and the title width is 180 - 20 - 25 = 135.
    textfieldXPos = popupWidth - textfieldWidth - defaultPopupHorizontalBuffer;
    textfieldTitleXPos = defaultPopupHorizontalBuffer;
    textfieldTitleWidth = textfieldXPos - defaultPopupHorizontalBuffer - 25f;
    textfieldTitleHeight = textfieldHeight;

    // Name, email and message rows are stacked 5 apart below the popup title.
    textfieldNameYPos = poptitleYPos + poptitleHeight + 20;
    textfieldEmailYPos = textfieldNameYPos + textfieldHeight + 5;
    textareaMessageYPos = textfieldEmailYPos + textfieldHeight + 5;
    
    sendXPos = popupWidth - sendWidth - 15;
    sendYPos = popupHeight - sendHeight - 15;

    okXPos = popupWidth / 2 - okWidth / 2;
    okYPos = popupHeight - okHeight - 25;
    
    closeXPos = popupWidth - closeWidth - 15;
    closeYPos = 15;

    errorTitleXPos = 0;
    errorTitleWidth = popupWidth;
    errorTitleYPos = poptitleYPos + poptitleHeight + 40f;

    errorContentXPos = 0;
    errorContentWidth = popupWidth;
    errorContentYPos = errorTitleYPos + errorTitleHeight + 25f;

    // START
    GUI.skin = GUISkinRef;
    // Full opacity, so the popup does not share the dimmed alpha of the panel behind it.
    GUI.color = new Color(1f, 1f, 1f, 1f);
    GUI.BeginGroup(panelRect);
    GUI.BeginGroup(new Rect(popupXPos, popupYPos, popupWidth, popupHeight));

    // BACKGROUND
    GUI.Label(new Rect(0, 0, popupWidth, popupHeight), string.Empty, bgStyle);
    
    // POPTITLE
    GUI.Label(new Rect(0f, poptitleYPos, poptitleWidth, poptitleHeight), poptitleTxt, poptitleStyle);

    // SEND EMAIL INVITE LABEL
    if(isSendingEmailInvite) {
      // The sending view replaces the whole form until the request callback clears
      // isSendingEmailInvite.
      GUI.Label(new Rect(0f, sendingLabelYPos, popupWidth, titleHeight), "SENDING EMAIL INVITE!", titleStyle);
    } else {
      if(!isErrorLogged) {
        GUI.SetNextControlName("name");
        GUI.Label(new Rect(textfieldTitleXPos, textfieldNameYPos, textfieldTitleWidth, textfieldTitleHeight), "name", textfieldTitleStyle);
        // Immediate-mode text fields return the edited string each frame, so the result must be
        // stored back into the buffer or typing is lost; input is capped at textfieldMaxLength.
        textfieldNameNewMessage = GUI.TextField(new Rect(textfieldXPos, textfieldNameYPos, textfieldWidth, textfieldHeight), textfieldNameNewMessage, textfieldMaxLength, textfieldStyle);
        
        GUI.SetNextControlName("email");
        GUI.Label(new Rect(textfieldTitleXPos, textfieldEmailYPos, textfieldTitleWidth, textfieldTitleHeight), "email", textfieldTitleStyle);
        textfieldEmailNewMessage = GUI.TextField(new Rect(textfieldXPos, textfieldEmailYPos, textfieldWidth, textfieldHeight), textfieldEmailNewMessage, textfieldMaxLength, textfieldStyle);
        
        GUI.SetNextControlName("message");
        GUI.Label(new Rect(textfieldTitleXPos, textareaMessageYPos, textfieldTitleWidth, textfieldTitleHeight), "message", textfieldTitleStyle);
        // The message uses the text area style and its own cap, textareaMaxLength.
        textareaMessageNewMessage = GUI.TextArea(new Rect(textfieldXPos, textareaMessageYPos, textfieldWidth, textareaMessageHeight), textareaMessageNewMessage, textareaMaxLength, textareaStyle);
        
        if(firstFrameRender) {
          firstFrameRender = false;
          GUI.FocusControl("name");
        }
				
        // SEND EMAIL INVITE
        if (GUI.Button(new Rect(sendXPos, sendYPos, sendWidth, sendHeight), string.Empty, sendStyle)) {
          // Whether validation passes or fails, isErrorLogged is set, so the next frame shows the
          // message view in place of the form. On failure that view shows the text
          // IsInviteDataValid wrote.
          if(IsInviteDataValid()) {
            // Switches the popup to the sending view from the next frame; both callback branches
            // clear it again.
            isSendingEmailInvite = true;
          
            // Form body of the invite request; the message is sent with any newlines added in
            // StartDrawingPopUp.
            Hashtable table = new Hashtable();
            table["toemail"] = textfieldEmailNewMessage;
            table["toname"] = textfieldNameNewMessage;
            table["message"] = textareaMessageNewMessage;
            table["sendemail"] = true;
						
            // The endpoint is looked up by the key "invite" among the current user's URLs.
            HTTP.Request req = new HTTP.Request("post", NetworkManager.GetAPIURL("invite", UserManager.MyUser.urls), table);
            req.Send((request) => {
              // The callback runs later, outside this GUI pass; it only sets fields, and the next
              // DrawPopUp shows the result.
              if(NetworkManager.Singleton.NetworkError(request, false)) {
                isSendingEmailInvite = false;
                Metrics.Report(new string[]{"Invite", "Failed", "Email"});
                errorTitleTxt = "Email Failed";
                errorContentTxt = "Failure detected - please try again.";
                // Name and email go back to their placeholders, so a retry needs them typed again;
                // the message text is kept.
                textfieldEmailNewMessage = textfieldEmailMessage;
                textfieldNameNewMessage = textfieldNameMessage;
                isErrorLogged = true;
                Metrics.Report(new string[]{"Tutorial", "InvitePanel", "EmailFailed"});
              } else {
                isSendingEmailInvite = false;
                Metrics.Report(new string[]{"Invite", "Sent", "Email"});
                errorTitleTxt = "Email Sent";
                errorContentTxt = "Success! Please send another =)";
                // A successful email send also enables the Next button on the main panel.
                isInviteSent = true;
                textfieldEmailNewMessage = textfieldEmailMessage;
                textfieldNameNewMessage = textfieldNameMessage;
                isErrorLogged = true;
                Metrics.Report(new string[]{"Tutorial", "InvitePanel", "EmailSent"});
              }
            });
          } else {
            isErrorLogged = true;
          }
        }
					
        // CLOSE POP UP
        if (GUI.Button(new Rect(closeXPos, closeYPos, closeWidth, closeHeight), string.Empty, closeStyle)) {
          // Closing unsubscribes DrawPopUp, so nothing after this click is drawn for the popup
          // again.
          StopDrawingPopUp();
        }
				
      } else {
        GUI.Label(new Rect(errorTitleXPos, errorTitleYPos, errorTitleWidth, errorTitleHeight), errorTitleTxt, errorTitleStyle);
        GUI.Label(new Rect(errorContentXPos, errorContentYPos, errorContentWidth, errorContentHeight), errorContentTxt, errorContentStyle);
        // OK clears the message and returns to the form, showing whatever the buffers now hold.
        if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight), string.Empty, okStyle)) {
          isErrorLogged = false;
          errorTitleTxt = string.Empty;
          errorContentTxt = string.Empty;
        }
      }
    }
    
    // END
    GUI.EndGroup();
    GUI.EndGroup();
  }
  /// <summary>
  /// Writes the error title and content as a side effect when it fails. A field counts as empty
  /// while it still equals its default text; after that the email only has to contain "@" and "."
  /// somewhere, in any order, so "a.b@c" passes and "a@b" fails.
  /// </summary>
  private bool IsInviteDataValid() {
    if (textfieldEmailMessage == textfieldEmailNewMessage || textfieldNameNewMessage == textfieldNameMessage) {
      errorTitleTxt = "Please fill out all fields";
      errorContentTxt = "Please enter the name and email of a friend to send them an invite!";
      return false;
    }
    if(textfieldEmailNewMessage.Contains("@") == false || textfieldEmailNewMessage.Contains(".") == false) {
      errorTitleTxt = "Email not valid";
      errorContentTxt = "Please re-enter a legitimate email to sign up for elneDex";
      // Only a badly formed email is cleared; an unchanged name or email is left as it is.
      textfieldEmailNewMessage = string.Empty;
      return false;
    }
    return true;
  }
  /// <summary>
  /// Subscribed to JSBridge.FacebookInvitesSent in Start; it only enables Next, and the panel stays
  /// open until the player clicks it.
  /// </summary>
  public void InvitesSent() {
    PelranoLog.Ben("INVITES SENT ARE REGISTERED!!!!!");
    PelranoLog.Ben("INVITES SENT ARE REGISTERED!!!!!");
    PelranoLog.Ben("INVITES SENT ARE REGISTERED!!!!!");
    isInviteSent = true;
  }
}

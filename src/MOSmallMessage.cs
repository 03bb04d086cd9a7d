using UnityEngine;

/// <summary>
/// Small notice drawn by SmallMessageDisplayManager: an icon and the metadata "small-msg-text",
/// where "[n]" is the count it was started with (new connections). It fades out by itself; a click
/// opens the connection panel.
/// </summary>
public class MOSmallMessage : MessageObjectBase
{
	public float iconSize = 40f;

	public override void StartLoadingMessageData()
	{
		InitMessageVisuals ();
		string small_text = JSONObject.Lookup (this.messageInfo.Metadata, "small-msg-text");
		if (small_text != null) {
			this.messageInfo.Description = small_text.Replace ("[n]", this.messageInfo.AdditionalIntData.ToString ());
		}
		this.messageInfo.Status = MessageStatus.Loaded;
		this.messageLoaded = true;
		SmallMessageDisplayManager.DisplayMessage (this);
	}

	public override void DrawSmallMessage()
	{
		float text_x = 10f + iconSize + 10f;
		GUI.BeginGroup (new Rect (this.messageInfo.XPos, this.messageInfo.YPos, this.messageInfo.Width, this.messageInfo.Height));
		GUI.Label (new Rect (0f, 0f, this.messageInfo.Width, this.messageInfo.Height), new GUIContent (string.Empty, "NO HOVER"), "notificationBorder");
		GUI.DrawTexture (new Rect (10f, (this.messageInfo.Height - iconSize) / 2f, iconSize, iconSize), GUIMasterManager.singleton.defaultSmallMessageIcon);
		GUI.Label (new Rect (text_x, 0f, this.messageInfo.Width - text_x - 10f, this.messageInfo.Height), this.messageInfo.Description, "txt-description");
		// The whole box is the button.
		if (GUI.Button (new Rect (0f, 0f, this.messageInfo.Width, this.messageInfo.Height), new GUIContent (string.Empty, "NO HOVER"), GUIStyle.none)) {
			OnClick ();
		}
		if (!GUIMasterManager.IsTooltipSetup ()) {
			GUIMasterManager.SetupToolTip (0f, this.messageInfo.Height, this.messageInfo.Width, "NO HOVER");
		}
		GUIMasterManager.DrawTooltipForGroup ();
		GUI.EndGroup ();
	}

	public override void OnStart()
	{
		MessageManager.MessageActivated (this.messageInfo.ID);
		GUIStateManager.SmallMessageActivated ();
	}

	public override void OnClick()
	{
		if (!this.isMessageBeingRemoved) {
			this.isMessageBeingRemoved = true;
			GUIStateManager.OpenConnectionPanel ();
			SmallMessageDisplayManager.FadeCurrentMessageOut ();
		}
	}

	public override void OnRemoval()
	{
		GUIStateManager.SmallMessageRemoved ();
		MessageManager.MessageCompleted (this.messageInfo.ID);
	}
}

/// <summary>
/// Facebook prompt shown as a side message ("facebook" template, metadata "small-msg-text"); a click
/// posts the story. SideMessageManager starts, clicks and removes it through MessageManager, which
/// accepts small clicks and removals only while the status is Loaded, so OnStart leaves it there.
/// </summary>
public class MOFacebookStory : MessageObjectBase
{
	public override void StartLoadingMessageData()
	{
		InitMessageVisuals ();
		this.messageInfo.Status = MessageStatus.Loaded;
		this.messageLoaded = true;
		MessageManager.SendSmallMessageToDisplay (this.messageInfo.ID);
	}

	public override void OnStart()
	{
		GUIStateManager.SmallMessageActivated ();
	}

	public override void OnClick()
	{
		Facebook.SharePost (this.messageInfo.Description, this.messageInfo.Title, JSONObject.Lookup (this.messageInfo.Metadata, "icon-url"), "http://www.undersea.example", null);
	}

	public override void OnRemoval()
	{
		GUIStateManager.SmallMessageRemoved ();
		// Completion takes only activated messages.
		MessageManager.MessageActivated (this.messageInfo.ID);
		MessageManager.MessageCompleted (this.messageInfo.ID);
		// Complete now, so no longer waiting on its removal.
		this.isMessageBeingRemoved = false;
	}
}

public class MOSpherePurchase : MOFacebookStory {}
public class MOProUpgrade : MOFacebookStory {}

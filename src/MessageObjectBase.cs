/*
 * Base component for message objects. It holds the MessageInfo, the loaded and being-removed
 * flags, and empty virtual hooks that subclasses override. It also reports start and removal to
 * MessageManager, GUIStateManager and MessageDisplayManager. SetMessageInfo must come first,
 * because InitMessageVisuals, OnStart and IsEqual all read messageInfo.
 */
using UnityEngine;

public class MessageObjectBase : MonoBehaviour
{
  protected MessageInfo messageInfo;
  public bool messageLoaded;
  public bool isMessageBeingRemoved;

  // accessors
  public MessageInfo MessageInfo { get { return messageInfo;}}
  public bool MessageLoaded { get { return messageLoaded;}}
  public bool IsMessageBeingRemoved { get { return isMessageBeingRemoved;}}

  public void SetMessageInfo(MessageInfo info)
  {
    messageInfo = info;
  }

  // Make override
  public virtual void StartLoadingMessageData()
  {
  }

  // Make override
  public virtual void SendMessageToDisplayAfterDelay()
  {
  }

  /// <summary>
  /// Reads priority, width and height from the metadata and centres the box. On a 1024 x 768 screen
  /// with no vertical offset, a 400 x 300 message lands at (312, 234).
  /// </summary>
  public void InitMessageVisuals()
  {
    DebugDisplay.AddDebugText("USERMESSAGEOBJECTBASE - InitMessage()");
    // Subclasses set this flag again once their content is ready.
    messageLoaded = false;

    // RETRIEVE menu width/height from metadata
    messageInfo.Priority = (MessagePriorityLevel) JSONObject.LookupInt(messageInfo.Metadata, "priority");
    messageInfo.Width = JSONObject.LookupInt(messageInfo.Metadata, "width");
    messageInfo.Height = JSONObject.LookupInt(messageInfo.Metadata, "height");

    // CENTER MESSAGE AND SET POSITION in GUI DISPLAY
    messageInfo.XPos = (CameraManager.ScreenWidth / 2.0f) - (messageInfo.Width / 2);
    messageInfo.YPos = (CameraManager.ScreenHeight / 2.0f + CameraManager.ScreenVOffset) - (messageInfo.Height / 2);

    isMessageBeingRemoved = false;
  }

  // Make override
  public virtual void DrawMessage()
  {
  }

  // Make override
  public virtual void DrawSmallMessage()
  {
  }

  // Make override
  public virtual void OnStart()
  {
    DebugDisplay.AddDebugText("UserMessageObjectBase - OnStart");
    MessageManager.MessageActivated(messageInfo.ID);

    GUIStateManager.MessageActivated(messageInfo.ID);
  }

  // Make override
  public virtual void OnRemoval()
  {
    PelranoLog.Ben("UserMessageObjectBase - OnRemoval");

    // RemoveMessage runs only while a current message is marked ready; completion is reported in
    // either case.
    if (messageInfo != null)
    {
      if (MessageDisplayManager.isCurrentUserMessageReady)
      {
        MessageDisplayManager.RemoveMessage(messageInfo.ID);
      }

      MessageManager.MessageCompleted(messageInfo.ID);
      GUIStateManager.MessageRemoved(messageInfo.ID);
    }
    else
    {
      PelranoLog.Ben("MessageObjectbase OnRemoval - MESSAGE INFO == NULL!!");
    }
  }

  // Make override
  public virtual void OnAutoFade()
  {
  }

  // Make override
  public virtual void OnClick()
  {
  }

  /// <summary>
  /// Matches on title, description and ID together. AddMessage uses it to reject repeats that are
  /// separate objects.
  /// </summary>
  public bool IsEqual(MessageObjectBase new_message)
  {
    if(string.Equals(new_message.messageInfo.Title, messageInfo.Title) &&
       string.Equals(new_message.messageInfo.Description, messageInfo.Description) &&
       (new_message.messageInfo.ID == messageInfo.ID))
      return true;

    return false;
  }
}

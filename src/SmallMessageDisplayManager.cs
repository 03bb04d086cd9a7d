using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static queue of small messages. One at a time is current: it fades in, stays for
/// messageHoldTime seconds and fades out by itself (or at once when clicked), then it is removed
/// and the next one starts. Active while a message is queued or current.
/// </summary>
public class SmallMessageDisplayManager
{
	public static List<MessageObjectBase> smallMessageArray = new List<MessageObjectBase>();
	public static MessageObjectBase currentSmallMessageObject;
	public static bool isCurrentUserMessageReady;
	public static bool isSmallMessageDisplayManagerActive;

	public static float messageFadeTime = 1f;
	public static float messageHoldTime = 6f;
	public static float messageCurrentAlpha;
	private static float messageAge;

	public static void DisplayMessage(MessageObjectBase new_message)
	{
		if (!smallMessageArray.Contains (new_message) && new_message != currentSmallMessageObject) {
			smallMessageArray.Add (new_message);
		}
		isSmallMessageDisplayManagerActive = true;
	}

	public static void UpdateMessages()
	{
		if (currentSmallMessageObject == null) {
			if (smallMessageArray.Count == 0) {
				isSmallMessageDisplayManagerActive = false;
				return;
			}
			currentSmallMessageObject = smallMessageArray [0];
			smallMessageArray.RemoveAt (0);
			messageAge = 0f;
			isCurrentUserMessageReady = true;
			currentSmallMessageObject.OnStart ();
		}

		// OnGUI runs once per event, so the clock moves on the repaint pass only.
		if (Event.current.type == EventType.Repaint) {
			messageAge += Time.deltaTime;
		}
		float total_time = messageHoldTime + 2f * messageFadeTime;
		messageCurrentAlpha = Mathf.Clamp01 (Mathf.Min (messageAge, total_time - messageAge) / messageFadeTime);
		if (messageAge >= total_time) {
			MessageObjectBase finished_message = currentSmallMessageObject;
			currentSmallMessageObject = null;
			isCurrentUserMessageReady = false;
			messageCurrentAlpha = 0f;
			finished_message.OnRemoval ();
		}
	}

	/// <summary>
	/// Skips the hold, so the fade-out starts from the alpha now shown.
	/// </summary>
	public static void FadeCurrentMessageOut()
	{
		float total_time = messageHoldTime + 2f * messageFadeTime;
		messageAge = Mathf.Max (messageAge, total_time - messageCurrentAlpha * messageFadeTime);
	}

	public static void DrawSmallMessage()
	{
		currentSmallMessageObject.DrawSmallMessage ();
	}
}

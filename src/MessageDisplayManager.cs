/*
 * Queues message objects and shows them one at a time with a fade. Messages that are still loading
 * wait in loadingUserMessageArray until AddLoadedMessagesToActiveMessageArray moves them into
 * activeUserMessageArray. UpdateMessages makes the highest-priority loaded message current, fades
 * it in, keeps a started fade-out running, and calls OnRemoval once the message has faded out.
 * RemoveMessage then moves it to completedUserMessageArray, which stops the same object from being
 * added again. All state is static and shared, and InitOnAwake must run before any other method
 * because it creates the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageDisplayManager
{
	public static List<MessageObjectBase> activeUserMessageArray;
	public static List<MessageObjectBase> loadingUserMessageArray;
	public static List<MessageObjectBase> completedUserMessageArray;	
	
	public static MessageObjectBase currentUserMessageObject;	
	public static bool isCurrentUserMessageReady;

	public static bool isMessageDisplayManagerActive;

	public static bool messageIsFadingOut;
	public static bool messageIsFadingIn;
	public static bool messageIsFadedOut;
	public static bool messageIsFadedIn;
	public static bool forceMessageFadingOut;

	/// <summary>
	/// messageFadeValue is the running fade position between 0 and 1. messageCurrentAlpha trails it
	/// by one step and is what GetCurrentMessageAlpha returns.
	/// </summary>
	public static float messageNormalAlpha;
	public static float messageFadeRate;
	public static float messageFadeValue;
	public static float messageCurrentAlpha;

	public static void InitOnAwake()
	{
		DebugDisplay.AddDebugText("USER MESSAGE MANAGER AWAKE");
		MessageDisplayManager.activeUserMessageArray = new List<MessageObjectBase>();
		MessageDisplayManager.loadingUserMessageArray = new List<MessageObjectBase>();
		MessageDisplayManager.completedUserMessageArray = new List<MessageObjectBase>();
		MessageDisplayManager.currentUserMessageObject = null;
		MessageDisplayManager.isCurrentUserMessageReady = false;
		// At 0.9 per second, a full fade takes about 1.1 s, or roughly 67 frames at 60 fps.
		MessageDisplayManager.messageFadeRate = 0.9f;
		MessageDisplayManager.messageFadeValue = 0f;
		MessageDisplayManager.messageCurrentAlpha = 0f;
		MessageDisplayManager.messageIsFadedOut = false;
		MessageDisplayManager.messageIsFadingOut = false;
		MessageDisplayManager.messageIsFadingIn = false;
		MessageDisplayManager.messageIsFadedIn = false;
		MessageDisplayManager.forceMessageFadingOut = false;
		MessageDisplayManager.isMessageDisplayManagerActive = false;
	}

	/// <summary>
	/// Only one fade branch runs per call. The faded-out branch repeats every frame until
	/// RemoveMessage clears messageIsFadedOut.
	/// </summary>
	public static void UpdateMessages()
	{
		if( MessageDisplayManager.activeUserMessageArray.Count > 0 )
		{
			if( MessageDisplayManager.currentUserMessageObject == null )
			{
				AssignAndShowCurrentMessage();
			}

			if( messageIsFadingOut )
			{
				FadeCurrentMessageOut();
			}
			else if( messageIsFadingIn )
			{
				FadeCurrentMessageIn();
			}
			else if( messageIsFadedOut )
			{
				currentUserMessageObject.OnRemoval();
			}
		}
	}

	public static void ActivateMessageDisplayManager()
	{
		DebugDisplay.AddDebugText("ACTIVATE USER MESSAGE MANAGER");
		isMessageDisplayManagerActive = true;
		NetworkManager.StartCheckingGiftStatus();
	}

	public static void DisplayMessage(MessageObjectBase new_message)
	{
		DebugDisplay.AddDebugText("USERMESSAGEMANAGER - NEW MESSAGE RECEIVED");
		AddMessage (new_message);
	}

	/// <summary>
	/// Unloaded messages go to the loading list, without duplicates. A loaded message is rejected
	/// if the same object is already active or completed; otherwise it is appended. When a message
	/// is current, the new message is also checked with IsEqual against the active list.
	/// </summary>
	public static void AddMessage(MessageObjectBase new_message)
	{
		if( !new_message.messageLoaded )
		{
			if( !loadingUserMessageArray.Contains(new_message) )
			{
				DebugDisplay.AddDebugText("ADD TO LOADING MESSAGE ARRAY");
				loadingUserMessageArray.Add(new_message);
			}
		}
		else
		{
			//if the exact message is in the active array already, exit
			if( activeUserMessageArray.Contains(new_message) )
			{
				DebugDisplay.AddDebugText("USERMESSAGEMANAGER - adding same message - bail");
				return;
			}
			//if the message is in the completed array already, exit
			if( completedUserMessageArray.Contains(new_message))
			{
				DebugDisplay.AddDebugText("USERMESSAGEMANAGER - adding same message as previously completed message - bail");
				return;
			}
			
			// With nothing current, the message is appended after the duplicate and completed
			// checks, without the equality check below.
			if( currentUserMessageObject == null ){
				activeUserMessageArray.Add(new_message);
				return;
			}
			if (activeUserMessageArray.Count > 0 ) {
				foreach( MessageObjectBase user_message in activeUserMessageArray)
				{
					if( new_message.IsEqual(user_message) )
					{
						DebugDisplay.AddDebugText("USERMESSAGEMANAGER - adding same message - bail - ISEQUAL CHECK WORKS!");
						return;
					}
					else 
					{
						if (messageCurrentAlpha > 0 && user_message.IsEqual (currentUserMessageObject)) {
							DebugDisplay.AddDebugText ("CURRENT USER MESSAGE VISIBLE - DONT RE-PRIORITIZE");
						}
					}
				}
	
				DebugDisplay.AddDebugText("Added new message to end of array");
				activeUserMessageArray.Add(new_message);
			} 
		}
	}

	/// <summary>
	/// Moves at most one loaded message per call. The removal comes after the loop because changing
	/// a List inside foreach throws. If no message is loaded, message_to_remove stays null and
	/// Remove finds nothing to remove.
	/// </summary>
	public static void AddLoadedMessagesToActiveMessageArray()
	{
		MessageObjectBase message_to_remove = null;
		foreach( MessageObjectBase user_message in loadingUserMessageArray )
		{
			if( user_message.messageLoaded )
			{
				DebugDisplay.AddDebugText("LOADED MESSAGE FOUND - ADDING TO ARRAY");
				message_to_remove = user_message;
				AddMessage(user_message);
				break;
			}
		}
		loadingUserMessageArray.Remove(message_to_remove);
	}

	/// <summary>
	/// Picks the loaded message with the highest Priority. The strict &gt; keeps the earliest
	/// message on ties, so priorities 2, 5, 5 select the first 5. Nothing changes while a fade-in
	/// is running or when no message is loaded.
	/// </summary>
	public static void AssignAndShowCurrentMessage()
	{
		DebugDisplay.AddDebugText("USERMESSAGEMANAGER - NEW MESSAGE FOUND IN ARRAY");
		MessageObjectBase highest_priority_message = null;
		foreach( MessageObjectBase user_message in activeUserMessageArray )
		{
			//if the message is not loaded yet, do not show it - but move past it and look for other loaded messages
			if( !user_message.messageLoaded )
			{
				DebugDisplay.AddDebugText("NEW MESSAGE FOUND - NOT LOADED YET!");
			}
			else
			{
				if( highest_priority_message == null ) 
				{
					highest_priority_message = user_message;
				}
				else if( user_message.MessageInfo.Priority > highest_priority_message.MessageInfo.Priority )
				{
					highest_priority_message = user_message;
				}
			}
		}

		//if the highest_priority_message is NOT null, show the message, else wait until a loaded message is found
		if (highest_priority_message != null)
		{
			if (!messageIsFadingIn ) {
				currentUserMessageObject = highest_priority_message;
				isCurrentUserMessageReady = true;
				messageIsFadingIn = true;
				currentUserMessageObject.OnStart();
			}
		}
	}
	
	public static float GetCurrentMessageAlpha()
	{
		return messageCurrentAlpha;
	}
	
	/// <summary>
	/// Called each frame while fading in. Starting from 0 with a deltaTime of 0.016, the value
	/// grows by about 0.0144 per frame and is clamped at 1, which ends the fade.
	/// </summary>
	public static void FadeCurrentMessageIn()
	{
		messageIsFadingIn = true;
		messageCurrentAlpha = messageFadeValue;
		messageFadeValue += messageFadeRate * Time.deltaTime;
		if(messageFadeValue >= 1f)
		{			
			messageFadeValue = 1;
			messageCurrentAlpha = 1;
			messageIsFadingIn = false;
			messageIsFadedIn = true;			
		}
	}

	/// <summary>
	/// The first call, from a message's OnClick, starts the fade by setting messageIsFadingOut.
	/// UpdateMessages then repeats the call each frame until the value drops below 0 and
	/// messageIsFadedOut is set.
	/// </summary>
	public static void FadeCurrentMessageOut()
	{
		messageIsFadingOut = true;
		messageCurrentAlpha = messageFadeValue;
		messageFadeValue -= messageFadeRate * Time.deltaTime;
		if(messageFadeValue < 0)
		{			
			messageFadeValue = 0;
			messageCurrentAlpha = 0;
			messageIsFadingOut = false;
			messageIsFadedOut = true;
		}
	}

	public static void DrawUserMessage()
	{		
		currentUserMessageObject.DrawMessage();
	}

	public static void MessageClick()
	{
		currentUserMessageObject.OnClick();
	}

	/// <summary>
	/// Acts only when the ID matches the current message and the active list is not empty. It
	/// resets the current slot and the flags so that the next UpdateMessages can pick another
	/// message.
	/// </summary>
	public static void RemoveMessage(int message_id)
	{
		PelranoLog.Ben ("USERMESSAGEMANAGER - REMOVE MESSAGE");
		if (MessageDisplayManager.currentUserMessageObject == null) {
			PelranoLog.Ben ("USERMESSAGEMANAGER - currentUserMessageObject == NULL");
		} else {
			if (currentUserMessageObject.MessageInfo.ID != message_id || activeUserMessageArray.Count == 0) {
				PelranoLog.Ben ("MessageDisplaymanager - Attempting to hide unassociated message - bail");
			} else {
				// Removes every occurrence of the current message.
				while (MessageDisplayManager.activeUserMessageArray.Remove (MessageDisplayManager.currentUserMessageObject)) {
					PelranoLog.Ben ("USERMESSAGEMANAGER - REMOVE MESSAGE++");
				}
				MessageDisplayManager.completedUserMessageArray.Add (MessageDisplayManager.currentUserMessageObject);
				currentUserMessageObject = null;
				messageIsFadedOut = false;
				isCurrentUserMessageReady = false;
				forceMessageFadingOut = false;
			}
		}
	}
}

/*
 * Opens an in-game browser popup that shows the tweet composer filled with a message. It has no
 * guard like the Facebook popup, so each call creates a new popup object. The popup registers its
 * click area while shown and turns off keyboard input until closed.
 */
using System;
using UnityEngine;

public class Twitter
{
	public static void ShowTweetUI(string message, Action callback = null)
	{
		GameObject twitterObject = new GameObject("TwitterPopup");
		twitterObject.AddComponent<WebBrowserView>();

		WebBrowserView popup = twitterObject.GetComponent<WebBrowserView>();
		
		popup.WindowShown += (rect) =>
		{
			AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, rect));
		};
		
		popup.WindowHidden += (rect) =>
		{
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
		};
		
		// Teardown runs in this order: remove the click area, destroy the object, run the
		// callback, then turn keyboard input back on, so the callback still runs with input off.
		popup.CloseButtonClicked += () =>
		{
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(popup.WindowRect);
			popup = null;
			GameObject.Destroy(twitterObject);
			twitterObject = null;
			
			if(callback != null)
			{
				callback();
			}
			
			InputManager.KeyboardInputAllowed = true;
		};
		
		popup.Started += () =>
		{
			InputManager.KeyboardInputAllowed = false;
			popup.Width = 600;
			popup.Height = 350;
			popup.centerHorizontal = true;
			popup.centerVertical = true;
			popup.Visible = true;	
			popup.View.ResizeToContents = false;
			
			// A null message becomes empty, is escaped and wrapped in quotes, and the setting
			// BLU_SOCIAL_SERVER can replace the host.
			popup.LoadURL((Environment.GetEnvironmentVariable("BLU_SOCIAL_SERVER") ?? "http://twitter.com") + "/home?status=\"" + Uri.EscapeDataString(message ?? "") + "\"");
		};
	}
}

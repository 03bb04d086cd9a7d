/*
 * Posts to the social site's graph API and runs a single in-game browser popup for its sign-in
 * flow. SharePost and SharePhoto each build a form, send it with the current user's token, hand
 * the raw request to the caller's callback, and then, only if Succeeded passes, give the parsed
 * response to the static SharedPost or SharedPhoto delegate. ShowAuth and HideAuth share
 * facebookAuthObject and authCallback, so only one popup exists at a time and HideAuth must close
 * it before another can open. While the popup runs, keyboard input is turned off and its window
 * rectangle is registered with the interaction manager's click validator.
 */
using System;
using System.Collections;
using UnityEngine;

public class Facebook
{
	private static Log log = Log.GetLog(typeof(Facebook).FullName);
	
	/// <summary>
	/// Each delegate is a plain field, so assigning it replaces any earlier handler;
	/// FeedEventEmitter.Start assigns SharedPhoto this way.
	/// </summary>
	public static SharedPostDelegate SharedPost;
	public static SharedPhotoDelegate SharedPhoto;
		
	/// <summary>
	/// A live object here means the auth popup is open; the callback is kept until HideAuth reports
	/// the result.
	/// </summary>
	private static GameObject facebookAuthObject = null;
	private static Action<bool> authCallback = null;

	// the social site's API; the setting BLU_SOCIAL_SERVER points it at another host
	private static string graphURL = Environment.GetEnvironmentVariable("BLU_SOCIAL_SERVER") ?? "https://graph.facebook.com";

	/// <summary>
	/// Fails on a transport exception, a body that is no JSON object, or when the response carries
	/// an "error" field. The error message is logged only if present.
	/// </summary>
	public static bool Succeeded(HTTP.Request request)
	{
		if (request.exception != null)
		{
			log.Error("Exception sharing photo to Facebook: " + request.exception.ToString());
			
			return false;
		}
		
		Hashtable response = request.response.Object;
		if (response == null)
		{
			return false;
		}
		if (response["error"] != null)
		{
			// The error value is cast straight to a Hashtable; a missing message still makes the
			// result false, just without a log line.
			Hashtable errorHastable = (Hashtable)response["error"];
			
			string errorString = (string)errorHastable["message"];
			if (errorString != null)
			{
				log.Error("Error sharing photo to Facebook: " + errorString);
			}

			return false;
		}
		
		return true;
	}
	
	public static void SharePost(string message, string caption, string imageUrl, string linkUrl, Action<HTTP.Request> callback)
	{
		WWWForm param = new WWWForm();
		param.AddField("name", "ElneDex");
		param.AddField("link", linkUrl);
		param.AddField("picture", imageUrl);
		param.AddField("caption", caption);
		param.AddField("description", "ElneDex is the ocean on the web!");
		param.AddField("message", message);
		
		// The current user's token goes in the query string, while the form carries the post
		// fields.
		HTTP.Request postRequest = new HTTP.Request("POST", graphURL + "/me/feed?access_token=" + UserManager.MyUser.facebooktoken, param);
		// The caller's callback runs before the success check, so it also sees failed requests.
		postRequest.Send((request) => {
			if (callback != null)
			{
				callback(request);
			}
			
			if (!Succeeded(request))
			{
				return;
			}
			
			if (SharedPost != null)
			{
				Hashtable response = request.response.Object;
				if (response != null)
				{
					SharedPost(response);
				}
			}
		});	
	}
	
	public static void SharePhoto(string message, byte[] photoData, Action<HTTP.Request> callback)
	{
		WWWForm param = new WWWForm();
		param.AddField("message", message);
		// The image bytes are uploaded as the multipart field "source" under a fixed file name.
		param.AddBinaryData("source", photoData, "ElneDex.png");
		
		HTTP.Request postRequest = new HTTP.Request("POST", graphURL + "/me/photos?access_token=" + UserManager.MyUser.facebooktoken, param);
		postRequest.Send((request) => {
			if (callback != null)
			{
				callback(request);
			}
			
			if (!Succeeded(request))
			{
				return;
			}
			
			if (SharedPhoto != null)
			{
				Hashtable response = request.response.Object;
				if (response != null)
				{
					SharedPhoto(response);
				}
			}
		});	
	}

	public static void ShowAuth(string scope, Action<bool> callback = null)
	{
		// A Unity object that is null or destroyed tests false, so a second call while the popup
		// is open only warns and keeps the earlier callback.
		if(facebookAuthObject)
		{
			log.Warning("Facebook Auth already shown!");
			return;
		}

		facebookAuthObject = new GameObject("FacebookAuthPopup");
		facebookAuthObject.AddComponent<WebBrowserView>();

		WebBrowserView popup = facebookAuthObject.GetComponent<WebBrowserView>();
		authCallback = callback;
		
		// The window rectangle is added to the click validator while shown and removed again when
		// hidden.
		popup.WindowShown += (rect) =>
		{
			AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, rect));
		};
		
		popup.WindowHidden += (rect) =>
		{
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
		};
		
		// Closing by the button reports failure through HideAuth(false).
		popup.CloseButtonClicked += () =>
		{
			HideAuth(false);
		};
		
		// Setup waits for the view's Started event; keyboard input stays off until HideAuth turns
		// it back on.
		popup.Started += () =>
		{
			InputManager.KeyboardInputAllowed = false;
			popup.Width = 600;
			popup.Height = 350;
			popup.centerHorizontal = true;
			popup.centerVertical = true;
			popup.Visible = true;	
			popup.View.ResizeToContents = false;
			
			// The requested scope and display=popup are appended to the API's "facebookAuth"
			// endpoint.
			popup.LoadURL(NetworkManager.GetAPIURL("facebookAuth", null) + "?scope=" + scope + "&display=popup");
		};
	}
	
	/// <summary>
	/// Tears down the open popup and passes success to the stored callback; with no popup open it
	/// only warns.
	/// </summary>
	public static void HideAuth(bool success)
	{
		if(!facebookAuthObject)
		{
			log.Warning("Facebook auth is not shown!");
			return;
		}

		WebBrowserView popup = facebookAuthObject.GetComponent<WebBrowserView>();
		
		// The click area is removed here before the object is destroyed.
		AgentInteractionManager.Singleton.clickValidator.RemoveArea(popup.WindowRect);
		Debug.Log(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		popup = null;
		GameObject.Destroy(facebookAuthObject);
		facebookAuthObject = null;
		
		InputManager.KeyboardInputAllowed = true;
		
		// authCallback is not cleared, so it stays until the next ShowAuth replaces it.
		if(authCallback != null)
		{
			authCallback(success);
		}
	}

}

/*
 * Posts activity entries to the current user's "feedevent" endpoint on the game's API server. The
 * lazily created singleton sets itself up in Start: it subscribes to user-data loads and takes
 * over Facebook.SharedPhoto, so a completed photo share also posts a feed event. Three events
 * exist: diving in when a non-guest user loads, sharing a photo, and traveling to a habitat. Each
 * looks up the "feedevent" URL and returns silently without it, then posts to the API base URL
 * plus that path. Responses only go through NetworkError with false, and nothing else is done with
 * them.
 */
using UnityEngine;
using System.Collections;
using System;

public class FeedEventEmitter : MonoBehaviour
{
	private static Log log = Log.GetLog(typeof(FeedEventEmitter).FullName);
	
	private static FeedEventEmitter singleton = null;
	private static GameObject singletonGameObject = null;
	private static System.Object singletonLock = new System.Object();
	
	/// <summary>
	/// The null check is repeated inside the lock so two callers cannot both create an object.
	/// </summary>
	public static FeedEventEmitter Singleton
	{
		get
		{
			if (singleton == null)
			{
				lock (singletonLock)
				{
					if (singleton != null)
					{
						return singleton;
					}
						
					log.Trace("Instantiating");
					singletonGameObject = new GameObject();
					singleton = singletonGameObject.AddComponent<FeedEventEmitter>();
					singletonGameObject.name = "FeedEventEmitterObject";
				}
			}
			
			return singleton;
		}
	}
	
	public void Awake()
	{
		
	}
	
	public void Start()
	{
		UserManager.Singleton.MyUserDataLoaded += UserDataLoaded;
		// This replaces any handler already on Facebook.SharedPhoto.
		Facebook.SharedPhoto = SharedPhoto;
	}
	
	/// <summary>
	/// Called with the old and new user on each load; guest users post nothing.
	/// </summary>
	public void UserDataLoaded(UserData oldUser, UserData newUser)
	{
		if(newUser.isGuest)	return;


		// If urls doesn't have the resource we don't want to even
		// log
		string url = (string)newUser.urls["feedevent"];
		if(url == null)
		{
			return;
		}
		
		
		Hashtable param = new Hashtable();
		param["content"] = "Dove into elneDex";
		param["type"] = "divein";
		HTTP.Request postFeedEvent = new HTTP.Request("post", NetworkManager.Singleton.api.baseURL + url, param);
		postFeedEvent.Send((request) => 
		{
			if (NetworkManager.Singleton.NetworkError(request, false))
				return;
		});
	}

	public void SharedPhoto(Hashtable photoData)
	{
		// The URL comes from UserManager.MyUser, not from the share response.
		string feedEventUrl = (string)UserManager.MyUser.urls["feedevent"];
		if(feedEventUrl == null)
		{
			return;
		}
		
		Hashtable param = new Hashtable();
		param["type"] = "facebook_photo_share";
		param["content"] = "Posted a photo to Facebook!";
		// The share response is JSON-encoded whole into the metadata field.
		param["metadata"] = JSON.JsonEncode(photoData);
		
		HTTP.Request postFeedEvent = new HTTP.Request("post", NetworkManager.Singleton.api.baseURL + feedEventUrl, param);
		
		postFeedEvent.Send((request) =>
		{
			if (NetworkManager.Singleton.NetworkError(request, false))
				return;
		});
	}

    public void TravelToHabitat(int new_habitat)
    {
		

		// Guests and habitat number 5 produce no event.
		if(UserManager.Singleton.myUserData.isGuest || new_habitat == 5)
			return;


		// If urls doesn't have the resource we don't want to even
		// log
		string url = (string)UserManager.MyUser.urls["feedevent"];
		if(url == null)
		{
			return;
		}
        Hashtable param = new Hashtable();
        // While visiting another user's gallery, the event names that user and stores their id;
        // otherwise it uses the sphere's name, so new_habitat 3 gives the metadata { "sphereid": 3
        // }.
        if (GUIStateManager.startVisitingUserGallery)
        {
            param["type"] = "personal_habitat";
            param["content"] = "Traveled to " + GUIVisitingSphere.singleton.username + "'s Habitat";
            param["metadata"] = "{ \"ownerid\": " + GUIVisitingSphere.singleton.userID + " }";
        }
        else
        {
            param["type"] = "habitat";
            param["content"] = "Traveled to " + SphereDataManager.GetName(new_habitat);
            param["metadata"] = "{ \"sphereid\": " + new_habitat + " }";
        }
		HTTP.Request postFeedEvent = new HTTP.Request("post", NetworkManager.Singleton.api.baseURL + url, param);
		
		postFeedEvent.Send((request) =>
		{
			if (NetworkManager.Singleton.NetworkError(request, false))
				return;
			
		});
    }
}

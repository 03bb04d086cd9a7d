/*
 * Loads scoring levels and then scoring actions from the API once NetworkManager raises LoadedAPI,
 * and announces completion through ScoreDataInited.
 */
using UnityEngine;
using System.Collections;
using System;

public class ScoreDataManager 
{
	public static Hashtable actions;
	public static ArrayList levels;
	public static bool inited;
	
	public static ScoreDataInitedDelegate ScoreDataInited = null;
	
	/// <summary>
	/// This must be called before LoadedAPI fires, since InitData is what starts the load chain.
	/// </summary>
	public static void StartUp()
	{
		NetworkManager.LoadedAPI += InitData;
	}

	private static void InitActions()
	{
		new HTTP.Request("get", NetworkManager.GetAPIURL("scoreActions")).Send((request) => {
			if(NetworkManager.Singleton.NetworkError(request, false))
				return;
			
			actions = request.response.Object;
			if(actions == null)
			{
				Debug.LogWarning("Could not parse scoring actions!");
				return;
			}
			
			inited = true;
			
			if(ScoreDataInited != null)
				ScoreDataInited(0);
		});
	}

	/// <summary>
	/// Levels are fetched first, and actions only after levels parse. So inited becomes true and
	/// ScoreDataInited fires only when both succeed. Any error or unparsable reply ends the chain
	/// with no retry.
	/// </summary>
	private static void InitLevels()
	{
		new HTTP.Request("get", NetworkManager.GetAPIURL("scoreLevels")).Send((request) => {
			if(NetworkManager.Singleton.NetworkError(request, false))
				return;
			
			levels = request.response.Array;
			if(levels == null)
			{
				Debug.LogWarning("Could not parse scoring levels!");
				return;
			}
			
			InitActions();
		});
	}

	private static void InitData()
	{
		InitLevels();
	}
}

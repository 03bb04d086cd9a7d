/*
 * Loads the client settings table from the server once the API is ready. StartUp subscribes
 * InitData to NetworkManager.LoadedAPI, and a parsed reply is stored in settings, sets inited and
 * raises ClientSettingsInited.
 */
using System;
using UnityEngine;
using System.Collections;

public class ClientSettingsDataManager
{
    public static Hashtable settings;

    public static bool inited = false;

    public static ClientSettingsInitedDelegate ClientSettingsInited = null;

    public static void StartUp()
    {
        NetworkManager.LoadedAPI += InitData;
    }

    public static void InitData()
    {
        new HTTP.Request("get", NetworkManager.GetAPIURL("clientsettings", null)).Send( ( HTTP.Request request ) =>
        {
            // On a network error or an unparsable reply, the earlier settings and inited stay as
            // they were and no event fires.
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                return;
            }

            Hashtable parsed = request.response.Object;

            if (parsed == null)
            {
                Debug.LogWarning("Could not parse client settings!");
                return;
            }

            settings = parsed;

            inited = true;

            if (ClientSettingsInited != null)
                ClientSettingsInited();
        } );
    }
}

/*
 * Keeps a lazily created, shared list of maker user records and looks makers up by id or by
 * variant. Records enter the list in two ways. One is from maker JSON embedded in item data, where
 * an id already present is left untouched. The other is from a server response parsed by
 * UserManager.ParseUserData, which adds without checking for an existing entry. Lookups scan the
 * list in order and return the first match, or null when the list was never created or no id
 * matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MakersManager
{
	public static List<UserData> makerList;
	
	public static UserData GetMakerUserData( int maker_id )
	{
		if ( makerList == null )
			return null;
		foreach ( UserData user_data in makerList )
        {
            if ( user_data.userID == maker_id )
                return user_data;
        }
        return null;
	}
	
	public static UserData GetMakerUserDataForVariant( int variant_id )
	{
        // Resolves the variant's item through DatabaseManager and then its makerID; returns null
        // if either step finds nothing.
        ItemData id = DatabaseManager.GetItemDataForVariant( variant_id );
        if ( id != null )
            return GetMakerUserData( id.makerID );
        return null;
	}
	
	public static void UpdateMakerUserDataFromItemData( int maker_id, JSONObject maker_json )
	{
		// first, check if user is already created.
		if ( makerList == null )
			makerList = new List<UserData>();
        // The first record stored for a maker id wins; later calls for the same id return without
        // changes.
        UserData user = GetMakerUserData( maker_id );
        if ( user != null )
            return;
        
        user = new UserData();
        // The record is added before its fields are filled; the list holds the same object, so the
        // filled fields show through it.
        makerList.Add( user );
		user.userID = maker_id;
		user.nickname = JSONObject.Lookup( maker_json, "nickname" );
        user.location = JSONObject.Lookup( maker_json, "location" );
        
        JSONObject avatarObject = maker_json.GetField( "avatar" );
        string avatarString = null;
        
        // The avatar is accepted in two shapes: an object whose small entry is the URL, or a
        // template string where %s becomes small, so "a/%s.png" turns into "a/small.png".
        // Backslashes are stripped in both cases, and any other shape leaves the URL unset.
        if (avatarObject != null && avatarObject.type == JSONObject.Type.OBJECT) 
        {

            avatarString = JSONObject.Lookup( avatarObject, "small" );
            user.avatarSmallIconUrl = avatarString.Replace("\\",string.Empty);
        } else if (avatarObject != null && avatarObject.type == JSONObject.Type.STRING)
        {
            avatarString = JSONObject.Lookup( maker_json, "avatar" );
            avatarString = avatarString.Replace( "%s", "small");
            user.avatarSmallIconUrl = avatarString.Replace("\\",string.Empty);
        }
	}
	
	public static void MakerUserDataReceived( int user_id, String json_text )
	{
		UserData user = new UserData();
        JSONObject json = new JSONObject (json_text);
        if ( json == null || json.type == JSONObject.Type.NULL )
            return;
            
        JSONObject users = json.GetField( "users" );
        // Only the first entry of users is stored.
        if ( users.list.Count > 0 )
        {
		    JSONObject user_json = users.list[ 0 ];
		    
		    UserManager.ParseUserData( user, user_json, false );
		    if ( makerList == null )
		        makerList = new List<UserData>();
		    makerList.Add( user );
		}
	}
}

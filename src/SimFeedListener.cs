/*
 * Turns critter arrival and departure events from WaldoManager and DatabaseManager into messages
 * on the "Sim" feed. Start attaches four handlers. The two visiting-critter handlers fetch the
 * owner's user info and build the message in the callback, so posting happens later. The two
 * client-critter handlers use the local user's data and post at once. Each message is a Hashtable
 * with a type, nickname, avatar, user id, image, content text and a UTC timestamp. Only visiting
 * messages also carry JSON metadata.
 */
using UnityEngine;
using System;
using System.Collections;


// Class to link WaldoManager/DatabaseManager critter events and FeedsManager together
// Monitors sim events and Feeds and broadcasts messages to the Feed.
public class SimFeedListener : SingletonBehaviour<SimFeedListener> {

    public void Start() {

		// Handlers are attached in Start, so events raised before this object starts are not
		// posted.
		WaldoManager.VisitingCritterArrived += OnVisitingCritterArrived;
		WaldoManager.VisitingCritterLeft += OnVisitingCritterLeft;
		
		DatabaseManager.ClientCritterArrived += OnClientCritterArrived;
		DatabaseManager.ClientCritterLeft += OnClientCritterLeft;
	
	}
	
	/// <summary>
	/// Returns null when feeds has no "Sim" entry, and callers then skip posting.
	/// </summary>
	Feed GetSimFeed() {
		return (Feed) FeedsManager.Instance.feeds["Sim"];
	}
	
	// delegate used to broadcast a message once we've fetched user info
	void OnVisitingCritterArrived(int variantId, int userId, int ownedId) {
		Feed feed = GetSimFeed();
		if(feed == null) { return; }
 
		// The name and image are read before the asynchronous lookup, and the callback captures
		// them.
		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);

		UserManager.Singleton.GetUserInfo(userId, delegate(Hashtable userInfo) {

			// Without user info, no message is posted.
			if (userInfo == null) return;

			Hashtable msg = new Hashtable();
			msg.Add("type", "sim_arrived");
			msg.Add("nickname", userInfo["nickname"]);
			msg.Add("avatar", userInfo["avatar"]);
			msg.Add("userid", userId);
			msg.Add("image", image);
			// A missing nickname falls back to "Someone", which gives text such as "Someone's
			// Clownfish swam into this habitat."
			msg.Add("content", (userInfo["nickname"] != null ? userInfo["nickname"] : "Someone") + "'s " + variantName + " swam into this habitat.");
			// The "u" format is the universal sortable form ending in Z.
			msg.Add("createdAt", System.DateTime.Now.ToUniversalTime().ToString("u"));
			// The JSON text is built by concatenation. For variant 3 and owned item 7 it reads {
			// "variantid": 3, "ownedid": 7 }.
			msg.Add("metadata", "{ \"variantid\": " + variantId + ", \"ownedid\": " + ownedId + " }");
			feed.AddMessage(msg);

		}, false);

	}
	
	void OnVisitingCritterLeft(int variantId, int userId, int ownedId) {
		Feed feed = GetSimFeed();
		if(feed == null) { return; }

		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);

		UserManager.Singleton.GetUserInfo(userId, delegate(Hashtable userInfo) {

			if (userInfo == null) return;

			Hashtable msg = new Hashtable();
			msg.Add("type", "sim_left");
			msg.Add("nickname", userInfo["nickname"]);
			msg.Add("avatar", userInfo["avatar"]);
			msg.Add("userid", userId);
			msg.Add("image", image);
			msg.Add("content", (userInfo["nickname"] != null ? userInfo["nickname"] : "Someone") + "'s " + variantName + " swam away from this habitat.");
			msg.Add("createdAt", System.DateTime.Now.ToUniversalTime().ToString("u"));
			msg.Add("metadata", "{ \"variantid\": " + variantId + ", \"ownedid\": " + ownedId + " }");
			feed.AddMessage(msg);

		}, false);

	}

	void OnClientCritterArrived(int variantId, int ownedId) {
		Feed feed = GetSimFeed();
		if(feed == null) { return; }

		string ownedName = DatabaseManager.GetOwnedItemName(ownedId);
		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);

		Hashtable msg = new Hashtable();
		// The local user's own critters share the type "sim" for both arriving and leaving. Only
		// the content text differs.
		msg.Add("type", "sim");
		msg.Add("nickname", UserManager.MyUser.nickname);
		msg.Add("avatar", UserManager.MyUser.avatarSmallIconUrl);
		msg.Add("userid", UserManager.MyUser.userID);
		msg.Add("image", image);
		// The owned item's name leads the text, as in "Bubbles, your Clownfish, swam into this
		// habitat."
		msg.Add("content", ownedName + ", your " + variantName + ", swam into this habitat.");
		msg.Add("createdAt", System.DateTime.Now.ToUniversalTime().ToString("u"));
		feed.AddMessage(msg);

	}
	
	void OnClientCritterLeft(int variantId, int ownedId) {
		Feed feed = GetSimFeed();
		if(feed == null) { return; }
		
		string ownedName = DatabaseManager.GetOwnedItemName(ownedId);
		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);

		Hashtable msg = new Hashtable();
		msg.Add("type", "sim");
		msg.Add("nickname", UserManager.MyUser.nickname);
		msg.Add("avatar", UserManager.MyUser.avatarSmallIconUrl);
		msg.Add("userid", UserManager.MyUser.userID);
		msg.Add("image", image);
		msg.Add("content", ownedName + ", your " + variantName + ", swam away from this habitat.");
		msg.Add("createdAt", System.DateTime.Now.ToUniversalTime().ToString("u"));
		feed.AddMessage(msg);

	}
	
}//End Class

/*
 * Keeps the client's in-memory catalogue of item variants, along with the player's collected
 * items, owned critters, playlists, rule state and collection sets, and updates them from server
 * responses. Network callbacks pass JSON to the update methods, which create or fill ItemData
 * entries keyed by variant id. Lookups scan these static lists and return the first match, or -1
 * or null when nothing matches. IsItemLocalForVariant, IsItemObjectLocalForVariant and
 * GetOrLoadItemObject add placeholder entries and start variant or bundle requests; arriving data
 * then notifies collection sets and their callbacks. Init must run first because it creates every
 * list.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

public class DatabaseManager
{
	private static Log log = Log.GetLog(typeof(DatabaseManager).FullName);

	// The whale's sphere, and two special spheres whose ids no catalogue sphere uses.
	public const int JALAPAGOS_SPHERE_ID = 15;
	public const int INSPIRATION_SPHERE_ID = 11;
	public const int CRITTER_TANK_SPHERE_ID = 12;
	
	/// <summary>
	/// Raised by ItemEnteredScene and ItemExitedScene for the local user's own critters, with
	/// variant id then owned id. They fire only after the sim has run more than 10 seconds in the
	/// sphere and only outside the travel camera.
	/// </summary>
	public static ClientCritterDelegate ClientCritterArrived = null;
	public static ClientCritterDelegate ClientCritterLeft = null;
	
	/// <summary>
	/// Raised with the variant id when ItemEnteredScene or ItemExitedScene finds that the variant's
	/// population count is zero at that moment.
	/// </summary>
	public static VariantIsNowInSceneDelegate VariantIsNowInScene;
	public static VariantIsNowNotInSceneDelegate VariantIsNowNotInScene;
	
	// a few recent add-ons
	public static int variantIDEnteredScene = -1;
	
	// active keep track of whether an ownership moment is active or not
	private static bool ownershipMomentActive = false;
	/// <summary>
	/// The will-be-active flag covers the gap between a purchase and the arrival of its owned
	/// record. SingleVariantPurchased sets it, and IsOwnershipMomentActive reports either flag.
	/// </summary>
	private static bool ownershipMomentWillBeActive = false;
	
	// store a list of variants to load into the system at startup
	private static List<int> boot_time_variant_to_load = null;
	
	// data arrays
	public static List<ItemData> itemData;
	/// <summary>
	/// collectedItems gets at most one entry per variant, because both adding paths check
	/// IsVariantCollected first. ownedItems is looked up by owned id.
	/// </summary>
	public static List<CollectedItemData> collectedItems;
	public static List<OwnedItemData> ownedItems;
	public static List<PlaylistData> playlists;
	public static List<MasterPlaylistData> masterPlaylists;
	/// <summary>
	/// Holds variant ids requested through OwnVariantByPlayerChoice; the owned-item updates remove
	/// one occurrence when that variant's owned record arrives.
	/// </summary>
	public static List<int> playerChoiceVariants;
	/// <summary>
	/// Caches user records for visiting players. RetrieveWaldoUserData adds a placeholder before it
	/// requests, so each user is fetched once.
	/// </summary>
	public static List<UserData> wanderingWaldoUserList;
	public static List<CollectionSetData> collectionSets;
	/// <summary>
	/// Pending collection-set callbacks; each one fires once and is then removed by
	/// CleanUpCollectionDelegates.
	/// </summary>
	public static List<CollectionSetDelegateData> collectionDelegates;
	public static List<VisitorVisitsNotificationData> visitorVisitsNotifications;
	/// <summary>
	/// Gets one entry per AddRuleStateToDataArray call. UpdateRuleState and IsVariantInRule only
	/// ever reach the first entry for a variant.
	/// </summary>
	public static List<RuleStateData> ruleStateDataArray;
	
	// init flags
	public static bool itemsInited = false;
	/// <summary>
	/// ownedItemsInited becomes true after any owned-items update. ownedItemsFirstLoadComplete
	/// stays set until Init or InitForNewUser, and UpdateOwnedItems_OLD reads it so that the first
	/// load does not mark critters as newly acquired.
	/// </summary>
	public static bool ownedItemsInited = false;
	public static bool ownedItemsFirstLoadComplete = false;
	public static bool collectedItemsInited = false;
	public static bool playlistsInited = false;
	
	// ownershipdata public accessors
	private static float minSharePercentage = 0.1f;
	/// <summary>
	/// These values shape GetCurMaxShareCnt: the share fraction rises linearly from 0.1 to 0.5 as
	/// the owned count goes from 5 to 105. WaldoManager.GetShareDuration also reads ownedCntForMin.
	/// </summary>
	private static float maxSharePercentage = 0.5f;
	public static float ownedCntForMin = 5.0f;
	private static float ownedCntForMax = 100.0f;
	
    // items at game start
    public static void Init()
    {
        // init the lists
        itemData = new List<ItemData>();
        // Replacing the lists drops every cached entry, including the references to loaded item
        // objects and asset bundles held in itemData.
        collectedItems = new List<CollectedItemData>();
        ownedItems = new List<OwnedItemData>();
        playlists = new List<PlaylistData>();
        masterPlaylists = new List<MasterPlaylistData>();
		collectionSets = new List<CollectionSetData>();
		collectionDelegates = new List<CollectionSetDelegateData>();
		visitorVisitsNotifications = new List<VisitorVisitsNotificationData>();
		playerChoiceVariants = new List<int>();
		ruleStateDataArray = new List<RuleStateData>();
		wanderingWaldoUserList = new List<UserData>();
		
		// make sure to kill the item playlist updated
		playlistsInited = false;
		
		// init ownership moment to false
		ownershipMomentActive = false;
		ownershipMomentWillBeActive = false;
		
		// false the owned item inits
		ownedItemsInited = false;
		ownedItemsFirstLoadComplete = false;
		collectedItemsInited = false;
		
		// init the SphereDataManager
		SphereDataManager.Init();
		ParentDataManager.Init();
    }
	
	public static void InitForNewUser()
	{
		// Unlike Init, this keeps itemData, ruleStateDataArray, playerChoiceVariants,
		// collectionDelegates and the visitor user list, so the variant catalogue survives a user
		// switch. TrimExcess releases the list storage.
		collectedItems.Clear(); collectedItems.TrimExcess();
		ownedItems.Clear(); ownedItems.TrimExcess();
        playlists.Clear(); playlists.TrimExcess();
        masterPlaylists.Clear(); masterPlaylists.TrimExcess();
		collectionSets.Clear(); collectionSets.TrimExcess();
		SphereDataManager.InitForNewUser();
		
		playlistsInited = false;
		
		// init ownership moment to false
		ownershipMomentActive = false;
		ownershipMomentWillBeActive = false;
		
		// false the owned item inits
		ownedItemsInited = false;
		ownedItemsFirstLoadComplete = false;
		collectedItemsInited = false;
	}
	
	// function to update rule state data based on response
	public static void AddRuleStateToDataArray(int variant_id, int mod, int total_count)
	{
		RuleStateData ruleStateData = new RuleStateData();
		int current_count = 0;
		// A mod of -1 is stored as a current count of 0; any other value is stored as given.
		if (mod == -1)
		{
			current_count = 0;
		}
		else
		{
			current_count = mod;
		}
		// The variant must already have an ItemData entry, because it is used without a null
		// check. Setting fakeClick to -1 makes the next UpdateRuleState start tracking from
		// scratch.
		ItemData foundItemData = GetItemDataForVariant(variant_id);
		foundItemData.clickGoal = -1;
		foundItemData.fakeClick = -1;

		// populate the RuleStateData we just got
		ruleStateData.variantID = variant_id;
		ruleStateData.currentCount = current_count;
		ruleStateData.totalCount = total_count;
		
		// add it to the rule state data array
		ruleStateDataArray.Add(ruleStateData);
	}
	
	public static void UpdateRuleState(int variant_id, int mod, int remainder)
	{
		foreach (RuleStateData ruleData in ruleStateDataArray)
		{
			if (variant_id == ruleData.variantID)
			{
				ItemData foundItemData = GetItemDataForVariant(variant_id);
				// The goal and count come from the rule's totalCount. With totalCount 10, mod 2
				// and remainder 3, clickGoal is 10*2+10 = 30 and numClicks is 10*2+3 = 23.
				foundItemData.clickGoal = ruleData.totalCount * mod + ruleData.totalCount;
				foundItemData.numClicks = ruleData.totalCount * mod + remainder;
				
				// added for faking a click
				if (foundItemData.fakeClick == -1) {
					foundItemData.fakeClick = foundItemData.numClicks;
				} else if (foundItemData.fakeClick >= foundItemData.numClicks) {
					foundItemData.numClicks = foundItemData.fakeClick;
				} else {
					foundItemData.fakeClick = foundItemData.numClicks;
				}
				if (CameraManager.CurrentCameraFollowsTargets())
				{
					CritterInfo cur_critter = SimManager.GetCritterForCameraTarget();
					if (cur_critter != null && cur_critter.dbVariantID == variant_id)
					{
					}
				}
				
				// break and return if you've found the target variant
				break;
			}
		}
	}
	
	// function to see if the variant is in a rule, etc
	public static bool IsVariantInRule(int variant_id)
	{
		foreach (RuleStateData ruleData in ruleStateDataArray)
		{
			if (ruleData.variantID == variant_id)
			{
				return true;
			}
		}
		return false;
	}
	
	// called when gettig an item list
	public static void _UpdateItemDataWithItemString(JSONObject item_json)
	{
		// get the items field
		JSONObject items_field = item_json.GetField("items");
		// Expects an object whose items array holds entries that each carry a variants array; both
		// fields must be present. Each item's name, type and image are copied to every one of its
		// variants.
		foreach(JSONObject item_obj in items_field.list)
		{
			// get the item parts
			int item_id = JSONObject.LookupInt(item_obj, "id");
			int item_type = JSONObject.LookupInt(item_obj, "type");
			string item_name = JSONObject.Lookup(item_obj, "name");
			string item_image_url = null;
			JSONObject itemMetadata = item_obj.GetField("metadata");
			if (itemMetadata != null) {
				JSONObject itemFiles = itemMetadata.GetField("files");
				if (itemFiles != null) {
					item_image_url = JSONObject.Lookup(itemFiles, "image");
					if (item_image_url != null) {
						// Removing backslashes turns JSON-escaped slashes such as \/ back into a
						// plain /.
						item_image_url = item_image_url.Replace("\\", string.Empty);
					}
				}
			}
			JSONObject vars_array = item_obj.GetField("variants");
			foreach(JSONObject variant_obj in vars_array.list)
			{
				// get the variant parts
				int variant_id = JSONObject.LookupInt(variant_obj, "id");
				int sphere_id = JSONObject.LookupInt(variant_obj, "sphereid");

				// now lets find them
				ItemData found_item_data = GetItemDataForVariant(variant_id);
				// An unseen variant gets a new entry. An entry that already has a bundle URL or a
				// loaded object is left alone, so an item list only fills empty or placeholder
				// entries.
				if (found_item_data == null)
				{
					found_item_data = AddItemData(variant_id);
				}
				else if (found_item_data.bundleURL != null || found_item_data.itemObject != null)
				{
					// don't bother if you already got it
					continue;
				}
				
				
				// fill in that information
				found_item_data.itemID = item_id;
				found_item_data.sphereID = sphere_id;
				found_item_data.itemName = item_name;
				found_item_data.itemImageURL = item_image_url;
				// Type 1 marks a critter; every other value is treated as seabed.
				if (item_type == 1)
				{
					found_item_data.type = ItemType.CRITTER;
				} 
				else
				{
					found_item_data.type = ItemType.SEABED;
				}
				found_item_data.minSpawnCnt = JSONObject.LookupInt(variant_obj, "minspawncnt");
				found_item_data.maxSpawnCnt = JSONObject.LookupInt(variant_obj, "maxspawncnt");
				DebugDisplay.AddDebugText("mins " + found_item_data.minSpawnCnt + " :: maxs " + found_item_data.maxSpawnCnt);
				found_item_data.purchaseSpawnCnt = JSONObject.LookupInt(variant_obj, "purchasespawncnt");
				found_item_data.weight = JSONObject.LookupInt(variant_obj, "weight");
				
				// derive the percentage from the weight field
				SphereData sphereDataForVariant = SphereDataManager.GetData(sphere_id);
				// percentage = weight / sphere total weight, e.g. weight 25 in a sphere totalling
				// 200 gives 0.125. A sphere with no data or a zero total gives 0.
				if (sphereDataForVariant != null && sphereDataForVariant.totalVariantWeight > 0) {
					found_item_data.percentage = ((float)found_item_data.weight / (float)sphereDataForVariant.totalVariantWeight);
				} else {
					found_item_data.percentage = 0.0f;
				}
				
				// The spawn-weight bookkeeping restarts at zero for every refreshed variant. The
				// two weight-satisfied methods further down manage it afterwards.
				found_item_data.weightSatisfiedCnt = 0;
				found_item_data.curWeightCnt = 0;
				found_item_data.weightWasSatisfied = false;
				found_item_data.mustPurchaseToSpawn = JSONObject.LookupBool(variant_obj, "mustpurchasetospawn");
				found_item_data.isForSale = JSONObject.LookupBool(variant_obj, "forsale");
				found_item_data.limitedEditionMax = JSONObject.LookupInt(variant_obj, "limitedcount");
				found_item_data.isLimitedEdition = JSONObject.LookupBool(variant_obj, "limitededition");
				 
				// The variant image, name, schooling and info lists are only filled while still
				// null, so the first response that provides them wins.
				if (found_item_data.variantImageURL == null)
				{
					JSONObject variantMetadata = variant_obj.GetField("metadata");
					if (variantMetadata != null) {
						JSONObject variantFiles = variantMetadata.GetField("files");
						if (variantFiles != null) {
							found_item_data.variantImageURL = JSONObject.Lookup(variantFiles, "image");
							if (found_item_data.variantImageURL != null) {
								found_item_data.variantImageURL = found_item_data.variantImageURL.Replace("\\", string.Empty);
							}
						}
					}
				}
				
				// get the maker data
				int ownerId = JSONObject.LookupInt(variant_obj, "makerid");
				// The maker is recorded only once. makerID starts at -1 from AddItemData, and a
				// makerid of 0 leaves it unset so a later response can still fill it.
				if ((ownerId != 0) && (found_item_data.makerID == -1))
				{
					found_item_data.makerID = ownerId;
					MakersManager.UpdateMakerUserDataFromItemData(ownerId, variant_obj.GetField("maker"));
				}
				
				// get the info arrays
				if (found_item_data.variantName == null)
				{
					found_item_data.variantName = JSONObject.Lookup(variant_obj, "name");
				}
				// SCHOOLING 
				if (found_item_data.variantSchoolingArray == null)
				{
					// Schooling entries with a missing or empty string are skipped. GetSchoolingID
					// resolves item and variant keys against itemData, so a key whose target is
					// not loaded yet stores -1. The list stays null when no entry qualifies, so
					// the next response tries again.
					JSONObject schooling_array = variant_obj.GetField("schooling");
					if ((schooling_array != null) && schooling_array.list.Count > 0)
					{
						foreach (JSONObject school_json_data in schooling_array.list)
						{
							if (school_json_data != null)
							{
								string schooling_str = JSONObject.Lookup(school_json_data, "string");
								if (schooling_str != null &&
									schooling_str.Length > 0)
								{
									VariantSchoolingData schoolingData = new VariantSchoolingData();
									schoolingData.urlKey = schooling_str;
									schoolingData.type = (SchoolingType)JSONObject.LookupInt(school_json_data, "type");
									schoolingData.id = GetSchoolingID(schoolingData.urlKey, schoolingData.type);
									if (found_item_data.variantSchoolingArray == null)
									{
										found_item_data.variantSchoolingArray = new List<VariantSchoolingData>();
									}
									found_item_data.variantSchoolingArray.Add(schoolingData);
								}
							}
						}
					}
				}
				
				// INFO DATA
				if (found_item_data.infoDataArray == null)
				{
					// The list is created before any reading, even when the response has no info
					// field. An empty list therefore still marks the variant as processed, and
					// later responses never refill it.
					found_item_data.infoDataArray = new List<InfoData>();
					
					JSONObject info_array = variant_obj.GetField("info");	
					if (info_array != null)
					{
						foreach (JSONObject info_json_data in info_array.list)
						{
							InfoData infoData = new InfoData();
							infoData.latinName = JSONObject.Lookup(info_json_data, "latin_name");
							infoData.infoTxt = JSONObject.Lookup(info_json_data, "info_txt");
							infoData.isCausePartner = JSONObject.LookupBool(info_json_data, "is_cause_partner");
							infoData.causePartnerIconURL = JSONObject.Lookup(info_json_data, "cause_partner_icon_url");
							infoData.causePartnerTxt = JSONObject.Lookup(info_json_data, "cause_partner_txt");
							infoData.endangeredSpeciesTxt = JSONObject.Lookup(info_json_data, "endangered_species_txt");
							found_item_data.infoDataArray.Add(infoData);
						}
					}
				}
					
				// check the version string to see if you need an object or can continue
				if (found_item_data.bundleURL == null)
				{
					// Entries with a bundle URL were skipped above, so this block runs for every
					// variant filled here. Metadata is taken from the version object, or from its
					// first element when version is an array.
					JSONObject version_obj = variant_obj.GetField("version");
				
					// version object
					JSONObject metadataObj = (version_obj == null) ? null : version_obj.GetField("metadata");
					if (metadataObj == null && version_obj != null && version_obj.list.Count > 0)
					{
						metadataObj = version_obj.list[0].GetField("metadata");
					}
					JSONObject versionFiles = (metadataObj == null) ? null : metadataObj.GetField("files");
					
					found_item_data.bundleURL = JSONObject.Lookup(versionFiles, "unity");
					// A variant without a bundle keeps a null bundleURL, and the rest of this list goes on.
					if (found_item_data.bundleURL != null)
						found_item_data.bundleURL = found_item_data.bundleURL.Replace("\\", string.Empty);
					
					// Collection sets are told this variant's data arrived whether or not a bundle
					// URL was found.
					CollectionSetSingleAssetReceived(variant_id);
				}
			}
			
			// Once all of an item's variants are processed, sets that list this item by item id
			// mark it data-local and may fire their AllItemDataLocal callbacks.
			CollectionSetItemVariantsReceived(item_id);
		}
	}
	
	// called when getting a variant list
	public static ItemData _UpdateItemDataWithVariants(JSONObject item_json)
	{
		// Fills entries from a variant list and returns the entry for the last variant in it.
		// Returns null for a null, JSON-null or empty response.
		if (item_json == null || item_json.type == JSONObject.Type.NULL)
		{
			return null;
		}
		
		ItemData itemDataToReturn = null;
		JSONObject vars_array = item_json.GetField("variants");
		if (vars_array == null || vars_array.list == null || vars_array.list.Count <= 0)
		{
			return null;
		}
		
		foreach(JSONObject variant_obj in vars_array.list)
		{
			// get the variant parts
			int variant_id = JSONObject.LookupInt(variant_obj, "id");
			
			// now lets find them
			itemDataToReturn = GetItemDataForVariant(variant_id);
			// The second lookup finds the entry that AddItemData just appended.
			if (itemDataToReturn == null)
			{
				AddItemData(variant_id);
				itemDataToReturn = GetItemDataForVariant(variant_id);
			}
			
			// fill in the basics
			itemDataToReturn.itemID = JSONObject.LookupInt(variant_obj, "itemid");
			// Unlike the item-list path, this overwrites the basic fields of every listed entry,
			// even one with a bundle URL or loaded object. It does not read the for-sale flag.
			itemDataToReturn.sphereID = JSONObject.LookupInt(variant_obj, "sphereid");
			itemDataToReturn.variantUrlKey = JSONObject.Lookup(variant_obj, "urlkey");
			
			itemDataToReturn.minSpawnCnt = JSONObject.LookupInt(variant_obj, "minspawncnt");
			itemDataToReturn.maxSpawnCnt = JSONObject.LookupInt(variant_obj, "maxspawncnt");
			itemDataToReturn.purchaseSpawnCnt = JSONObject.LookupInt(variant_obj, "purchasespawncnt");
			itemDataToReturn.weight = JSONObject.LookupInt(variant_obj, "weight");
			// derive the percentage from the weight field
			SphereData sphereData = SphereDataManager.GetData(itemDataToReturn.sphereID);
			if (sphereData != null && sphereData.totalVariantWeight > 0) {
				itemDataToReturn.percentage = ((float)itemDataToReturn.weight / (float)sphereData.totalVariantWeight);
			} else {
				itemDataToReturn.percentage = 0;
			}
			
			itemDataToReturn.weightSatisfiedCnt = 0;
			itemDataToReturn.curWeightCnt = 0;
			itemDataToReturn.weightWasSatisfied = false;
			itemDataToReturn.mustPurchaseToSpawn = JSONObject.LookupBool(variant_obj, "mustpurchasetospawn");
			itemDataToReturn.limitedEditionMax = JSONObject.LookupInt(variant_obj, "limitedcount");
			itemDataToReturn.isLimitedEdition = JSONObject.LookupBool(variant_obj, "limitededition");
			
			// get the variant image	
			if (itemDataToReturn.variantImageURL == null)
			{
				JSONObject variantMetadata = variant_obj.GetField("metadata");
				if (variantMetadata != null) {
					JSONObject variantFiles = variantMetadata.GetField("files");
					if (variantFiles != null) {
						itemDataToReturn.variantImageURL = JSONObject.Lookup(variantFiles, "image");
						if (itemDataToReturn.variantImageURL != null) {
							itemDataToReturn.variantImageURL = itemDataToReturn.variantImageURL.Replace("\\", string.Empty);
						}
					}
				}
			}
			
			// the item obj
			JSONObject item_obj = variant_obj.GetField("item");
			// Item-level fields are only taken when the variant embeds its item object. Otherwise
			// type, item name, parent and item image keep their earlier values.
			if (item_obj != null)
			{
				int item_type = JSONObject.LookupInt(item_obj, "type");
				if (item_type == 1)
				{
					itemDataToReturn.type = ItemType.CRITTER;
				} 
				else
				{
					itemDataToReturn.type = ItemType.SEABED;
				}
		        itemDataToReturn.itemName = JSONObject.Lookup(item_obj, "name");
		        itemDataToReturn.itemUrlKey = JSONObject.Lookup(variant_obj, "urlkey");
				JSONObject itemMetadata = item_obj.GetField("metadata");
				if (itemMetadata != null) {
					JSONObject itemFiles = itemMetadata.GetField("files");
					if (itemFiles != null) {
						string parentName = JSONObject.Lookup(itemFiles, "parent");
						// The parent is resolved from the name stored in the item's files
						// metadata.
						itemDataToReturn.parentID = ParentDataManager.GetParentIDForName(parentName);
						itemDataToReturn.itemImageURL = JSONObject.Lookup(itemFiles, "image");
						if (itemDataToReturn.itemImageURL != null) {
							itemDataToReturn.itemImageURL = itemDataToReturn.itemImageURL.Replace("\\", string.Empty);
						}
					}
				}
			}

			// get the maker data
			int ownerId = JSONObject.LookupInt(variant_obj, "makerid");
			if ((ownerId != 0) && (itemDataToReturn.makerID == -1))
			{
				itemDataToReturn.makerID = ownerId;
				MakersManager.UpdateMakerUserDataFromItemData(ownerId, variant_obj.GetField("maker"));
			}
			
			// get the info arrays
			if (itemDataToReturn.variantName == null)
			{
				itemDataToReturn.variantName = JSONObject.Lookup(variant_obj, "name");
			}
			if (itemDataToReturn.infoDataArray == null)
			{
				itemDataToReturn.infoDataArray = new List<InfoData>();
				
				JSONObject info_array = variant_obj.GetField("info");	
				if (info_array != null)
				{
					foreach (JSONObject info_json_data in info_array.list)
					{
						InfoData infoData = new InfoData();
						infoData.latinName = JSONObject.Lookup(info_json_data, "latin_name");
						infoData.infoTxt = JSONObject.Lookup(info_json_data, "info_txt");
						infoData.isCausePartner = JSONObject.LookupBool(info_json_data, "is_cause_partner");
						infoData.causePartnerIconURL = JSONObject.Lookup(info_json_data, "cause_partner_icon_url");
						infoData.causePartnerTxt = JSONObject.Lookup(info_json_data, "cause_partner_txt");
						infoData.endangeredSpeciesTxt = JSONObject.Lookup(info_json_data, "endangered_species_txt");
						itemDataToReturn.infoDataArray.Add(infoData);
					}
				}
			}
			
			// SCHOOLING 
			if (itemDataToReturn.variantSchoolingArray == null)
			{
				JSONObject schooling_array = variant_obj.GetField("schooling");
				if ((schooling_array != null) && schooling_array.list.Count > 0)
				{
					foreach (JSONObject school_json_data in schooling_array.list)
					{
						if (school_json_data != null)
						{
							string schooling_str = JSONObject.Lookup(school_json_data, "string");
							if (schooling_str != null &&
								schooling_str.Length > 0)
							{
								VariantSchoolingData schoolingData = new VariantSchoolingData();
								schoolingData.urlKey = schooling_str;
								schoolingData.type = (SchoolingType)JSONObject.LookupInt(school_json_data, "type");
								schoolingData.id = GetSchoolingID(schoolingData.urlKey, schoolingData.type);
								if (itemDataToReturn.variantSchoolingArray == null)
								{
									itemDataToReturn.variantSchoolingArray = new List<VariantSchoolingData>();
								}
								itemDataToReturn.variantSchoolingArray.Add(schoolingData);
							}
						}
					}
				}
			}
			
			// check the version string to see if you need an object or can continue
			if (itemDataToReturn.bundleURL == null)
			{
				// Unlike the item-list path, collection sets are notified here only when version
				// metadata exists. A variant without it is not marked data-local by this call.
				JSONObject version_obj = variant_obj.GetField("version");
				
				// bail if not found.
				if (version_obj != null)
				{
					JSONObject metadataObj = version_obj.GetField("metadata");
					if (metadataObj == null && version_obj.list.Count > 0 && version_obj.list[0] != null)
					{
						metadataObj = version_obj.list[0].GetField("metadata");
					}
					if (metadataObj != null) {
						JSONObject versionFiles = metadataObj.GetField("files");
						// versionFiles may be null; Lookup then gives null.
						itemDataToReturn.bundleURL = JSONObject.Lookup(versionFiles, "unity");
						if (itemDataToReturn.bundleURL != null)
							itemDataToReturn.bundleURL = itemDataToReturn.bundleURL.Replace("\\", string.Empty);
						
						CollectionSetSingleAssetReceived(variant_id);
					}
						
				
				}
			}
		}
		return itemDataToReturn;
	}
	/// <summary>
	/// These string wrappers parse the text and pass it on, and they are the callbacks handed to
	/// the network requests in this class. The id argument of the two-argument forms is not read;
	/// variant ids come from the JSON.
	/// </summary>
	public static ItemData UpdateItemDataWithVariantStringAndReturn( string items_json_string )
	{
		JSONObject item_json = new JSONObject( items_json_string );
		return _UpdateItemDataWithVariants( item_json );
	}

	public static void UpdateItemDataWithVariants( string items_json_string )
	{
		JSONObject item_json = new JSONObject( items_json_string );
		_UpdateItemDataWithVariants( item_json );
	}

	public static void UpdateItemDataWithVariantString( int id, string items_json_string )
	{
		JSONObject item_json = new JSONObject( items_json_string );
		_UpdateItemDataWithVariants( item_json );
	}
	
	public static void UpdateItemDataWithItemString( int id, string items_json_string )
	{
		JSONObject item_json = new JSONObject( items_json_string );
		_UpdateItemDataWithItemString( item_json );
	}
	
	// full function for loading as much information as possible into the system.
	public static void FullyLoadItemObject(int variant_id, string json)
	{
		// Callback for single-variant requests that also want the asset. Once the data is in,
		// GetOrLoadItemObject starts the bundle load for the last variant in the response.
		DebugDisplay.AddDebugText( "finished loading." );
		ItemData itemDataUpdated = UpdateItemDataWithVariantStringAndReturn( json );
		if( itemDataUpdated != null )
			GetOrLoadItemObject( itemDataUpdated.variantID );
	}
	
	private static ItemData AddItemData(int variant_id)
	{
		// Appends without checking for an existing entry, so callers look the variant up first. A
		// null itemName marks a placeholder whose data has not arrived, and -1 for itemID and
		// makerID means not yet known.
		ItemData found_item_data = new ItemData();

		found_item_data.variantID = variant_id;
		found_item_data.numClicks = 0;
		found_item_data.fakeClick = 0;
		found_item_data.clickGoal = 0;
		found_item_data.itemID = -1;
		found_item_data.makerID = -1;
		found_item_data.itemRequested = false;
		found_item_data.objectRequested = false;
		found_item_data.itemObject = null;
		found_item_data.bundleURL = null;
		found_item_data.variantImageURL = null;
		found_item_data.itemName = null;
		found_item_data.variantName = null;
		found_item_data.speciesSize = SpeciesSize.UNKNOWN;

		itemData.Add( found_item_data );
		
		return found_item_data;
	}
	
	public static void SetItemSize( int variant_id, SpeciesSize ssize ) {
		// Every entry with this variant id is updated, not only the first.
		foreach (ItemData it in itemData)
		{
			if (it != null && it.variantID == variant_id){
				it.speciesSize = ssize;
			}
		}
	}
	
	public static SpeciesSize GetSpeciesSizeForVariantID (int variant_id) {
		
		foreach (ItemData it in itemData) {
			if (it != null && it.variantID == variant_id) {
				return it.speciesSize;
			}
		}
		return SpeciesSize.UNKNOWN;
	}
	
	public static bool DoesItemDataExist( int variant_id )
	{
		foreach (ItemData it in itemData)
		{
			if (it != null && it.variantID == variant_id)
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool IsItemLocalForVariant( int variant_id, bool load_object_too, bool from_get_or_load )
	{
		// Returns true only when the variant's entry has an item name, meaning its data has
		// arrived. With load_object_too set and no object, the bundle load starts as well.
		// from_get_or_load is true when GetOrLoadItemObject is the caller, which stops the two
		// methods from calling each other in a loop.
		bool wasNotFound = true;
		
		foreach (ItemData it in itemData)
		{
			if (it != null && it.variantID == variant_id)
			{
				wasNotFound = false;
				if (it.itemName != null)
				{
					// oftentimes when calling this function we need to make sure the item is local, but arent in a 
					// position where the object needs to be loaded.  So ... make sure that either both by the flow
					// of the code, or the load_object_too variable is true - then go load the item!
					if (it.itemObject == null && 
						load_object_too && 
						!from_get_or_load)
					{
						GetOrLoadItemObject( variant_id );
					}
					return true;
				}
			}
		}
		// An entry that exists but has no name yet returns false without a new request, so
		// repeated calls during a pending request do not repeat it. An unknown variant gets a
		// placeholder and one of three things: a full request with the asset, a data-only request,
		// or, while UpdateMyUnlockedSets runs, a place in its batch list.
		if (wasNotFound)
		{
			AddItemData(variant_id);
			// need to add it, set the item up, and request it.
			if (load_object_too)
			{
				NetworkManager.Singleton.GetSingleVariant( variant_id, FullyLoadItemObject );
			}
			else
			{
				if (boot_time_variant_to_load == null)
				{
					NetworkManager.Singleton.GetSingleVariant( variant_id, UpdateItemDataWithVariantString );
				}
				else
				{
					boot_time_variant_to_load.Add(variant_id);
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when any variant of the item has a bundle URL; the next method checks for a loaded
	/// object instead.
	/// </summary>
	public static bool IsAVariantDataLocalForItem( int item_id )
	{
		// search the item data array for something that matches
		foreach (ItemData it in itemData)
		{
			// if we found something and the member is something, return true!
			if ((it != null) && (it.itemID == item_id) && (it.bundleURL != null))
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool IsAVariantObjectLocalForItem( int item_id )
	{
		// search the item data array for something that matches
		foreach (ItemData it in itemData)
		{
			// if we found something and the member is something, return true!
			if ((it != null) && (it.itemID == item_id) && (it.itemObject != null))
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool IsItemObjectLocalForVariant( int variant_id, bool load_object_too )
	{
		// foundWithoutObject is true when the entry exists but its object is not loaded; the else
		// branch handles a variant with no entry at all.
		bool foundWithoutObject = false;
		
		foreach (ItemData it in itemData)
		{
			if (it != null && it.variantID == variant_id)
			{
				// found it, and the object is present, return true!!
				if (it.itemObject != null)
				{
					return true;
				}
				foundWithoutObject = true;
			}
		}
		
		// act on load_object_too if you need to
		if (load_object_too)
		{
			// A known variant goes through GetOrLoadItemObject, and an unknown one gets a
			// placeholder and a full request. The method still returns false, because the object
			// cannot be ready during this call.
			if (foundWithoutObject)
			{
				GetOrLoadItemObject( variant_id );
			}
			else
			{
				AddItemData(variant_id);
				// need to add it, set the item up, and request it.
				NetworkManager.Singleton.GetSingleVariant( variant_id, FullyLoadItemObject );
			}
		}
		
		return false;
	}

	/// <summary>
	/// Picks a random critter variant from another sphere in two passes: the first counts eligible
	/// entries, and the second walks to the chosen position. Both passes must use the same filter,
	/// or the chosen index could fall outside the second walk and -1 would come back.
	/// </summary>
	public static int GetRandomNonNativeVariant()
	{
		int nonNativeCnt = 0;
		int currentSphere = SphereManager.GetCurrentSphere();
		
		foreach (ItemData it in itemData){
			// Eligible means a critter that is not for sale, either needs no purchase or has an
			// owned record from any user, and whose sphere is neither the current one nor sphere 5
			// or 7.
			if (it != null && it.type == ItemType.CRITTER && !it.isForSale) {
					if (!it.mustPurchaseToSpawn || GetOwnedIDForVariantID (it.variantID) > 0) {
						if (it.sphereID != currentSphere  &&  it.sphereID != 5  &&  it.sphereID != 7) {
							nonNativeCnt++;
						}
					}
			}
		}
		
		if (nonNativeCnt > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so with 3 eligible
			// variants pickIndex is 0, 1 or 2.
			int pickIndex = UnityEngine.Random.Range (0, nonNativeCnt);
			int curIndex = 0;
			foreach (ItemData it in itemData)
			{
				if (it != null && it.type == ItemType.CRITTER && !it.isForSale) {
						if (!it.mustPurchaseToSpawn || GetOwnedIDForVariantID (it.variantID) > 0) {
							if (it.sphereID != currentSphere  &&  it.sphereID != 5  &&  it.sphereID != 7) {
								if (pickIndex == curIndex) {
									return it.variantID;
								}
								curIndex++;
							}
						}
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Same two-pass uniform choice over all loaded variants of the item; returns -1 when none are
	/// loaded.
	/// </summary>
	public static int GetRandomVariantForItem( int item_id )
	{
		int varCnt = 0;
		foreach (ItemData it in itemData)
		{
			if (it != null && it.itemID == item_id)
			{
				varCnt++;
			}
		}

		if (varCnt > 0)
		{
			int pickIndex = UnityEngine.Random.Range(0,varCnt);
			int curIndex = 0;
			foreach (ItemData it in itemData)
			{
				if (it != null && it.itemID == item_id)
				{
					if (pickIndex == curIndex)
					{
						return it.variantID;
					}
					curIndex++;
				}
			}
		}
		return -1;
	}
	
	public static int GetItemID( int variant_id )
	{
		// In preview mode every variant reports -1.
		if (AppBase.Instance.RunningAsPreview()) return -1;
		
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				return it.itemID;
			}
		}
		return -1;
	}
	
	// function to get an item id based on url key.
	public static int GetItemIDFromUrlKey(string url_key)
	{
		// Keys are compared with ordinal, case-sensitive equality. A null or empty key never
		// matches.
		if (url_key == null || url_key.Length <= 0)
		{
			return -1;
		}
		
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.itemUrlKey != null && it.itemUrlKey.Equals(url_key))
			{
				return it.itemID;
			}
		}
		return -1;
	}
	
	// function to get a variant id based on url key.
	public static int GetVariantIDFromUrlKey(string url_key)
	{
		if (url_key == null || url_key.Length <= 0)
		{
			return -1;
		}
		
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantUrlKey != null && it.variantUrlKey.Equals(url_key))
			{
				return it.variantID;
			}
		}
		return -1;
	}
	
	public static int GetSphereIDForItemID( int item_id ) 
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.itemID == item_id)
			{
				return it.sphereID;
			}
		}
		return -1;
	}
	
	public static int GetSphereIDForVariantID( int variant_id ) 
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				return it.sphereID;
			}
		}
		return -1;
	}
	
	public static string GetVariantName( int variant_id )
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				return it.variantName;
			}
		}
		return null;
	}
	
	public static string GetItemURL( int variant_id )
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				return it.bundleURL;
			}
		}
		return null;
	}
	
	public static UnityEngine.Object GetItemObjectForVariant( int variant_id )
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				return it.itemObject;
			}
		}
		return null;
	}
	
	public static ItemData GetItemDataForItem( int item_id )
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.itemID == item_id)
			{
				return it;
			}
		}
		return null;
	}
	
	public static ItemData GetItemDataForVariant( int variant_id )
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				return it;
			}
		}
		return null;
	}
	
	public static string GetVariantImageURL( int variant_id )
	{
		ItemData foundItemData = GetItemDataForVariant(variant_id);
		if (foundItemData != null)
		{
			return foundItemData.variantImageURL;
		}
		return null;
	}
	
	public static void AddItemObjectData( int variant_id, 
								   UnityEngine.Object item_object, 
										  AssetBundle asset_bundle )
	{
		foreach ( ItemData it in itemData )
		{
			if (it != null && it.variantID == variant_id)
			{
				// item_object must be a GameObject; otherwise go is null and GetComponent throws.
				// The build string is only logged.
				GameObject go = item_object as GameObject;
				PelranoItemData itemDataGO = go.GetComponent<PelranoItemData>();
				
				if (itemDataGO != null && itemDataGO.buildInfoString != null && itemDataGO.buildInfoString.Length > 0)
				{
					Log.Main.Info("ItemBuildString:: " + go.name + " :: " + itemDataGO.buildInfoString);
				}
				else
				{
					Log.Main.Info("ItemBuildString:: " + go.name + " :: NO VERSION DEFINED");
				}
				// The object and bundle are stored on each entry with this variant id, and each
				// store notifies the collection sets, which may fire AllItemObjectsLocal
				// callbacks.
				it.itemObject = item_object;
				it.assetBundle = asset_bundle;
				CollectionSetSingleObjectReceived(it.itemID, variant_id);
			}
		}
	}
	
	/// <summary>
	/// Returns the loaded object at once when there is one. Otherwise it returns null and, if the
	/// variant's data is local, starts the asset bundle load.
	/// </summary>
	public static UnityEngine.Object GetOrLoadItemObject( int variant_id )
	{
		// look for the object first
		UnityEngine.Object test_item_object = GetItemObjectForVariant( variant_id );
		// When the data is not local yet, IsItemLocalForVariant requests it with
		// FullyLoadItemObject as the callback. That callback calls back here once the data
		// arrives, so the bundle load starts only after the URL is known.
		if (test_item_object == null)
		{
			// if check to see if you have the item data
			if (IsItemLocalForVariant( variant_id, true, true ))
			{
				ItemData itForVariant = GetItemDataForVariant( variant_id );
				// Nothing here clears objectRequested, so at most one bundle load is started per
				// entry.
				if (itForVariant.objectRequested)
				{
					// quick patch check to make sure we arent already inside of a get or load cycle.
					// RETURN NULL.
					return null;
				}
				
				// tell the item data it has been requested
				itForVariant.objectRequested = true;
				// else go get the url and request it
				
				string item_url = GetItemURL( variant_id );
				NetworkManager.Singleton.LoadCritterAssetBundle( item_url, variant_id );
			}
		}
		
		// null or else!
		return test_item_object;
	}
	
	public static void SingleVariantPurchased( int variant_id )
	{
		// Setting the will-be-active flag makes IsOwnershipMomentActive true straight away, before
		// the owned record arrives. The owned-item updates clear it when they start the moment.
		// The call below requests both the variant's data and its object.
		DebugDisplay.AddDebugText("DBMANAGER - SINGLE VARIANT PURCHASED");
		
		// make sure to mark that we are going to initiate the ownership cycle here
		ownershipMomentWillBeActive = true;
		IsItemLocalForVariant( variant_id, true, false );
	}
	
	public static void RequestAllSeabedItemData()
	{
		// collect all the unique ids
		List<int> uniqueSeabedIDs = new List<int>();
		
		// Scans the scene for item-data components, keeps each positive variant id once, and
		// requests them in a single batch. UpdateItemDataWithVariants creates or fills the entries
		// when they arrive.
		PelranoItemData[] itLevel = UnityEngine.Object.FindObjectsOfType(typeof(PelranoItemData)) as PelranoItemData[];
		foreach(PelranoItemData it in itLevel)
		{
			if ((it != null) && (it.variantID > 0))
			{
				if (!uniqueSeabedIDs.Contains(it.variantID))
				{
					uniqueSeabedIDs.Add(it.variantID);
				}
			}
		}
		
		// search for and empty out the loaded data
		if (uniqueSeabedIDs.Count > 0)
		{
			NetworkManager.Singleton.GetMultipleVariants( uniqueSeabedIDs, UpdateItemDataWithVariants );
		}
	}
	
	// function to clear the variant weight satisfied values for a single sphere (when spawning them for the first time or respawning them)
	public static void ClearVariantWeightsSatisfiedForSphere(int sphere_id)
	{
		// Resets the spawn bookkeeping for every entry in the sphere, critter or not.
		foreach (ItemData itData in itemData)
		{
			if (itData.sphereID == sphere_id)
			{
				itData.weightWasSatisfied = false;
				itData.curWeightCnt = 0;
			}
		}
	}
	
	// function to update the variant weights satisfied for a single sphere
	public static void UpdateVariantWeightsSatisfiedForSphere(int sphere_id)
	{
		// Clears the sphere's weight flags once every counting critter in it has
		// weightWasSatisfied, so the weighted cycle starts over. With critters A and B in the
		// sphere, A satisfied and B not, nothing changes; once both are satisfied, both are
		// cleared.
		bool allVariantsWereSatisfied = true;
		
		SphereData sphereData = SphereDataManager.GetData(sphere_id);
		
		foreach (ItemData itData in itemData)
		{
			bool checkIfThisVariantHasBeenSatisfied = true;
			
			// variants that must be purchased only count when owned in a true blu sphere
			if (itData.mustPurchaseToSpawn)
			{
				checkIfThisVariantHasBeenSatisfied = false;
				// Must-purchase variants, from any sphere, reach this check, so data for sphere_id
				// must exist whenever one is loaded. They count only in an isTrueBlu sphere and
				// only when owned; otherwise they never hold the reset back.
				if (sphereData.isTrueBlu)
				{
					int ownedId = DatabaseManager.GetOwnedIDForVariantID (itData.variantID);
					if (ownedId > 0) {
						checkIfThisVariantHasBeenSatisfied = true;
					}
				}
			}
			if (checkIfThisVariantHasBeenSatisfied)
			{
				if (itData.type == ItemType.CRITTER && itData.sphereID == sphere_id && !itData.weightWasSatisfied)
				{
					allVariantsWereSatisfied = false;
				}
			}
		}
		
		// if the variant weights were all satisfied, just do a for jibb and immediately clear their values, back to normal
		if (allVariantsWereSatisfied)
		{
			ClearVariantWeightsSatisfiedForSphere(sphere_id);
		}
	}
	
	/// <summary>
	/// Dispatches on the schooling type. Item and variant keys only resolve once their target is in
	/// itemData, and an unknown type logs an error and returns -1.
	/// </summary>
	public static int GetSchoolingID(string url_key, SchoolingType type)
	{
		switch (type)
		{
			case SchoolingType.PARENT:
				return ParentDataManager.GetParentIDForName(url_key);
			case SchoolingType.ITEM:
				return DatabaseManager.GetItemIDFromUrlKey(url_key);
			case SchoolingType.VARIANT:
				return DatabaseManager.GetVariantIDFromUrlKey(url_key);
			default:
				log.Error("SERVER DB: Variant Schooling Type Invalid.");
				break;
		}
		
		return -1;
	}
	
	public static void OwnedItemClicksResponse( int owned_id, int variant_id, JSONObject json_response )
	{
		// owned_id must name an existing owned record, because it is dereferenced below. The
		// response is ignored when the tag field is missing or prints as [null].
		OwnedItemData foundOwnedItem = GetOwnedItemData(owned_id);
		
		JSONObject badge_array = json_response.GetField("ownedVariantTags");
		if ( badge_array == null )
		{
			return;
		}
		
		if (badge_array.print(false) == null) 
		{
			return;
		}

		if (badge_array.print(false) == "[null]" )
		{
			return;
		}
		
		// keep track of how many entries there are in the badge data
		int numBadgesInArray = 0;
		
		// fill in the badge data
		if (foundOwnedItem.clickHistoryDataArray == null)
		{
			foundOwnedItem.clickHistoryDataArray = new List<ClickHistoryData>();
		}
		
		// History is only built while the list is empty, so a record gets its click history once.
		// A null tag aborts the loop and keeps the entries already added.
		if (foundOwnedItem.clickHistoryDataArray.Count == 0)
		{
			foreach (JSONObject badge in badge_array.list) 
			{
				// just to make sure we exit in the case we didn't find anything. 
				if (badge == null)
				{
					DebugDisplay.AddDebugText ("CLICKS JSON RESPONSE FAIL OBJECT WOAH NOW NELLS = NULL - BAIL!");
					return;
				}
				
				// increment the numBadgesInArray since we know how many there are now
				numBadgesInArray++;
				
				ClickHistoryData clickData = new ClickHistoryData();
				clickData.sessionId = JSONObject.LookupInt(badge, "sessionid" );
				clickData.geolocation = JSONObject.Lookup(badge, "geolocation" );
				// An empty geolocation gets a fixed fallback text, so the event string below
				// always names a place.
				if (clickData.geolocation == string.Empty) {
					clickData.geolocation = "Covina, CA, United States";
				}
				clickData.countryCode = JSONObject.Lookup(badge, "countrycode" );
				clickData.username = "elneDex";
				// The created text must be at least 10 characters long. For the form YYYY-MM-DD
				// hh:mm:ss, the first cut gives YYYY-MM-DD and the second gives MM-DD.
				clickData.dateTime = JSONObject.Lookup(badge, "created" ).Substring(0,10);
				clickData.dateTime = clickData.dateTime.Substring(5,5);
				
				foundOwnedItem.clickHistoryDataArray.Add(clickData);
			}
			
			// if our counter is greater than zero, we know there is some info to be had!
			if (numBadgesInArray > 0)
			{
				// create an event stream object for our globetrotting!
				// get the critter name
				string critterName = DatabaseManager.GetOwnedItemName(owned_id);
				// get the variant name
				ItemData itemDataVarr = DatabaseManager.GetItemDataForVariant(variant_id);
				string critterVar = itemDataVarr.itemName;
				// the last badge entry is the most recent to check most recent 'entry'
				ClickHistoryData clickDataLatest = foundOwnedItem.clickHistoryDataArray[numBadgesInArray-1];
				string newLocedString = (critterName + " a " + critterVar + " from " + clickDataLatest.geolocation + " entered this sphere!");
				// create an event stream object for this thing
				EventStreamManager.CreateEventStreamObjectRoaming(newLocedString, owned_id, variant_id);
				
				// approximate fix for user clicking the same critter over and over to build up 'badge' count
				NetworkManager.Singleton.LoadClickHistoryFlags(owned_id);
			}
		}
	}
	
	public static void VariantEnteredScene(int variant_id) {
		// A wild variant is only remembered while the event stream runs with its new-variant event
		// open; CheckNewVariantClickedStatus reads it later.
		if (EventStreamManager.isEventStreamStarted && EventStreamManager.isNewVariantEventOpen) {
			variantIDEnteredScene = variant_id;
		}
	}
	
	public static void CheckNewVariantClickedStatus(string the_cookie) {
		
		// Only a null cookie with a remembered variant creates the new-variant event, and that
		// null cookie is passed along.
		if (the_cookie == null) {
			if (variantIDEnteredScene != -1) {
				DebugDisplay.AddDebugText ("NEW VARIANT ENTERED SPHERE CLICKED STATUS NOT RECEIVED");
				EventStreamManager.CreateEventStreamObjectNewVariant("A fish you have not clicked-on has entered the Sphere! Click here to find it!", the_cookie, variantIDEnteredScene);
			}
		}
	}
	
	public static void ItemEnteredScene( CritterInfo critter )
	{
		// An owned id of -1 marks a wild critter. An owned critter with no record here is sent out
		// of the scene at once, unless it is a visiting wanderer. A known record is marked in
		// scene, and for the local user it is reported through ClientCritterArrived.
		int var_id = critter.dbVariantID;
		int own_id = critter.dbOwnedID;
		
		if (own_id != -1) {
			OwnedItemData own = GetOwnedItemData(own_id);
			if (own == null) {
				// added to prevent leak
				if (critter.waldoData == null || !critter.waldoData.isWanderer) {
					SimInstance.Instance.LeaveScene(critter, false, -1, false);
				}
			} else {
				own.inScene = true;
				if (own.userID == UserManager.MyUser.userID && SimInstance.Instance.realTimeRunningSimInSphere > 10.0f && !CameraManager.IsInTravelCamera() && ClientCritterArrived != null) {
					ClientCritterArrived(own.variantID, own.ownedID);
				}
			}
		} else {
			VariantEnteredScene(var_id);
		}
		
		// The event fires only when the population count reports zero for the variant at the time
		// of this call.
		if (SimInstance.Instance.GetNumCrittersOfVariantInPopulation(var_id) == 0) {
			if (VariantIsNowInScene != null) {
				VariantIsNowInScene(var_id);
			}
		}
		
		CollectedItemData has = GetCollectedItemForVariant(var_id);
		if (has != null) {
			has.inScene = true;
		}
	}
	
	public static void ItemExitedScene( int owned_id, int variant_id )
	{
		// Only the local user's own critters are updated. Leaving marks them shared, stamps server
		// time as the last roam, and stamps the realtime clock as their last time in the sphere.
		if ((owned_id != -1))
		{
			OwnedItemData own = GetOwnedItemData(owned_id);
			if ((own != null) && (own.userID == UserManager.MyUser.userID))
			{
				own.inScene = false;
				own.shared = true;
				own.lastRoamedDateTime = StartupObject.ServerTime;
				own.lastInSphereTime = Time.realtimeSinceStartup;
			
				
				// notify listeners that the client critter left
				if ( SimInstance.Instance.realTimeRunningSimInSphere > 10.0f && !CameraManager.IsInTravelCamera() && ClientCritterLeft != null) {
					ClientCritterLeft(own.variantID, own.ownedID);
				}
			}
		}
		
		if (SimInstance.Instance.GetNumCrittersOfVariantInPopulation(variant_id) == 0) {
			if (VariantIsNowNotInScene != null) {
				VariantIsNowNotInScene(variant_id);
			}
		}
		
		// The collected entry is marked out of scene only when no critter of that variant remains
		// in the sim.
		CritterInfo critter = SimInstance.Instance.GetCritterWithVariantId(variant_id);
		if (critter == null) {
			CollectedItemData has = GetCollectedItemForVariant(variant_id);
			if (has != null) {
				has.lastInSphereTime = Time.realtimeSinceStartup;
				has.inScene = false;
			}
		}
	}
	
	public static int GetTotalCollectedItems()
	{
		return collectedItems.Count;
	}
	
	public static CollectedItemData GetCollectedItemForVariant(int variant_id)
	{
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && (it.variantID == variant_id))
			{
				return it;
			}
		}
		return null;
	}
	
	public static int GetTotalCollectedItemsForCurrentSphere(bool include_limited_edition)
	{
		// Counts collected variants whose item data places them in the current sphere. Limited
		// editions are skipped unless include_limited_edition is set.
		int numCollected = 0;
		
		int currentSphereId = SphereManager.GetCurrentSphere();
		foreach ( CollectedItemData it in collectedItems )
		{
			// skip empty entries and LE ones if we are not supposed to include them
			if (it == null || (!include_limited_edition && DatabaseManager.IsVariantLimitedEdition(it.variantID)))
			{
				continue;
			}
			else
			{
				// count the ones that are for the current sphere
				if ((it != null) && (currentSphereId == GetSphereIDForVariantID(it.variantID)))
				{
					numCollected++;
				}
			}
		}
		return numCollected;
	}
	
	public static int GetTotalCollectedUnownedItemsForCurrentSphere(bool include_limited_edition)
	{
		int numCollected = 0;
		
		int currentSphereId = SphereManager.GetCurrentSphere();
		foreach ( CollectedItemData it in collectedItems )
		{
			// skip empty entries and LE ones if we are not supposed to include them
			if (it == null || (!include_limited_edition && DatabaseManager.IsVariantLimitedEdition(it.variantID)))
			{
				continue;
			}
			else
			{
				// Variants owned by the local user are left out, so this counts collected but
				// unowned ones.
				if (DatabaseManager.IsVariantOwned(it.variantID, true))
				{
					continue;
				}
				
				// count the ones that are for the current sphere
				if ((it != null) && (currentSphereId == GetSphereIDForVariantID(it.variantID)))
				{
					numCollected++;
				}
			}
		}
		return numCollected;
	}
	
	public static int GetVariantIDForCollectedItem( int item_id )
	{
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && (it.itemID == item_id))
			{
				return it.variantID;
			}
		}
		return -1;
	}
	
	public static int GetVariantIDForCollectedItemAndObjectIsLocal( int item_id )
	{
		// The false flag means this check never starts a load.
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && 
				(it.itemID == item_id) &&
				(DatabaseManager.IsItemObjectLocalForVariant(it.variantID, false)))
			{
				return it.variantID;
			}
		}
		return -1;
	}

	public static bool IsItemCollected( int item_id )
	{
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && (it.itemID == item_id))
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool IsVariantCollected( int variant_id )
	{
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && (it.variantID == variant_id))
			{
				return true;
			}
		}
		return false;
	}
	
	public static void CollectedVariantIsShared( int variant_id )
	{
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && (it.variantID == variant_id))
			{
                it.shared = true;
				return;
			}
		}
	}

	public static void CollectedVariantIsNoLongerShared( int variant_id )
	{
		foreach ( CollectedItemData it in collectedItems )
		{
			if ((it != null) && (it.variantID == variant_id))
			{
				DynamicCritterManager.CollectedItemsChanged();
                it.shared = false;
				return;
			}
		}
	}
	
	public static void UpdateCollectedItems( JSONObject collected_items_json )
	{
		// Each new variant is added as not shared, in scene if a live critter of it exists, and
		// the collection sets are updated. Zero ids are skipped, and IsItemLocalForVariant
		// requests catalogue data. CollectedItemsChanged is raised once, and only when something
		// was added. collectedItemsInited is set even when nothing was added, but a missing
		// variants field returns before it.
		bool collectionUpdated = false;
		
		JSONObject var_array = collected_items_json.GetField("variants");
		if ( var_array == null )
		{
			return;
		}
		foreach ( JSONObject variant_obj in var_array.list )
		{
			if (variant_obj == null)
			{
				continue;
			}
			
			int item_id = JSONObject.LookupInt( variant_obj, "itemid" );
			int variant_id = JSONObject.LookupInt( variant_obj, "id" );
			if (item_id == 0 || variant_id == 0)
				continue;
			IsItemLocalForVariant( variant_id, false, false );
			
			// did the update the collection? to save processing don't erally update collection stuff if no new updates
			if (!IsVariantCollected( variant_id ))
			{
				collectionUpdated = true;
				
				CollectedItemData has = new CollectedItemData();
				has.itemID = item_id;
				has.variantID = variant_id;
				has.shared = false;
				CritterInfo critter = SimInstance.Instance.GetCritterWithVariantId(variant_id);
				has.inScene = (critter != null) ? true : false;
				has.lastInSphereTime = 0.0f;
				collectedItems.Add(has);
				
				UpdateCollectionSetsWithCollectedItem( item_id, variant_id );
			}
		}
		
		// if something in the collection updated, invalidate things now.
		if(collectionUpdated == true)
		{
			DynamicCritterManager.CollectedItemsChanged();
		}
		
		collectedItemsInited = true;
	}
	
	
	//Copied from data manager with items added from other fuctions
	public static void AddVariantToCollectedList ( int variant_id )
	{
		// Unlike UpdateCollectedItems, this raises no CollectedItemsChanged. The item id comes
		// from itemData, so it is -1 when the variant's data is missing or in preview mode.
		if (!IsVariantCollected( variant_id ))
		{
			CollectedItemData has = new CollectedItemData();
			has.itemID = DatabaseManager.GetItemID(variant_id);
			has.variantID = variant_id;
			has.shared = false;
			CritterInfo critter = SimInstance.Instance.GetCritterWithVariantId(variant_id);
			has.inScene = (critter != null) ? true : false;
			has.lastInSphereTime = 0.0f;
			collectedItems.Add(has);
			UpdateCollectionSetsWithCollectedItem( has.itemID, has.variantID );
		}
	
	}
	
	/// <summary>
	/// Ends the current moment and starts the next queued one. The first record waiting for a name
	/// becomes newly acquired, opens the naming panel and keeps the moment active. Repeated calls
	/// walk through the waiting records one per call, and with none left both flags stay false.
	/// </summary>
	public static void OwnershipMomentComplete()
	{
		// right away, mark it not active
		ownershipMomentActive = false;
		ownershipMomentWillBeActive = false;
		
		foreach (OwnedItemData ownData in ownedItems)
		{
			// play the first one you find with the waiting to name flag on.  This will result in the name dialog showing.
			if (ownData.waitingToName)
			{
				ownershipMomentActive = true;
				ownData.waitingToName = false;
				ownData.newlyAquired = true;
				GUIGraffitiManager.TriggerNameVariantPanel( ownData.ownedID, ownData.variantID );
				break;
			}
		}
	}
	
	/// <summary>
	/// The raw form ignores the pending-purchase flag; IsOwnershipMomentActive also counts a moment
	/// that is about to start.
	/// </summary>
	public static bool IsOwnershipMomentActiveRaw()
	{
		return ownershipMomentActive;
	}
	
	public static bool IsOwnershipMomentActive()
	{
		return (ownershipMomentActive || ownershipMomentWillBeActive);
	}
	
	public static int GetTotalOwnedItems()
	{
		return ownedItems.Count;
	}
	
	public static int GetTotalOwnedItemsForCurrentSphere()
	{
		int numOwned = 0;
		
		int currentSphereId = SphereManager.GetCurrentSphere();
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (currentSphereId == GetSphereIDForVariantID(it.variantID)))
			{
				numOwned++;
			}
		}
		return numOwned;
	}
	
	/// <summary>
	/// Counts records of the variant from every user, not only the local one.
	/// </summary>
	public static int GetOwnedAmount( int variant_id )
	{
		int numOwned = 0;
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.variantID == variant_id))
			{
				numOwned++;
			}
		}
		return numOwned;
	}
	
	public static string GetOwnedItemName( int owned_id )
	{
		if (owned_id <= 0) return null;
		
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.ownedID == owned_id))
			{
				return it.name;
			}
		}
		return null;
	}
	
	public static OwnedItemData GetOwnedItemData( int owned_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.ownedID == owned_id))
			{
				return it;
			}
		}
		return null;
	}
	
	public static int GetUserId( int owned_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.ownedID == owned_id))
			{
				return it.userID;
			}
		}
		return -1;
	}
	
	public static bool IsItemOwned( int item_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.itemID == item_id))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// With local_user true only the local user's records count; with false any user's record for
	/// the variant does.
	/// </summary>
	public static bool IsVariantOwned( int variant_id, bool local_user )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && 
				((!local_user) ||
				 (it.userID == UserManager.MyUser.userID)))
			{
				if (it.variantID == variant_id)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public static bool IsOwnedVariantInScene( int variant_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.variantID == variant_id) && it.inScene)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Sharing is recomputed in three steps. This clears every staged flag, OwnedItemIsShared
	/// stages and applies one, and ApplyOwnedItemsNewSharedValues copies the staged values while
	/// keeping newly acquired or unnamed critters unshared.
	/// </summary>
	public static void ClearOwnedItemsNewSharedValues()
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if (it != null)
			{
				it.newSharedValue = false;
			}
		}
	}
	
	public static void ApplyOwnedItemsNewSharedValues()
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if (it != null)
			{
				if (it.newlyAquired || it.waitingToName)
				{
					it.shared = false;
				}
				else
				{
					it.shared = it.newSharedValue;
				}
			}
		}
	}
	
	public static void OwnedItemIsShared( int owned_id )
	{
		if (owned_id <= 0) return;
		
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.ownedID == owned_id))
			{
				// Newly acquired or unnamed critters are never marked shared here.
				if (!(it.newlyAquired || it.waitingToName))
				{
					it.shared = true;
					it.newSharedValue = true;
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Chooses uniformly among the local user's unshared critters whose home sphere differs from
	/// the current one. It uses the same count-then-walk passes as GetRandomNonNativeVariant and
	/// returns null when none qualify.
	/// </summary>
	public static OwnedItemData GetRandomOwnedCritterToShare()
	{
		int sphereId = SphereManager.GetCurrentSphere();
		
		// count up a list of the possible
		int possibleCnt = 0;
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it == null) || (it.shared) || (it.userID != UserManager.MyUser.userID) || (GetSphereIDForVariantID(it.variantID) == sphereId))
			{
				continue;
			}
			possibleCnt++;
		}
		
		// jump once you have found at least one
		if (possibleCnt > 0)
		{
			// pick the index
			int curIndex = 0;
			int pickIndex = UnityEngine.Random.Range(0,possibleCnt);
			
			foreach ( OwnedItemData it in ownedItems )
			{
				if ((it == null) || (it.shared) || (it.userID != UserManager.MyUser.userID) || (GetSphereIDForVariantID(it.variantID) == sphereId))
				{
					continue;
				}
				
				// return the one you pick
				if (curIndex == pickIndex)
				{
					return it;
				}
				curIndex++;
			}
		}
		
		// null or else ...
		return null;
	}
	
	public static void NameOwnedItem( int owned_id, string name )
	{
		// Updates the name on every matching record and on its live critter's label, and raises
		// OwnedItemsChanged once per match.
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.ownedID == owned_id))
			{
				it.name = name;
				CritterInfo matchingCritter = SimInstance.Instance.GetOwnedCritterWithOwnedID(it.ownedID);
				if(matchingCritter != null)
				{
					matchingCritter.hasName = !(it.name == null);
					matchingCritter.fishNameObject.UpdateCritterNameText(it.name);
					PelranoLog.Ben ("DatabaseManager - NameOwnedItem - FISH NAME UPDATED TO = " + name);
				}
				DynamicCritterManager.OwnedItemsChanged(1);
			}
		}
	}
	
	public static int GetOwnedIDForVariantIDNotInScene( int variant_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (!it.inScene) && (it.variantID == variant_id))
			{
				return it.ownedID;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The owner is not checked, so any user's first record for the variant counts. That is how the
	/// random-variant and weight checks treat must-purchase variants as owned.
	/// </summary>
	public static int GetOwnedIDForVariantID( int variant_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.variantID == variant_id))
			{
				return it.ownedID;
			}
		}
		return -1;
	}
	
	public static int GetVariantIDForOwnedID( int owned_id )
	{
		foreach ( OwnedItemData it in ownedItems )
		{
			if ((it != null) && (it.ownedID == owned_id))
			{
				return it.variantID;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Preview mode reports nothing as newly acquired.
	/// </summary>
	public static bool IsOwnedItemNewlyAquired( int owned_id ) 
	{
		if (AppBase.Instance.RunningAsPreview()) return false;
		
		foreach (OwnedItemData owned in ownedItems)
		{
			if (owned == null)
			{
				continue;
			}
			else if (owned.ownedID == owned_id)
			{
				return owned.newlyAquired;
			}
		}
		return false;
	}
	
	public static bool IsOwnedItemNewlyAquired() 
	{
		if (AppBase.Instance.RunningAsPreview()) return false;
		
		foreach (OwnedItemData owned in ownedItems)
		{
			if (owned == null)
			{
				continue;
			}
			else if (owned.newlyAquired)
			{
				return true;
			}
		}
		return false;
	}
	
	public static void ClearAllNewlyAquired()
	{
		foreach (OwnedItemData obd in ownedItems)
		{
			if (obd == null)
			{
				continue;
			}
			obd.newlyAquired = false;
		}
		
		SphereManager.spawnOwnedIDs.Clear();
		SphereManager.spawnOwnedIDs.TrimExcess();
	}
	
	public static bool UpdateSingularOwnedItem(System.Collections.Hashtable item)
	{
		if (item == null)
		{
			return false;
		}
		
		// Returns true only when the new record is newly acquired. The id values are cast straight
		// to int, so they must be present and boxed as int, and a zero owned or variant id skips
		// the record. lastRoamedDateTime is left at its default here.
		bool added_new_owned_item = false;
		int owned_id = (int)item["userownedvariantid"];
		int variant_id = (int)item["itemvariantid"];
		if ((owned_id == 0) || (variant_id == 0))
			return false;
		
		IsItemLocalForVariant( variant_id, false, false );
		OwnedItemData owned_item_data = GetOwnedItemData( owned_id );
        if (owned_item_data == null)
		{
			OwnedItemData owm = new OwnedItemData();
			owm.ownedID = owned_id;
			owm.userID = (int)item["userid"];
			owm.itemID = GetItemID( variant_id );
			owm.variantID = variant_id;
			owm.shared = false;
			owm.inScene = false;
			owm.addedPurchaseAmountIntoSphereTotal = false;
			IsItemLocalForVariant( variant_id, false, false ); 
			owm.itemData = GetItemDataForVariant(variant_id);
			
			owm.birthPlace = (string)item["birthplace"];
			string lastRoamedString = (string)item["ownedMomentAt"];
            // With no owned-moment time (missing, empty or all zeros), the critter has not had its
            // moment yet. It becomes newly acquired when no moment is active, or waits for a name
            // when one is, so OwnershipMomentComplete can show it later.
            if ((lastRoamedString == null) || (lastRoamedString.Length <= 0) || (lastRoamedString.Equals("0000-00-00 00:00:00"))) {
                owm.newlyAquired = !ownershipMomentActive;
                owm.waitingToName = ownershipMomentActive;
            } else {
                owm.newlyAquired = false;
                owm.waitingToName = false;
            }
            
			owm.lastInSphereTime = 0.0f;
			
			owm.name = (string)item["name"];
            if (owm.newlyAquired) {
				added_new_owned_item = true;
                // The name falls back from the server name to the variant name, then to at most
                // five nickname characters plus a suffix; a nickname abcdefgh gives abcde's Fish.
                if ((owm.name == null) || (owm.name.Length <= 0)) {
                    owm.name = GetVariantName( variant_id );
                    if ((owm.name == null) || (owm.name.Length <= 0)) {
                        if (UserManager.MyUser.nickname.Length > 5) {
                            owm.name = UserManager.MyUser.nickname.Substring(0,5) + "'s Fish";
                        } else {
                            owm.name = UserManager.MyUser.nickname + "'s Fish";
                        }
                    }
                }
				
				// set the ownership moment
				if (!ownershipMomentActive)
				{
					// The first newly acquired critter starts the moment and clears the
					// pending-purchase flag. Later records in the same update then take the
					// waiting-to-name branch above.
					ownershipMomentActive = true;
					ownershipMomentWillBeActive = false;
				}
            }

            // Remove takes out only one occurrence of the variant from the player-choice list.
            bool foundPlayerChoice = false;
            foreach (int pc in playerChoiceVariants) {
                if (pc == variant_id) {
                    foundPlayerChoice = true;
                }
            }

            if (foundPlayerChoice) {
                playerChoiceVariants.Remove(variant_id);
            }
			
			ownedItems.Add(owm);
		}
		else if (owned_item_data.name == null || owned_item_data.name.Length <= 0)
		{
			// An existing record is only changed when its name is still empty.
			owned_item_data.name = (string)item["name"];
		}
		
		return added_new_owned_item;
	}
	
	public static bool UpdateSingularOwnedItem_OLD(JSONObject jitem)
	{
		if (jitem == null)
		{
			return false;
		}
		
		// JSON form of the same update, with two differences. Every new record returns true, newly
		// acquired or not. lastRoamedDateTime is also set: parsed from lastRoamedAt, or placed at
		// random within the day before server time when that field is missing, empty or all zeros.
		bool added_new_owned_item = false;
		int owned_id = JSONObject.LookupInt(jitem, "id");
		int variant_id = JSONObject.LookupInt(jitem, "itemvariantid");
		if ((owned_id == 0) || (variant_id == 0))
			return false;
		
		IsItemLocalForVariant( variant_id, false, false );
		OwnedItemData owned_item_data = GetOwnedItemData( owned_id );
        if (owned_item_data == null)
		{
			added_new_owned_item = true;
			
			OwnedItemData owm = new OwnedItemData();
			owm.ownedID = owned_id;
			owm.userID = JSONObject.LookupInt( jitem, "userid" );
			owm.itemID = GetItemID( variant_id );
			owm.variantID = variant_id;
			owm.shared = false;
			owm.inScene = false;
			owm.addedPurchaseAmountIntoSphereTotal = false;
			
			owm.birthPlace = JSONObject.Lookup( jitem, "birthplace" ); 
			
			IsItemLocalForVariant( variant_id, false, false ); 
			owm.itemData = GetItemDataForVariant(variant_id);
			
			string lastRoamedString = JSONObject.Lookup( jitem, "lastRoamedAt" );
			if (lastRoamedString == null || lastRoamedString.Length <= 0 || lastRoamedString.Equals("0000-00-00 00:00:00"))
			{
				// The int Random.Range excludes its upper bound, so the offset runs from -86400 up
				// to -1 seconds.
				owm.lastRoamedDateTime = StartupObject.ServerTime.AddSeconds(
					UnityEngine.Random.Range( -(int)TimeSpan.FromDays(1).TotalSeconds, 0 ) );
			}
			else
			{
				System.Globalization.CultureInfo culture_info = System.Globalization.CultureInfo.InvariantCulture;
				// Parsing uses the invariant culture and adjusts to UTC, so the machine's culture
				// and time zone do not change the result.
				owm.lastRoamedDateTime = System.DateTime.Parse(lastRoamedString, culture_info, System.Globalization.DateTimeStyles.AdjustToUniversal);
			}
			
			string ownedMomentString = JSONObject.Lookup( jitem, "ownedMomentAt" );
			if (ownedMomentString == null || ownedMomentString.Length <= 0 || ownedMomentString.Equals("0000-00-00 00:00:00"))
			{
				// for the chain of events we will be showing, we only want to set the newlyAquired flag and waitingForName if 
				// we dont' have an ownership moment going on
				owm.newlyAquired =  !ownershipMomentActive;
				owm.waitingToName = ownershipMomentActive;
			}
			else
			{
				owm.newlyAquired = false;
				owm.waitingToName = false;
			}
			owm.lastInSphereTime = 0.0f;
			
			owm.name = JSONObject.Lookup(jitem, "name");
			if (owm.newlyAquired)
			{
				added_new_owned_item = true;
				if (owm.name == null || owm.name.Length <= 0)
				{
					owm.name = GetVariantName( variant_id );
					if (owm.name == null || owm.name.Length <= 0)
					{
						if (UserManager.MyUser.nickname.Length > 5)
						{
							owm.name = UserManager.MyUser.nickname.Substring(0,5) + "'s Fish";
						}
						else
						{
							owm.name = UserManager.MyUser.nickname + "'s Fish";
						}
					}
				}
				
				// set the ownership moment
				if (!ownershipMomentActive)
				{
					ownershipMomentActive = true;
					ownershipMomentWillBeActive = false;
				}
			}
			
			// If the variant_id is a playerChoice, remove it because it's not anymore because it's been chosen!
			bool foundPlayerChoice = false;
			foreach (int pc in playerChoiceVariants) {
				if (pc == variant_id) {
					foundPlayerChoice = true;
				}
			}
			if (foundPlayerChoice) {
				playerChoiceVariants.Remove(variant_id);
			}

			ownedItems.Add(owm);
		}
		else if (owned_item_data.name == null || owned_item_data.name.Length <= 0)
		{
			owned_item_data.name = JSONObject.Lookup(jitem, "name");
		}
		
		return added_new_owned_item;
	}
	
	
	public static void UpdateOwnedItems_PHORK(JSONObject owned_items_json)
	{
		bool added_new_owned_item = false;
		
		JSONObject var_array = owned_items_json.GetField("userownedvariants");
		if ( var_array == null )
		{
			return;
		}
		
		foreach ( JSONObject variant_obj in var_array.list )
		{
			// The |= operator evaluates the call for every record, unlike ||, so no record is
			// skipped once one returns true. OwnedItemsChanged receives 1 however many records
			// were added.
			added_new_owned_item |= UpdateSingularOwnedItem_OLD( variant_obj );
		}

		if (added_new_owned_item)
		{
			DynamicCritterManager.OwnedItemsChanged(1);
		}
		ownedItemsInited = true;
		if (!ownedItemsFirstLoadComplete)
		{
			ownedItemsFirstLoadComplete = true;
		}
	}
	
	public static void UpdateOwnedItems(System.Collections.ArrayList newOwnedItems)
	{
		// Counts the records that UpdateSingularOwnedItem reports as newly acquired. On the first
		// load the init flags are set but no change event is raised.
		int numNewOwnedItems = 0;
		// UpdateSingularOwnedItem starts the moment for a new critter, so look at it beforehand.
		bool momentWasActive = ownershipMomentActive;
		
		foreach(System.Collections.Hashtable item in newOwnedItems)
		{
			numNewOwnedItems += UpdateSingularOwnedItem(item) ? 1 : 0;
		}
		
		// die if you added a new thing and we've initialized the system, otherwise
		// just die and init
		if (numNewOwnedItems > 0 && ownedItemsInited && !momentWasActive)
		{
			// Any newly acquired record has already started the moment inside
			// UpdateSingularOwnedItem, so these assignments restate it before listeners are told.
			ownershipMomentActive = true;
			ownershipMomentWillBeActive = false;
			DynamicCritterManager.OwnedItemsChanged(numNewOwnedItems);
		}
		
		ownedItemsInited = true;
		if (!ownedItemsFirstLoadComplete)
		{
			ownedItemsFirstLoadComplete = true;
		}
	}
	
	public static void UpdateOwnedItems_OLD( JSONObject owned_items_json )
	{
		// Takes a bare array of owned records. Only the local user's records count as additions,
		// and they become newly acquired only after the first load has completed and no moment is
		// running. Every new record gets a name, falling back to the nickname form.
		int addedOwnedItems = 0;
		
		foreach ( JSONObject variant_obj in owned_items_json.list )
		{
			if (variant_obj == null)
			{
				continue;
			}
			
			int user_id = JSONObject.LookupInt( variant_obj, "userid" );
			int owned_id = JSONObject.LookupInt( variant_obj, "userownedvariantid" );
			int variant_id = JSONObject.LookupInt( variant_obj, "itemvariantid" );
			if (owned_id == 0 || variant_id == 0)
				continue;
			IsItemLocalForVariant( variant_id, false, false );
			
			OwnedItemData owned_item_data = GetOwnedItemData( owned_id );
			if (owned_item_data == null)
			{
				OwnedItemData owm = new OwnedItemData();
				owm.ownedID = owned_id;
				owm.userID = user_id;
				owm.itemID = GetItemID( variant_id );
				owm.variantID = variant_id;
				owm.shared = false;
				owm.inScene = false;
				owm.addedPurchaseAmountIntoSphereTotal = false;
				
				owm.birthPlace = JSONObject.Lookup( variant_obj, "birthplace" );  
				IsItemLocalForVariant( variant_id, false, false );
				owm.itemData = GetItemDataForVariant(variant_id);
				
				// only set this stuff if the user id matches
				if (owm.userID == UserManager.MyUser.userID)
				{
					addedOwnedItems++;
					// for the chain of events we will be showing, we only want to set the newlyAquired flag and waitingForName if 
					// we dont' have an ownership moment going on
					owm.newlyAquired = (ownedItemsFirstLoadComplete && !ownershipMomentActive);
					owm.waitingToName = ownershipMomentActive;
				}
				else
				{
					// if the userids don't match, everything should be defaults
					owm.newlyAquired = false;
					owm.waitingToName = false;
				}
				owm.lastInSphereTime = 0.0f;
				
				owm.name = JSONObject.Lookup(variant_obj, "name");
				if (owm.name == null || owm.name.Length <= 0)
				{
					if (UserManager.MyUser.nickname.Length > 5)
					{
						owm.name = UserManager.MyUser.nickname.Substring(0,5) + "'s Fish";
					}
					else
					{
						owm.name = UserManager.MyUser.nickname + "'s Fish";
					}
				}
				ownedItems.Add(owm);
			}
		}
		
		if (addedOwnedItems > 0)
		{
			// set the ownership moment
			if (!ownershipMomentActive)
			{
				ownershipMomentActive = true;
				ownershipMomentWillBeActive = false;
			}
			
			DynamicCritterManager.OwnedItemsChanged(addedOwnedItems);
		}
	}
	
	/// <summary>
	/// The id is recorded before the server is asked, so the owned-item update can drop it when the
	/// owned record comes back.
	/// </summary>
	public static void OwnVariantByPlayerChoice( int variant_id )
	{
		DatabaseManager.playerChoiceVariants.Add(variant_id );
		NetworkManager.Singleton.OwnThisCritter(variant_id);
	}
	
	public static PlaylistData GetPlaylistData( int playlist_id )
	{
		foreach ( PlaylistData pd in playlists )
		{
			if (pd.listID == playlist_id)
			{
				return pd;
			}
		}
		return null;
	}
	
	public static bool IsPlaylistDataLocal( int playlist_id )
	{
		foreach ( PlaylistData pd in playlists )
		{
			if ((pd.listID == playlist_id) && pd.allLocal)
			{
				return true;
			}
		}
		return false;
	}
	
	public static MasterPlaylistData GetMasterPlaylistData( int master_playlist_id )
	{
		foreach ( MasterPlaylistData mpd in masterPlaylists )
		{
			if (mpd.masterID == master_playlist_id)
			{
				return mpd;
			}
		}
		return null;
	}
	
	public static bool IsMasterPlaylistDataLocal( int master_playlist_id )
	{
		foreach ( MasterPlaylistData mpd in masterPlaylists )
		{
			if ((mpd.masterID == master_playlist_id) && mpd.allLocal)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The first argument is a position in playlists, not a list id. An out-of-range position or a
	/// missing variant gives 0.
	/// </summary>
	public static int GetItemAmountInPlaylistID( int playlist_index, int variant_id )
	{
		if (playlist_index >= 0 && playlist_index < playlists.Count)
		{
			PlaylistData pd = playlists[playlist_index];
			foreach (PlaylistItemData pid in pd.playlistItems)
			{
				if (pid != null && pid.variantID == variant_id)
				{
					return pid.amount;
				}
			}
		}
		return 0;
	}
    
    private static void FilloutPlaylist( PlaylistData playlist, JSONObject list_json )
    {
        // Appends to the playlist's existing items, so callers clear them first. Each variant's
        // catalogue data is requested as it is read.
        playlist.sphereID = JSONObject.LookupInt( list_json, "sphereid" );
        
        JSONObject item_array = list_json.GetField("items");
        if ( item_array != null )
        {
			foreach ( JSONObject item_obj in item_array.list )
			{
				if (item_obj == null)
				{
					continue;
				}

				int variant_id = JSONObject.LookupInt( item_obj, "variantid" );
				IsItemLocalForVariant( variant_id, false, false );
				
				PlaylistItemData pid = new PlaylistItemData();
				pid.itemID = JSONObject.LookupInt( item_obj, "itemid" );
				pid.variantID = variant_id;
				pid.amount = JSONObject.LookupInt( item_obj, "amount" );
				playlist.playlistItems.Add( pid );
			}
        }
    }
    
    public static void UpdatePlaylists( JSONObject playlists_json )
    {
        // Refills the first playlist with a matching id or creates one, and marks it local.
        JSONObject list_array = playlists_json.GetField("playlists");
		if ( list_array == null )
		{
			return;
		}

		foreach ( JSONObject list_obj in list_array.list )
		{
			if (list_obj == null)
			{
				continue;
			}
			
            int list_id = JSONObject.LookupInt( list_obj, "id" );
            bool foundPlaylist = false;
            foreach(PlaylistData pd in playlists)
            {
                if (!foundPlaylist && pd.listID == list_id)
                {
                    pd.playlistItems.Clear();
                    FilloutPlaylist( pd, list_obj );
					pd.allLocal = true;
					foundPlaylist = true;
                }
            }

            if (!foundPlaylist)
            {
                PlaylistData new_pd = new PlaylistData();
                new_pd.listID = list_id;
                new_pd.playlistItems = new List<PlaylistItemData>();
                FilloutPlaylist( new_pd, list_obj );
				new_pd.allLocal = true;
                playlists.Add( new_pd );
            }
        }
        
        // cycle through all master playlists, if all local is off check to see if it should be on
		foreach ( MasterPlaylistData mp in masterPlaylists )
		{
			// A master with playlists 4 and 9 stays not-local until this method has filled both.
			// Once it is all-local, it is never rechecked.
			if (mp == null)
			{
				continue;
			}
			else if (mp.allLocal)
			{
				continue;
			}
			
            // set it to true and then break out if you find one still not local, thereby
            // marking it false
            mp.allLocal = true;
            foreach (int mp_playlist_id in mp.playlistIDs)
            {
				if (!IsPlaylistDataLocal(mp_playlist_id))
				{
					mp.allLocal = false;
				}
            }
        }
    }

	/// <summary>
	/// Registers the master's playlist ids and turns those playlists into empty, not-local
	/// placeholders, so their contents must come from a later UpdatePlaylists. Without a playlists
	/// field nothing is registered.
	/// </summary>
	private static void UpdateMasterPlaylist( MasterPlaylistData master_playlist, JSONObject master_json )
	{
		JSONObject list_array = master_json.GetField("playlists");
		if ( list_array == null )
		{
			return;
		}

		master_playlist.allLocal = false;
		foreach ( JSONObject list_obj in list_array.list )
		{
			if (list_obj == null)
			{
				continue;
			}
			
			int list_id = JSONObject.LookupInt( list_obj, "id" );

			bool foundPlaylist = false;
			foreach(PlaylistData pd in playlists)
			{
				if (!foundPlaylist && pd.listID == list_id)
				{
					pd.playlistItems.Clear();
					pd.allLocal = false;
					foundPlaylist = true;
				}
			}
			
			master_playlist.playlistIDs.Add( list_id );
			
			if (!foundPlaylist)
			{
				PlaylistData new_pd = new PlaylistData();
				new_pd.listID = list_id;
				new_pd.allLocal = false;
				new_pd.playlistItems = new List<PlaylistItemData>();
				playlists.Add( new_pd );
			}
		}
	}
	
	public static void UpdateMasterPlaylists( JSONObject master_playlists_json )
	{
		// Set as soon as any response arrives, even one without a masterplaylists field.
		playlistsInited = true;
		
		JSONObject master_playlist_array = master_playlists_json.GetField("masterplaylists");
		if ( master_playlist_array == null )
		{
			return;
		}

		foreach ( JSONObject master_playlist_obj in master_playlist_array.list )
		{
			if (master_playlist_obj == null)
			{
				continue;
			}
			
			int master_id = JSONObject.LookupInt( master_playlist_obj, "id" );
			bool foundMasterPlaylist = false;
			foreach(MasterPlaylistData mpd in masterPlaylists)
			{
				if (!foundMasterPlaylist && mpd.masterID == master_id)
				{
					mpd.playlistIDs.Clear();
					UpdateMasterPlaylist( mpd, master_playlist_obj );
					foundMasterPlaylist = true;
				}
			}

			if (!foundMasterPlaylist)
			{
				MasterPlaylistData new_mp = new MasterPlaylistData();
				new_mp.masterID = master_id;
				new_mp.playlistIDs = new List<int>();
				UpdateMasterPlaylist( new_mp, master_playlist_obj );
				masterPlaylists.Add( new_mp );
			}
		}
	}
	
	public static void RetrieveWaldoUserData(int user_id)
	{
		// A placeholder with a null nickname is added before the request. Later calls for the same
		// user, and GetWaldoUserData, find it, so no second request is sent.
		// WaldoManager.VisitorUserDataReceived handles the reply.
		bool doRequest = true;
		
		// does the user exist?
		foreach (UserData ud in wanderingWaldoUserList)
		{
			if (ud.userID == user_id)
			{
				doRequest = false;
			}
		}
		
		// add them to the list first.
		if (doRequest)
		{
			UserData newWanderingWaldoUser = new UserData();
			newWanderingWaldoUser.userID = user_id;
			newWanderingWaldoUser.nickname = null;
			wanderingWaldoUserList.Add(newWanderingWaldoUser);
			
			NetworkManager.Singleton.GetSingleUserData( user_id, WaldoManager.VisitorUserDataReceived );
		}
	}
	
	public static UserData GetWaldoUserData(int user_id)
	{
		foreach (UserData ud in wanderingWaldoUserList)
		{
			if (ud.userID == user_id)
			{
				return ud;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Picks an unlocked set uniformly with the same two passes and returns the sphere of its first
	/// entry, looked up by variant or item id. The chosen set must have at least one entry. With no
	/// unlocked set, the current sphere is returned.
	/// </summary>
	public static int GetRandomUnlockedCollectionSetEnvID()
	{
		// collect unlocked sets as index
		int unlockedCnt = 0;
		foreach (CollectionSetData collectionData in collectionSets)
		{
			if (collectionData.unlocked)
			{
				unlockedCnt++;
			}
		}
		
		// pick a set to go to
		if (unlockedCnt > 0)
		{
			int pickIndex = UnityEngine.Random.Range(0, unlockedCnt);
			int curIndex = 0;
			foreach (CollectionSetData collectionData in collectionSets)
			{
				if (collectionData.unlocked)
				{
					if (pickIndex == curIndex)
					{
						// return the env for the correct collection set
						CollectionItemData firstCollectionItem = collectionData.collectionItems[0];
						if (firstCollectionItem.idIsVariant)
						{
							return DatabaseManager.GetSphereIDForVariantID(firstCollectionItem.id);
						}
						else
						{
							return DatabaseManager.GetSphereIDForItemID(firstCollectionItem.id);
						}
					}
					curIndex++;
				}
			}
		}

		return SphereManager.GetCurrentSphere();
	}
	
	/// <summary>
	/// Only the local flag changes; UpdateCollectionSetsWithCollectedItem is the path that also
	/// tells the server.
	/// </summary>
	public static void UnlockSet(int set_id)
	{
		foreach (CollectionSetData collectionData in collectionSets)
		{
			if (collectionData.setID == set_id)
			{
				collectionData.unlocked = true;
			}
		}
	}
	
	/// <summary>
	/// Answers only for a set whose item data is all local, and index must lie within its entries.
	/// Any other set gives false.
	/// </summary>
	public static bool IsItemAVariantForSetIDAndIndex(int set_id, int index)
	{
		foreach (CollectionSetData collectionData in collectionSets)
		{
			if (collectionData.setID == set_id && collectionData.allItemDataLocal) {
				CollectionItemData itemData = collectionData.collectionItems[index];
				return itemData.idIsVariant;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Item entries return a random loaded variant of that item, so repeated calls can give
	/// different ids.
	/// </summary>
	public static int GetVariantIDForSetIDAndIndex(int set_id, int index)
	{
		foreach (CollectionSetData collectionData in collectionSets)
		{
			if (collectionData.setID == set_id && collectionData.allItemDataLocal) {
				CollectionItemData itemData = collectionData.collectionItems[index];
				if (itemData.idIsVariant) {
					return itemData.id;
				} else {
					return GetRandomVariantForItem(itemData.id);
				}
			}
		}

		return -1;
	}
	
	public static void UpdateMyUnlockedSets(JSONObject json_obj)
	{
		if (json_obj == null || json_obj.type == JSONObject.Type.NULL) {
			return;
		}
		
		// A non-null batch list makes IsItemLocalForVariant collect unknown variant ids instead of
		// requesting each one, so every new set's variants are fetched in one GetMultipleVariants
		// call. The list is replaced after each set and nulled at the end, which restores single
		// requests.
		boot_time_variant_to_load = new List<int>();
		
		JSONObject sets_array = json_obj.GetField("sets");
		foreach (JSONObject set_obj in sets_array.list)
		{
			if (set_obj != null)
			{
				int set_id = JSONObject.LookupInt(set_obj, "id");
				bool set_unlocked = false;
				JSONObject progress_obj = set_obj.GetField("progress");
				if (progress_obj != null)
				{
					int set_unlocked_int = JSONObject.LookupInt(progress_obj, "unlocked");
					if (set_unlocked_int == 1) {
						set_unlocked = true;
					}
				}
				
				// update existing set data stuff here.
				bool found_collection_data = false;
				// A known set only has its unlocked flag updated. A new set stores the whole
				// response as its JSON, and ProcessCollectionSetVariants searches that JSON for
				// this set id.
				foreach (CollectionSetData collectionData in collectionSets)
				{
					if (collectionData.setID == set_id)
					{
						collectionData.unlocked = set_unlocked;
						found_collection_data = true;
					}
				}

				// if the menu thing isn't there, create it and set it to unloaded.
				if (!found_collection_data) 
				{
					CollectionSetData newCollectionData = new CollectionSetData();
					newCollectionData.setID = set_id;
					newCollectionData.collectionJSON = json_obj;
					newCollectionData.collectionItems = new List<CollectionItemData>();
					newCollectionData.unlocked = set_unlocked;
					collectionSets.Add(newCollectionData);
					ProcessCollectionSetVariants(newCollectionData);
				}
				
				log.Trace("loading " + boot_time_variant_to_load.Count + " variants");
				// The batch is sent after every set entry, even when it holds no ids.
				NetworkManager.Singleton.GetMultipleVariants( boot_time_variant_to_load, UpdateItemDataWithVariants );
				boot_time_variant_to_load = new List<int>();
			}
		}
		
		boot_time_variant_to_load = null;
	}
	
	/// <summary>
	/// Marks every entry matching the item (item entries) or the variant (variant entries) as
	/// collected, and unlocks any locked set containing it, both locally and on the server. Returns
	/// whether any set contains it.
	/// </summary>
	public static bool UpdateCollectionSetsWithCollectedItem( int item_id, int variant_id )
	{
		bool found_set_this_thingie_is_in = false;
		foreach (CollectionSetData setData in collectionSets)
		{
			foreach (CollectionItemData itemData in setData.collectionItems)
			{
				if ((!itemData.idIsVariant && itemData.id == item_id) ||
					(itemData.idIsVariant && itemData.id == variant_id))
				{
					found_set_this_thingie_is_in = true;
					itemData.collected = true;
					if (!setData.unlocked)
					{
						DebugDisplay.AddDebugText("UNLOCKING CURRENT SET ON SERVER");
						setData.unlocked = true;
						NetworkManager.Singleton.UnlockSetOnServer( setData.setID );
					}
				}
			}
		}
		return found_set_this_thingie_is_in;
	}
	
	/// <summary>
	/// Matches variant entries by id and item entries by the variant's item id; the first set found
	/// wins.
	/// </summary>
	public static int GetCollectionSetForVariant(int variant_id)
	{
		int item_id = GetItemID(variant_id);
		foreach (CollectionSetData setData in collectionSets)
		{
			foreach (CollectionItemData itemData in setData.collectionItems)
			{
				if ((itemData.idIsVariant && itemData.id == variant_id) ||
					(item_id != 0 && !itemData.idIsVariant && itemData.id == item_id))
				{
					return setData.setID;
				}
			}
		}
		return -1;
	}
	
	public static int GetCollectionSetForItem(int item_id)
	{
		foreach (CollectionSetData setData in collectionSets)
		{
			foreach (CollectionItemData itemData in setData.collectionItems)
			{
				if (!itemData.idIsVariant && itemData.id == item_id)
				{
					return setData.setID;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Each pass removes one marked delegate and scans again, because a List cannot change while
	/// foreach walks it. The loop ends after a pass finds nothing marked.
	/// </summary>
	private static void CleanUpCollectionDelegates()
	{
		bool completed = false;
		CollectionSetDelegateData data = null;
		while (!completed)
		{
			completed = true;
			data = null;
			foreach(CollectionSetDelegateData cdata in collectionDelegates)
			{
				if (data == null && cdata != null && cdata._markedForRemove)
				{
					data = cdata;
					completed = false;
				}
			}
			if (data != null)
			{
				collectionDelegates.Remove(data);
			}
		}
	}
	
	/// <summary>
	/// A delegate for the set fires when the call reports all objects local, when it was registered
	/// for NewDataRetrieved, or when its callWhen equals the call type. One registered for
	/// AllItemDataLocal fires on an AllItemDataLocal or AllItemObjectsLocal call, but not on
	/// SetDataLocal. Each fires once, then is marked and removed.
	/// </summary>
	private static void CallCollectionDelegates(CollectionSetData set_data, CollectionDelegateCalling calling_type)
	{
		foreach (CollectionSetDelegateData sdata in collectionDelegates)
		{
			if (sdata != null && sdata.setID == set_data.setID)
			{			
				if (calling_type == CollectionDelegateCalling.AllItemObjectsLocal 
					|| sdata.callWhen == CollectionDelegateCalling.NewDataRetrieved
					|| sdata.callWhen == calling_type)
				{
					sdata.func(set_data.setID);
					sdata._markedForRemove = true;
				}
			}
		}
		CleanUpCollectionDelegates();
	}
	
	/// <summary>
	/// Runs after an item's variants arrive. For each set with JSON and entries, the all-data flag
	/// is recomputed across every entry, entries for this item id are marked local, and
	/// AllItemDataLocal callbacks fire when nothing is missing.
	/// </summary>
	public static void CollectionSetItemVariantsReceived(int item_id)
	{
		// variants may or may not be retrieved, so check to see if we should callback anyway. :\
		foreach (CollectionSetData setData in collectionSets)
		{
			if (setData.collectionJSON != null && setData.collectionItems.Count > 0)
			{
				// reset the all item stuff and start checking that here
				setData.allItemDataLocal = true;
				
				foreach (CollectionItemData itemData in setData.collectionItems)
				{
					if (!itemData.idIsVariant && itemData.id == item_id)
					{
						itemData.dataLocal = true;
					}
					if (!itemData.dataLocal)
					{
						setData.allItemDataLocal = false;
					}
				}
				if (setData.allItemDataLocal)
				{
					CallCollectionDelegates(setData, CollectionDelegateCalling.AllItemDataLocal);
				}
			}
		}
	}	
	
	/// <summary>
	/// Same recomputation, for variant entries with this variant id.
	/// </summary>
	public static void CollectionSetSingleAssetReceived(int variant_id)
	{
		foreach (CollectionSetData setData in collectionSets)
		{
			if (setData.collectionJSON != null && setData.collectionItems.Count > 0)
			{
				setData.allItemDataLocal = true;
				foreach (CollectionItemData itemData in setData.collectionItems)
				{
					if (itemData.idIsVariant && itemData.id == variant_id)
					{
						itemData.dataLocal = true;
					}
					if (!itemData.dataLocal)
					{
						setData.allItemDataLocal = false;
					}
				}
				if (setData.allItemDataLocal)
				{
					CallCollectionDelegates(setData, CollectionDelegateCalling.AllItemDataLocal);
				}
			}
		}
	}	
	
	/// <summary>
	/// An object counts for an item entry with the item id and for a variant entry with the variant
	/// id, so a single loaded variant satisfies an item entry.
	/// </summary>
	public static void CollectionSetSingleObjectReceived(int item_id, int variant_id)
	{
		foreach (CollectionSetData setData in collectionSets)
		{
			if (setData.collectionJSON != null && setData.collectionItems.Count > 0)
			{
				setData.allItemObjectsLocal = true;
				foreach (CollectionItemData itemData in setData.collectionItems)
				{
					if ((!itemData.idIsVariant && itemData.id == item_id) ||
						(itemData.idIsVariant && itemData.id == variant_id))
					{
						itemData.objectLocal = true;
					}
					if (!itemData.objectLocal)
					{
						setData.allItemObjectsLocal = false;
					}
				}
				if (setData.allItemObjectsLocal)
				{
					CallCollectionDelegates(setData, CollectionDelegateCalling.AllItemObjectsLocal);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a set's entries from its stored JSON. It finds the element of sets with this set id,
	/// reads the collect type, and classifies each content entry by what is already local,
	/// requesting what is not. Without a matching element the set is left unchanged.
	/// </summary>
	private static void ProcessCollectionSetVariants(CollectionSetData set_data)
	{
		JSONObject setObj = set_data.collectionJSON;
		JSONObject collectsObj = setObj.GetField("sets");
		if (collectsObj == null)
		{
			return;
		}

		foreach (JSONObject collectionSetObj in collectsObj.list)
		{
			if (collectionSetObj == null)
			{
				continue;
			}
			int found_set_id = JSONObject.LookupInt(collectionSetObj, "id");
			if (found_set_id != set_data.setID)
			{
				continue;
			}
			
			// we found the set we're looking for now lets get the type
			JSONObject metadataObj = collectionSetObj.GetField("metadata");
			// A missing type defaults to system. An unknown type string leaves setType as it was,
			// and the content is still read. A comingsoon set gets no entries and both local flags
			// false.
			string collectTypeStr = "system";
			if (metadataObj != null)
			{
				collectTypeStr = JSONObject.Lookup(metadataObj, "collecttype");
				if (collectTypeStr == null)
				{
					collectTypeStr = "system";
				}
			}
			
			if (collectTypeStr.Equals("system"))
			{
				set_data.setType = CollectionSetType.System;
			}
			else if (collectTypeStr.Equals("wandering"))
			{
				set_data.setType = CollectionSetType.Wanderer;
			}
			else if (collectTypeStr.Equals("connection"))
			{
				set_data.setType = CollectionSetType.Connection;
			}
			else if (collectTypeStr.Equals("comingsoon"))
			{
				set_data.setType = CollectionSetType.ComingSoon;
				set_data.allItemDataLocal = false;
				set_data.allItemObjectsLocal = false;
				return;
			}
			
			// iterate through all the guys it wants us to look at.
			JSONObject contentObj = collectionSetObj.GetField("content");
			set_data.allItemDataLocal = true;
			set_data.allItemObjectsLocal = true;
			
			foreach (JSONObject contentItemObj in contentObj.list)
			{
				if (contentItemObj == null)
				{
					continue;
				}
				
				// grab what we need ...
				string idTypeStr = JSONObject.Lookup(contentItemObj, "type");
				int typeId = JSONObject.LookupInt(contentItemObj, "typeid");
				// Any type other than variant is treated as an item id.
				bool idIsVariant = idTypeStr.Equals("variant") ? true : false;
				
				// sanity check to look to see if this one already exits
				bool foundMatch = false;
				// Duplicates are found by id alone, item or variant, so processing the same JSON
				// twice adds nothing.
				foreach (CollectionItemData item in set_data.collectionItems)
				{
					if (item.id == typeId)
					{
						foundMatch = true;
					}
				}
				
				if (foundMatch)
				{
					DebugDisplay.AddDebugText("collection set getting processed twice.");
				}
				else
				{
					// add the item 
					CollectionItemData itemData = new CollectionItemData();
					// For a variant, a loaded object makes the entry fully local; otherwise loaded
					// data makes it data-local. With needsObjectsLoaded set, the first check
					// starts a load, and for an unknown variant it adds a placeholder and a full
					// request. The second check then finds that nameless placeholder and returns
					// false without a second request.
					itemData.id = typeId;
					itemData.idIsVariant = idIsVariant;
					
					// check to see if the variant item we need is local to do things
					if (idIsVariant && 
						IsItemObjectLocalForVariant(itemData.id, set_data.needsObjectsLoaded))
					{
						itemData.objectLocal = true;
						itemData.dataLocal = true;
					}
					// if not, check to see if the item is local, if so requests things are done in the
					// other function and we need to check to see if object has been requested
					else if (idIsVariant && 
							 IsItemLocalForVariant(itemData.id, set_data.needsObjectsLoaded, false))
					{
						itemData.dataLocal = true;
						itemData.objectLocal = false;
						set_data.allItemObjectsLocal = false;
					}
					// if the guy isn't a variant or we haven't heard of him at all grab his variant ids
					else if (!idIsVariant)
					{
						// Item entries always request every variant of the item, and they count as
						// object-local if any of those variants already has an object.
						itemData.dataLocal = false;
						set_data.allItemDataLocal = false;
						NetworkManager.Singleton.GetAllVariantsForItem(itemData.id, UpdateItemDataWithItemString );
						
						// check to see if ANY variant is local
						itemData.objectLocal = IsAVariantObjectLocalForItem(itemData.id);
						// if not set allItemObjectsLocal false
						if (!itemData.objectLocal)
						{
							set_data.allItemObjectsLocal = false;
						}
					}
					else
					{
						// Reached by a variant whose data is not in yet. Its request is already
						// under way or queued by the checks above.
						itemData.dataLocal = false;
						itemData.objectLocal = false;
						set_data.allItemDataLocal = false;
						set_data.allItemObjectsLocal = false;
					}
					
					// set collected true or false here
					itemData.collected = (idIsVariant) ? IsVariantCollected(itemData.id) : IsItemCollected(itemData.id);
					
					// add it after we find matches
					set_data.collectionItems.Add(itemData);
				}
			}
			
			// call delegates here, things might already be in there on the first pass from user data.
			if (set_data.allItemObjectsLocal)
			{
				// All-objects-local takes precedence; a set with only its data local fires the
				// AllItemDataLocal callbacks.
				CallCollectionDelegates(set_data, CollectionDelegateCalling.AllItemObjectsLocal);
			}
			else if (set_data.allItemDataLocal)
			{
				CallCollectionDelegates(set_data, CollectionDelegateCalling.AllItemDataLocal);
			}
			
			return;
		}
	}
	
	// update a single collection set.
	public static void UpdateCollectionSet(int collection_set, JSONObject collection_json)
	{
		// Stores the fetched JSON for a known set, rebuilds its entries, then fires the
		// SetDataLocal callbacks. Ids not in collectionSets are ignored. Processing first lets the
		// AllItem callbacks fire before the SetDataLocal ones.
		foreach (CollectionSetData collectionData in collectionSets)
		{
			if (collectionData.setID == collection_set)
			{
				collectionData.collectionJSON = collection_json;
				
				// process variants will call the update delegates if local
				ProcessCollectionSetVariants(collectionData);
				
				// call update delegates
				CallCollectionDelegates(collectionData, CollectionDelegateCalling.SetDataLocal);
				return;
			}
		}
	}
	
	// get a collection set if it exists otherwise request
	public static void GetCollectionSet( int collection_set, CollectionSetRetrievedFunc func, CollectionDelegateCalling call_when)
	{
		// grab the set and callback based on how up to date things are.
		bool set_doesnt_exist = true;
		// func is called at once when the set's JSON is in and the requested level is met: all
		// objects local, all data local for an AllItemDataLocal request, or any JSON for
		// NewDataRetrieved. Otherwise func is queued as a one-time delegate. An unknown set is
		// created empty and requested from the server.
		bool request_received = false;
		
		DebugDisplay.AddDebugText("GETTING COLLECTION SET " + collection_set + " " + call_when);
		// go through existing loaded sets to see if it does exist
		foreach (CollectionSetData collectionData in collectionSets)
		{
			if (collectionData.setID == collection_set)
			{
				if (collectionData.collectionJSON != null)
				{
					// if all items are local, call back straight away.  If certain data is local
					// call back straight away, or if you dont care and the JSON is there, go!
					if (collectionData.allItemObjectsLocal || 
						(collectionData.allItemDataLocal && call_when == CollectionDelegateCalling.AllItemDataLocal) ||
						call_when == CollectionDelegateCalling.NewDataRetrieved)
					{
						func(collectionData.setID);
						return;
					}
				}
				
				// make sure to load things into the cache checking here
				if (call_when == CollectionDelegateCalling.AllItemObjectsLocal)
				{
					// Asking for objects flags the set so later processing loads objects. It also
					// starts loads now for variant entries, and for item entries through a
					// collected variant of that item.
					collectionData.needsObjectsLoaded = true;
					foreach (CollectionItemData collectionItem in collectionData.collectionItems)
					{
						if (collectionItem.idIsVariant)
						{
							IsItemObjectLocalForVariant(collectionItem.id, true);
						}
						else if (IsItemOwned(collectionItem.id))
						{
							int variantId =  GetVariantIDForCollectedItem(collectionItem.id);
							IsItemObjectLocalForVariant(variantId, true);
						}
						else
						{
							log.Error("What are you thinking?!? Please do not attempt to load an item based collection set and its objects when we do not own one of the items.");
						}
					}
				}
				
				request_received = true;
				set_doesnt_exist = false;
			}
		}
		
		// create a new collection set
		if (set_doesnt_exist)
		{
			CollectionSetData newCollectionSet = new CollectionSetData();
			newCollectionSet.setID = collection_set;
			newCollectionSet.collectionJSON = null;
			// The flag is set before the request, so ProcessCollectionSetVariants loads objects
			// when the JSON comes back.
			newCollectionSet.needsObjectsLoaded = (call_when == CollectionDelegateCalling.AllItemObjectsLocal);
			newCollectionSet.collectionItems = new List<CollectionItemData>();
			NetworkManager.Singleton.GetCollectionSet(collection_set);
			collectionSets.Add(newCollectionSet);
			request_received = true;
		}
		
		// create a callback check
		if (request_received)
		{
			CollectionSetDelegateData newGetSetDelegate = new CollectionSetDelegateData();
			newGetSetDelegate.setID = collection_set;
			newGetSetDelegate.func = func;
			newGetSetDelegate.callWhen = call_when;
			newGetSetDelegate._markedForRemove = false;
			collectionDelegates.Add(newGetSetDelegate);
		}
	}

	// this function gets the MINIMUM number of critters to share in any calling of the get share critters flow
	public static int GetCurMaxShareCnt()
	{
		// get things going, "owned" means, we need this user to have owned x critters (we're not there now)
		float ownedCntFLT = (float)ownedItems.Count;
		// With 25 owned records, t = (25-5)/100 = 0.2, the fraction is 0.1 + 0.2*0.4 = 0.18, and
		// the result is floor(25*0.18)+1 = 5. With none owned it is 1. Records from every user
		// count.
		float t = (ownedCntFLT - ownedCntForMin) / ownedCntForMax; 
		t = Mathf.Clamp01(t);
		float sharePercentage = minSharePercentage + (t * (maxSharePercentage - minSharePercentage)); 
		
		return Mathf.FloorToInt((ownedCntFLT * sharePercentage)) + 1;
	}
	
	public static int GetCurShareCnt()
	{
		int numShared = 0;
		int local_user_id = UserManager.MyUser.userID;
		foreach (OwnedItemData ownData in ownedItems)
		{
			if (ownData != null && ownData.userID == local_user_id)
			{
				if (ownData.shared)
				{
					numShared++;
				}
			}
		}
		return numShared;
	}
	
	public static bool CanShareCritter()
	{
		// Sharing stays allowed while the local user's shared count is below the limit, for
		// example 4 shared against a limit of 5.
		return ((GetCurShareCnt()) < GetCurMaxShareCnt());
	}
	
	// function to see if the specified variant is a limited edition critter or not.
	public static bool IsVariantLimitedEdition (int variant_id)
	{
		foreach ( ItemData it in itemData )
		{
			if (it.variantID == variant_id )
			{
				return it.isLimitedEdition;
			}
		}
		return false;			
	}
	
	public static int GetRandomUncollectedLimitedEditionVariantForCurrentSphere()
	{
		DebugDisplay.AddDebugText("FIND RANDOM UNCOLLECTED LE");
		List<int> leVariants = new List<int>();
		leVariants.Clear();
		
		// Collects uncollected limited editions from the current sphere, plus those from sphere 5
		// when the current sphere is not isTrueBlu, and returns one at random or -1. The current
		// sphere's data must exist whenever a sphere-5 limited edition is loaded.
		int curSphereId = SphereManager.GetCurrentSphere();
		SphereData curSphereData = SphereDataManager.GetData(curSphereId);
		// find all visited LE variants
		foreach ( ItemData it in itemData )
		{
			if (it.isLimitedEdition)
			{
				if (it.sphereID == curSphereId || (it.sphereID == 5 && !curSphereData.isTrueBlu))
				{
					if (!IsVariantCollected(it.variantID))
					{
						leVariants.Add(it.variantID);
					}
				}
			}
		}
		
		// if there is at least one variant choose it at random and return it earlier!
		if (leVariants.Count > 0)
		{
			return leVariants[UnityEngine.Random.Range(0, leVariants.Count)];
		}
		else
		{
			return -1;   // return -1 if none
		}
	}
	
	/// <summary>
	/// Same selection, but among collected variants. WaldoManager falls back to it when no
	/// uncollected one is left.
	/// </summary>
	public static int GetRandomCollectedLimitedEditionVariantForCurrentSphere()
	{
		List<int> leVariants = new List<int>();
		leVariants.Clear();
		
		int curSphereId = SphereManager.GetCurrentSphere();
		SphereData curSphereData = SphereDataManager.GetData(curSphereId);
		// find all visited LE variants
		foreach ( ItemData it in itemData )
		{
			if (it.isLimitedEdition)
			{
				if (it.sphereID == curSphereId || (it.sphereID == 5 && !curSphereData.isTrueBlu))
				{
					if (IsVariantCollected(it.variantID))
					{
						leVariants.Add(it.variantID);
					}
				}
			}
		}
		
		// if there is at least one variant choose it at random and return it earlier!
		if (leVariants.Count > 0)
		{
			return leVariants[UnityEngine.Random.Range(0, leVariants.Count)];
		}
		else
		{
			return -1;   // return -1 if none
		}
	}
}

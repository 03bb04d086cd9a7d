/*
 * Plain data holders: one ItemData per catalogue variant, plus records for collected and owned
 * critters, click history, rule state and playlists. DatabaseManager creates them, fills them from
 * server JSON and looks them up by variant, item or owned id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemData
{
	public int					itemID;
	/// <summary>
	/// variantID is the key for most catalogue lookups. itemID groups the variants of one item and
	/// is -1 until data arrives.
	/// </summary>
	public int					variantID;
    public int                  parentID;
    public ItemType             type;

	/// <summary>
	/// Stays -1 until a response carries a nonzero makerid, and is not changed after that.
	/// </summary>
	public int					makerID;

    public int                  sphereID;
    public int			        limitedEditionMax;
    public int                  numClicks;
    public int                  clickGoal; // goal before we consider it collected
    /// <summary>
    /// -1 right after AddRuleStateToDataArray; otherwise the highest click count seen, which keeps
    /// numClicks from going down.
    /// </summary>
    public int                  fakeClick;
    public int                  minSpawnCnt;
    public int                  maxSpawnCnt;
    public int                  purchaseSpawnCnt;
    public int                  weight;
    public float                percentage;
    public int                  weightSatisfiedCnt; // try to spawn item weight times and forget it
    public int                  curWeightCnt;
    public bool                 weightWasSatisfied;
    public bool                 mustPurchaseToSpawn;
    public bool                 isForSale;
    public SpeciesSize          speciesSize;
    // is it limited edition that is not available anymore? e.g. release date < now (but there is no expiration date)
    public bool                 isLimitedEdition;

    public bool                 itemRequested;
    /// <summary>
    /// Lets GetOrLoadItemObject request the asset bundle only once.
    /// </summary>
    public bool                 objectRequested;

    /// <summary>
    /// A null itemName marks a placeholder whose data has not arrived yet.
    /// </summary>
    public string				itemName;
    public string               variantName;

	public string				itemUrlKey;  // "Friendly" name - prob should have made an int in the database like everything else. oh well...
    public string               variantUrlKey;

    public string				itemImageURL;
    public string               variantImageURL;
    public string               bundleURL;

    public UnityEngine.Object	itemObject;
    public AssetBundle          assetBundle;

    /// <summary>
    /// A non-null list, even an empty one, means the info was already read.
    /// </summary>
    public List<InfoData>       infoDataArray;

    public List<VariantSchoolingData> variantSchoolingArray;
}

public class VariantSchoolingData
{
    /// <summary>
    /// Resolved from urlKey by type; -1 when the target was not in the catalogue at parse time.
    /// </summary>
    public int id;
    public string urlKey;
    public SchoolingType type;
}

// for collected items...
public class CollectedItemData
{
    public int					itemID;
    public int					variantID;
    public bool                 shared;

    public bool                 inScene;
    public float                lastInSphereTime;
}

public class OwnedItemData
{
    public int					ownedID;
    public int				    userID;

    public int					itemID;
    public int					variantID;

    public int                  numberOfClicks;
    public float                lastClickCountCheck;

    public bool                 shared;
    /// <summary>
    /// Holds the staged shared flag until ApplyOwnedItemsNewSharedValues copies it.
    /// </summary>
    public bool                 newSharedValue;

    public bool                 newlyAquired;
    public bool                 waitingToName;

    public bool                 inScene;
    public bool                 addedPurchaseAmountIntoSphereTotal;
    public float                lastInSphereTime;

    /// <summary>
    /// Server time; WaldoManager sorts shared critters by it and uses it to decide when to share or
    /// unshare them.
    /// </summary>
    public DateTime             lastRoamedDateTime;

    public string			    name;  // when gift sellers give this gift out, we record their name for display...
    public string               birthPlace;  // geolocation UK, NY..etc.

    public ItemData itemData;
    public List<ClickHistoryData> clickHistoryDataArray;
}

public class ClickHistoryData {
    public string               username;
    public string               geolocation;
    public int                  sessionId;
    public string               countryCode;
    public Texture2D            flag;
    public string               dateTime;
    public string               userImgURL;
    public Texture2D            userImg;
}

public class RuleStateData {
    public int variantID;
    public int currentCount;
    public int totalCount;
}

public class PlaylistItemData {
    public int itemID;
    public int variantID;
    public int amount;
}

public class PlaylistData
{
    public int listID;
    public int sphereID;
    public bool allLocal;
    public List<PlaylistItemData> playlistItems;
}

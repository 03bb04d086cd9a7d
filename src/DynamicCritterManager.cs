using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the current sphere's population. Critters wait in a queue and enter the sim one at a time;
/// the sphere's own critters are topped up to its native limit by variant weight (in the user's
/// habitat, the habitat owner's critters instead). A critter the user has just come to own gets its
/// ownership moment: the camera follows it, the ownership frame shows, and the moment is marked on
/// the server. The Inspector values are seconds.
/// </summary>
public class DynamicCritterManager : MonoBehaviour
{
	private static Log log = Log.GetLog(typeof(DynamicCritterManager).FullName);

	public float checkWhiteBoardTime = 10f;
	public float shareDuration = 60f;
	public float minSystemRoamerInSphereLifetime = 30f;
	public float maxSystemRoamerInSphereLifetime = 90f;
	public float spawnInterval = 0.2f;
	public float ownershipMomentTime = 6f;
	public float ownedItemsCheckTime = 1f;

	/// <summary>
	/// While set, the sim stands still and nothing enters.
	/// </summary>
	public static bool paused = false;
	/// <summary>
	/// The user whose habitat is being visited, -1 when not visiting.
	/// </summary>
	public static int visitHabitatUserID = -1;

	private class QueuedCritter
	{
		public int variantID;
		public int ownedID;
		public WaldoData waldoData;
		public bool follow;
	}

	private static DynamicCritterManager singleton;
	private static int currentSphereID = -1;
	private static List<QueuedCritter> queue = new List<QueuedCritter>();
	private static float spawnTimer = 0f;
	private static float ownedItemsTimer = 0f;
	private static bool ownedItemsChanged = false;
	private static int momentOwnedID = -1;
	private static float momentTimeLeft = -1f;

	public static DynamicCritterManager Singleton
	{
		get
		{
			if (singleton == null)
			{
				new GameObject("DynamicCritterManager").AddComponent<DynamicCritterManager>();
			}
			return singleton;
		}
	}

	void Awake()
	{
		singleton = this;
	}

	/// <summary>
	/// Makes sphere_id the sphere whose populations count. Arriving in the habitat of the user
	/// being visited opens the visit.
	/// </summary>
	public static void InitCurrentSphere(int sphere_id)
	{
		currentSphereID = sphere_id;
		queue.Clear();
		ownedItemsChanged = true;
		DatabaseManager.ClearVariantWeightsSatisfiedForSphere(sphere_id);
		GUIStateManager.isVisitingUserGallery = IsGalleryOpen() && GUIStateManager.startVisitingUserGallery && visitHabitatUserID != -1;
		if (GUIStateManager.isVisitingUserGallery)
		{
			log.Info("Visiting the habitat of user " + visitHabitatUserID);
		}
		SphereData data = SphereDataManager.GetData(sphere_id);
		if (data != null)
		{
			log.Info("Sphere " + sphere_id + " population: native " + data.curMaxNativePop + " (visitors " + data.curMaxNativeVisitorsPop + "), non-native " + data.curMaxNonNativePop + " (visitors " + data.curMaxNonNativeVisitorsPop + ")");
		}
	}

	public static bool IsGalleryOpen()
	{
		return currentSphereID == SphereDataManager.galleryBaseSphereID;
	}

	public static int GetCurrentSphereMaxNativeVisitorsPop()
	{
		SphereData data = SphereDataManager.GetData(currentSphereID);
		return data == null ? 0 : data.curMaxNativeVisitorsPop;
	}

	public static int GetCurrentSphereMaxNonNativeVisitorsPop()
	{
		SphereData data = SphereDataManager.GetData(currentSphereID);
		return data == null ? 0 : data.curMaxNonNativeVisitorsPop;
	}

	public static int GetCurrentSphereMaxNonNativePop()
	{
		SphereData data = SphereDataManager.GetData(currentSphereID);
		return data == null ? 0 : data.curMaxNonNativePop;
	}

	/// <summary>
	/// follow makes the camera follow the critter when it enters.
	/// </summary>
	public static void QueueUpCritter(int variant_id, int owned_id, int count, WaldoData waldo_data, bool follow)
	{
		for (int i = 0; i < count; i++)
		{
			QueuedCritter queued = new QueuedCritter();
			queued.variantID = variant_id;
			queued.ownedID = owned_id;
			queued.waldoData = waldo_data;
			queued.follow = follow;
			queue.Add(queued);
		}
	}

	/// <summary>
	/// A moment queued but not yet begun is dropped with the queue, and comes back in the next
	/// sphere.
	/// </summary>
	public static void ClearQueue()
	{
		queue.Clear();
		if (momentTimeLeft < 0f)
		{
			momentOwnedID = -1;
		}
	}

	/// <summary>
	/// The owned critters are checked again on the next update rather than after ownedItemsCheckTime.
	/// </summary>
	public static void OwnedItemsChanged(int num_changed)
	{
		log.Info("Owned critters changed (" + num_changed + ")");
		ownedItemsChanged = true;
	}

	public static void CollectedItemsChanged()
	{
		ownedItemsChanged = true;
	}

	/// <summary>
	/// Run by the sphere each frame while one is loaded.
	/// </summary>
	public static void UpdatePopulation(float dt)
	{
		if (paused || currentSphereID <= 0 || !DatabaseManager.ownedItemsInited || SphereManager.IsLoadingSphere() || CameraManager.IsInTravelCamera())
		{
			return;
		}
		if (momentTimeLeft > 0f)
		{
			momentTimeLeft -= dt;
			if (momentTimeLeft <= 0f)
			{
				EndOwnershipMoment();
			}
		}
		ownedItemsTimer -= dt;
		if (ownedItemsChanged || ownedItemsTimer <= 0f)
		{
			ownedItemsChanged = false;
			ownedItemsTimer = Singleton.ownedItemsCheckTime;
			CheckForNewlyOwned();
		}
		spawnTimer -= dt;
		if (spawnTimer > 0f)
		{
			return;
		}
		spawnTimer = Singleton.spawnInterval;
		if (queue.Count == 0)
		{
			TopUpNatives();
		}
		if (queue.Count > 0)
		{
			QueuedCritter next = queue[0];
			queue.RemoveAt(0);
			CritterInfo critter = SimInstance.Instance.EnterScene(next.variantID, next.ownedID, next.waldoData);
			if (next.ownedID > 0 && next.ownedID == momentOwnedID)
			{
				StartOwnershipMoment(critter);
			}
			else if (next.follow)
			{
				CameraManager.SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
			}
		}
	}

	private static void CheckForNewlyOwned()
	{
		if (momentOwnedID != -1 || CameraManager.IsInIntroCamMode())
		{
			return;
		}
		foreach (OwnedItemData owned in DatabaseManager.ownedItems)
		{
			// A critter waiting for the user to name it has its moment once it is named.
			if (owned != null && owned.userID == UserManager.MyUser.userID && owned.newlyAquired && !owned.waitingToName && !string.IsNullOrEmpty(owned.name))
			{
				momentOwnedID = owned.ownedID;
				CritterInfo critter = SimInstance.Instance.GetOwnedCritterWithOwnedID(owned.ownedID);
				if (critter != null && !critter.isLeaving)
				{
					StartOwnershipMoment(critter);
				}
				else
				{
					QueuedCritter queued = new QueuedCritter();
					queued.variantID = owned.variantID;
					queued.ownedID = owned.ownedID;
					queue.Insert(0, queued);
				}
				return;
			}
		}
	}

	private static void StartOwnershipMoment(CritterInfo critter)
	{
		log.Info("Ownership moment of owned critter " + critter.dbOwnedID + " (" + critter.critterObject.name + ")");
		momentTimeLeft = Singleton.ownershipMomentTime;
		CameraManager.SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
		AudioManager.PlayInGameAudio(SoundFXID.OwnershipMoment);
		GUIGraffitiManager.StartOwnershipMode(critter.dbVariantID, critter.dbOwnedID);
		if (SphereManager.ownedMomentTriggered != null)
		{
			SphereManager.ownedMomentTriggered(UserManager.MyUser.userID, critter.dbOwnedID);
		}
	}

	/// <summary>
	/// The critter is no longer newly owned; DatabaseManager then moves on to the next owned
	/// critter waiting for its moment, if any.
	/// </summary>
	private static void EndOwnershipMoment()
	{
		log.Info("Ownership moment of owned critter " + momentOwnedID + " done");
		momentTimeLeft = -1f;
		momentOwnedID = -1;
		GUIGraffitiManager.StopOwnershipMode();
		DatabaseManager.ClearAllNewlyAquired();
		DatabaseManager.OwnershipMomentComplete();
		ownedItemsChanged = true;
	}

	/// <summary>
	/// Queues one critter when the sphere's own critters (in the sim or queued) are below its
	/// limit: in a habitat one of its owner's critters, elsewhere a native variant picked by weight,
	/// as one of the user's own critters of it if one is free.
	/// </summary>
	private static void TopUpNatives()
	{
		SphereData data = SphereDataManager.GetData(currentSphereID);
		if (data == null)
		{
			return;
		}
		int natives = 0;
		foreach (CritterInfo critter in SimInstance.Instance.critters)
		{
			if (critter.waldoData == null && !critter.isLeaving)
			{
				natives++;
			}
		}
		if (IsGalleryOpen())
		{
			if (natives >= data.curMaxPop)
			{
				return;
			}
			int owner = visitHabitatUserID != -1 ? visitHabitatUserID : UserManager.MyUser.userID;
			foreach (OwnedItemData owned in DatabaseManager.ownedItems)
			{
				if (owned != null && owned.userID == owner && !owned.inScene && !owned.newlyAquired && !owned.waitingToName && SimInstance.Instance.GetOwnedCritterWithOwnedID(owned.ownedID) == null)
				{
					QueueUpCritter(owned.variantID, owned.ownedID, 1, null, false);
					return;
				}
			}
			return;
		}
		if (natives >= data.curMaxNativePop - data.curMaxNativeVisitorsPop)
		{
			return;
		}
		int variant_id = PickNativeVariant(data);
		if (variant_id == -1)
		{
			return;
		}
		int owned_id = -1;
		foreach (OwnedItemData owned in DatabaseManager.ownedItems)
		{
			if (owned != null && owned.variantID == variant_id && owned.userID == UserManager.MyUser.userID && !owned.inScene && !owned.shared
				&& !owned.newlyAquired && !owned.waitingToName && SimInstance.Instance.GetOwnedCritterWithOwnedID(owned.ownedID) == null)
			{
				owned_id = owned.ownedID;
				break;
			}
		}
		QueueUpCritter(variant_id, owned_id, 1, null, false);
	}

	/// <summary>
	/// A random native critter variant by weight among those not yet at their share. A variant that
	/// must be bought counts only in a true sphere where the user owns one.
	/// </summary>
	private static int PickNativeVariant(SphereData data)
	{
		List<ItemData> candidates = new List<ItemData>();
		int total_weight = 0;
		foreach (ItemData item in DatabaseManager.itemData)
		{
			if (item == null || item.sphereID != data.sphereID || item.type != ItemType.CRITTER || item.weightWasSatisfied || item.isLimitedEdition)
			{
				continue;
			}
			if (item.mustPurchaseToSpawn && !(data.isTrueBlu && DatabaseManager.GetOwnedIDForVariantID(item.variantID) > 0))
			{
				continue;
			}
			candidates.Add(item);
			total_weight += Mathf.Max(item.weight, 1);
		}
		if (candidates.Count == 0)
		{
			return -1;
		}
		int pick = UnityEngine.Random.Range(0, total_weight);
		ItemData picked = candidates[candidates.Count - 1];
		foreach (ItemData item in candidates)
		{
			pick -= Mathf.Max(item.weight, 1);
			if (pick < 0)
			{
				picked = item;
				break;
			}
		}
		picked.curWeightCnt++;
		if (picked.curWeightCnt >= picked.weightSatisfiedCnt)
		{
			picked.weightWasSatisfied = true;
			DatabaseManager.UpdateVariantWeightsSatisfiedForSphere(data.sphereID);
		}
		return picked.variantID;
	}
}

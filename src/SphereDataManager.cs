/*
 * Keeps a static list of per-sphere records, filled from server hashes by UpdateSpheres or as bare
 * IDs by AddID, and answers every lookup by a linear scan of that list. It derives each sphere's
 * population caps from the user's spec level and configured percentages, then spreads the native
 * cap over the sphere's items as target spawn counts. It also picks random destinations for auto
 * travel and for visitors, using traveledTo and noVisitors flags that are cleared once every
 * candidate has been used. Init must run before any other call, because sphereData is null until
 * then.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds one sphere's server configuration plus runtime state: derived population caps, travel and
/// visitor flags, the loaded bundle, and the time of the last load failure.
/// </summary>
public class SphereData
{
	public int sphereID;
	public string bundleURL;
	public string name;
	public string geoLocation;
	public string roamingImage;
	public int startingSetID;
	public int price;
	public string imageURL;

	//Spec Level Min/Max Pop
	public int lowSpecMinPop;
	public int lowSpecMaxPop;
	public int medSpecMinPop;
	public int medSpecMaxPop;
	public int highSpecMinPop;
	public int highSpecMaxPop;
	
	/// <summary>
	/// The cap given to the user's first owned non-gallery sphere by UpdateWithOwnershipData.
	/// </summary>
	public int geoLocPop;
	
	//User Selected Specs Level Min/Max Pop
	public int specMinPop;
	public int specMaxPop;
	
	/// <summary>
	/// Sum of the weights of the sphere's countable critter items. A value of zero or less makes
	/// UpdateNativeVariantWeightCnts rebuild it.
	/// </summary>
	public int totalVariantWeight;
	public int curMaxPop; //Dynamically calcuated on each spawn by # of users in room!!!
	public int curMaxNativePop;
	public int curMaxNonNativePop;
	public int curMaxNativeVisitorsPop;
	public int curMaxNonNativeVisitorsPop;
	/// <summary>
	/// These are fractions from 0 to 1, converted from whole percents in UpdateSpheres; for
	/// example, 30 becomes 0.3.
	/// </summary>
	public float nonNativePercentage;
	public float ownedNativePercentage;
	public float ownedNonNativePercentage;
	
	public bool isTrueBlu; 	//is this a true blu sphere, or a gallery feature set... ie. can the users
							//ever see their own native species... can a native user ever live here?!
	public bool forSale;
	public bool comingSoon;
	public bool available;
	public bool noVisitors;
	public bool traveledTo;
	
	public UnityEngine.Object mainAsset;
	public AssetBundle assetBundle;
	
	/// <summary>
	/// Set by MarkAsFailedToLoad; GetAnyValidSphere skips spheres with this set.
	/// </summary>
	public bool failedToLoad;
	public System.DateTime lastFailedLoadTime;
}

public class SphereDataManager
{


	public static List<SphereData> sphereData;
	
	private static Log log = Log.GetLog(typeof(SphereDataManager).FullName);
	
	/// <summary>
	/// Also draws the first idle threshold for the coming-soon check, between 300 and 360 seconds.
	/// </summary>
	public static void Init()
	{
		sphereData = new List<SphereData>();
		timeToVisitComingSoonSphere = UnityEngine.Random.Range(minTimeToVisitComingSoonSphere, maxTimeToVisitComingSoonSphere);
	}
	
	public static bool freeSphereSetup = false;	
	public static int startingSphereID = 0;
	/// <summary>
	/// This ID is the gallery base. It starts at the spec maximum cap, shows its bare name in
	/// GetGeoLocationSphereName, and is skipped by GetAnyValidSphere, by the for-sale visitor pick,
	/// and by GetFirstOwned unless allowGallery is set.
	/// </summary>
	public static int galleryBaseSphereID = 5;
	
	/// <summary>
	/// Resets every sphere's cap to its spec minimum and recomputes the derived counts from it.
	/// </summary>
	public static void InitForNewUser()
	{
		if(sphereData.Count > 0)
		{
			foreach(SphereData curSphereData in sphereData)
			{
				if(curSphereData != null)
				{
					curSphereData.curMaxPop = curSphereData.specMinPop;
					UpdatePops(curSphereData);
				}
			}
		}
		
		freeSphereSetup = false; //THIS MUST BE HERE INSTEAD OF AN "init" because this has to be re-calculated if the user goes to the options and changes their settings!!!
	}
	
	/// <summary>
	/// Unknown IDs are ignored. The failure is stamped with the local clock time.
	/// </summary>
	public static void MarkAsFailedToLoad(int sphere_id)
	{
		SphereData foundSphereData = GetData(sphere_id);
		if(foundSphereData == null)
			return;
		
		foundSphereData.failedToLoad = true;
		foundSphereData.lastFailedLoadTime = System.DateTime.Now;
	}
	
	/// <summary>
	/// Raises the cap of the first owned non-gallery sphere to its geoLocPop, recomputes its counts
	/// and refreshes the travel buttons. It stops with a warning when sphere data or ownership is
	/// missing, when no non-gallery sphere is owned, or when that ID has no record.
	/// </summary>
	public static void UpdateWithOwnershipData()
	{		
		if(sphereData.Count == 0 || UserManager.MyUser.OwnedSphereIds == null)
		{
			log.Warning("Unable to update sphere ownership.");
			return;
		}
		
		int firstID = GetFirstOwned(false);
		if(firstID < 0)
		{
			log.Warning("User does not own any spheres.");
			return;
		}
		
		SphereData curSphereData = GetData(firstID);
        if (curSphereData == null)
        {
            log.Warning("Could not get sphere data for sphere with id: " + firstID);
            return;
        }

        curSphereData.curMaxPop = curSphereData.geoLocPop;
        UpdatePops(curSphereData);
		
		log.Info("First owned sphere: " + curSphereData.name + " max pop: " + curSphereData.curMaxPop + " max non-native: " + curSphereData.curMaxNonNativePop + " max native: " + curSphereData.curMaxNativePop);
		
		GUITravelWidget.InitializeTravelButtonData();
	}
	
	/// <summary>
	/// Picks the min cap for the current SystemSpec level; any level other than Low or Medium takes
	/// the high values. GetMaxPop chooses the max cap the same way.
	/// </summary>
	public static int GetMinPop(SphereData sphere_data)
	{
		if(SystemSpec.sysLevel == SystemLevel.Low)
			return sphere_data.lowSpecMinPop;
		else if(SystemSpec.sysLevel == SystemLevel.Medium)
			return sphere_data.medSpecMinPop;
		else
			return sphere_data.highSpecMinPop;
	}
	
	public static int GetMaxPop(SphereData sphere_data)
	{
		if(SystemSpec.sysLevel == SystemLevel.Low)
			return sphere_data.lowSpecMaxPop;
		else if(SystemSpec.sysLevel == SystemLevel.Medium)
			return sphere_data.medSpecMaxPop;
		else
			return sphere_data.highSpecMaxPop;
	}
	
	/// <summary>
	/// Returns null both for an unknown ID and for a sphere whose bundle is not loaded.
	/// </summary>
	public static UnityEngine.Object GetMainAsset(int sphere_id)
	{
		foreach(var foundResult in sphereData)
		{
			if(foundResult.sphereID == sphere_id)
				return foundResult.mainAsset;
		}
		
		return null;
	}
	
	/// <summary>
	/// Logs a warning when the list is empty but still scans, returning null when no record has the
	/// ID.
	/// </summary>
	public static SphereData GetData(int sphere_id)
	{		
		if(sphereData.Count == 0)
		{
			log.Warning("Tried to get sphere data before we have it!");
		}
		
		foreach(var foundResult in sphereData)
		{
			if(foundResult.sphereID == sphere_id)
				return foundResult;
		}
		
		return null;
	}
	
	public static bool IsSphereInList(int sphere_id)
	{
		foreach(var foundResult in sphereData)
		{
			if(foundResult.sphereID == sphere_id)
				return true;
		}
		return false;
	}
	
	public static int GetIDForName(string name)
	{
		foreach(var foundResult in sphereData)
		{
			// Matches by substring of the bundle URL, so the first sphere whose URL contains the
			// name wins. A sphere added by ID only has no URL yet and is skipped.
			if(foundResult.bundleURL != null && foundResult.bundleURL.Contains(name))
				return foundResult.sphereID;
		}
		return -1;
	}
		
	/// <summary>
	/// The new record holds only its ID. UpdateSpheres fills in the rest when server data for that
	/// ID arrives, because it reuses an existing record with a matching ID.
	/// </summary>
	public static void AddID(int sphere_id)
	{
		//Check to see if we already have this ID in the list!!!
		if(IsSphereInList(sphere_id))
			return;
		
		SphereData newSphereData = new SphereData();
		newSphereData.sphereID = sphere_id;
		newSphereData.mainAsset = null;
		newSphereData.assetBundle = null;
		sphereData.Add(newSphereData);
	}
	
	/// <summary>
	/// Every record with the ID gets the bundle, with its main asset cached alongside.
	/// </summary>
	public static void UpdateBundle(int sphere_id, AssetBundle asset_bundle)
	{
		foreach(var foundResult in sphereData)
		{
			if(foundResult.sphereID == sphere_id)
			{
				foundResult.assetBundle = asset_bundle;
				foundResult.mainAsset = asset_bundle.mainAsset;
			}
		}
	}
	
	/// <summary>
	/// Unload(true) also destroys objects loaded from the bundle, and the cached main asset is
	/// cleared along with it.
	/// </summary>
	public static void UnloadSphere(int sphere_id)
	{
		foreach(var foundResult in sphereData)
		{
			if(foundResult.sphereID == sphere_id)
			{
				foundResult.mainAsset = null;
				if(foundResult.assetBundle != null)
				{
					foundResult.assetBundle.Unload(true);
					foundResult.assetBundle = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Counts for-sale spheres, draws an index from 0 to count-1, then walks the list again to
	/// return the sphere at that position among the for-sale ones. For example, for-sale IDs 2, 4
	/// and 9 with a draw of 1 give 4. With nothing for sale, the second pass finds no match and the
	/// current sphere is returned.
	/// </summary>
	public static int GetRandomForSaleSphereID()
	{
		int cnt = 0;
		foreach(var result in sphereData)
		{
			if(result.forSale)
			cnt++;
		}
		
		int randomPick = UnityEngine.Random.Range(0, cnt);
		
		cnt = 0;
		foreach(var result in sphereData)
		{
			if(result.forSale)
			{
				if(randomPick == cnt)
					return result.sphereID;
				cnt++;
			}
		}
		return SphereManager.GetCurrentSphere();
	}
	
	/// <summary>
	/// Uses the same two-pass draw over owned spheres, leaving out the current one. If no other
	/// sphere is owned, the current ID comes back.
	/// </summary>
	public static int GetRandomOwnedSphereID()
	{
		int cnt = 0;
		int current_id = SphereManager.GetCurrentSphere();
		foreach(var result in sphereData)
		{
			if(result.sphereID == current_id)
				continue;
			if(UserManager.MyUser.OwnsSphere(result.sphereID))
				cnt++;
		}
		
		int randomPick = UnityEngine.Random.Range(0, cnt);
		
		cnt = 0;
		foreach(var result in sphereData)
		{
			if(UserManager.MyUser.OwnsSphere(result.sphereID))
			{
				if(result.sphereID == current_id) continue; //Continue to next iteration
				if(randomPick == cnt)
					return result.sphereID;
				cnt++;
			}
		}
		return current_id;
	}
	
	public static void SetTraveledTo(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				result.traveledTo = true;
		}
	}
	
	/// <summary>
	/// With coming_soon true, every record is cleared. With false, only spheres not marked coming
	/// soon are cleared, so the coming-soon rotation keeps its own history.
	/// </summary>
	public static void ResetTraveledTo(bool coming_soon)
	{
		foreach(var result in sphereData)
		{
			if(coming_soon && result.comingSoon)
			{
				result.traveledTo = false;
			}
			else if(!result.comingSoon)
			{
				result.traveledTo = false;
			}
		}
	}
	
	static float minTimeToVisitComingSoonSphere = 300f;//5 minutes
	static float maxTimeToVisitComingSoonSphere = 360f;//6 minutes
	/// <summary>
	/// Idle seconds that both keyboard and mouse must reach before a coming-soon sphere is chosen;
	/// it stays -1 until Init draws it.
	/// </summary>
	static float timeToVisitComingSoonSphere = -1f;
	/// <summary>
	/// The threshold that last fired, or -1. It is used to notice that the user became active
	/// again.
	/// </summary>
	static float lastTimeToVisitComingSoonSphere = -1f; 
	
	/// <summary>
	/// Returns a coming-soon sphere ID once both idle timers reach the threshold, otherwise -1.
	/// Spheres not yet traveled to are preferred; once all have been visited, every traveledTo flag
	/// is cleared and all coming-soon spheres are offered again.
	/// </summary>
	private static int CheckTravelToComingSoonSphere()
	{
		if(InputManager.timeSinceAnyKeyPress >= timeToVisitComingSoonSphere
			&& InputManager.timeSinceMouseMovement >= timeToVisitComingSoonSphere)
		{
			//RESET!!!
			lastTimeToVisitComingSoonSphere = timeToVisitComingSoonSphere;
			// The next threshold is pushed past the current idle time, so another pick needs a
			// further 300 to 360 idle seconds. For example, idle times of 310 and 305 against a
			// threshold of 305 fire, and with a draw of 330 the next threshold is 640.
			float max = Mathf.Max(InputManager.timeSinceAnyKeyPress, InputManager.timeSinceMouseMovement);
			timeToVisitComingSoonSphere = max + UnityEngine.Random.Range(minTimeToVisitComingSoonSphere, maxTimeToVisitComingSoonSphere);
			
			//Calculate which sphere to visit ... must be one the player NEVER visited and is coming soon
			List<int> availableComingSoonSpheres = new List<int>();
			
			foreach(var result in sphereData)
			{
				if(!result.traveledTo && result.comingSoon)
					availableComingSoonSpheres.Add(result.sphereID);
			}
			
			if(availableComingSoonSpheres.Count <= 0) //Visited all the coming soon destinations!!!
			{
				ResetTraveledTo(true);
				foreach(var result in sphereData)
				{
					if(result.comingSoon)
						availableComingSoonSpheres.Add(result.sphereID);
				}
			}
			
			if(availableComingSoonSpheres.Count > 0)
			{
				int randomPick = UnityEngine.Random.Range(0, availableComingSoonSpheres.Count);
				return availableComingSoonSpheres[randomPick];
			}
		}
		else
		{
			//Let's RESET since human pressed keys during the given time!!!!
			if(InputManager.timeSinceAnyKeyPress < lastTimeToVisitComingSoonSphere
				&& InputManager.timeSinceMouseMovement < lastTimeToVisitComingSoonSphere)
			{
				// Both idle times are now below the threshold that last fired, so the user was
				// active. Start over with a fresh threshold measured from zero idle time.
				timeToVisitComingSoonSphere = UnityEngine.Random.Range(minTimeToVisitComingSoonSphere, maxTimeToVisitComingSoonSphere);
				lastTimeToVisitComingSoonSphere = -1;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Prefers a coming-soon sphere when the idle check fires. Otherwise it picks randomly among
	/// owned spheres not yet traveled to, and returns the current sphere when nothing is owned.
	/// </summary>
	public static int GetRandomOwnedSphereForAutoTravel()
	{
		//Check first to see if we go to a destination that the user has not
		///traveled to AND is note early access...!!!! 5 minutes of pressing ANY keys resets the timer!!!!
		int comingSoonSphereID = CheckTravelToComingSoonSphere();
		// Only IDs above zero are taken; -1 means the idle check did not fire.
		if(comingSoonSphereID > 0)
		{
			return comingSoonSphereID;
		}
		
		if(UserManager.MyUser.OwnedSphereIds == null || UserManager.MyUser.OwnedSphereIds.Count <= 0)
			return SphereManager.GetCurrentSphere();
		
		List<int> notTraveledToIDs = new List<int>();
		foreach(int sphere_id in UserManager.MyUser.OwnedSphereIds)
		{
			// The whale sphere is never chosen for auto travel.
			if(sphere_id == DatabaseManager.JALAPAGOS_SPHERE_ID)
				continue;
			SphereData result = GetData(sphere_id);

			// An owned ID missing from sphereData (GetData returns null) is skipped.
			if(result != null && !result.traveledTo)
				notTraveledToIDs.Add(result.sphereID);
		}
		
		// When every eligible owned sphere has been visited, the non-coming-soon flags are cleared
		// and the list is refilled with all owned spheres that have records, minus the excluded
		// ID.
		if(notTraveledToIDs.Count <= 0)
		{
			//Reset all sphere IDs since we obviously have traveled to them all!!!
			ResetTraveledTo(false);
			foreach(int sphere_id in UserManager.MyUser.OwnedSphereIds)
			{
				if(sphere_id == DatabaseManager.JALAPAGOS_SPHERE_ID || GetData(sphere_id) == null)
					continue;
			
				notTraveledToIDs.Add(sphere_id);
			}
		}
		
		int randomPick = UnityEngine.Random.Range(0, notTraveledToIDs.Count);
		// A pick equal to the current sphere moves to the next entry, wrapping to the first. For
		// example, the list 3, 5, 8 with current 8 at index 2 moves to index 0 and returns 3.
		if(notTraveledToIDs[randomPick] == SphereManager.GetCurrentSphere())
		{
			//If we randomly pick the sphere we are already in, then let's just move ONE position in our owned spheres array!!!
			randomPick++;
			if(randomPick >= notTraveledToIDs.Count)
			{
				//Reset if over!!!
				randomPick = 0;
			}
		}
		
		return notTraveledToIDs[randomPick];
	}
	
	/// <summary>
	/// Clears the flag on every sphere so visitor picks can use them all again.
	/// </summary>
	public static void ResetNoVisitors()
	{
		foreach(var foundResult in sphereData)
		{
			foundResult.noVisitors = false;
		}
	}
	
	public static void SetNoVisitors(int sphere_id)
	{
		foreach(var foundResult in sphereData)
		{
			if(foundResult.sphereID == sphere_id)
				foundResult.noVisitors = true;
		}
	}
	
	/// <summary>
	/// Counts the eligible for-sale spheres two ways: all of them, and those without noVisitors. If
	/// eligible spheres exist but all are flagged, the flags are cleared and the method calls
	/// itself once; that call then sees them unflagged. The draw then works like
	/// GetRandomForSaleSphereID.
	/// </summary>
	public static int GetRandomForSaleSphereIDForVisitors()
	{
		int cnt = 0;
		int forSaleCnt = 0;
		foreach(var result in sphereData)
		{
			if(result.forSale && result.sphereID != galleryBaseSphereID && result.sphereID != 7) //never visit account sphere!!!
			{
				forSaleCnt++;
				if(!result.noVisitors)
					cnt++;
			}
		}
		
		//If we have for sale spheres, but no available to visit for vists...we need to reset counts!!! Then pick a random sphere again...
		if(forSaleCnt > 0 && cnt <= 0)
		{
			ResetNoVisitors();
			return GetRandomForSaleSphereIDForVisitors();
		}
		
		int randomPick = UnityEngine.Random.Range(0, cnt);
		
		cnt = 0;
		foreach(var result in sphereData)
		{
			if(result.forSale && !result.noVisitors && result.sphereID != galleryBaseSphereID && result.sphereID != 7)
			{
				if(randomPick == cnt)
					return result.sphereID;
				cnt++;
			}
		}
		return SphereManager.GetCurrentSphere();
	}
	
	/// <summary>
	/// Uses the same scheme over owned spheres; ID 7 is excluded here but the gallery base is not.
	/// </summary>
	public static int GetRandomOwnedSphereIDForVisitors()
	{
		int cnt = 0;
		int ownedCnt = 0;
		foreach(var result in sphereData)
		{
			if(UserManager.MyUser.OwnsSphere(result.sphereID) && result.sphereID != 7) //never visit account sphere!!!
			{
				ownedCnt++;
				if(!result.noVisitors)
					cnt++;
			}
		}
		
		//If we have owned spheres, but no available to visit for vists...we need to reset counts!!! Then pick a random sphere again...
		if(ownedCnt > 0 && cnt <= 0)
		{
			ResetNoVisitors();
			return GetRandomOwnedSphereIDForVisitors();
		}
		
		int randomPick = UnityEngine.Random.Range(0, cnt);
		
		cnt = 0;
		foreach(var result in sphereData)
		{
			if(UserManager.MyUser.OwnsSphere(result.sphereID) && !result.noVisitors && result.sphereID != 7)
			{
				if(randomPick == cnt)
					return result.sphereID;
				cnt++;
			}
		}
		return SphereManager.GetCurrentSphere();
	}
	

	
	/// <summary>
	/// The getters that follow each return their own default for an unknown ID: this name, a price
	/// of 0, comingSoon true, the "Blu" location, the reef image, and available false.
	/// </summary>
	public static string GetName(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.name;
		}
		
		return "Default Environment";
	}
	
	public static int GetPrice(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.price;
		}
		
		return 0;
	}
	
	public static bool IsSphereComingSoon(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.comingSoon;
		}
		
		return true;
	}
	
	public static string GetGeoLocation(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.geoLocation;
		}
		
		return "Blu";
	}
	
	/// <summary>
	/// Unlike the plain getters, this scans the whole list and keeps the last match.
	/// </summary>
	public static string GetGeoLocationSphereName(int sphere_id)
	{
		string result_name = "Default Environment";
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
			{
				// The gallery base shows its bare name without the geo-location prefix.
				if(result.sphereID == galleryBaseSphereID) //GALLERY BASE SET IS EQUAL TO OCEAN(Coral Reef)
					result_name = result.name;
				else
					result_name = result.geoLocation + ": " + result.name;
			}
		}
		
		return result_name;
	}
	
	public static string GetRoamingImage(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.roamingImage;
		}
		
		return "roamingdestinationbtn-reef.png";
	}
	
	public static bool GetAvailable(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.available;
		}
		
		return false;
	}
	
	public static bool GetCurrentAvailable()
	{
		return GetAvailable(SphereManager.GetCurrentSphere());
	}
	
	/// <summary>
	/// Ownership is reported only for IDs that have a record, so an owned ID without one yields
	/// false.
	/// </summary>
	public static bool GetOwned(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return UserManager.MyUser.OwnsSphere(result.sphereID);
		}
		
		return false;
	}
	
	public static int GetTotalSpheresOwned()
	{
		return UserManager.MyUser.OwnedSphereIds != null ? UserManager.MyUser.OwnedSphereIds.Count : 0;
	}
	
	/// <summary>
	/// Returns the first ID in ownership order, skipping the gallery base unless allowGallery is
	/// set. It returns -1 when ownership is null or nothing qualifies.
	/// </summary>
	public static int GetFirstOwned(bool allowGallery)
	{
		if(UserManager.MyUser.OwnedSphereIds == null)
			return -1;
		
		foreach(int sphereID in UserManager.MyUser.OwnedSphereIds)
		{
			if(allowGallery || sphereID != galleryBaseSphereID)
				return sphereID;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns the first owned non-gallery sphere that has a record and has not failed to load, or
	/// -1.
	/// </summary>
	public static int GetAnyValidSphere(bool not_gallery)
	{
		if(UserManager.MyUser.OwnedSphereIds == null)
			return -1;
		
		foreach(int sphereID in UserManager.MyUser.OwnedSphereIds)
		{
			if(sphereID != galleryBaseSphereID)
			{
				SphereData curData = GetData(sphereID);
				if(curData != null && !curData.failedToLoad)
					return sphereID;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Compares counts only: the result is true when the number of owned IDs equals the number of
	/// sphere records.
	/// </summary>
	public static bool AreAllEnvOwned()
	{
		return (UserManager.MyUser.OwnedSphereIds != null && sphereData.Count == UserManager.MyUser.OwnedSphereIds.Count);
	}
	
	public static void OverrideSpherePrice(int sphere_id, int price)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				result.price = price;
		}
	}
	
	public static bool GetCurrentOwned()
	{
		return GetOwned(SphereManager.GetCurrentSphere());
	}
	
	/// <summary>
	/// Builds a new list with the ID added and assigns it to the user, leaving the previous list
	/// object unchanged; an ID already owned is not added twice. The travel buttons are refreshed
	/// either way.
	/// </summary>
	public static void SetOwned(int sphere_id)
	{
        PelranoLog.Ben("SPHEREDATAMANGER - SET OWNED SPHERE = " + sphere_id);
        PelranoLog.Ben("SPHEREDATAMANGER - SET OWNED SPHERE = " + sphere_id);
        PelranoLog.Ben("SPHEREDATAMANGER - SET OWNED SPHERE = " + sphere_id);
        if (UserManager.MyUser.OwnedSphereIds == null || !UserManager.MyUser.OwnedSphereIds.Contains(sphere_id))
		{
			List<int> newOwned;
			if(UserManager.MyUser.OwnedSphereIds == null)
				newOwned = new List<int>();
			else	
				newOwned = new List<int>(UserManager.MyUser.OwnedSphereIds);
			
			newOwned.Add(sphere_id);
			UserManager.MyUser.OwnedSphereIds = newOwned;
		}
		
		GUITravelWidget.UpdateTravelButtonArrayOnTravel(sphere_id);
	}
	
	public static string GetBundleURL(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.bundleURL;
		}
		
		return null;
	}
	
	public static int GetStartingSetID(int sphere_id)
	{
		foreach(var result in sphereData)
		{
			if(result.sphereID == sphere_id)
				return result.startingSetID;
		}
		
		return -1;
	}
	
	public static int GetCurrentStartingSetID()
	{
		return GetStartingSetID(SphereManager.GetCurrentSphere());
	}
	
	/// <summary>
	/// Raises the cap by one and recomputes the derived counts. DecMaxPop lowers it the same way
	/// but never below 1.
	/// </summary>
	public static void IncMaxPop(SphereData sphere_data)
	{
		sphere_data.curMaxPop++;
		UpdatePops(sphere_data);
		DebugDisplay.AddDebugText("Incremented Sphere MAX POPULATION :: " + sphere_data.curMaxPop);
	}
	
	public static void DecMaxPop(SphereData sphere_data)
	{
		sphere_data.curMaxPop--;
		if(sphere_data.curMaxPop < 1)
			sphere_data.curMaxPop = 1;			
		UpdatePops(sphere_data);
		DebugDisplay.AddDebugText("Decremented Sphere MAX POPULATION :: " + sphere_data.curMaxPop);
	}
	
	/// <summary>
	/// Splits curMaxPop into non-native and native caps, then takes a visitor share of each; the
	/// int casts truncate. For example, a cap of 10 with non-native 0.3 and both owned shares at
	/// 0.5 gives non-native 3, native 7, native visitors 3 and non-native visitors 1.
	/// </summary>
	public static void UpdatePops(SphereData sphere_data)
	{
		sphere_data.curMaxNonNativePop = (int)(sphere_data.nonNativePercentage * sphere_data.curMaxPop);
		sphere_data.curMaxNativePop = sphere_data.curMaxPop - sphere_data.curMaxNonNativePop;
		
		sphere_data.curMaxNativeVisitorsPop = (int)(sphere_data.ownedNativePercentage * sphere_data.curMaxNativePop);
		sphere_data.curMaxNonNativeVisitorsPop = (int)(sphere_data.ownedNonNativePercentage * sphere_data.curMaxNonNativePop);
		
		UpdateNativeVariantWeightCnts(sphere_data);
	}
	
	/// <summary>
	/// Sums the weights of the sphere's critter items. Items marked mustPurchaseToSpawn count only
	/// in a true-blu sphere, and only when the variant has an owned ID above 0.
	/// </summary>
	public static void UpdateTotalVariantWeight(SphereData sphere_data)
	{
		int weightCnt = 0;
		int totalWeight = 0;
		
		foreach(ItemData curData in DatabaseManager.itemData)
		{
			if(curData.sphereID == sphere_data.sphereID && curData.type == ItemType.CRITTER)
			{
				//Make sure this critter is not limited... if so, only count towards the total weight if we have one!!!
				bool limitedObjectStatus = true;
				if(curData.mustPurchaseToSpawn)
				{
					limitedObjectStatus = false;
						
					if(sphere_data.isTrueBlu)
					{
						int ownedID = DatabaseManager.GetOwnedIDForVariantID(curData.variantID);
						
						if(ownedID > 0)
						{
							limitedObjectStatus = true;
						}
					}
				}
				
				//If not limited at all OR we are looking in a true_blu sphere and have a native instance of this critter...we can keep it in our count of critters!
				if(limitedObjectStatus)
				{
					weightCnt++;
					totalWeight += curData.weight;
				}
			}
		}
		
		sphere_data.totalVariantWeight = totalWeight;
	}
	
	/// <summary>
	/// For each countable item of the sphere, sets weightSatisfiedCnt to the floor of its weight
	/// share times the native cap, plus one, so every such item targets at least one. For example,
	/// weight 2 out of 10 with a native cap of 7 gives floor(1.4) + 1 = 2.
	/// </summary>
	public static void UpdateNativeVariantWeightCnts(SphereData sphere_data)
	{
		bool forcedRecalc = false;
		if(sphere_data.totalVariantWeight <= 0)
		{
			UpdateTotalVariantWeight(sphere_data);
			forcedRecalc = true;
		}
		
		foreach(ItemData curData in DatabaseManager.itemData)
		{
			if(curData.sphereID == sphere_data.sphereID)
			{
				//Make sure this critter is not limited... if so, only count towards the total weight if we have one!!!
				bool limitedObjectStatus = true;
				if(curData.mustPurchaseToSpawn)
				{
					limitedObjectStatus = false;
						
					if(sphere_data.isTrueBlu)
					{
						int ownedID = DatabaseManager.GetOwnedIDForVariantID(curData.variantID);
						
						if(ownedID > 0)
						{
							limitedObjectStatus = true;
						}
					}
				}
				
				//If not limited at all OR we are looking in a true_blu sphere and have a native instance of this critter...we can keep it in our count of critters!
				if(limitedObjectStatus)
				{
					int prevSatisfiedCnt = curData.weightSatisfiedCnt;
					{
						// Each item's share is cached. It is recomputed only when the total was
						// just rebuilt or the item has no share yet.
						if(forcedRecalc || curData.percentage <= 0)
							curData.percentage = ((float)curData.weight)/((float)sphere_data.totalVariantWeight);
						curData.weightSatisfiedCnt = Mathf.FloorToInt(curData.percentage * sphere_data.curMaxNativePop);
						curData.weightSatisfiedCnt++;		
						// A rise in the target count clears weightWasSatisfied; an unchanged or
						// lower target leaves it as it is.
						if(prevSatisfiedCnt < curData.weightSatisfiedCnt && curData.weightWasSatisfied)
							curData.weightWasSatisfied = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Creates or updates one record per server hash, keyed by "sphereid". Values are read with
	/// direct casts, so every key read here must be present with the matching type. Existing
	/// records keep runtime fields such as traveledTo, but their cap is reset from the spec level.
	/// </summary>
	public static void UpdateSpheres(ArrayList spheres)
	{	
		foreach(Hashtable dataHash in spheres)
		{
			int sphere_id = (int)dataHash["sphereid"];
			SphereData data = null;
			foreach(var foundResult in sphereData)
			{
				if(foundResult.sphereID == sphere_id)
					data = foundResult;
			}
			if(data == null)
			{				
				data = new SphereData();
				sphereData.Add(data);
			}
			data.sphereID = sphere_id;
			
			data.name = (string)dataHash["name"];		
			
			data.geoLocation = (string)dataHash["geolocation"];
			data.roamingImage = (string)dataHash["roamingimage"];
			data.startingSetID = (int)dataHash["startingsetid"];
			data.imageURL = (string)dataHash["image"];
			
			//Spec Min Max Pops!!!
			data.lowSpecMinPop = (int)dataHash["lowspecminpop"];
			data.lowSpecMaxPop = (int)dataHash["lowspecmaxpop"];
			data.medSpecMinPop = (int)dataHash["medspecminpop"];
			data.medSpecMaxPop = (int)dataHash["medspecmaxpop"];
			data.highSpecMinPop = (int)dataHash["highspecminpop"];
			data.highSpecMaxPop = (int)dataHash["highspecmaxpop"];
			
			data.geoLocPop = (int)dataHash["geolocpop"];
			
			// Percent fields arrive as whole ints and are stored as fractions.
			float tempVal = (int)dataHash["roamerpercentage"];
			data.nonNativePercentage = tempVal/100.0f; //convert percentage to per... as a float value
			tempVal = (int)dataHash["ownednativepercent"];
			data.ownedNativePercentage = tempVal/100.0f;
			tempVal = (int)dataHash["ownednonnativepercent"];
			data.ownedNonNativePercentage = tempVal/100.0f;
			
			data.isTrueBlu = (bool)dataHash["trueblu"];
			
			data.forSale = (bool)dataHash["forsale"];
			data.comingSoon = (bool)dataHash["comingsoon"];

			
			//User Selectable Specs Levels!!!
			data.specMinPop = GetMinPop(data);
			data.specMaxPop = GetMaxPop(data);
			
			// The gallery base starts at the spec maximum; every other sphere starts at the spec
			// minimum.
			if(sphere_id == galleryBaseSphereID)
			{
				data.curMaxPop = data.specMaxPop;
			}else{
				data.curMaxPop = data.specMinPop;
			}

			// Derived counts are recomputed after the cap is set, so the item targets use the new
			// native cap.
			UpdatePops(data);
			
			data.price = (int)dataHash["price"];
			
			// Every sphere in the server list is marked available.
			data.available = true;
			
			data.bundleURL = (string)dataHash["bundleurl"];
			
			// Backslashes are stripped from the bundle URL.
			if(data.bundleURL != null)
				data.bundleURL = data.bundleURL.Replace("\\", string.Empty);
		}
		
		// The travel buttons are rebuilt once, after the whole list has been processed.
		GUITravelWidget.UpdateTravelButtonArray();
	}
	
	public static void UpdateAllSpheres(ArrayList spheres)
	{
		log.Trace("UPDATE ALL SPHERES");
		UpdateSpheres(spheres);
	}
}

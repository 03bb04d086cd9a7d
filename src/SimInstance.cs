using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the critter simulation: nothing swims, is rendered or animated. It keeps the
/// critters in the current sphere, each a GameObject carrying a CritterInfo and a name label; a
/// critter enters from DynamicCritterManager's queue and stays until it leaves or the sphere is
/// unloaded. The sphere runs it each frame through UpdateSim. Every entry and exit is logged and
/// reported to DatabaseManager (and to WaldoManager for roamers and visitors).
/// </summary>
public class SimInstance
{
	private static Log log = Log.GetLog(typeof(SimInstance).FullName);

	private static SimInstance instance;
	public static SimInstance Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SimInstance();
			}
			return instance;
		}
	}

	/// <summary>
	/// Seconds a leaving critter takes to swim out.
	/// </summary>
	public float swimOutTime = 3f;

	public List<CritterInfo> critters = new List<CritterInfo>();
	public float realTimeRunningSimInSphere = 0f;
	private int nextMasterIndex = 0;

	public int crittersInPopulation
	{
		get { return critters.Count; }
	}

	public bool IsSimPaused()
	{
		return DynamicCritterManager.paused;
	}

	/// <summary>
	/// owned_id is -1 for a critter nobody owns. A visitor's name comes from WaldoManager, an
	/// owned critter's from its owned item.
	/// </summary>
	public CritterInfo EnterScene(int variant_id, int owned_id, WaldoData waldo_data)
	{
		string variant_name = DatabaseManager.GetVariantName(variant_id);
		if (string.IsNullOrEmpty(variant_name))
		{
			variant_name = "Variant " + variant_id;
		}
		GameObject critter_object = new GameObject(variant_name);
		CritterInfo critter = critter_object.AddComponent<CritterInfo>();
		critter.critterObject = critter_object;
		critter.dbVariantID = variant_id;
		critter.dbOwnedID = owned_id > 0 ? owned_id : -1;
		critter.waldoData = waldo_data;
		critter.masterIndex = nextMasterIndex++;
		if (waldo_data != null)
		{
			waldo_data.masterIndex = critter.masterIndex;
		}

		string fish_name = (waldo_data != null && waldo_data.isWanderer) ? WaldoManager.GetWandererName(waldo_data) : DatabaseManager.GetOwnedItemName(critter.dbOwnedID);
		critter.fishNameObject = critter_object.AddComponent<FishNameLabel>();
		critter.fishNameObject.critter = critter;
		critter.hasName = !string.IsNullOrEmpty(fish_name);
		if (critter.hasName)
		{
			critter.fishNameObject.UpdateCritterNameText(fish_name);
		}

		// Reported before it is counted, so the first critter of a variant is seen as new.
		DatabaseManager.ItemEnteredScene(critter);
		critters.Add(critter);
		log.Info(Describe(critter) + " entered the sphere");
		return critter;
	}

	/// <summary>
	/// The critter swims out over swimOutTime seconds, or goes at once with immediately. roaming
	/// marks an owned critter going off to roam other spheres; destination_sphere is -1 for none.
	/// </summary>
	public void LeaveScene(CritterInfo critter, bool roaming, int destination_sphere, bool immediately)
	{
		if (critter == null || critter.isLeaving)
		{
			return;
		}
		critter.isLeaving = true;
		critter.leaveTimeLeft = immediately ? 0f : swimOutTime;
		log.Info(Describe(critter) + (roaming ? " is roaming out of the sphere" : " is leaving the sphere"));
		if (immediately)
		{
			RemoveCritter(critter, true);
		}
	}

	public void ForceRemoveCritters()
	{
		// The sim has not run in the next sphere yet, so nothing reports the removals as arrivals
		// or departures of the user's critters.
		realTimeRunningSimInSphere = 0f;
		foreach (CritterInfo critter in critters.ToArray())
		{
			RemoveCritter(critter, false);
		}
		log.Info("All critters removed from the sphere");
	}

	/// <summary>
	/// Owned critters that are not visitors leave at once (for a change of user).
	/// </summary>
	public void ForceAllLocallyOwnedCrittersToLeave()
	{
		foreach (CritterInfo critter in critters.ToArray())
		{
			if (critter.dbOwnedID > 0 && (critter.waldoData == null || !critter.waldoData.isWanderer))
			{
				LeaveScene(critter, false, -1, true);
			}
		}
	}

	public void UpdateSim(float dt)
	{
		if (IsSimPaused())
		{
			return;
		}
		realTimeRunningSimInSphere += dt;
		foreach (CritterInfo critter in critters.ToArray())
		{
			critter.lifetime += dt;
			if (critter.isLeaving)
			{
				critter.leaveTimeLeft -= dt;
				if (critter.leaveTimeLeft <= 0f)
				{
					RemoveCritter(critter, true);
				}
			}
		}
		CritterInfo followed = SimManager.GetCritterForCameraTarget();
		if (followed != null)
		{
			CritterAnimationBase.animationString = followed.critterObject.name + " :: " + (followed.isLeaving ? SwimBehaviorType.SWIM_TO_POINT : SwimBehaviorType.SWIM_FREE);
			CritterAnimationBase.animationTime = followed.lifetime.ToString("0.00");
		}
	}

	public CritterInfo GetCritterInfoFromIndex(int master_index)
	{
		foreach (CritterInfo critter in critters)
		{
			if (critter.masterIndex == master_index)
			{
				return critter;
			}
		}
		return null;
	}

	public CritterInfo GetCritterWithVariantId(int variant_id)
	{
		foreach (CritterInfo critter in critters)
		{
			if (!critter.isLeaving && critter.dbVariantID == variant_id)
			{
				return critter;
			}
		}
		return null;
	}

	public CritterInfo GetOwnedCritterWithOwnedID(int owned_id)
	{
		if (owned_id <= 0)
		{
			return null;
		}
		foreach (CritterInfo critter in critters)
		{
			if (critter.dbOwnedID == owned_id)
			{
				return critter;
			}
		}
		return null;
	}

	public int GetNumCrittersOfVariantInPopulation(int variant_id)
	{
		int count = 0;
		foreach (CritterInfo critter in critters)
		{
			if (critter.dbVariantID == variant_id)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Adds, for each variant in the sphere, its number of critters (keyed by the variant id).
	/// </summary>
	public void GetVariantCountsInScene(Hashtable counts)
	{
		foreach (CritterInfo critter in critters)
		{
			counts[critter.dbVariantID] = counts.ContainsKey(critter.dbVariantID) ? (int)counts[critter.dbVariantID] + 1 : 1;
		}
	}

	/// <summary>
	/// With camera_moves_on, a camera following the critter moves on to another.
	/// </summary>
	private void RemoveCritter(CritterInfo critter, bool camera_moves_on)
	{
		if (!critters.Remove(critter))
		{
			return;
		}
		string description = Describe(critter);
		DatabaseManager.ItemExitedScene(critter.dbOwnedID, critter.dbVariantID);
		if (critter.waldoData != null)
		{
			WaldoManager.RemoveWaldo(critter.masterIndex);
		}
		CameraManager.CritterLeft(critter.critterObject, camera_moves_on);
		log.Info(description + " left the sphere");
		Object.Destroy(critter.critterObject);
	}

	private string Describe(CritterInfo critter)
	{
		string kind = "Critter";
		if (critter.waldoData != null)
		{
			kind = critter.waldoData.isWanderer ? "Visitor" : "Roamer";
		}
		string text = kind + " " + critter.critterObject.name + " (variant " + critter.dbVariantID;
		if (critter.dbOwnedID > 0)
		{
			text += ", owned " + critter.dbOwnedID;
		}
		if (critter.hasName)
		{
			text += ", \"" + critter.fishNameObject.nameText + "\"";
		}
		int user_id = (critter.waldoData != null && critter.waldoData.isWanderer) ? WaldoManager.GetWandererUserID(critter.waldoData) : -1;
		if (user_id != -1)
		{
			text += ", of user " + user_id;
		}
		return text + ")";
	}
}

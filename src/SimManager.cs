using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks critters for the camera and tells which critter the camera follows.
/// </summary>
public class SimManager
{
	/// <summary>
	/// A random critter that is not leaving, or null if there is none. With avoid_current the
	/// followed critter is left out while there is another; with owned_only only owned critters
	/// count.
	/// </summary>
	public static GameObject GetRandomCameraTarget(bool avoid_current, bool owned_only)
	{
		GameObject current = CameraManager.GetCurrentTarget();
		List<GameObject> candidates = new List<GameObject>();
		foreach (CritterInfo critter in SimInstance.Instance.critters)
		{
			if (!critter.isLeaving && (!owned_only || critter.dbOwnedID > 0))
			{
				candidates.Add(critter.critterObject);
			}
		}
		if (avoid_current && candidates.Count > 1)
		{
			candidates.Remove(current);
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// The critter the camera follows, or null when it follows none.
	/// </summary>
	public static CritterInfo GetCritterForCameraTarget()
	{
		GameObject target = CameraManager.GetCurrentTarget();
		if (target == null)
		{
			return null;
		}
		return target.GetComponent<CritterInfo>();
	}
}

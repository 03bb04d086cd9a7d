/*
 * Holds inspector-set critter lists per level for snapshots. The Singleton stays null until Awake
 * runs.
 */
using UnityEngine;

[System.Serializable]
public class SnapshotData
{
    public string levelName;
    public TESTCrittersInSphere []critters;
}

public class SnapshotSetup : MonoBehaviour {

    private static SnapshotSetup singleton = null;
    public static SnapshotSetup Singleton
    {
        get { return singleton; }
    }
    
    private void Awake() {
        singleton = this;   
    }

    public SnapshotData[] snapShotLevelData;
	
    /// <summary>
    /// Returns the first entry whose levelName appears inside the current sphere's bundle URL, or
    /// null. Order matters: a URL containing "reefA" also matches an entry named "reef". Each call
    /// also clears takingSnapShot.
    /// </summary>
    public SnapshotData GetDataForCurrentLevel()
    {
        takingSnapShot = false;
        string currentLevel = SphereDataManager.GetBundleURL(SphereManager.GetCurrentSphere());
        foreach (SnapshotData snapShotData in snapShotLevelData)
        {
            if (currentLevel.Contains(snapShotData.levelName))
            {
                currentLevelName = snapShotData.levelName;
                return snapShotData;
            }
        }
        return null;
    }

    private string currentLevelName;
    /// <summary>
    /// This static flag is shared by every instance; this class only ever clears it.
    /// </summary>
    public static bool takingSnapShot = false;

	private void Update () {
	}
}

using UnityEngine;

/// <summary>
/// The loaded sphere. Loaded puts the downloaded level in place, makes it the sphere whose
/// populations count, raises sphereLoadedFinished with the previous sphere's id (0 on the first
/// load) and then does the arrival work: travel buttons, audio, post-load critters. UpdateSphere
/// runs the sphere's sim each frame.
/// </summary>
public class SphereInstance
{
	private static Log log = Log.GetLog(typeof(SphereInstance).FullName);

	public static SphereLoadedFinishedDelegate sphereLoadedFinished;

	private static SphereInstance instance;
	public static SphereInstance Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SphereInstance();
			}
			return instance;
		}
	}

	private GameObject levelObject;

	/// <summary>
	/// main_asset is the sphere bundle's main asset, a level prefab.
	/// </summary>
	public void Loaded(object main_asset, int prev_sphere_id)
	{
		int sphere_id = SphereManager.GetLoadingSphere();
		DestroyLevelObject();
		GameObject level_prefab = main_asset as GameObject;
		levelObject = level_prefab != null ? (GameObject)Object.Instantiate(level_prefab) : new GameObject();
		levelObject.name = "Sphere " + sphere_id;
		log.Info("Sphere loaded: " + SphereDataManager.GetName(sphere_id) + " (" + sphere_id + ")");

		DynamicCritterManager.InitCurrentSphere(sphere_id);
		if (sphereLoadedFinished != null)
		{
			sphereLoadedFinished(prev_sphere_id);
		}

		SphereDataManager.SetTraveledTo(sphere_id);
		if (prev_sphere_id <= 0)
		{
			SphereManager.LoadAudioBundles();
		}
		SphereManager.LoadCurrentLevelAudioBundles();
		SphereManager.SpawnPostLoadCritter();
		GUITravelWidget.UpdateTravelButtonArrayOnTravel(sphere_id);
	}

	public void DestroyLevelObject()
	{
		if (levelObject != null)
		{
			Object.Destroy(levelObject);
			levelObject = null;
		}
	}

	public void UpdateSphere()
	{
		if (levelObject == null)
		{
			return;
		}
		SimInstance.Instance.UpdateSim(Time.deltaTime);
		DynamicCritterManager.UpdatePopulation(Time.deltaTime);
	}
}

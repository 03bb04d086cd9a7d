using UnityEngine;

/// <summary>
/// The name label over a named critter. Only the followed critter is in view, so only its label
/// is drawn, above the middle of the view, while the fish-name setting is on.
/// </summary>
public class FishNameLabel : MonoBehaviour
{
	private static Log log = Log.GetLog(typeof(FishNameLabel).FullName);

	public CritterInfo critter;
	public string nameText = string.Empty;

	public void UpdateCritterNameText(string name)
	{
		nameText = name == null ? string.Empty : name;
		log.Trace("Name label of " + gameObject.name + ": " + nameText);
	}

	void OnGUI()
	{
		if (critter == null || !critter.hasName || GUIMasterManager.singleton == null || !GUIMasterManager.DisplayFishNameLabels())
		{
			return;
		}
		if (SimManager.GetCritterForCameraTarget() != critter)
		{
			return;
		}
		GUI.Label(new Rect(CameraManager.ScreenLeft + CameraManager.ScreenWidth / 2 - 100, CameraManager.ScreenVOffset + CameraManager.ScreenHeight / 2 - 60, 200, 20), nameText);
	}
}

/// <summary>
/// The camera between two spheres. It starts when the old sphere is unloaded and shows the travel
/// panel; once the new sphere is in place (and at least minTravelTime has passed) it fades to
/// black, hands the camera to the new sphere, fades back in and raises TravelFinished.
/// </summary>
public class TravelCameraMode : BaseCameraMode
{
	private static Log log = Log.GetLog(typeof(TravelCameraMode).FullName);

	private static TravelCameraMode singleton;
	public static TravelCameraMode Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = new TravelCameraMode();
			}
			return singleton;
		}
	}

	public event TravelFinishedDelegate TravelFinished;

	public float minTravelTime = 3f;
	public float arrivalFadeTime = 1f;

	private bool reloadingSameSphere = false;
	private bool arriving = false;

	public TravelCameraMode() : base(CameraType.TravelCamera)
	{
	}

	/// <summary>
	/// The sphere being left is also the one to come back to, so nothing is downloaded; the
	/// arrival sets the sphere's populations up again itself.
	/// </summary>
	public void ReloadingSameSphere()
	{
		reloadingSameSphere = true;
	}

	public void StartTravel()
	{
		timeActive = 0f;
		arriving = false;
		log.Info("Travel camera: traveling");
		GUIMasterManager.StartCameraFadeFromBlack(arrivalFadeTime, GUIGraffitiManager.StartTravelingIconFromFade, null);
	}

	public override void UpdateMode(float dt)
	{
		base.UpdateMode(dt);
		if (arriving || timeActive < minTravelTime || SphereManager.IsLoadingSphere())
		{
			return;
		}
		arriving = true;
		GUIMasterManager.StartCameraFadeToBlack(arrivalFadeTime, Arrive, null);
	}

	private void Arrive(object arg)
	{
		int sphere_id = SphereManager.GetCurrentSphere();
		if (reloadingSameSphere)
		{
			reloadingSameSphere = false;
			DynamicCritterManager.InitCurrentSphere(sphere_id);
		}
		CameraManager.EndTravel();
		GUITravel.CloseTravelUI();
		GUIGraffitiManager.ExternalFadeEntireGUIIn();
		GUIMasterManager.StartCameraFadeFromBlack(SphereManager.travelFadeTime, null, null);
		log.Info("Arrived in " + SphereDataManager.GetName(sphere_id) + " (" + sphere_id + ")");
		if (TravelFinished != null)
		{
			TravelFinished();
		}
	}
}

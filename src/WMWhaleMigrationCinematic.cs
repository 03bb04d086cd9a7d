/// <summary>
/// The whale migration cinematic. playCinematic asks for it on the next arrival in the whale
/// sphere; the camera then runs it for cinematicLength seconds and clears the request.
/// </summary>
public class WMWhaleMigrationCinematic : BaseCameraMode
{
	private static Log log = Log.GetLog(typeof(WMWhaleMigrationCinematic).FullName);

	public static bool playCinematic = false;

	public float cinematicLength = 10f;

	public WMWhaleMigrationCinematic() : base(CameraType.CinematicCamera)
	{
	}

	public override void UpdateMode(float dt)
	{
		base.UpdateMode(dt);
		if (timeActive >= cinematicLength)
		{
			log.Info("Whale migration cinematic finished");
			CameraManager.GotoNextCamera(false);
			GUIWhaleDonationPanel.StartDrawingPanel();
		}
	}
}

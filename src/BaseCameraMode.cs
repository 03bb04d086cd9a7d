/// <summary>
/// A camera mode that runs over time: the camera type it drives and how long it has run.
/// CameraManager updates the mode in use each frame.
/// </summary>
public class BaseCameraMode
{
	public CameraType cameraType;
	public float timeActive;

	public BaseCameraMode(CameraType camera_type)
	{
		cameraType = camera_type;
	}

	public virtual void UpdateMode(float dt)
	{
		timeActive += dt;
	}
}

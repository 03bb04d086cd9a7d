/// <summary>
/// The follow camera's hold on its critter. While the switch is blocked, the camera does not move
/// on to another critter when the followed one leaves the sphere.
/// </summary>
public class RopeAndStickCameraMode
{
	private static bool switchBlocked = false;

	public static void BlockSwitch(bool block)
	{
		switchBlocked = block;
	}

	public static bool IsSwitchBlocked()
	{
		return switchBlocked;
	}
}

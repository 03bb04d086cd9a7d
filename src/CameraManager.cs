using UnityEngine;

/// <summary>
/// Stand-in for the game's cameras: nothing is rendered. It gives the visible screen area and the
/// mouse position every layout uses, and keeps which camera is in use: the intro dive, the travel
/// camera, one of the sphere's placed views, the whale cinematic, or a camera following a critter.
/// Following a critter fills the info panel from it.
/// </summary>
public class CameraManager : MonoBehaviour
{
	private static Log log = Log.GetLog(typeof(CameraManager).FullName);

	/// <summary>
	/// The placed views of a sphere, numbered from 0. Next View goes through them, then follows a
	/// critter, then starts again.
	/// </summary>
	private static int sphereCameraCount = 3;
	private static float introDiveTime = 3f;

	private static CameraType currentCamera = CameraType.IntroSwimmingCritterCamera;
	private static int currentCameraOrder = -1;
	private static GameObject currentTarget;
	private static GameObject targetAfterTravel;
	private static BaseCameraMode currentMode;
	private static bool introOkToEnd = false;
	private static float introTimeLeft;

	public static int ScreenLeft
	{
		get { return 0; }
	}

	public static int ScreenVOffset
	{
		get { return 0; }
	}

	public static int ScreenWidth
	{
		get { return Screen.width; }
	}

	public static int ScreenHeight
	{
		get { return Screen.height; }
	}

	/// <summary>
	/// The GUI y of the visible area's lower edge.
	/// </summary>
	public static int ScreenTop
	{
		get { return ScreenVOffset + ScreenHeight; }
	}

	/// <summary>
	/// In screen coordinates: y counts up from the bottom.
	/// </summary>
	public static Vector3 MousePosition
	{
		get { return Input.mousePosition; }
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (IsInIntroCamMode() && introOkToEnd)
		{
			introTimeLeft -= dt;
			if (introTimeLeft <= 0f)
			{
				log.Info("Intro dive finished");
				SwitchToView(0);
			}
		}
		if (currentMode != null)
		{
			currentMode.UpdateMode(dt);
		}
	}

	public static bool IsInIntroCamMode()
	{
		return currentCamera == CameraType.IntroSwimmingCritterCamera;
	}

	public static bool IsInTravelCamera()
	{
		return currentCamera == CameraType.TravelCamera;
	}

	/// <summary>
	/// Lets the intro dive end; it finishes introDiveTime seconds later.
	/// </summary>
	public static void TriggerIntroCameraOkToEnd()
	{
		introOkToEnd = true;
		introTimeLeft = introDiveTime;
	}

	public static void ToggleFullScreen(bool from_user)
	{
		Screen.fullScreen = !Screen.fullScreen;
		log.Info("Full screen: " + Screen.fullScreen);
	}

	public static bool CurrentCameraFollowsTargets()
	{
		return currentCameraOrder == -1 && currentTarget != null;
	}

	/// <summary>
	/// The placed view in use, from 0; -1 when the camera is not on a placed view.
	/// </summary>
	public static int GetCurrentCameraOrder()
	{
		return currentCameraOrder;
	}

	public static GameObject GetCurrentTarget()
	{
		return CurrentCameraFollowsTargets() ? currentTarget : null;
	}

	public static void SwitchToCamera(CameraType camera_type)
	{
		currentCamera = camera_type;
		currentCameraOrder = -1;
		currentTarget = null;
		currentMode = null;
		log.Info("Camera: " + camera_type);
		if (camera_type == CameraType.TravelCamera)
		{
			currentMode = TravelCameraMode.Singleton;
			TravelCameraMode.Singleton.StartTravel();
		}
	}

	/// <summary>
	/// Follows the target and, a moment later, shows its info. During the intro or travel the
	/// target is followed once the camera is back in the sphere.
	/// </summary>
	public static void SwitchToTarget(GameObject target, CameraType camera_type)
	{
		if (target == null)
		{
			log.Info("Camera: no critter to follow");
			return;
		}
		if (IsInIntroCamMode() || IsInTravelCamera())
		{
			targetAfterTravel = target;
			return;
		}
		currentCamera = camera_type;
		currentCameraOrder = -1;
		currentTarget = target;
		currentMode = null;
		log.Info("Camera follows " + target.name);
		GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTargetAfterDelay();
	}

	public static void GotoNextCamera(bool from_user)
	{
		if (IsInIntroCamMode() || IsInTravelCamera())
		{
			return;
		}
		if (currentCameraOrder >= 0 && currentCameraOrder < sphereCameraCount - 1)
		{
			SwitchToView(currentCameraOrder + 1);
		}
		else if (currentCameraOrder == sphereCameraCount - 1)
		{
			GameObject target = SimManager.GetRandomCameraTarget(true, false);
			if (target != null)
			{
				SwitchToTarget(target, CameraType.FollowBehindCamera);
			}
			else
			{
				SwitchToView(0);
			}
		}
		else
		{
			SwitchToView(0);
		}
	}

	public static void AutoSwitchToFollowVariant(int variant_id)
	{
		CritterInfo critter = SimInstance.Instance.GetCritterWithVariantId(variant_id);
		if (critter == null)
		{
			log.Info("No critter of variant " + variant_id + " in the sphere to follow");
			return;
		}
		SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
	}

	public static void AutoSwitchToFollowItem(int item_id)
	{
		foreach (CritterInfo critter in SimInstance.Instance.critters)
		{
			if (!critter.isLeaving && DatabaseManager.GetItemID(critter.dbVariantID) == item_id)
			{
				SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
				return;
			}
		}
		log.Info("No critter of item " + item_id + " in the sphere to follow");
	}

	/// <summary>
	/// Follows the user's own critter of the variant. If it is not in the sphere it is called in,
	/// and followed when it enters.
	/// </summary>
	public static void AutoSwitchToFollowOwnedVariant(int variant_id, bool fade_in)
	{
		foreach (CritterInfo critter in SimInstance.Instance.critters)
		{
			if (!critter.isLeaving && critter.dbVariantID == variant_id && DatabaseManager.GetUserId(critter.dbOwnedID) == UserManager.MyUser.userID)
			{
				SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
				if (fade_in)
				{
					GUIMasterManager.StartCameraFadeFromBlack(1f, null, null);
				}
				return;
			}
		}
		int owned_id = DatabaseManager.GetOwnedIDForVariantIDNotInScene(variant_id);
		if (owned_id > 0 && DatabaseManager.GetUserId(owned_id) == UserManager.MyUser.userID)
		{
			log.Info("Calling owned critter " + owned_id + " into the sphere");
			DynamicCritterManager.QueueUpCritter(variant_id, owned_id, 1, null, true);
		}
		else
		{
			AutoSwitchToFollowVariant(variant_id);
		}
	}

	/// <summary>
	/// Called by the sim when a critter has left. With move_on, a camera following it moves on to
	/// another critter, or to the first view if there is none or the switch is blocked.
	/// </summary>
	public static void CritterLeft(GameObject critter_object, bool move_on)
	{
		if (critter_object == targetAfterTravel)
		{
			targetAfterTravel = null;
		}
		if (critter_object != currentTarget)
		{
			return;
		}
		currentTarget = null;
		if (!move_on)
		{
			return;
		}
		GameObject next = RopeAndStickCameraMode.IsSwitchBlocked() ? null : SimManager.GetRandomCameraTarget(true, false);
		if (next != null)
		{
			SwitchToTarget(next, CameraType.FollowBehindCamera);
		}
		else
		{
			SwitchToView(0);
		}
	}

	/// <summary>
	/// Called when the travel camera is done: the whale cinematic if it was asked for, else the
	/// critter waiting to be followed, else the first view.
	/// </summary>
	public static void EndTravel()
	{
		GameObject target = targetAfterTravel;
		targetAfterTravel = null;
		if (WMWhaleMigrationCinematic.playCinematic && SphereManager.GetCurrentSphere() == (int)TravelSphereID.WHALE_SPHERE)
		{
			WMWhaleMigrationCinematic.playCinematic = false;
			currentMode = new WMWhaleMigrationCinematic();
			currentCamera = currentMode.cameraType;
			currentCameraOrder = -1;
			currentTarget = null;
			log.Info("Playing the whale migration cinematic");
		}
		else if (target != null)
		{
			currentCamera = CameraType.StaticCamera;
			SwitchToTarget(target, CameraType.FollowBehindCamera);
		}
		else
		{
			SwitchToView(0);
		}
	}

	private static void SwitchToView(int order)
	{
		GameObject target = targetAfterTravel;
		targetAfterTravel = null;
		currentCamera = CameraType.StaticCamera;
		currentCameraOrder = order;
		currentTarget = null;
		currentMode = null;
		log.Info("Camera: view " + (order + 1));
		if (target != null)
		{
			SwitchToTarget(target, CameraType.FollowBehindCamera);
		}
	}
}

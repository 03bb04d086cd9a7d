using UnityEngine;

/// <summary>
/// Tracks the player's mouse clicks on the world. A press counts only when it starts outside the
/// click areas panels have registered and off the interface's buttons, so a click on a panel does
/// not reach the world behind it.
/// </summary>
public class AgentInteractionManager : MonoBehaviour
{
	private static AgentInteractionManager singleton;

	public ClickValidator clickValidator = new ClickValidator();

	private bool isHoldingMouse;
	private bool clickedMouse;

	public static AgentInteractionManager Singleton
	{
		get
		{
			// Panels may register areas before the start has made this object, so the first use
			// makes it.
			if (singleton == null)
			{
				singleton = new GameObject("AgentInteractionManager").AddComponent<AgentInteractionManager>();
			}
			return singleton;
		}
	}

	void Awake()
	{
		singleton = this;
	}

	void Update()
	{
		clickedMouse = false;
		if (Input.GetKeyDown("mouse 0"))
		{
			// MousePosition counts y up from the bottom; click areas are GUI rects, y down.
			Vector3 mouse = CameraManager.MousePosition;
			Vector2 guiPoint = new Vector2(mouse.x, CameraManager.ScreenHeight - mouse.y);
			isHoldingMouse = clickValidator.IsValidClick(guiPoint) && !GUIMasterManager.isCursorOverUIButton();
		}
		if (Input.GetKeyUp("mouse 0"))
		{
			clickedMouse = isHoldingMouse;
			isHoldingMouse = false;
		}
	}

	public static bool hasPlayerClickedMouse()
	{
		return Singleton.clickedMouse;
	}

	public static bool isPlayedHoldingDownMouseButton()
	{
		return Singleton.isHoldingMouse;
	}

	/// <summary>
	/// The travel buttons took this release, so it is not a click on the world.
	/// </summary>
	public static void PlayerReleasedClickOverTravelIcons()
	{
		Singleton.clickedMouse = false;
		Singleton.isHoldingMouse = false;
	}
}

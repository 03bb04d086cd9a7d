using UnityEngine;

/// <summary>
/// The frame shown in a sphere that is not open yet: its name, "coming soon", and the travel
/// buttons to leave it. The frame takes over from the interface once the trip there ends.
/// </summary>
public static class GUIComingSoon
{
	private static string sphereName;
	private static bool isWaitingForTravel;

	public static void StartDrawingFrame(string sphere_name)
	{
		sphereName = sphere_name;
		if (!isWaitingForTravel)
		{
			isWaitingForTravel = true;
			TravelCameraMode.Singleton.TravelFinished += OnTravelFinished;
		}
	}

	private static void OnTravelFinished()
	{
		TravelCameraMode.Singleton.TravelFinished -= OnTravelFinished;
		isWaitingForTravel = false;
		GUIStateManager.isTravelingToComingSoonSphere = false;
		GUIStateManager.isInComingSoonSphere = true;
	}

	public static void StopDrawingFrame()
	{
		GUIStateManager.isInComingSoonSphere = false;
	}

	public static void DrawComingSoon()
	{
		float width = CameraManager.ScreenWidth;
		float top = CameraManager.ScreenVOffset + CameraManager.ScreenHeight / 3;
		GUI.Label(new Rect(CameraManager.ScreenLeft, top, width, 60), sphereName + " is coming soon!", "Text-Center-XLarge-Wht");

		if (GUITravelWidget.singleton.isTravelDataLoaded)
		{
			float buttonsWidth = GUITravelWidget.singleton.numTravelBtns * (GUITravelWidget.travelWidth + GUITravelWidget.singleton.travelBufferHorizontal);
			GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + (width - buttonsWidth) / 2, top + 80, buttonsWidth, GUITravelWidget.travelHeight));
			GUITravelWidget.DrawTravelButtons();
			GUI.EndGroup();
		}
	}
}

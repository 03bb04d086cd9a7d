using UnityEngine;

/// <summary>
/// Takes the player's photo of the sphere and shares it. The interface is hidden before the shot
/// and comes back with the photo panel once the shot is taken.
/// </summary>
public static class PhotoManager
{
	static Log log = Log.GetLog(typeof(PhotoManager).FullName);

	private static bool isTakingPhoto;
	private static Texture2D currentPhoto;

	public static bool IsTakingPhoto()
	{
		return isTakingPhoto;
	}

	public static Texture2D CurrentPhoto()
	{
		return currentPhoto;
	}

	public static void TakeScreenshot()
	{
		if (isTakingPhoto)
		{
			return;
		}
		isTakingPhoto = true;
		// The shot waits a frame, so the frame it takes is drawn without the interface.
		TimingManager.setTimeout(0f, CaptureScreen);
	}

	private static void CaptureScreen()
	{
		currentPhoto = new Texture2D(CameraManager.ScreenWidth, CameraManager.ScreenHeight);
		currentPhoto.ReadPixels(new Rect(0, 0, CameraManager.ScreenWidth, CameraManager.ScreenHeight), 0, 0);
		currentPhoto.Apply();
		currentPhoto.name = "Photo";
		isTakingPhoto = false;
		log.Debug("Photo taken " + CameraManager.ScreenWidth + "x" + CameraManager.ScreenHeight);
		GUIStateManager.ShowPhotoPanel();
	}

	public static void SharePhoto(string message)
	{
		if (currentPhoto == null)
		{
			log.Warning("No photo to share");
			return;
		}
		// Facebook raises SharedPhoto when the post succeeds.
		Facebook.SharePhoto(message, currentPhoto.EncodeToPNG(), null);
	}

	public static void ClosePhotoPanel()
	{
		GUIStateManager.CloseFloatingPanel();
	}
}

/*
 * Handles two user-side server updates. It marks an owned variant's moment when SphereManager
 * reports one. It also lets the user pick an avatar image through a file window driven by messages
 * on the same GameObject, shrinking the image to at most 512 pixels per side before posting it.
 * blockCasting is set while the window is open and released 0.2 seconds after it closes or is
 * cancelled. UploadImageCompleted reports Closed, Failure or Success to whoever subscribed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using HTTP;

public class SyncManager : MonoBehaviour 
{
	[HideInInspector]
	public static bool blockCasting = false;
	
	private static SyncManager singleton;
	public static SyncManager Singleton {
		get { return singleton; }
	}
	
	[HideInInspector]
	public UploadImageResultDelegate UploadImageCompleted;
	
	private static Log log = Log.GetLog(typeof(SyncManager).FullName);

	void Awake()
	{
		singleton = this;
	}

	void Start()
	{
		SphereManager.ownedMomentTriggered += OwnedMomentTriggered;
	}

	/// <summary>
	/// Sends a PUT with ownedMomentAt set to "now" to the user's owned-variant URL. A failure is
	/// only logged.
	/// </summary>
	private void OwnedMomentTriggered(int user_id, int owned_id)
	{
		//api/user/{userid}/Owned/Variant/{id}

		var url = NetworkManager.GetAPIURL("user") + "/" + user_id + "/Owned/Variant/" + owned_id;
		var formDataDict = new Hashtable();
		formDataDict.Add("ownedMomentAt", "now");
		new HTTP.Request("put", url, formDataDict).Send((request) => {
			if(NetworkManager.Singleton.NetworkError(request, false))
			{
				log.Error("Error marking owned critters ownership moment.");
				return;
			}
		});
	}
	
	/// <summary>
	/// Starts the window at the user's home directory. SetPath and OpenFileWindow must be handled
	/// by another component on this GameObject.
	/// </summary>
	public void ChooseAvatar()
	{
		blockCasting = true;
		
		string documentsPath;
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			documentsPath = Environment.ExpandEnvironmentVariables("%HOMEDRIVE%%HOMEPATH%");
		else
			documentsPath = Environment.GetEnvironmentVariable("HOME");
		
		gameObject.SendMessage("SetPath", documentsPath);
		gameObject.SendMessage("OpenFileWindow");
	}

	void FileWindowCanceled()
	{
		if(UploadImageCompleted != null)
			UploadImageCompleted(ImageUploadResult.Closed);
		
		// delay releasing cast block in case a mouseup picked up just in knick of time
		TimingManager.setTimeout(0.2f, () => {
			blockCasting = false;
		});
	}

	void FileWindowClosed()
	{
		// delay releasing cast block in case a mouseup picked up just in knick of time
		TimingManager.setTimeout(0.2f, () => {
			blockCasting = false;
		});
	}


	/// <summary>
	/// Reads the chosen file and decodes it into a texture. If decoding fails, the texture is
	/// destroyed and Failure is reported.
	/// </summary>
	void OpenFile(string path_and_file)
	{
		byte[] fileData = File.ReadAllBytes(path_and_file);
		Texture2D tex = new Texture2D(4, 4);
		if(!tex.LoadImage(fileData))
		{
			Destroy(tex);
			if(UploadImageCompleted != null)
				UploadImageCompleted(ImageUploadResult.Failure);
			return;
		}
		
		const int maxDimension = 512;
		// Scales the image so its longer side becomes 512 and keeps the aspect ratio, multiplying
		// before dividing in integer math. For example, 1024 by 768 becomes 512 by 384. Smaller
		// images are sent as the original file bytes.
		if(tex.width > maxDimension || tex.height > maxDimension)
		{
			int newWidth = maxDimension;
			int newHeight = maxDimension;
			
			if(tex.width > tex.height)
				newHeight = maxDimension * tex.height/tex.width;
			else
				newWidth = maxDimension * tex.width/tex.height;
			
			Debug.Log("RESIZING! h " + newHeight + " w " + newWidth);
			
			TextureResize.Point(ref tex, newWidth, newHeight);
			fileData = tex.EncodeToPNG();
		}
		
		string url = NetworkManager.Singleton.api.baseURL + "/api/user/uploadavatar";
		WWWForm form = new WWWForm();
		form.AddBinaryData("avatar", fileData);
		// On success, the texture is handed to the profile panel rather than destroyed.
		new HTTP.Request("post", url, form).Send((request) => {
			if(NetworkManager.Singleton.NetworkError(request, false))
			{
				log.Error("Error uploading user avatar to s3.");
				Destroy(tex);
				if(UploadImageCompleted != null)
					UploadImageCompleted(ImageUploadResult.Failure);
				return;
			}

			PelranoLog.Ben("SYNCMANAGER - UPLOAD SUCCESS!!!!!");
			PelranoLog.Ben("SYNCMANAGER - UPLOAD SUCCESS!!!!!");
			PelranoLog.Ben("SYNCMANAGER - UPLOAD SUCCESS!!!!!");

			if(UploadImageCompleted != null)
					UploadImageCompleted(ImageUploadResult.Success);

			GUIPersonalPanel.UpdateProfileImage(tex);
		});
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The activity strip at the bottom right of the interface (full width in the public display):
/// the connection dot and the newest messages of the public feed, each with its user's avatar.
/// </summary>
public class GUIActivityPanel : MonoBehaviour
{
	public static GUIActivityPanel singleton;

	/// <summary>
	/// Avatars of the users seen in the public feed. The credits show these faces when the
	/// experience has no dive-ins of its own.
	/// </summary>
	public static List<Texture2D> fakeAvatarList = new List<Texture2D>();

	private static Hashtable avatarCache = new Hashtable();
	private static int connectionState = (int)PingStatus.Good;

	public GUISkin GUISkinRef;
	public Texture2D connectionGoodImg;
	public Texture2D connectionSlowImg;
	public Texture2D connectionFailedImg;
	public int rowCount = 3;
	public float rowHeight = 20;
	public float group1XOrigin;
	public float group1YOrigin;
	public float group1Width;
	public float group1Height;

	void Awake()
	{
		singleton = this;
	}

	public static void UpdateConnectionState(int status)
	{
		connectionState = status;
		// the lost-connection image shows while the status poll fails
		GUIMasterManager.StaticNetworkFailureInicator(status == (int)PingStatus.Failed);
	}

	public static void DrawActivityPanel()
	{
		if (singleton != null)
		{
			singleton._DrawActivityPanel();
		}
	}

	void _DrawActivityPanel()
	{
		bool fullWidth = GUIMasterManager.singleton.HIDE_ENTIRE_GUI;
		group1Width = fullWidth ? CameraManager.ScreenWidth : CameraManager.ScreenWidth / 2;
		group1Height = rowCount * rowHeight;
		group1XOrigin = CameraManager.ScreenLeft + CameraManager.ScreenWidth - group1Width;
		group1YOrigin = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - group1Height;
		// In the public display the follower feed strip and its title sit below.
		if (fullWidth && TimesSquareManager.hasFeedsPanel && GUIFeedPanel.singleton != null)
		{
			group1YOrigin -= GUIFeedPanel.singleton.timesSquareFeedHeight + 40;
		}

		GUI.skin = GUISkinRef;
		GUI.BeginGroup(new Rect(group1XOrigin, group1YOrigin, group1Width, group1Height));
		Texture2D dot = connectionState == (int)PingStatus.Good ? connectionGoodImg : connectionState == (int)PingStatus.Slow ? connectionSlowImg : connectionFailedImg;
		GUI.DrawTexture(new Rect(group1Width - rowHeight, 0, rowHeight - 4, rowHeight - 4), dot);

		Feed feed = (Feed)FeedsManager.Instance.feeds["Public"];
		if (feed != null)
		{
			for (int i = 0; i < Mathf.Min(rowCount, feed.messages.Count); i++)
			{
				Hashtable message = feed.messages[i];
				float y = i * rowHeight;
				GUI.DrawTexture(new Rect(0, y, rowHeight - 2, rowHeight - 2), GetAvatar((string)message["avatar"]));
				GUI.Label(new Rect(rowHeight + 4, y, group1Width - 2 * rowHeight - 8, rowHeight), message["nickname"] + " - " + message["content"], "txt-activityfeed");
			}
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Each avatar is fetched once; the default avatar shows until it arrives.
	/// </summary>
	private static Texture2D GetAvatar(string avatar_url)
	{
		if (string.IsNullOrEmpty(avatar_url))
		{
			return GUIMasterManager.singleton.defaultAvatar;
		}
		if (!avatarCache.ContainsKey(avatar_url))
		{
			avatarCache[avatar_url] = GUIMasterManager.singleton.defaultAvatar;
			string url = avatar_url.StartsWith("http") ? avatar_url : NetworkManager.Singleton.api.imageAssetsURL + avatar_url;
			new HTTP.Request("get", url).Send(delegate(HTTP.Request request) {
				if (NetworkManager.Singleton.NetworkError(request, false))
				{
					return;
				}
				Texture2D img = new Texture2D(28, 28);
				img.LoadImage(request.response.bytes);
				img.name = url;
				avatarCache[avatar_url] = img;
				fakeAvatarList.Add(img);
			});
		}
		return (Texture2D)avatarCache[avatar_url];
	}
}

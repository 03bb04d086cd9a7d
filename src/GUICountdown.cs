using System;
using UnityEngine;

/// <summary>
/// The public display's two rows above the activity strip: the shared experience's name as a
/// ticker, and under it the time left until the experience ends.
/// </summary>
public class GUICountdown : MonoBehaviour
{
	public static GUICountdown singleton;

	public GUISkin GUISkinRef;
	public int group1Height = 40;

	void Awake()
	{
		singleton = this;
	}

	public static void DrawCountdown(float alpha)
	{
		DrawTickerOnly(alpha);
		TimeSpan left = TimesSquareManager.endTime - NetworkManager.ServerTimeAsDateTime;
		if (left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
		}
		string text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		GUI.Label(singleton.RowRect(1), text, "txt-countdown");
	}

	public static void DrawTickerOnly(float alpha)
	{
		GUI.skin = singleton.GUISkinRef;
		GUI.color = new Color(1f, 1f, 1f, alpha);
		string name = TimesSquareManager.currentExperience != null ? (string)TimesSquareManager.currentExperience["name"] : string.Empty;
		GUI.Label(singleton.RowRect(2), name, "txt-ticker");
	}

	/// <summary>
	/// Row 1 sits right above the activity strip, row 2 above that.
	/// </summary>
	private Rect RowRect(int row)
	{
		return new Rect(CameraManager.ScreenLeft, GUIActivityPanel.singleton.group1YOrigin - row * group1Height, CameraManager.ScreenWidth, group1Height);
	}
}

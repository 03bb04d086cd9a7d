using UnityEngine;

/// <summary>
/// The full-screen fade drawn over everything. StartFade moves the overlay colour to the target
/// (Color.black covers the view, Color.clear uncovers it) over the given seconds, then calls the
/// finished function with its argument.
/// </summary>
public class CameraFade : MonoBehaviour
{
	public Texture2D fadeTexture;

	private Color fadeColor = Color.clear;
	private Color startColor = Color.clear;
	private Color targetColor = Color.clear;
	private float fadeTime;
	private float fadeElapsed;
	private bool fading = false;
	private FadeFinishedFunc finishedFunc;
	private object finishedArg;

	/// <summary>
	/// A fade still running is cut short; its finished function is still called, so what waits on
	/// it goes on.
	/// </summary>
	public void StartFade(Color target, float fade_time, FadeFinishedFunc finished_func, object arg)
	{
		FadeFinishedFunc cutShort = fading ? finishedFunc : null;
		object cutShortArg = finishedArg;

		startColor = fadeColor;
		targetColor = target;
		fadeTime = fade_time;
		fadeElapsed = 0f;
		fading = true;
		finishedFunc = finished_func;
		finishedArg = arg;

		if (cutShort != null)
		{
			cutShort(cutShortArg);
		}
	}

	public bool IsCameraFadeActive()
	{
		return fading;
	}

	void Update()
	{
		if (!fading)
		{
			return;
		}
		fadeElapsed += Time.deltaTime;
		float t = fadeTime > 0f ? Mathf.Clamp01(fadeElapsed / fadeTime) : 1f;
		fadeColor = new Color(startColor.r + (targetColor.r - startColor.r) * t,
			startColor.g + (targetColor.g - startColor.g) * t,
			startColor.b + (targetColor.b - startColor.b) * t,
			startColor.a + (targetColor.a - startColor.a) * t);
		if (t >= 1f)
		{
			fading = false;
			FadeFinishedFunc finished = finishedFunc;
			finishedFunc = null;
			if (finished != null)
			{
				finished(finishedArg);
			}
		}
	}

	public void DoOnGUI()
	{
		if (fadeColor.a <= 0f)
		{
			return;
		}
		GUI.color = fadeColor;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
		GUI.color = Color.white;
	}
}

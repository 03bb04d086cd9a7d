// Stands in for the web-view plugin's view: no page is rendered. LoadURL fetches the page with a
// real GET (HTTP.Request, so with the CookieJar's cookies) and raises LoadFinished; the JavaScript
// it is given is logged, not run.
using System;
using UnityEngine;
using UWK;

public class UWKView : MonoBehaviour
{
	// The view last brought to front: the page that calls the game through the Bridge.
	internal static UWKView front;

	public string Name = "";
	public string URL = "";
	public int Width = 800;
	public int Height = 600;
	public bool SmartRects;
	public bool Active = true;
	public bool ResizeToContents = true;
	public bool Valid { get; private set; }

	public event Action<UWKView> LoadFinished;

	void Awake()
	{
		if (Name == "")
			Name = name;
		Valid = true;
	}

	public void LoadURL(string url)
	{
		URL = url;
		Debug.Log("UWK " + Name + " LoadURL " + url);
		new HTTP.Request("get", url).Send(request => {
			Debug.Log("UWK " + Name + " load finished " + url + " (" + (request.exception != null ? request.exception.Message : "status " + request.response.status) + ")");
			if (LoadFinished != null)
				LoadFinished(this);
		});
	}

	// No script runs here, so its result is empty.
	public void EvaluateJavaScript(string javascript, CommandProcessEventHandler handler)
	{
		Debug.Log("UWK " + Name + " js: " + javascript);
		if (handler != null)
		{
			Command cmd = new Command { iParams = Plugin.Put("") };
			MainThread.Post(() => handler(this, new CommandProcessEventArgs(cmd)));
		}
	}

	public void BringToFront()
	{
		front = this;
	}
}

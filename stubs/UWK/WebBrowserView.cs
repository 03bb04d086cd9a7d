// Stands in for the web-view plugin's browser window: draws a box titled with its view's name and
// URL and a Close button while Visible; the page itself is not rendered.
using System;
using UnityEngine;

public class WebBrowserView : MonoBehaviour
{
	public UWKView View;
	public int Width = 800;
	public int Height = 600;
	public bool Visible;
	public bool centerHorizontal;
	public bool centerVertical;
	public bool linkToPersonalPanelWidth;
	public bool linkToPersonalPanelHeight;
	public int baseOffset;
	public int headerHeight;
	public Rect WindowRect;

	public event Action Started;
	public event Action<Rect> WindowShown;
	public event Action<Rect> WindowHidden;
	public event Action<WebBrowserView> WindowWasDrawn;
	public event Action CloseButtonClicked;

	bool shown;

	void Awake()
	{
		View = GetComponent<UWKView>();
		if (View == null)
			View = gameObject.AddComponent<UWKView>();
	}

	void Start()
	{
		if (Started != null)
			Started();
	}

	public void LoadURL(string url)
	{
		View.LoadURL(url);
	}

	void OnGUI()
	{
		if (Visible)
			WindowRect = new Rect(centerHorizontal ? (Screen.width - Width) / 2 : Screen.width - Width, centerVertical ? (Screen.height - Height) / 2 : baseOffset + headerHeight, Width, Height);
		if (Visible != shown)
		{
			shown = Visible;
			Action<Rect> changed = shown ? WindowShown : WindowHidden;
			if (changed != null)
				changed(WindowRect);
		}
		if (!Visible)
			return;
		GUI.Box(WindowRect, View.Name + ": " + View.URL);
		if (GUI.Button(new Rect(WindowRect.xMax - 60, WindowRect.y, 60, 20), "Close") && CloseButtonClicked != null)
			CloseButtonClicked();
		if (WindowWasDrawn != null)
			WindowWasDrawn(this);
	}
}

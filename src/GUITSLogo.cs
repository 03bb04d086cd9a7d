/*
 * Draws a fixed-size logo texture centred horizontally near the top of the screen once credits
 * begin, with its opacity following the shared fader.
 */
using UnityEngine;

public class GUITSLogo : GUIManagerBase
{
	public GUISkin GUISkinRef;

	public Texture2D bluLogo;
	public static int bluLogoWidth;
	public static int bluLogoHeight;

	public int bluLogoXPos;
	public static int bluLogoYPos;

	void Awake()
	{	

	}

	void Start()
	{
		bluLogoWidth = 611;
		bluLogoHeight = 596;

		// Integer division centres the logo: with ScreenLeft 0 and ScreenWidth 1024, 0 + 512 - 305
		// gives 207.
		bluLogoXPos = (CameraManager.ScreenLeft + CameraManager.ScreenWidth/2) - (bluLogoWidth/2);
		bluLogoYPos = 10;

		// Starting at alpha 0 keeps the logo invisible until OnBeginCredits sets a one-second
		// fade-in.
		globalFader.alpha = 0;
		
		TimesSquareManager.BeginCredits += OnBeginCredits;
	}
	
	public void Render()
	{
		GUI.color = new Color(1f, 1f, 1f, globalFader.alpha);
		
		GUI.BeginGroup(new Rect(bluLogoXPos, bluLogoYPos, bluLogoWidth, bluLogoHeight));
		GUI.DrawTexture(new Rect(0, 0, bluLogoWidth, bluLogoHeight), bluLogo);
			
		GUI.EndGroup();
	}
		
	public void OnBeginCredits()
	{
		GUIMasterManager.Render += Render;
		
		globalFader.fadeInTime = 1.0f;
	}
}

using UnityEngine;

/// <summary>
/// The tutorial's last box: it opens when the tutorial invite panel is destroyed and asks the user
/// to click on critters. Its button fades it out; 2 s later the tutorial ends, the GUI fades back
/// in and GUIClickPromptDestroyed fires (MOTutorial completes on it).
/// </summary>
public class GUIClickPrompt : GUIManagerBase
{
	private static GUIClickPrompt singleton;

	public GUIClickPromptDestroyedDelegate GUIClickPromptDestroyed;

	public float bgWidth = 400f;
	public float bgHeight = 180f;
	public float btnWidth = 76f;
	public float btnHeight = 51f;
	public string titleTxt = "Click on any critter to learn more about it!";
	private Rect panelRect;
	private bool isClosing;

	private GUIStyle bgStyle;
	private GUIStyle titleStyle;
	private GUIStyle okStyle;

	public static GUIClickPrompt Singleton {
		get { return singleton; }
	}

	void Awake() {
		singleton = this;
	}

	void Start() {
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		okStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("ok");
		clickPromptFader.alpha = 0f;
		GUIInvitePanel.Singleton.InvitePanelDestroyed += StartDrawingClickPrompt;
	}

	public static void StartDrawingClickPrompt() {
		singleton._StartDrawingClickPrompt();
	}

	public void _StartDrawingClickPrompt() {
		PelranoLog.Ben("CLICK PROMPT - START");
		panelRect = new Rect(CameraManager.ScreenWidth / 2f - bgWidth / 2f, CameraManager.ScreenHeight / 2f - bgHeight / 2f + CameraManager.ScreenVOffset, bgWidth, bgHeight);
		// Keeps world clicks under the box from being handled; removed with the same rect.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		isClosing = false;
		clickPromptFader.alpha = 0f;
		clickPromptFader.fadeInTime = 1f;
		GUIMasterManager.Render += DrawClickPrompt;
	}

	public void _StopDrawingClickPrompt() {
		PelranoLog.Ben("CLICK PROMPT - STOP");
		isClosing = true;
		clickPromptFader.alpha = 1f;
		clickPromptFader.fadeOutTime = 1f;
		TimingManager.setTimeout(2f, () => {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			GUIMasterManager.Render -= DrawClickPrompt;
			PelranoLog.Ben("GUI ACTIVE TUTORIAL - DISABLE - CLICK PROMPT DONE");
			GUIStateManager.isTutorialActive = false;
			GUIGraffitiManager.ExternalFadeEntireGUIIn();
			if (GUIClickPromptDestroyed != null) {
				GUIClickPromptDestroyed();
			}
		});
	}

	private void DrawClickPrompt() {
		GUI.color = new Color(1, 1, 1, clickPromptFader.alpha);
		GUI.BeginGroup(panelRect);
		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), "", bgStyle);
		GUI.Label(new Rect(0, 20, bgWidth, bgHeight - btnHeight - 40), titleTxt, titleStyle);
		// Clicks during the fade-out are ignored, so the tutorial ends once.
		if (GUI.Button(new Rect(bgWidth / 2f - btnWidth / 2f, bgHeight - btnHeight - 20, btnWidth, btnHeight), "", okStyle) && !isClosing) {
			_StopDrawingClickPrompt();
		}
		GUI.EndGroup();
	}
}

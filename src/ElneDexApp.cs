/// <summary>
/// The game's application. At start it binds the web pages' calls to the game and sets up the web
/// panels, which load again with the user's session after each login. FirstDiveInStart is raised
/// once, on the first frame after the starting sphere has loaded and the intro camera has ended.
/// </summary>
public class ElneDexApp : AppBase
{
	public static event FirstDiveInStartDelegate FirstDiveInStart;

	private bool firstDiveInStarted = false;

	protected override void Start()
	{
		base.Start();
		JSBridge.Init();
		PanelManager.InitDefaultPanels();
		PanelManager.LoadAllPanels();
		UserManager.Singleton.LoggedInWithinClient += LoggedIn;
	}

	void LoggedIn()
	{
		PanelManager.WhenPanelsAreLoaded(PanelManager.LoginAndReload);
	}

	protected override void Update()
	{
		base.Update();
		if (!firstDiveInStarted && SphereManager.initialLoadComplete && !CameraManager.IsInIntroCamMode())
		{
			firstDiveInStarted = true;
			if (FirstDiveInStart != null)
				FirstDiveInStart();
		}
	}
}

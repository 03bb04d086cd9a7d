using UnityEngine;

/// <summary>
/// The application's main behaviour. It initialises input and the Waldo lists and starts the
/// network polling once, then each frame polls for a requested sphere load and updates the sphere,
/// input and Waldos. Initialized is true once the start-up work has run, FirstUpdateHappened after
/// the first frame.
/// </summary>
public class AppBase : MonoBehaviour
{
	public static AppBase Instance;

	private bool initialized = false;
	private bool firstUpdateHappened = false;

	protected virtual void Awake()
	{
		Instance = this;
	}

	protected virtual void Start()
	{
		InputManager.InitInput();
		WaldoManager.InitWaldos();
		NetworkManager.Singleton.StartPolling();
		initialized = true;
	}

	protected virtual void Update()
	{
		SphereManager.LoadingUserSphere();
		SphereManager.UpdateSpheres();
		InputManager.UpdateInput(Time.deltaTime);
		WaldoManager.UpdateWaldos(Time.deltaTime);
		firstUpdateHappened = true;
	}

	public virtual bool RunningAsPreview()
	{
		return false;
	}

	public bool FirstUpdateHappened()
	{
		return firstUpdateHappened;
	}

	public bool Initialized()
	{
		return initialized;
	}
}

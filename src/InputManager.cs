/*
 * Holds static input state that UpdateInput refreshes once per frame: idle timers for keys and
 * mouse, a one-frame space flag, a debug-key unlock and a metric for each left click. The
 * GetKeyDown wrappers return false while KeyboardInputAllowed is off. That property raises
 * KeyboardEnabled or KeyboardDisabled only when its value actually changes. InitInput resets the
 * timers and the debug state.
 */
using UnityEngine;

public static class InputManager
{
    static Vector3 prevMousePosition;

    public static float timeSinceMouseMovement = 0.0f;
    public static float timeSinceAnyKeyPress = 0.0f;
    public static bool spaceBarKeyDown = false;
	public static bool debugKeysActive = false;
	static char[] debugKeysPassword = new char[] { 'd', 'e', 'b', 'u', 'g' };
	static int debugKeysPasswordIdx = 0;

    public static GenericDelegate KeyboardEnabled;
    public static GenericDelegate KeyboardDisabled;

    static bool keyboardInputAllowed = true;
    public static bool KeyboardInputAllowed
    {
        get { return keyboardInputAllowed; }
        set
        {
            // Assigning the current value raises no event.
            if (keyboardInputAllowed != value)
            {
                keyboardInputAllowed = value;
                if (keyboardInputAllowed)
                {
                    if (KeyboardEnabled != null)
                    {
                        KeyboardEnabled();
                    }
                }
                else if (KeyboardDisabled != null)
                {
                    KeyboardDisabled();
                }
            }
        }
    }

    public static void InitInput()
    {
        debugKeysActive = AppBase.Instance.RunningAsPreview();
		debugKeysPasswordIdx = 0;

        prevMousePosition = CameraManager.MousePosition;
        timeSinceMouseMovement = 0.0f;
        timeSinceAnyKeyPress = 0.0f;
    }

	/// <summary>
	/// Unlocks debug keys after d, e, b, u, g are typed in order. A matching key advances the
	/// index, and any other key press resets it, so "deb" followed by "x" returns to 0. Matching
	/// goes through GetKeyDown, so while keyboard input is off the right letters do not advance,
	/// but other presses still reset.
	/// </summary>
	static void DebugPasswordCheck()
	{
		if (debugKeysActive)
			return;
		if (GetKeyDown(debugKeysPassword[debugKeysPasswordIdx].ToString()))
		{
			debugKeysPasswordIdx++;
			if (debugKeysPasswordIdx >= debugKeysPassword.Length)
			{
				debugKeysActive = true;
			}
		}
		else if (Input.anyKeyDown)
		{
			debugKeysPasswordIdx = 0;
		}
	}
		
    public static void UpdateInput(float dt)
    {
        // Holding d alone unlocks debug keys while the intro camera is active.
        if (!debugKeysActive && CameraManager.IsInIntroCamMode() && Input.GetKey("d"))
        {
			debugKeysActive = true;
        }

		DebugPasswordCheck();

        if (Input.anyKey)
        {
            timeSinceAnyKeyPress = 0.0f;
        }
        else
        {
            timeSinceAnyKeyPress += dt;
        }

        Vector3 newMousePosition = CameraManager.MousePosition;
        if (newMousePosition != prevMousePosition)
        {
            // The timeSince counters add dt on each idle frame, e.g. 60 frames of 1/60 s without
            // movement give about 1 s.
            timeSinceMouseMovement = 0.0f;
        }
        else
        {
            timeSinceMouseMovement += dt;
        }
        prevMousePosition = newMousePosition;

        if (GetKeyDown("space"))
        {
            // True only on the frame space is pressed, and only while keyboard input is allowed.
            spaceBarKeyDown = true;
        }
        else
        {
            spaceBarKeyDown = false;
        }

        
        if(Input.GetMouseButtonDown(0))
        {
            Metrics.Report(new[] { "ClickUnityObject" });
        }
    }

    public static bool GetKeyDown(string key)
    {
        return KeyboardInputAllowed && Input.GetKeyDown(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return KeyboardInputAllowed && Input.GetKeyDown(key);
    }
}

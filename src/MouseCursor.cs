using UnityEngine;
using System.Collections;

/// <summary>
/// Draws its own cursor texture in place of the system cursor. Fades to fadeTo after about 3
/// seconds without movement and back to normalAlpha on movement.
/// </summary>
public class MouseCursor : MonoBehaviour {

	public Texture2D normalCursor;
	
	public float nativeRatio;
	Vector3 lastPosition;
	public float normalAlpha;
	public float fadeTo;
	public float fadeRate;
	float currentAlpha;

	bool cursorIsFadingDown = true;
	bool cursorIsFadingUp;
	bool cursorIsMoving = true;
	bool cursorIsFaded;
	bool fadeTimerStart;
	float fadeValue;
	
	float mouseOffsetX;
	float mouseOffsetY;
	
	void Start () {
		nativeRatio = 1.3333f;
		normalAlpha = 1.0f;
		fadeTo = 0.01f;
		fadeRate = 0.35f;
		
		guiTexture.texture = normalCursor;
		
		mouseOffsetX = guiTexture.texture.width / 2f;
		mouseOffsetY = guiTexture.texture.height / 2f;
		
		currentAlpha = normalAlpha;
		float cameraManagerRatio = (0.0f +CameraManager.ScreenWidth) / CameraManager.ScreenHeight;
		// Adds to the existing scale, not replaces it. At a 1.3333 native ratio on a 16:9 screen
		// (1.7778), x grows by 0.75.
		transform.localScale += new Vector3(nativeRatio / cameraManagerRatio,1,1);
		
		Screen.showCursor = false;
		fadeValue = normalAlpha;
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 newPosition = CameraManager.MousePosition;
		
		if(lastPosition != newPosition) {
			
			lastPosition = newPosition;
			cursorIsMoving = true;
			
			// Only a fading or fully faded cursor needs to fade back up. A cursor already at full
			// alpha keeps its state.
			if(cursorIsFadingDown || cursorIsFaded) {
				cursorIsFadingUp = true;
				cursorIsFaded = false;
				cursorIsFadingDown = false;
			}
			
		} else {

			if(!cursorIsFaded) {
				// The flag keeps one timer running at a time. Without it, every still frame would
				// start a new coroutine. Moving is cleared only as a timer starts, so a movement
				// during the wait still counts when it ends.
				if(!fadeTimerStart) {
					cursorIsMoving = false;
					PelranoLog.Ben("Start FADE TIMER");
					StartCoroutine(StartFadeTimer());
				}
			} 
		}
		
		if(cursorIsFadingDown) {
			// currentAlpha takes the value from before this frame's step, so the drawn alpha
			// trails fadeValue by one frame.
			currentAlpha = fadeValue;
			fadeValue -= fadeRate * Time.deltaTime;
			if(fadeValue < fadeTo) {
				fadeValue = fadeTo;
				cursorIsFadingDown = false;
				cursorIsFaded = true;
			}
		}
			
		if(cursorIsFadingUp) {
			currentAlpha = fadeValue;
			fadeValue += fadeRate * Time.deltaTime;
			if(fadeValue >= normalAlpha) {
				fadeValue = normalAlpha;
				currentAlpha = normalAlpha;
				this.cursorIsFadingUp = false;
			}
		}
		
	}
	
	IEnumerator StartFadeTimer() {
		fadeTimerStart = true;
		PelranoLog.Ben("FADE TIMER STARTED" + Time.time);
		yield return new WaitForSeconds(3.0f);
		PelranoLog.Ben("FADE TIMER FINISHED" + Time.time);
		fadeTimerStart = false;
		// Movement during the wait sets cursorIsMoving, and a cursor still fading up has moved,
		// so the fade is skipped. The next still frame starts a new timer.
		if(cursorIsMoving == false && !cursorIsFadingUp) {
			cursorIsFadingDown = true;	
		}
		 
	}
	
	void OnGUI() {
		GUI.color = new Color(1,1,1,currentAlpha);

		// GUI space has y growing downward and the mouse position has y growing upward, so y is
		// flipped. The half-size offsets center the texture on the pointer.
		GUI.DrawTexture(new Rect(CameraManager.MousePosition.x - mouseOffsetX, CameraManager.ScreenHeight - CameraManager.MousePosition.y - mouseOffsetY, guiTexture.texture.width, guiTexture.texture.height), guiTexture.texture);
		
	}
	
	
}

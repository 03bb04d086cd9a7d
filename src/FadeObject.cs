/*
 * Drives one alpha value through a cycle: transparent, fading up, held opaque for
 * holdOpaquenessTime seconds, then fading back down. DisplayObject starts or extends the cycle,
 * Update moves the alpha each frame while a fade runs, and the HoldAlphaTimer coroutine ends the
 * hold. killFade and forceFadeDown cut the cycle short.
 */
using UnityEngine;
using System.Collections;

public class FadeObject : MonoBehaviour {
		
		float normalAlpha = 1.0f;
		float fadeRate = 0.6f;
		bool objIsTransparent = true;
		float holdOpaquenessTime = 3f;
	
		float fadeTo;
		public float currentAlpha ;
		bool objIsFadingDown = false;
		bool objIsFadingUp = false;
		bool objIsOpaque = false;
		bool lengthenOpaqueness = false;
		float fadeValue;

		void Start(){
		
		
	}
		public void SetHoldOpaqueTime(float holdTime){
			holdOpaquenessTime = holdTime;
		
	}
	
		public void DisplayObject(){
			if (objIsTransparent){
					objIsFadingUp = true;
					objIsTransparent = false;
					objIsOpaque = false;
				
			}
			if (objIsFadingDown){
			
					objIsFadingDown = false;
					objIsFadingUp = true;
				
			}
			if (objIsOpaque){
					// A call while the object is held opaque does not restart the timer. It marks
					// one extra hold period, used up when the current wait ends, and repeated
					// calls still add only one.
					lengthenOpaqueness = true;
				
			}
	
		}
	
		void Update(){
		
	// Only one fade branch runs in a frame: DisplayObject clears fading down when it starts
	// fading up, and forceFadeDown clears fading up.
	if (!objIsOpaque && !objIsTransparent){
	if (objIsFadingDown){
						currentAlpha = fadeValue;
						// currentAlpha gets the value from before this step, so it trails
						// fadeValue by one frame. With fadeRate 0.6 at 60 fps each frame moves
						// about 0.01, so a full fade from 0 to 1 takes about 1.7 seconds.
						fadeValue = fadeValue - fadeRate * Time.deltaTime;
						if (fadeValue < fadeTo){
							fadeValue = fadeTo;
							objIsFadingDown = false;
							objIsTransparent = true;
						}
		
	}
		
		if (objIsFadingUp){
		currentAlpha = fadeValue;
		fadeValue = fadeValue + fadeRate * Time.deltaTime;
		if (fadeValue >= normalAlpha){
			fadeValue = normalAlpha;
			currentAlpha = normalAlpha;
			objIsFadingUp = false;
			objIsOpaque = true;
			StartCoroutine(HoldAlphaTimer());
		}
		
		}
		}
	}
	
	
	public void killFade(){
			objIsTransparent = true;
			objIsOpaque = false;
			// Snapping to 0 and marking transparent means the next DisplayObject fades up from
			// zero.
			currentAlpha = 0.0f;
			fadeValue = currentAlpha;
	}
	
	IEnumerator HoldAlphaTimer(){
	    yield return new WaitForSeconds(holdOpaquenessTime);
		if (lengthenOpaqueness){
				lengthenOpaqueness = false;
				// Waits another full holdOpaquenessTime, and a DisplayObject call during that wait
				// can extend it again.
				StartCoroutine(HoldAlphaTimer());
		}else{
		objIsOpaque = false;
		objIsFadingDown = true;
		}
	}
	
	public void forceFadeDown(){
		objIsOpaque = false;
		objIsFadingUp = false;
		objIsFadingDown = true;
	}
}

/*
 * Animates an alpha value between 0 and 1 on each FixedUpdate call and fires FadedIn or FadedOut
 * once when an end is reached. A positive fadeInTime or fadeOutTime starts a fade, and the value
 * -1 means idle.
 */
using UnityEngine;

public class GUIFader {
	//-----------------------------------------------------------------------------------------
	// PUBLIC DELEGATES
	//-----------------------------------------------------------------------------------------	
	
	public FadedDelegate FadedIn;
	public FadedDelegate FadedOut;
	
	//-----------------------------------------------------------------------------------------
	// PUBLIC VARIABLES
	//-----------------------------------------------------------------------------------------	
	
	public float fadeInTime	= -1;	
	public float fadeOutTime= -1;		
	public float alpha 		= 1;
	
	//-----------------------------------------------------------------------------------------
	// PUBLIC METHODS
	//-----------------------------------------------------------------------------------------	
	
	public virtual void FixedUpdate() {
		// Fade-in takes priority: while fadeInTime is positive, a pending fade-out waits. With
		// fadeInTime 1 and deltaTime 0.02, alpha rises by 0.02 per call, so it goes from 0 to 1 in
		// about 50 calls.
		if(fadeInTime > 0) {
			alpha += Time.deltaTime / fadeInTime ;
			
			if(alpha >= 1) {
				alpha = 1;
				// Resetting to -1 before invoking the delegate stops later calls from changing
				// alpha or firing the event again.
				fadeInTime = -1;
				if(FadedIn != null) {
					FadedIn();
				}
			}
		}
		else if(fadeOutTime > 0) {
			alpha -= Time.deltaTime / fadeOutTime ;
			
			if(alpha <= 0) {
				alpha = 0;
				fadeOutTime = -1;	
				if(FadedOut != null) {
					FadedOut();
				}
			}
		}
	}
}

/*
 * Builds and draws a grid of travel buttons, one per recognised sphere, and keeps each button's
 * owned and current flags in step with the user. _InitializeTravelButtonData fills
 * travelButtonDataArray from SphereDataManager.sphereData and counts owned buttons in
 * spheresOwned. The update, travel and local lock/unlock methods then patch those flags in place.
 * DrawTravelButtons reads the same list on each GUI pass, lays the buttons out in rows, and sends
 * clicks either to travel or to the store. isTravelButtonsLoading is raised while the list is
 * rebuilt or patched, and the draw pass then shows plain labels instead of clickable buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITravelWidget : GUIManagerBase
{
    /// <summary>
    /// Set in Awake. Every static entry point dereferences it, so calling one before this component
    /// has woken hits null.
    /// </summary>
    public static GUITravelWidget singleton;
	public GUISkin GUISkinRef;
	
	public bool isTravelDataLoaded;
	/// <summary>
	/// Count of owned buttons, kept as a float. It is reset to zero on a rebuild and moved up or
	/// down by the update methods. When it is zero, the draw pass overlays the loading label.
	/// </summary>
	public float spheresOwned;
	/// <summary>
	/// Expected button count. UpdateTravelButtonArray rebuilds the whole list when it holds fewer
	/// buttons than this.
	/// </summary>
	public float numTravelBtns;
	/// <summary>
	/// Buttons per row before wrapping. With 4, the fifth button starts a new row at x 0,
	/// travelHeight + 10 pixels lower.
	/// </summary>
	public float numTravelBtnsPerRow;
	public float group2Width;
	public float group2Height;
	public static float travelWidth = 46f;
	public static float travelHeight = 47f;
	public float travelBufferHorizontal = 3f;
	public float travelYPos;
	public bool isTravelButtonsLoading;
	
	public Texture2D cliffImg;
	public Texture2D coralGardenImg;
	public Texture2D coralReefImg;
	public Texture2D kelpImg;
	public Texture2D galleryImg;
	public Texture2D outerSeychelleImg;
	public Texture2D kermadecImg;
	public Texture2D sandyBottomImg;
	public Texture2D microbeImg;
	public Texture2D whaleHabitatImg;
	public Texture2D deepImg;	
	public Texture2D currentLocationOverlay;
		
	/// <summary>
	/// Kept in sphere-data order, except that the button with ID 5 is moved to the front once the
	/// list is built.
	/// </summary>
	List<TravelButtonData> travelButtonDataArray = new List<TravelButtonData>();
	
	GUIStyle travelOwnedStyle = null;
	GUIStyle travelLockedStyle = null;
	GUIStyle textLoadingStyle = null;
	
	GUIContent currentLocationOverlayContent = null;
	GUIContent loadingContent = null;
    
	void Awake(){
        GUITravelWidget.singleton = this;
        useGUILayout = false;    
    }
    
	void Start() {
		// Ownership changes trigger a rebuild or an ownership refresh of the list.
		UserManager.MyUser.OwnedSpheresChanged += UpdateTravelButtonArray;
		
		travelOwnedStyle = GUISkinRef.FindStyle("travel-owned");
		travelLockedStyle = GUISkinRef.FindStyle("travel-locked");
		textLoadingStyle = GUISkinRef.FindStyle("txt-loading");
		
		currentLocationOverlayContent = new GUIContent(currentLocationOverlay, "You are Here!");
		loadingContent = new GUIContent("Loading...");
	}
	
	public static void DrawTravelButtons() {
		singleton._DrawTravelButtons();
	}
	private void _DrawTravelButtons() {	
		TravelButtonData selectedButton = null;	
		bool handleButtonSelection = false;		
		// One-based column counter for the current row, reset to 1 once it passes
		// numTravelBtnsPerRow.
		int j = 1;
		
		float xPos = 0;
		float yPos = travelYPos;
		
		foreach(TravelButtonData obj in GUITravelWidget.singleton.travelButtonDataArray){
			if(j > numTravelBtnsPerRow){
				j = 1;
				xPos = 0;
				yPos = yPos + travelHeight + 10f;
			}
			
			// The thumbnail is drawn under every button, including while loading, so the grid
			// keeps its shape.
			GUI.DrawTexture(new Rect(xPos, yPos, GUITravelWidget.travelWidth, GUITravelWidget.travelHeight), obj.buttonImg);			
			
			if(!isTravelButtonsLoading) {
				if(obj.isOwned) {//OWNED BUTTONS
					if(obj.isCurrent) { //DISPLAY CURRENT LOCATION
						// The current location's button has empty content and its click does
						// nothing; the overlay label marks the spot instead.
						if(GUI.Button(new Rect(xPos, yPos, GUITravelWidget.travelWidth, GUITravelWidget.travelHeight), GUIMasterManager.singleton.emptyContent, travelOwnedStyle)) {
						
						}
						GUI.Label(new Rect(xPos, yPos, GUITravelWidget.travelWidth, GUITravelWidget.travelHeight), currentLocationOverlayContent, GUIStyle.none);
						if(!GUIMasterManager.IsTooltipSetup()) {
							// The tooltip is anchored 3 pixels above the button's bottom edge,
							// spanning the button's width.
							GUIMasterManager.SetupToolTip(xPos, yPos + GUITravelWidget.travelHeight - 3f, GUITravelWidget.travelWidth, "You are Here!");
						}
					} else {//DISPLAY OWNED WORLD WITH NEW TOOLTIP
						if(GUI.Button(new Rect(xPos, yPos, GUITravelWidget.travelWidth, GUITravelWidget.travelHeight), obj.tooltipContent, travelOwnedStyle)) {
							selectedButton = obj;
							handleButtonSelection = true;
							// The travel itself runs after the loop. Leaving the loop here means
							// buttons after the clicked one go undrawn for this single pass.
							break;
						}
						if(!GUIMasterManager.IsTooltipSetup()) {
							GUIMasterManager.SetupToolTip(xPos, yPos + GUITravelWidget.travelHeight - 3f, GUITravelWidget.travelWidth, obj.tooltip);
						}
					}
				} else {//LOCKED WORLDS
					if(GUI.Button(new Rect(xPos, yPos, GUITravelWidget.travelWidth, GUITravelWidget.travelHeight), obj.tooltipContent, travelLockedStyle)) {
						// A locked button opens the store: JALAPAGOS_SPHERE_ID goes to the donate
						// page, and any other ID goes to that sphere's store item.
						if(obj.ID == DatabaseManager.JALAPAGOS_SPHERE_ID) {
							GUIStateManager.OpenStoreToDonate();
						} else {
							GUIStateManager.OpenStoreToSphereItem(obj.ID);
						}						
					}
					if(!GUIMasterManager.IsTooltipSetup()) {
						GUIMasterManager.SetupToolTip(xPos, yPos + GUITravelWidget.travelHeight - 3f, GUITravelWidget.travelWidth, obj.tooltip);
					}
				}
			} else {
				// While loading, buttons are drawn as labels, so no click can act on a list that
				// is being changed.
				GUI.Label(new Rect(xPos, yPos, GUITravelWidget.travelWidth, GUITravelWidget.travelHeight), obj.tooltipContent, travelLockedStyle);
			}
			
			xPos += GUITravelWidget.travelWidth + GUITravelWidget.singleton.travelBufferHorizontal;
			j++;
		}
		
		// The loading label also covers the whole group when no sphere is owned.
		if(isTravelButtonsLoading || spheresOwned == 0) {
			GUI.Label(new Rect(0,0, group2Width, group2Height), loadingContent, textLoadingStyle);
		}		
		
		if(handleButtonSelection) {		
			AgentInteractionManager.PlayerReleasedClickOverTravelIcons();
			// Ownership, the loading flag and any active camera fade are checked again before the
			// travel is reported to metrics and started.
			if(selectedButton != null && selectedButton.isOwned && !isTravelButtonsLoading && !GUIMasterManager.IsCameraFadeActive()) {				
				Metrics.Report( new string[] { "Travel", "MainUI", "" + selectedButton.ID } );
				GUIStateManager.TravelToSphere(selectedButton.ID);
			}
			handleButtonSelection = false;
		}		
	}
	
	public static void DrawTravelLoadingIcon() {
		// Only raises the flag. It stays raised until a rebuild, UpdateTravelButtonArray or a
		// local lock/unlock clears it.
		singleton.isTravelButtonsLoading = true;		
	}
	
	public static void InitializeTravelButtonData(){
		singleton.spheresOwned = 0;
		// Clearing first stops the rebuild from adding a second copy of each button.
		singleton.travelButtonDataArray.Clear();
		singleton.travelButtonDataArray.TrimExcess();
		singleton._InitializeTravelButtonData();
	}	
	private void _InitializeTravelButtonData(){
		Log.Main.Debug("INITIALIZE TRAVEL BUTTON ARRAY");
		isTravelButtonsLoading = true;
		// A placeholder that never enters the list unless sphere 5 is built. If it stays a
		// placeholder, Contains fails below and no reordering happens.
		TravelButtonData galleryButton = new TravelButtonData();
		
		foreach(SphereData sphere in SphereDataManager.sphereData){
    		Texture2D new_img;
    		string new_tooltip = "";
    		bool addToGrid = true;
    		TravelButtonData obj = new TravelButtonData();
    		// A case sets addToGrid to false to leave its sphere out of the grid. Sphere 3 and any
    		// unknown ID are skipped this way.
    		switch(sphere.sphereID){
    		    case 1:
    		        new_img = coralReefImg;
    		        new_tooltip = "Coral Reef";
    		        break;
    		    case 2:
    		        new_img = sandyBottomImg;
    		        new_tooltip = "Sandy Bottom";
    		        break;
				case 3:
    		        new_img = coralReefImg; //open_water thumb
    		        new_tooltip = "Open Water";
					addToGrid = false;
    		        break;
    		    case 4:
    		        new_img = cliffImg;
    		        new_tooltip = "The Cliff";
    		        break;
    		    case 6:
    		        new_img = coralGardenImg;
    		        new_tooltip = "Coral Garden";
    		        break;
    		    case 7:
    		        new_img = deepImg;
    		        new_tooltip = "The Deep";
    		        break;
				case 8:
    		        new_img = kermadecImg;
    		        new_tooltip = "Open Water";
    		        break;
    		    case 9:
    		        new_img = outerSeychelleImg;
    		        new_tooltip = "Outer Seychelles";
    		        break;
    		    case 5:
    		        new_img = galleryImg;
    		        new_tooltip = "My Habitat";
    		        break;
        		case 10:
    		        new_img = kelpImg;
    		        new_tooltip = "Kelp Bed";
    		        break;
				case 16:
					new_img = microbeImg;
					new_tooltip = "Micro";
					break;
				case 15:
					new_img = whaleHabitatImg;
					new_tooltip = "Blue Whale";
					break;
    		    default:
    		        new_img = coralReefImg;
    		        // Unknown IDs are reported on the debug display and left out of the grid.
    		        DebugDisplay.AddDebugText("ERROR ADDING SPHERE BUTTON ID= " + sphere.sphereID);
    		        addToGrid = false;
    		        break;
    		}
    		
    		if(addToGrid){
        		obj.ID = sphere.sphereID;
				obj.name = sphere.name;
        		obj.buttonImg = new_img;
        		obj.tooltip = new_tooltip;
				obj.tooltipContent = new GUIContent("", new_tooltip);
        		// Ownership comes from the user's data, and each owned button adds one to
        		// spheresOwned.
        		obj.isOwned = UserManager.MyUser.OwnsSphere(sphere.sphereID);
				if(obj.isOwned)
					spheresOwned++;
				if(SphereManager.GetCurrentSphere() == obj.ID)
					obj.isCurrent = true;
				else
					obj.isCurrent = false;
				
				if(obj.ID == 5)//HABITAT BUTTON NEEDS TO BE IN THE FINAL ARRAY
					galleryButton = obj;
					
        		travelButtonDataArray.Add(obj);
				
				Log.Main.Debug("Added travel button: "+ obj.name +" [owned: "+(obj.isOwned ? "yes" : "no")+"] [current: "+(obj.isCurrent ? "yes" : "no")+"]");
    		}
		}
		// Moving the ID 5 button to index 0 makes it the first cell of the top row.
		if(travelButtonDataArray.Contains(galleryButton)){
			travelButtonDataArray.Remove(galleryButton);
			travelButtonDataArray.Insert(0, galleryButton);
		}
		Log.Main.Debug("DESTINATION SELECTION DATA LOADED = TRUE");
		isTravelDataLoaded = true;
		isTravelButtonsLoading = false;
	}
	
	//Really only need to update ownership and new states
	public static void UpdateTravelButtonArrayOnTravel(int sphere_id) {
		// The visited button is marked owned and counted once, and the current flag moves to it.
		foreach(TravelButtonData obj in singleton.travelButtonDataArray) {
			if(obj.ID == sphere_id) {
				if(obj.ID == DatabaseManager.JALAPAGOS_SPHERE_ID) {//BLUE WHALE
					// For JALAPAGOS_SPHERE_ID, a visit alone grants no ownership. The button is
					// marked owned only when the user's data already shows the sphere as owned.
					if(!UserManager.MyUser.OwnsSphere(DatabaseManager.JALAPAGOS_SPHERE_ID) && !obj.isOwned) {
						//NOT OWNED BUT DO TRAVEL TO THIS WORLD
						obj.isOwned = false;
					} else if(!obj.isOwned) {
						singleton.spheresOwned++;
						obj.isOwned = true;
					}
				} else {
					if(!obj.isOwned) {
						singleton.spheresOwned++;					
						obj.isOwned = true;
					}
				}
				
				// While visiting another user's habitat, the visited button is not marked current.
				if(GUIStateManager.startVisitingUserGallery && DynamicCritterManager.visitHabitatUserID != UserManager.MyUser.userID) {
					obj.isCurrent = false;
				} else {
					obj.isCurrent = true;
				}
			} else if(obj.isCurrent) { //ONLY RESET CURRENT OBJS
				obj.isCurrent = false;
			}
		}
	}
	
	public static void UpdateTravelButtonArray(){
		
		PelranoLog.Ben("UPDATE TRAVEL BUTTON ARRAY");

		// Fewer buttons than numTravelBtns means the list is empty or incomplete, so it is rebuilt
		// from scratch. Otherwise only ownership is recomputed.
		if(singleton.travelButtonDataArray.Count < singleton.numTravelBtns){
			if(singleton.travelButtonDataArray.Count > 0) {
				singleton.spheresOwned = 0;
				singleton.travelButtonDataArray.Clear();
				singleton.travelButtonDataArray.TrimExcess();
			}
			singleton._InitializeTravelButtonData();	
		}else{	
			singleton.isTravelButtonsLoading = true;
			singleton.spheresOwned = 0;
			PelranoLog.Ben("REALLY UPDATE TRAVEL BUTTON ARRAY");
			// For each sphere, its button is found and isOwned is refreshed, with spheresOwned
			// recounted from zero. Spheres without a button are skipped.
			foreach(SphereData sphere in SphereDataManager.sphereData){	
				foreach(TravelButtonData obj in singleton.travelButtonDataArray){
					if(obj.ID == sphere.sphereID){
						obj.isOwned = UserManager.MyUser.OwnsSphere(sphere.sphereID);
						if(obj.isOwned)
							singleton.spheresOwned++;
						break;
					}
				}		
			} 
			PelranoLog.Ben("REALLY UPDATE TRAVEL BUTTON ARRAY - FINISHED!!!!!!!!");
			singleton.isTravelButtonsLoading = false;
		}
	}
	
	/// <summary>
	/// Marks one button owned from a local action without consulting the user's data. An ID with no
	/// button only toggles the loading flag.
	/// </summary>
	public static void LocalUnlockSphere(int sphere_id) {
		singleton.isTravelButtonsLoading = true;
		foreach(TravelButtonData obj in singleton.travelButtonDataArray) {
			if(obj.ID == sphere_id) {
				singleton.spheresOwned++;
				obj.isOwned = true;
				
				PelranoLog.Ben("LOCAL-UNLOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
				PelranoLog.Ben("LOCAL-UNLOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
				PelranoLog.Ben("LOCAL-UNLOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
				
				singleton.isTravelButtonsLoading = false;
				return;
			}
		}
		singleton.isTravelButtonsLoading = false;
	}
	
	/// <summary>
	/// The counterpart of LocalUnlockSphere: it lowers spheresOwned and marks the matching button
	/// unowned.
	/// </summary>
	public static void LocalLockSphere(int sphere_id) {
		singleton.isTravelButtonsLoading = true;
		foreach(TravelButtonData obj in singleton.travelButtonDataArray) {
			if(obj.ID == sphere_id) {
				singleton.spheresOwned--;
				obj.isOwned = false;
				
				PelranoLog.Ben("LOCAL-LOCKSPHERE -  UPDATE TRAVEL BUTTON ARRAY!!!!!!!!");
				
				singleton.isTravelButtonsLoading = false;
				return;
			}
		}
		singleton.isTravelButtonsLoading = false;
	}
}

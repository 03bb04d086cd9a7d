/*
 * Shows a panel with a destination image and a "Traveling to" caption while the player moves
 * between spheres. SetupDestinationPanel stores the destination ID and asks the network layer for
 * that sphere's texture. _SetupDestinationPanel receives the texture, lays out the panel, picks
 * the caption and marks the panel ready. DrawTravelUI draws the panel each frame once setup is
 * complete. CloseTravelUI clears the destination so the next trip starts fresh.
 */
using UnityEngine;

public class GUITravel : GUIManagerBase
{
		private static GUITravel singleton;
	
		public GUISkin GUISkinRef;
		
		public float panelWidth;
		public float panelHeight;
		
		public float panelXPos;
		public float panelYPos;

		/// <summary>
		/// Gates drawing: set only at the end of _SetupDestinationPanel, cleared in Start and on
		/// close.
		/// </summary>
		public static bool isDestinationPanelSetupComplete;
		private int sphereDestinationID;
		private bool loadingSphereImage;
		/// <summary>
		/// Remembers which destination the pending request was made for, so the callback can tell
		/// whether the destination changed meanwhile.
		/// </summary>
		private int loadingSphereImageID;
		public Texture2D sphereImg;
		public float sphereImgWidth;
		public float sphereImgHeight;
		public float sphereImgXPos;
		public float sphereImgYPos;
		
		public string destinationTxt;
		public float destinationTxtWidth;
		public float destinationTxtHeight;
		public float destinationTxtXPos;
		public float destinationTxtYPos;
	
	private static Log log = Log.GetLog(typeof(GUITravel).FullName);

	//-----------------------------------------
	// Unity's member functions
	//-----------------------------------------
	void Awake()
	{
		singleton = this;
		
		sphereImg = null;
	}

	void Start()
	{
		isDestinationPanelSetupComplete = false;
	}
	
	//-----------------------------------------
	// misc helper functions
	//-----------------------------------------

	public static void DrawTravelUI()
	{
		singleton.DrawDestinationPanel();
	}
		
	/// <summary>
	/// Leaves the panel group open so later draws sit relative to the panel origin;
	/// DrawDestinationPanel closes it.
	/// </summary>
	void DrawSharedContent()
	{
		//	draw background box		
		GUI.skin = GUISkinRef;
		GUI.BeginGroup( new Rect(panelXPos, panelYPos, panelWidth, panelHeight) );
		{			
			GUI.Label(new Rect(0, 0, panelWidth, panelHeight), string.Empty, "border");
		}
	}

	public static void CloseTravelUI()
	{
		singleton._CloseTravelUI();
	}

	void _CloseTravelUI()
	{
		isDestinationPanelSetupComplete = false;
		// Zero means no destination, which DrawDestinationPanel treats as a request for the
		// loading sphere's panel.
		sphereDestinationID = 0;
	}

	void LoadSphereImage()
	{
		// Blocks repeat requests while a texture load is in progress; the flag is cleared in
		// _SetupDestinationPanel, which asks again for a destination set meanwhile.
		if (loadingSphereImage)
		{
			return;
		}
		loadingSphereImageID = sphereDestinationID;
		
		SphereData sphere_purchased;
		
		if (sphereDestinationID == 0)	//if sphere_id == 0, DO NOT CALL  'SphereDataManager.GetData(sphere_id)' because index -1 will be returned
		{
			sphere_purchased = SphereDataManager.GetData(SphereManager.GetLoadingSphere());
		}
		else
		{
			sphere_purchased = SphereDataManager.GetData(sphereDestinationID);
		}

		// With no sphere data, the default image goes straight to the callback, so the panel still
		// appears without a network request.
		if (sphere_purchased == null)
		{
			log.Warning("sphere_purchased was null, cannot load image");
			
			log.Warning("sphere_purchased was null, LOADING DEFAULT IMAGE!");
			singleton._SetupDestinationPanel(GUIMasterManager.singleton.defaultSphereImage);

			return;
		}
		
		string img_loc = sphere_purchased.imageURL;
		
		//	Bump by 11 to skip the path prefix at the beginning of the str  
		img_loc = img_loc.Substring(11);
		
		// Set before the request so repeat calls return early until the callback clears it.
		loadingSphereImage = true;
		
		Log.Main.Trace("Attempting to load sphere image :: " + img_loc);
		
		NetworkManager.Singleton.LoadTextureObject(img_loc
									 ,new Texture2DReceivedFunc(GUITravel.singleton._SetupDestinationPanel));
	}

	public static void SetupDestinationPanel(int sphere_destination)
	{
		singleton.sphereDestinationID = sphere_destination;
		singleton.LoadSphereImage();
	}
	
	/// <summary>
	/// Callback for the texture request, and the direct fallback when sphere data is missing.
	/// </summary>
	void _SetupDestinationPanel(Texture2D sphere_img)
	{
		loadingSphereImage = false;
		
		if (sphere_img == null)
		{
			Log.Main.Trace("DestinationPanel sphere_img is null");
			sphere_img = GUIMasterManager.singleton.defaultSphereImage;
		}
		
		//	panel size
		panelWidth = 240;
		panelHeight = 100;
		
		//	panel origin
		panelXPos = (CameraManager.ScreenWidth/2) - (panelWidth/2);
		panelYPos = CameraManager.ScreenVOffset + 10f;

		//	img group
		if (sphereImg != null && sphereImg != GUIMasterManager.singleton.defaultSphereImage)
		{
			GameObject.DestroyImmediate(sphereImg);
		}

		sphereImg = sphere_img;
		sphereImgWidth = 50;
		sphereImgHeight = 50;
		
		sphereImgXPos = 20;
		// Centres the image vertically: 100/2 - 50/2 = 25.
		sphereImgYPos = (panelHeight/2) - (sphereImgHeight/2);
		
		
		//	instantiate destinationTxt
		if(GUIStateManager.startVisitingUserGallery) 
		{
			destinationTxt = "Traveling to " + GUIVisitingSphere.singleton.username + "'s Habitat";
		}
		else if (sphereDestinationID == (int) TravelSphereID.WHALE_SPHERE)
		{
			destinationTxt = "Traveling to Whale located in " + WaldoManager.GetWhaleGeolocation();
		}
		else
		{
			destinationTxt = "Traveling to " + SphereDataManager.GetName(sphereDestinationID);
		}

		// The later checks override the caption chosen above, and the loading-sphere check
		// overrides everything.
		if (StartupObject.singleton.isExiting)
		{
			destinationTxt = "Leaving elneDex";
		}
		
		if (sphereDestinationID == (int) TravelSphereID.LOADING_SPHERE)
		{
			destinationTxt = "Loading your account";
		}
		
		//	destinationTxt group data
		destinationTxtXPos = sphereImgXPos + sphereImgWidth;
		destinationTxtYPos = 0;
		destinationTxtWidth = panelWidth - destinationTxtXPos;
		destinationTxtHeight = panelHeight;
		
		isDestinationPanelSetupComplete = true;
		
		// A destination set while this image loaded gets its own image; a closed panel asks for none.
		if (sphereDestinationID != 0 && loadingSphereImageID != sphereDestinationID)
		{
			LoadSphereImage();
		}
	}
	
	void DrawDestinationPanel()
	{
		// A signed-in user with no destination requests the loading sphere's panel; while a load
		// is pending, the call returns early.
		if (!UserManager.MyUser.isGuest && sphereDestinationID == 0)
		{
			SetupDestinationPanel(0);
		}
		else
		{
			//	don't draw panel if it isn't ready
			if (sphereImg == null || destinationTxt == null || destinationTxt.Length <= 0)
			{
				return;
			}
		}
		
		
		if( isDestinationPanelSetupComplete )
		{
			DrawSharedContent();

			//	draw sphere img
			if (GUIStateManager.startVisitingUserGallery && GUIVisitingSphere.singleton.avatarImg != null)
			{
				GUI.DrawTexture(new Rect(sphereImgXPos, sphereImgYPos, sphereImgWidth, sphereImgHeight), GUIVisitingSphere.singleton.avatarImg);
			}
			else	//	visiting a floating play sphere
			{
				GUI.DrawTexture(new Rect(sphereImgXPos, sphereImgYPos, sphereImgWidth, sphereImgHeight), sphereImg);
			}
			//	draw travel title
			GUI.Label(new Rect(destinationTxtXPos, destinationTxtYPos, destinationTxtWidth, destinationTxtHeight), destinationTxt, "txt-destination");		

			// Closes the group that DrawSharedContent opened.
			GUI.EndGroup();
		}
	}
}

public class TravelButtonData
{
		public int ID;
		public string name;
		public string tooltip;
		public Texture2D buttonImg;
		public GUIContent tooltipContent;
		public bool isOwned;
		public bool isCurrent;
}

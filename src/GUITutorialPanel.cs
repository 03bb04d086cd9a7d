/*
 * Fetches a list of tutorial pages from the API, downloads each page image, and shows the pages
 * one at a time in a fading panel with previous, next and close buttons. LoadTutorialPages runs on
 * MOTutorial.TutorialLoad. Each LoadTutorialTextureData coroutine stores its texture in the
 * matching page hashtable under "content", and TutorialPanelLoaded is raised once the loaded count
 * reaches the page count. Drawing starts when the user info panel is destroyed, retrying every two
 * seconds until the pages are loaded, and hooks DrawTutorialPanel into GUIMasterManager.Render.
 * Closing fades the panel out, and two seconds later resets the page, raises
 * TutorialPanelDestroyed and unhooks the draw call.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUITutorialPanel : GUIManagerBase
{
	private static GUITutorialPanel singleton;
    public TutorialPanelDestroyedDelegate TutorialPanelDestroyed; 
    public TutorialPanelLoadedDelegate TutorialPanelLoaded; 
    
	public GUISkin GUISkinRef;
	public float panelWidth;
	public float panelHeight;
    public float panelXPos;
    public float panelYPos;
    
    public float closeWidth = 30f;
    public float closeHeight = 25f;
    public float closeXPos;
    public float closeYPos = 5f;
    
    /// <summary>
    /// Hashtables parsed from the response. Each one gains a "content" slot that holds its
    /// Texture2D once downloaded.
    /// </summary>
    public ArrayList tutorialContentArray;    
    public Texture2D currentTutorialPage;
    /// <summary>
    /// Index of the shown page. It reaches tutorialLength only when Next is pressed on the last
    /// page, which closes the panel.
    /// </summary>
    public int currentIndex;
    public int tutorialLength;
    /// <summary>
    /// Number of textures stored so far, compared against tutorialLength.
    /// </summary>
    public int tutorialPagesLoaded;
    public bool isTutorialLoaded;
    /// <summary>
    /// Set during the fade-out so that button clicks are ignored.
    /// </summary>
    private bool isClosing;
    
    public int pageWidth;
    public int pageHeight;
    public int pageXPos;
    public int pageYPos;
    
    public Texture2D prevPage;
	public float prevPageWidth;
	public float prevPageHeight;
	public float prevPageYPos;
	public float prevPageXPos;
	public Texture2D nextPage;
	public float nextPageWidth;
	public float nextPageHeight;
	public float nextPageYPos;
	public float nextPageXPos;
	
	GUIStyle bgStyle;
	GUIStyle closeBtnStyle;
	
	public static GUITutorialPanel Singleton {
        get { return singleton;}
    }

    void Awake() {
        singleton = this;    
    }
	
	// Use this for initialization
	void Start() {
		bgStyle = GUISkinRef.FindStyle("border");
		closeBtnStyle = GUISkinRef.FindStyle("close");
		// The pages load with the tutorial and show after the user info step; the invite follows.
		MOTutorial.TutorialLoad += LoadTutorialPages;
		GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed += StartDrawingTutorial;
	}
	
	public void LoadTutorialPages() {
		PelranoLog.Ben("LOAD TUTORIAL PAGES");
		// Once every page has loaded, later TutorialLoad events don't fetch again.
		if(isTutorialLoaded) {
			return;
		}
        HTTP.Request tutorialRequest = new HTTP.Request( "get", NetworkManager.GetAPIURL( "tutorialContent", null ) );
		tutorialRequest.Send( ( request ) => {
			if( NetworkManager.Singleton.NetworkError( request ) ) {
			
				// On a network error nothing is stored, so isTutorialLoaded stays false and
				// _StartDrawingTutorial keeps retrying.
				return;
			}
			
            tutorialContentArray = request.response.Array;
            if( tutorialContentArray == null ) {
                Debug.LogWarning( "Could not parse tutorial content array!" );
                return;
            }
            tutorialLength = tutorialContentArray.Count;
            PelranoLog.Ben("NUM TUTORIAL PAGES = " + tutorialLength);
            
            foreach( Hashtable hashContent in tutorialContentArray ) {
                // Hashtable.Add throws if the key already exists.
                hashContent.Add( "content", null );	
                
                // Each page with both keys gets its own download coroutine; a page missing either
                // key is only logged.
                if(hashContent["filename"] != null && hashContent["page"] != null) {
                	PelranoLog.Ben("TUTORIAL PAGE FILENAME = " + (string)hashContent["filename"]);
                	PelranoLog.Ben("TUTORIAL PAGE PAGENUM = " + (int)hashContent["page"]);
					StartCoroutine( LoadTutorialTextureData( (string)hashContent["filename"], (int)hashContent["page"] ) );
        		} else {
					PelranoLog.Ben("TUTORIAL PAGE DATA IS SUPER BAD!");
        		}
                
			}
		} );
		
	}
    IEnumerator LoadTutorialTextureData(string filename, int page) {
		PelranoLog.Ben( "GUITUTORIALPANEL - ImportTextureFromFileName" );		
		// Filenames starting with "http", in any case, are used as full URLs. Other filenames are
		// appended to the API's image assets URL.
		string fullImageFilePath = filename.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0
			? filename
			: NetworkManager.Singleton.api.imageAssetsURL + filename;
			
		PelranoLog.Ben( "GUITUTORIALPANEL - ImportTextureFromFileName"+ fullImageFilePath);		
		WWW imageBundleRequest = new WWW( fullImageFilePath );

		yield return imageBundleRequest;

		if( NetworkManager.Singleton.NetworkError( imageBundleRequest.error, fullImageFilePath ) ) {
			PelranoLog.Ben( "GUITUTORIALPANEL - LoadTutorialTextureData img load - NETWORK ERROR" );
			yield break;
		}
		PelranoLog.Ben("ASSIGN TEXTURE TO HASHTABLE!");
		
		Texture2D tutorial_img = imageBundleRequest.texture;
		// The texture goes to the first page whose number matches. For example, with 5 pages, 5
		// matched downloads are needed before the panel counts as loaded.
		foreach(Hashtable tutorial in tutorialContentArray) {
			if(tutorial["page"] != null && (int)tutorial["page"] == page){
				PelranoLog.Ben("FOUND CORRECT TUTORIAL PAGE TO UPDATE! = "+ (int)tutorial["page"]);
				tutorial["content"] = tutorial_img;
				tutorialPagesLoaded++;
				break;
			}			
		}
		if(tutorialPagesLoaded >= tutorialLength) {
			PelranoLog.Ben("TUTORIALS ARE LOADED!!!!");
			isTutorialLoaded = true;
            if (TutorialPanelLoaded != null) TutorialPanelLoaded();
		}
	}
	
	public static void StartDrawingTutorial() {
		singleton._StartDrawingTutorial();
	}
	public void _StartDrawingTutorial() {
		PelranoLog.Ben( "GUITUTORIALPANEL - START" );
		
		if(!isTutorialLoaded) {
			PelranoLog.Ben( "GUITUTORIALPANEL - TUTORIAL NOT READY - WAIT 2 SECS - TRY AGAIN" );
			// Retries every two seconds until all pages are loaded.
			TimingManager.setTimeout(2f, ()=>{
				_StartDrawingTutorial();
				return;
			});
			return;
		}
		
		// Centres the panel. With a screen width of 1024 and panelWidth 600, x is 212.
		panelXPos = CameraManager.ScreenWidth / 2f - panelWidth / 2f;
		panelYPos = CameraManager.ScreenHeight / 2f - panelHeight / 2f;
		
		LoadNewTutorialPage();
		
		// Both arrows share one y, 3 pixels above the panel bottom, using nextPageHeight. With
		// pageXPos 0, pageWidth 400 and prevPageWidth 40, next sits at x 220 and prev at x 140.
		nextPageYPos = panelHeight - nextPageHeight - 3f;
		prevPageYPos = panelHeight - nextPageHeight - 3f;
		nextPageXPos = pageXPos + (pageWidth / 2f) + 20f;
		prevPageXPos = pageXPos + ((pageWidth / 2f) - prevPageWidth) - 20f;
		
		closeXPos = panelWidth - closeWidth - 10f;
		closeYPos = 10f;
		
		// Setup fadeIn
		isClosing = false;
		// Starting from alpha 0 with a one-second fadeInTime makes the panel fade in.
		tutorialPanelFader.alpha = 0;
		tutorialPanelFader.fadeInTime = 1f;
		
		GUIMasterManager.Render += DrawTutorialPanel;
	}
	
	public static void StopDrawingTutorial() {
		singleton._StopDrawingTutorial();
	}
	public void _StopDrawingTutorial() {
		PelranoLog.Ben( "GUITUTORIALPANEL - STOP" );
		// Setup fadeOut
		isClosing = true;
		tutorialPanelFader.alpha = 1;
		tutorialPanelFader.fadeOutTime = 1f;
		
		// The two-second delay outlasts the one-second fade before the page resets and the draw
		// call is removed.
		TimingManager.setTimeout(2f, ()=>{
			currentIndex = 0;
			
            TutorialPanelDestroyed();       
                	
			GUIMasterManager.Render -= DrawTutorialPanel;
			return;
		});
	}

	private void DrawTutorialPanel() {
		GUI.skin = GUISkinRef;  //SET UP STYLE
		
		// The fader's alpha tints everything drawn in the group.
		GUI.color = new Color(1f,1f,1f,tutorialPanelFader.alpha);
		
		GUI.BeginGroup(new Rect(panelXPos, panelYPos, panelWidth, panelHeight));
			GUI.Label(new Rect(0, 0, panelWidth, panelHeight), new GUIContent("","NO HOVER"), bgStyle);
			if(!GUIMasterManager.IsTooltipSetup()) {
				GUIMasterManager.SetupToolTip(0, panelHeight, panelWidth, "NO HOVER");
			}
			// Clicks during the fade-out are ignored, so the panel closes once and the page stays in range.
			if(GUI.Button(new Rect(closeXPos, closeYPos, closeWidth, closeHeight), new GUIContent("","NO HOVER"), closeBtnStyle) && !isClosing) {
				StopDrawingTutorial();
			}
			if(!GUIMasterManager.IsTooltipSetup()) {
				GUIMasterManager.SetupToolTip(closeXPos, closeYPos, closeWidth, "NO HOVER");
			}
			
			GUI.DrawTexture(new Rect(pageXPos, pageYPos, pageWidth, pageHeight), currentTutorialPage);
			
			// The previous arrow appears only after the first page.
			if(currentIndex > 0) {//draw prev
				if(GUI.Button(new Rect(prevPageXPos, prevPageYPos, prevPageWidth, prevPageHeight), prevPage, GUIStyle.none) && !isClosing) {
					PelranoLog.Ben("PREVIOUS PAGE!");
					currentIndex--;
					LoadNewTutorialPage();
				}
			}
			
			//draw next or go to invite
			if(GUI.Button(new Rect(nextPageXPos, nextPageYPos, nextPageWidth, nextPageHeight), nextPage, GUIStyle.none) && !isClosing) {
				
				PelranoLog.Ben("NEXT PAGE!");
				currentIndex++;
				// Next on the last page closes the panel instead of loading a page, so the list
				// isn't indexed past its end.
				if(currentIndex == tutorialLength) {
					PelranoLog.Ben("LOAD INVITE PANEL!");
					StopDrawingTutorial();
				} else {
					LoadNewTutorialPage();
				}
			}
						
			GUIMasterManager.DrawTooltipForGroup();
		GUI.EndGroup();
	}
	
	private void LoadNewTutorialPage() {
		// Reads the texture that the download coroutine stored for currentIndex.
		currentTutorialPage = (Texture2D)((Hashtable)tutorialContentArray[currentIndex])["content"];
	}
}

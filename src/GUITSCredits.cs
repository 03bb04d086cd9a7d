/// <summary>
/// Runs a timed credits sequence. On the credits event it draws a text label, then a thank-you
/// label, then a scrolling ticker with pages of avatar icons. Each stage is added to and removed
/// from GUIMasterManager.Render and is chained to the next by TimingManager timeouts. Avatar data
/// loads on the finale event, either from a JSON list fetched from the experience's diveins URL or
/// from placeholder textures when no list is available. For listed entries, avatar images download
/// in coroutines into the same hashtables the draw code reads. Entries are split into pages that
/// ChangeFacebookPage cycles through while the ticker shows, and FixedUpdate slides two copies of
/// the ticker text leftward, wrapping each one.
/// </summary>
public class GUITSCredits : GUIManagerBase {
	public UnityEngine.GUISkin GUISkinRef; 
	public int XPos; 
	public int YPos; 
	public int Width; 
	public int Height;
	public string textCredits;
	public string textThankYou;
	public string textScrolling;
	public int textScrollingWidth;
	/// <summary>
	/// Horizontal gap between the two copies of the ticker text.
	/// </summary>
	public int textScrollingWidthHBuffer;
	/// <summary>
	/// Each copy is drawn at its base position minus its growing animation offset.
	/// </summary>
	private int textScrollingXPos1; 
	private float textScrollingAnimXBuffer1;
	private int textScrollingXPos2; 
	private float textScrollingAnimXBuffer2;
	public float textScrollingAnimDelta;
	public int textHeight = 100;
	public int facebookGroupHeight;
	public int facebookGroupYPos;
	private System.Collections.ArrayList diveinList;
	/// <summary>
	/// Each element is one page: a list of hashtables whose "iconImg" entry holds the texture to
	/// draw.
	/// </summary>
	private System.Collections.Generic.List<System.Collections.ArrayList> facebookAvatarMatrix = new System.Collections.Generic.List<System.Collections.ArrayList>();
	private GUIFader facebookFader = new GUIFader();
	/// <summary>
	/// A page holds up to twice this count, drawn in two rows.
	/// </summary>
	public int facebookRowCount; 
	public int facebookPageCount; 
	/// <summary>
	/// Serves as the page cursor while avatars load, and as the page shown afterwards. It is -1
	/// from OnBeginTicker until the first page change.
	/// </summary>
	public int facebookPageIndex;
	public int fakeAvatarCount;
	public int facebookCurrentPageCount;
	public int facebookIconXBuffer;
	public int facebookIconYBuffer;
	public int facebookXMargin;
	public int facebookYMargin;
	public int facebookIconWidth;
	public int facebookIconHeight;
	public int facebookIconXPos;
	public int facebookIconYPos;
	public float timeHoldWebsiteText;
	public float timeHoldThankYouText;
	public float timeHoldTickerAndFacebook;
	public float timeHoldFacebook;
	/// <summary>
	/// While true, ChangeFacebookPage keeps rescheduling itself.
	/// </summary>
	private bool isTickerShown;

	private static Log log = Log.GetLog( typeof(GUITSCredits).FullName );
	
	private void Awake() {
		
	}
	
	private void Start() {
		// Initial layout below the logo. The draw methods recompute YPos each frame.
		YPos = GUITSLogo.bluLogoYPos + GUITSLogo.bluLogoHeight; 
		XPos = CameraManager.ScreenLeft;
		Width = CameraManager.ScreenWidth;
		Height = CameraManager.ScreenHeight - YPos;
		// Relative to YPos: DrawFacebook places the avatars inside a group that starts at YPos.
		facebookGroupYPos = textHeight;
		facebookGroupHeight = Height - facebookGroupYPos;
		TimesSquareManager.BeginFinale += new GenericTSEventDelegate( this.OnBeginFinale );
		TimesSquareManager.BeginCredits += new GenericTSEventDelegate( this.OnBeginCredits );
		facebookFader.alpha = 0;
		// text scroll setup
		UnityEngine.Vector2 textSize = GUISkinRef.FindStyle("txt-scrolling").CalcSize(new UnityEngine.GUIContent(textScrolling));
		textScrollingWidth = (int)textSize.x;
		PelranoLog.Ben("LABEL WIDTH = " + textScrollingWidth);
		// The second copy starts one text width plus the gap to the right of the first. For
		// example, a width of 400 and a gap of 50 put it at 450.
		textScrollingXPos2 = textScrollingWidth + textScrollingWidthHBuffer;
	}

	public void LoadFakeEventAvatars() {
		// diveinList is left empty here, since the pages are built from placeholder textures only.
		if( diveinList == null ) diveinList = new System.Collections.ArrayList();
		else diveinList.Clear();
		
		System.Collections.ArrayList emptyGroup = new System.Collections.ArrayList();
		// Pages from an earlier load are dropped, so the placeholders fill pages 0 and 1.
		facebookAvatarMatrix.Clear();
		facebookAvatarMatrix.Add(emptyGroup);
		facebookPageIndex = 0;
		// parse through fake avatar images and put them in array
		foreach (UnityEngine.Texture2D fakeAvatar in GUIActivityPanel.fakeAvatarList) {
			// if row isnt complete
			if (facebookAvatarMatrix[facebookPageIndex].Count < facebookRowCount * 2) {
				System.Collections.Hashtable fauxDiveIn = new System.Collections.Hashtable();
				fauxDiveIn.Add("iconImg", fakeAvatar);
				facebookAvatarMatrix[facebookPageIndex].Add(fauxDiveIn);
			} else {
				if (facebookPageIndex == 1) {
					facebookPageIndex = 0;
					break;
				}
				// set up new row
				System.Collections.Hashtable fauxDiveIn = new System.Collections.Hashtable();
				fauxDiveIn.Add("iconImg", fakeAvatar);
				facebookAvatarMatrix.Add(new System.Collections.ArrayList());
				facebookPageIndex++;
				facebookAvatarMatrix[facebookPageIndex].Add(fauxDiveIn);
			}
		}
		facebookPageIndex = 0;
	}
	
	private void DrawCredits() {
		UnityEngine.GUI.skin = GUISkinRef;
		// Recomputed on every draw from the activity panel and countdown layout. DrawFacebook
		// reuses the value last set here or in DrawTicker.
		YPos = (int)GUIActivityPanel.singleton.group1YOrigin - GUICountdown.singleton.group1Height - GUICountdown.singleton.group1Height + 9;
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(XPos, YPos, Width, textHeight));
		// globalFader comes from the base class and fades the whole stage in and out.
		UnityEngine.GUI.color = new UnityEngine.Color(1f,1f,1f,globalFader.alpha);
		UnityEngine.GUI.Label(new UnityEngine.Rect(0, 0, Width, textHeight), textCredits, "txt-initial");
		UnityEngine.GUI.EndGroup();
	}

	private void DrawThankYou() {
		UnityEngine.GUI.skin = GUISkinRef;
		YPos = (int)GUIActivityPanel.singleton.group1YOrigin - GUICountdown.singleton.group1Height - GUICountdown.singleton.group1Height + 9;
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(XPos, YPos, Width, Height));
		UnityEngine.GUI.color = new UnityEngine.Color(1f,1f,1f,globalFader.alpha);
		// The thank-you label is twice textHeight tall, inside a group that spans the full height.
		UnityEngine.GUI.Label(new UnityEngine.Rect(0, 0, Width, textHeight*2), textThankYou, "txt-thankyou");
		UnityEngine.GUI.EndGroup();
	}
	
	private void DrawTicker() {
		UnityEngine.GUI.skin = GUISkinRef;
		YPos = (int)GUIActivityPanel.singleton.group1YOrigin - GUICountdown.singleton.group1Height - GUICountdown.singleton.group1Height + 9;
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(XPos, YPos, Width, textHeight));
		UnityEngine.GUI.color = new UnityEngine.Color(1f,1f,1f,globalFader.alpha);
		UnityEngine.GUI.Label(new UnityEngine.Rect(textScrollingXPos1 - textScrollingAnimXBuffer1, 0, textScrollingWidth, textHeight), textScrolling, "txt-scrolling");
		UnityEngine.GUI.Label(new UnityEngine.Rect(textScrollingXPos2 - textScrollingAnimXBuffer2, 0, textScrollingWidth, textHeight), textScrolling, "txt-scrolling");
		UnityEngine.GUI.EndGroup();
	}
	
	private void DrawFacebook() {
		// Nothing is drawn before the first page change, when the index is -1, or when a reload
		// leaves the index past the page count.
		if (facebookPageIndex < 0 || facebookPageIndex >= facebookAvatarMatrix.Count) return;
		UnityEngine.GUI.skin = GUISkinRef;
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(XPos, YPos, Width, Height));
		UnityEngine.GUI.color = new UnityEngine.Color(1f,1f,1f,facebookFader.alpha);
		int icons;
		// Fewer than 4 icons go in one row. Otherwise the top row takes count/2 rounded up; for
		// example, 7 icons give 4 on top and 3 below.
		if (facebookAvatarMatrix[facebookPageIndex].Count < 4) {
			icons = facebookAvatarMatrix[facebookPageIndex].Count;
		}
		else {
			icons = facebookAvatarMatrix[facebookPageIndex].Count / 2;
			if ((icons*2) != facebookAvatarMatrix[facebookPageIndex].Count) icons++;
		}
		// Centres the row. For example, 4 icons 64 wide with a 10 gap make 286 pixels, starting at
		// Width/2 - 143.
		int totalWidth = icons*facebookIconWidth + (icons-1)*facebookIconXBuffer;
		facebookIconXPos = Width/2 - totalWidth/2;
		facebookIconYPos = 0;
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(0,facebookGroupYPos,Width,facebookGroupHeight));
		UnityEngine.GUI.color = new UnityEngine.Color(1f,1f,1f,facebookFader.alpha);
		int iconCount = 0;
		if (facebookAvatarMatrix != null && facebookAvatarMatrix.Count > 0) {
			foreach(System.Collections.Hashtable diveIn in facebookAvatarMatrix[facebookPageIndex]) {
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(facebookIconXPos, facebookIconYPos, facebookIconWidth, facebookIconHeight), diveIn != null && diveIn["iconImg"] != null ? (UnityEngine.Texture2D)diveIn["iconImg"] : GUIMasterManager.singleton.defaultAvatar);
				facebookIconXPos += facebookIconWidth + facebookIconXBuffer;
				iconCount++;
				if (iconCount >= icons) {
					facebookIconYPos += facebookIconYBuffer + facebookIconHeight;
					// After the top row, the remaining icons form the second row, which is centred
					// the same way.
					icons = facebookAvatarMatrix[facebookPageIndex].Count - icons;
					totalWidth = icons*facebookIconWidth + (icons-1)*facebookIconXBuffer;
					facebookIconXPos = Width/2 - totalWidth/2;
					iconCount = 0;
				}
			}
		}
		UnityEngine.GUI.EndGroup();
		UnityEngine.GUI.EndGroup();
	}

	// FIXED UPDATE
	public override void FixedUpdate() {
		base.FixedUpdate();
		facebookFader.FixedUpdate();
		// Both offsets grow by textScrollingAnimDelta on every fixed step.
		textScrollingAnimXBuffer1 += (textScrollingAnimDelta * 1.0f);
		textScrollingAnimXBuffer2 += (textScrollingAnimDelta * 1.0f);
		// A copy wraps once its x passes left of -(width + gap). Its base position then resets to
		// width + gap with a zero offset, for example 450 with a width of 400 and a gap of 50.
		if ((textScrollingXPos1 - textScrollingAnimXBuffer1) < 0 && (-1.0f)*(textScrollingXPos1 - textScrollingAnimXBuffer1 ) > ( textScrollingWidth + textScrollingWidthHBuffer )) {
			textScrollingXPos1 = textScrollingWidth + textScrollingWidthHBuffer;
			textScrollingAnimXBuffer1 = 0;
		}
		if ((textScrollingXPos2 - textScrollingAnimXBuffer2) < 0 && (-1.0f)*(textScrollingXPos2 - textScrollingAnimXBuffer2 ) > ( textScrollingWidth + textScrollingWidthHBuffer )) {
			textScrollingXPos2 = textScrollingWidth + textScrollingWidthHBuffer;
			textScrollingAnimXBuffer2 = 0;
		}
	}

	public void OnBeginFinale() {
		LoadDiveins();
	}
	
	public void OnBeginCredits() {
		PelranoLog.Ben("TSCREDITS - START CREDITS SEQUENCE");
		// Starts transparent and fades in. Each stage sets its fade-out one second before the
		// timeout that starts the next stage.
		globalFader.alpha = 0;
		globalFader.fadeInTime = 1.0f;
		GUIMasterManager.Render += new RenderDelegate(DrawCredits);
		TimingManager.setTimeout(timeHoldWebsiteText-1, () => {
			globalFader.fadeOutTime = 0.8f;
		});
		TimingManager.setTimeout(timeHoldWebsiteText, OnBeginThankYou);
	}
	
	public void OnBeginThankYou() {
		PelranoLog.Ben("TSCREDITS - START THANK YOU SEQUENCE");
		// Removing a fresh delegate works because delegates for the same instance method on the
		// same target compare equal.
		GUIMasterManager.Render -= new RenderDelegate(DrawCredits);
		GUIMasterManager.Render += new RenderDelegate(DrawThankYou);
		globalFader.fadeInTime = 1.0f;
		TimingManager.setTimeout(timeHoldThankYouText-1, () => {
			globalFader.fadeOutTime = 0.8f;
		});
		TimingManager.setTimeout(timeHoldThankYouText, OnBeginTicker);
	}

	private void ChangeFacebookPage() {
		if (facebookAvatarMatrix.Count == 0 || !isTickerShown) return;
		PelranoLog.Ben("TSCREDITS - CHANGING FACEBOOK PAGE");
		facebookFader.alpha = 0;
		facebookFader.fadeInTime = 0.8f;
		// Advances cyclically. With 2 pages the index runs -1, 0, 1, 0, and so on.
		facebookPageIndex = (facebookPageIndex+1) % facebookAvatarMatrix.Count;
		TimingManager.setTimeout(timeHoldFacebook-1, () => {
			facebookFader.fadeOutTime = 0.8f;
		});
		// This timer reschedules itself while the ticker shows; an empty matrix or the ticker's end
		// stops it.
		TimingManager.setTimeout(timeHoldFacebook, ChangeFacebookPage);
	}
	
	public void OnBeginTicker() {
		PelranoLog.Ben("TSCREDITS - START DRAWING TICKER");
		GUIMasterManager.Render -= new RenderDelegate(DrawThankYou);
		GUIMasterManager.Render += new RenderDelegate(DrawTicker);
		GUIMasterManager.Render += new RenderDelegate(DrawFacebook);
		globalFader.fadeInTime = 1.0f;
		// Set to -1 so the first ChangeFacebookPage call lands on page 0.
		facebookPageIndex = -1;
		isTickerShown = true;
		ChangeFacebookPage();
		TimingManager.setTimeout(timeHoldTickerAndFacebook-1, () => {
			globalFader.fadeOutTime = 0.8f;
		});
		// Once isTickerShown is false, the pending page-change timeout returns without
		// rescheduling, which ends the cycle.
		TimingManager.setTimeout(timeHoldTickerAndFacebook, () => {
			isTickerShown = false;
			GUIMasterManager.Render -= new RenderDelegate(DrawTicker);
			GUIMasterManager.Render -= new RenderDelegate(DrawFacebook);
		});
	}
	
	public void LoadDiveins() {
		if( TimesSquareManager.currentExperience == null ) {
			log.Warning("No current experience!");
			return;
		}
	
		// The current experience is a hashtable whose "urls" table holds a diveins path relative
		// to the API base URL.
		System.Collections.Hashtable urls = (System.Collections.Hashtable)TimesSquareManager.currentExperience["urls"];
	
		if( urls == null || urls["diveins"] == null ) {
			log.Warning("No diveins url in experience.");
			// If there are no diveins, then load fake avatar icons
			LoadFakeEventAvatars();
			return;
		}
	
		string url = NetworkManager.Singleton.api.baseURL + (string)urls["diveins"];
		PelranoLog.Ben("TSCredits - LOAD USER DATA DIVE IN URL = " + url);

		HTTP.Request request = new HTTP.Request("get", url );
		request.Send((HTTP.Request r) => {
			// On a network error, the earlier pages stay as they were.
			if( NetworkManager.Singleton.NetworkError(request,false) ) return;
						
			bool success = true;
			PelranoLog.Ben("TSCredits - DIVEIN LIST DATA  JSON LIST = " + request.response.Text);
			diveinList = (System.Collections.ArrayList)JSON.JsonDecode( request.response.Text, ref success );

	
			// If parsing fails, no avatars load and the earlier pages stay as they were.
			if( !success ) {
			UnityEngine.Debug.LogWarning("TSCredits - Could not parse diveins JSON!"); 
			return; 
			}
	
			LoadUserAvatars();
		});
	}
	
	public void LoadUserAvatars() {
		PelranoLog.Ben("TSCredits - LOAD LoadUserAvatars ENTERED");
		PelranoLog.Ben("TSCredit - FULL DIVEIN LIST COUNT = " + diveinList.Count);
		// An empty list falls back to the placeholder avatars.
		if (diveinList.Count == 0) {
			LoadFakeEventAvatars();
			return;
		}
		// start a brand new list
		facebookAvatarMatrix.Clear();
		facebookAvatarMatrix.Add(new System.Collections.ArrayList());
		facebookPageIndex = 0;
		// split the divein list into pages
		foreach(System.Collections.Hashtable diveIn in diveinList) {
			PelranoLog.Ben("TSCredits - LOAD divein avatars");
			// The default avatar is stored first, so DrawFacebook has a texture to draw until the
			// download replaces it.
			diveIn.Add("iconImg", GUIMasterManager.singleton.defaultAvatar );
			StartCoroutine(LoadUserAvatar( diveIn ));

			// if row isnt complete
			if (facebookAvatarMatrix[facebookPageIndex].Count < facebookRowCount * 2) {
				PelranoLog.Ben("TSCredit - ADD REAL ROW TO CURRENT PAGE = " + facebookPageIndex);
				facebookAvatarMatrix[facebookPageIndex].Add(diveIn);
			} else {
				// set up new row
				facebookAvatarMatrix.Add(new System.Collections.ArrayList());
				facebookPageIndex++;
				facebookAvatarMatrix[facebookPageIndex].Add(diveIn);
				PelranoLog.Ben("TSCredit - ADD REAL NEW PAGE! = " + facebookPageIndex);
			}
		}
		// fill in with fakes
		if (diveinList.Count < facebookRowCount*2) {
			// parse through fake avatar images and put them in array
			foreach (UnityEngine.Texture2D fakeAvatar in GUIActivityPanel.fakeAvatarList) {
				// if row isnt complete
				if (facebookAvatarMatrix[facebookPageIndex].Count < facebookRowCount * 2) {
					PelranoLog.Ben("TSCredit - ADD FAKE ROW TO CURRENT PAGE = " + facebookPageIndex);
					System.Collections.Hashtable fauxDiveIn = new System.Collections.Hashtable();
					fauxDiveIn.Add("iconImg", fakeAvatar);
					facebookAvatarMatrix[facebookPageIndex].Add(fauxDiveIn);
				} else {
					if (facebookPageIndex == 1) {
						facebookPageIndex = 0;
						return;
					}
					// set up new row
					facebookAvatarMatrix.Add(new System.Collections.ArrayList());
					facebookPageIndex++;
					System.Collections.Hashtable fauxDiveIn = new System.Collections.Hashtable();
					fauxDiveIn.Add("iconImg", fakeAvatar);
					facebookAvatarMatrix[facebookPageIndex].Add(fauxDiveIn);
					PelranoLog.Ben("TSCredit - ADD FAKE NEW PAGE! = " + facebookPageIndex);
				}
			}
		}
		facebookPageIndex = 0;
	}
	
	private System.Collections.IEnumerator LoadUserAvatar( System.Collections.Hashtable diveIn ) {
		// An entry without "avatar" keeps the default texture.
		if( diveIn ["avatar"] != null ) {
			string url = (string)diveIn["avatar"];
			PelranoLog.Ben("TS-Credits:  - Avatar URL = " + url );

			UnityEngine.WWW imageBundleRequest = new UnityEngine.WWW( url );

			yield return imageBundleRequest;
			
			// On a download error the entry keeps the default texture.
			if( NetworkManager.Singleton.NetworkError( imageBundleRequest.error, url, false )) {
				PelranoLog.Ben("TS-Credits: NETWORK ERROR: "+url);
				yield break;
			}

			// The texture is written into the same hashtable the page holds, so the next draw
			// shows it.
			diveIn[ "iconImg" ] = imageBundleRequest.texture;
			PelranoLog.Ben("TS-Credits: LoadUserAvatars got avatar = "+url);
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static state for moving between spheres. A request sets startLoadingSphereID, LoadingUserSphere
/// consumes it, FinishLoadingSphere unloads and downloads, and SphereInstanceLoadedFinished commits
/// currentSphereID. A request made during a load stays pending until that load commits.
/// </summary>
public class SphereManager
{	
	public static System.DateTime lastTryTime = System.DateTime.MinValue;	
	/// <summary>
	/// Used only for the fade back in after a spawn. The fade out before a load uses a fixed 2.5
	/// seconds.
	/// </summary>
	public static float travelFadeTime = 2.25f;
	
	static private bool loadingSphere = false;
	/// <summary>
	/// -1 while the current sphere is being reloaded. When idle it equals currentSphereID; during a
	/// load it holds the target id.
	/// </summary>
	static private int loadingSphereID = 0;
	static private int currentSphereID = 0;
	static private int previousSphereID = 0;
	
	/// <summary>
	/// Any value &lt;= 0 means no request. LoadingUserSphere resets it to -1 once it acts.
	/// </summary>
	static public int startLoadingSphereID = -1; 
    static public int postLoadSpawnVariantID = -1;
    static public List<int> spawnOwnedIDs = new List<int>(); // List so it can handle multiple Shouts being triggered at the same moment.
	static public bool postLoadSpawnFade = false;
	static public bool initialLoadComplete = false;
	static public bool startAsyncLoading = false;
	static public bool loadedBaseAudio = false;

	static private Log log = Log.GetLog(typeof(SphereManager).FullName);
	
	static public OwnedMomentTriggeredDelegate ownedMomentTriggered = null;
	
	static public bool IsLoadingSphere() {
		// && binds tighter than ||, so this reads as: a pending request for another sphere, or a
		// load in flight. The reload marker -1 also counts as loading until FinishLoadingSphere
		// restores the id.
		return (startLoadingSphereID > 0 && startLoadingSphereID != currentSphereID || loadingSphereID != currentSphereID) ;		
	}
			
	static public int GetPreviousSphere() {
		return previousSphereID;
	}

	static public int GetCurrentSphere() {
		// Preview reports the preview app's sphere, while the load logic keeps using
		// currentSphereID.
		if (AppBase.Instance.RunningAsPreview()) {
			return ((PreviewApp)AppBase.Instance).previewSphereID;
		}
		return currentSphereID;
	}
	
	static public int GetLoadingSphere() {
		return loadingSphereID;
	}

	/// <summary>
	/// can_remove is false while spawnOwnedIDs is being enumerated, since removing then would
	/// invalidate the enumerator.
	/// </summary>
	static public void PostLoadCritterFollow(CritterInfo critter, bool can_remove) {
		// Switch the camera ot follow the newly spawned critter.
		CameraManager.SwitchToTarget(critter.critterObject, CameraType.FollowBehindCamera);
		// Fade in from black after load.
		if (postLoadSpawnFade) {
			GUIMasterManager.StartCameraFadeFromBlack(travelFadeTime, null, null);
		}
		postLoadSpawnVariantID = -1;
		if (can_remove) {
			spawnOwnedIDs.Remove(critter.dbOwnedID);
		}
		postLoadSpawnFade = false;
	}


	/// <summary>
	/// Follows the first owned critter already in the sim and hands the other owned IDs to
	/// WaldoManager. With no owned IDs, one Waldo is added with owned ID -1. Only the followed ID
	/// leaves spawnOwnedIDs.
	/// </summary>
	static public void SpawnPostLoadCritter() {
        if (postLoadSpawnVariantID != -1)
        {
            if (spawnOwnedIDs.Count > 0)
            {
				bool first_found = false;
			    int first_ownedID = -1;
				int variant_id = postLoadSpawnVariantID; // PostLoadCritterFollow resets postLoadSpawnVariantID.
                List<int>.Enumerator it = spawnOwnedIDs.GetEnumerator();
                while (it.MoveNext())
                {
					CritterInfo critter = SimInstance.Instance.GetOwnedCritterWithOwnedID(it.Current);
					// Follow the first one found in the sim.
					if (!first_found && critter != null) {
						SphereManager.PostLoadCritterFollow(critter, false);
						first_found = true;
						first_ownedID = it.Current;
					} else {
						WaldoManager.ForceAddAWaldo(variant_id, it.Current, true);
					}
                }
				// The first one gets switched back to as a follow cam, so we needn't respawn him. It can't be removed
				// from the spawnOwnedIDs list while we're still enumerating through it, so we do that after.
				if (first_ownedID != -1) {
					spawnOwnedIDs.Remove(first_ownedID);
				}
            }
            else
            {
                WaldoManager.ForceAddAWaldo(postLoadSpawnVariantID, -1, true);
            }			
		}

	}
	
	/// <summary>
	/// Call repeatedly. It acts only when a request is pending and no load is in flight, and
	/// returns true on the call that consumes the request.
	/// </summary>
	static public bool LoadingUserSphere()
	{
		if (startLoadingSphereID > 0 && loadingSphereID == currentSphereID) {
			if (startLoadingSphereID != currentSphereID) {
				if (!loadingSphere) {
					log.Trace("Triggering sphere load :: " + startLoadingSphereID);
					// Reset here so the guard in FinishLoadingSphere lets exactly one
					// DownloadGround start for this sphere.
					startAsyncLoading = false; // Reset for next sphere.
					loadingSphere = true;
					loadingSphereID = startLoadingSphereID;
					// With a sphere on screen, fade out first. The fade callback receives
					// loadingSphere boxed, and a boxed bool is never null, so FinishLoadingSphere
					// unloads the old sphere. On the first load, passing null skips the unload.
					if (currentSphereID > 0) {
						// If we're loading a sphere, let's wait until we're done fading to black to unload all the old crap.
						GUIMasterManager.StartCameraFadeToBlack(2.5f, FinishLoadingSphere, loadingSphere);
						// Fade out the current music.
						AudioManager.Instance.FadeOutAllMusic();

						AudioManager.Instance.PlayIntroAudio(false);
					} else {
						// If there is no sphere loaded yet, no need to fade, just load.
						SphereManager.FinishLoadingSphere(null);
					}					
				}				
			} else {
				// Loading the current sphere as a result of a failed sphere load.
				loadingSphereID = -1; // Used to flag the sphere group listener to load the instance.
				// The boxed argument is non-null, so the callback unloads. With loadingSphereID at
				// -1, it then restores the id to currentSphereID and returns before any download.
				// loadingSphere and startAsyncLoading are left as they were.
				GUIMasterManager.StartCameraFadeToBlack(2.5f, FinishLoadingSphere, loadingSphere);
				// Fade out the current music.
				AudioManager.Instance.FadeOutAllMusic();
				AudioManager.Instance.PlayIntroAudio(false);
			}				
			startLoadingSphereID = -1;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// arg is null only on the first load, which skips the unload. The unload runs while
	/// currentSphereID still names the sphere being left, so Waldo lists are cleared for that
	/// sphere.
	/// </summary>
	static public void FinishLoadingSphere(System.Object arg) {
		if (arg != null) {
            WaldoManager.ClearWaldoLists(currentSphereID);  // Clear all Waldo types, but only for the current sphere.
            DynamicCritterManager.ClearQueue();
			SimInstance.Instance.ForceRemoveCritters();
			// Stays paused across the download and load. SphereInstanceLoadedFinished resumes it.
			WMRRManager.Instance.PauseRuleEvaluations(true);
			if (loadingSphereID == -1) {
				// Reloading the existing sphere.
				TravelCameraMode.Singleton.ReloadingSameSphere();
			}
			CameraManager.SwitchToCamera(CameraType.TravelCamera);
			if (loadingSphereID == -1) {
				loadingSphereID = currentSphereID; // Now that we've unloaded the current sphere above, set the sphere to load to the current sphere.
				return;
			}
		}
		// With the camera fade done and our sphere unloaded, download all the 
		// new data we need for the next sphere.
		if (!startAsyncLoading) {
			startAsyncLoading = true;
			DownloadGround(loadingSphereID, SphereLoaded);
		}
	}
	
	/// <summary>
	/// main_asset is either the bundle's main asset or the string "FAILURE" from
	/// DownloadGroundFinished. On failure the id is marked first, so GetAnyValidSphere(true) skips
	/// it. The retry starts directly, with no second fade, and the game quits only when no sphere
	/// at all is left.
	/// </summary>
	static public void SphereLoaded(System.Object main_asset) {
		int prevSphereId = currentSphereID;
		// If attempting to load the sphere failed, notify the manager.
		if (main_asset is string && "FAILURE".CompareTo(main_asset) == 0) {
            SphereDataManager.MarkAsFailedToLoad(loadingSphereID);

            // Now try a *valid* sphere (one that's not marked as failed)
            startLoadingSphereID = SphereDataManager.GetAnyValidSphere(true);
			if (startLoadingSphereID == -1) {
				// Means that the sphere they previously picked is gone from the sphere group.
				startLoadingSphereID = SphereDataManager.GetAnyValidSphere(false); // Look for ANY sphere, even failed ones, since the user has nothing better.
			}
			// loadingSphereID is switched to the fallback so the commit in
			// SphereInstanceLoadedFinished records the sphere actually loaded, and the request is
			// cleared, as it is loaded here without LoadingUserSphere.
			if (startLoadingSphereID != -1) {
                log.Warning("Could not load sphereID " + loadingSphereID + ". Switching aribtraily to sphere " + startLoadingSphereID);
                loadingSphereID = startLoadingSphereID;
                startLoadingSphereID = -1;
                DownloadGround(loadingSphereID, SphereLoaded);
            } else {				
				GameStateManager.FatalQuit("No owned spheres available (maybe offline?).\nCannot continue.");
			}
		} else {
			// Load the actual sphere.
			SphereInstance.sphereLoadedFinished += SphereInstanceLoadedFinished;
            // The handler was subscribed just above, so it is attached before Loaded runs. It
            // unsubscribes itself on finish, keeping exactly one subscription per load.
            SphereInstance.Instance.Loaded(main_asset, prevSphereId);
        }
	}
	
	/// <summary>
	/// og_sphere &lt;= 0 marks the initial load. Only then are rules evaluated once, the intro
	/// camera allowed to end and initialLoadComplete set. previousSphereID must take the old value
	/// before currentSphereID takes loadingSphereID, after which IsLoadingSphere turns false.
	/// </summary>
	static private void SphereInstanceLoadedFinished(int og_sphere) {
		WMRRManager.Instance.PauseRuleEvaluations(false); // Re-allow rules to be evaluated automatically.
        if (og_sphere <= 0) {
            WMRRManager.Instance.EvaluateAllOnce();
            CameraManager.TriggerIntroCameraOkToEnd();
            initialLoadComplete = true;
        }
		
		// Finish everything off.
		log.Trace("SphereLoaded");
		previousSphereID = currentSphereID;
		currentSphereID = loadingSphereID;
		loadingSphere = false;

		SphereInstance.sphereLoadedFinished -= SphereInstanceLoadedFinished;
	}
	
	/// <summary>
	/// Callback from NetworkManager.LoadBundle: arg1 is the boxed sphere id, arg2 the
	/// OnGroundDownloaded handler, and arg3 is unused. A null bundle becomes the "FAILURE" string
	/// that SphereLoaded checks for.
	/// </summary>
	static public void DownloadGroundFinished(UnityEngine.AssetBundle asset_bundle, System.Object arg1, System.Object arg2, System.Object arg3) {
		int sphere_id_to_load = (int)arg1;
		OnGroundDownloaded handler = (OnGroundDownloaded)arg2;
		
		// We need to return early if asset bundle is null.
		if (asset_bundle == null) {
			if (handler != null) {
				handler("FAILURE");
			}
			return;
		}
		
        UnityEngine.Object main_asset = asset_bundle.mainAsset;
		
		// Since we've successfully loaded a new sphere, update the cache for next time.
		SphereDataManager.UpdateBundle(sphere_id_to_load, asset_bundle);
		
        if(handler!=null) handler(main_asset);
	}

    /// <summary>
    /// A cached main asset reaches the handler synchronously, before this method returns. Otherwise
    /// the handler runs later from DownloadGroundFinished. With no bundle URL, only an error is
    /// logged.
    /// </summary>
    static public void DownloadGround(int sphere_id_to_load, OnGroundDownloaded handler) {
        UnityEngine.Object main_asset = SphereDataManager.GetMainAsset(sphere_id_to_load);
		// Only if there isn't one available locally should we actually download a new one.
		if (main_asset == null) {
			// Keep track of what we're loading.
			SphereDataManager.AddID(sphere_id_to_load);
			
			// Get the info we need.
			string bundle_url = SphereDataManager.GetBundleURL(sphere_id_to_load);
			
			// If we have one, download it.
			if (bundle_url != null) {
				NetworkManager.Singleton.LoadBundle(NetworkManager.Singleton.api.baseAssetURL + bundle_url, 2, 66, true, DownloadGroundFinished, sphere_id_to_load, handler, null);
				log.Trace("Starting actual sphere download :: " + sphere_id_to_load);
			} else {
				log.Error("No Sphere URL for sphere_id " + sphere_id_to_load);
			}
		} else {
			log.Trace("LEVEL ALREADY LOADED!");
			
			// Handle the case where there is already a bundle loaded.
			if (handler != null) {
				handler(main_asset);
			}
		}
    }

    static public void DownloadGround(int sphere_id_to_load) {
        DownloadGround(sphere_id_to_load, null);
    }

    static public void StaticDestroyLevelObject() {
        SphereInstance.Instance.DestroyLevelObject();
    }

    static public void SingleAudioTrackFinishedLoading(AssetBundle asset_bundle, object arg1, object arg2, object arg3) {
		if (asset_bundle == null) {
			return;
		}
        // The enums were boxed by LoadSingleAudioTrack and unbox to int, their underlying type,
        // before the cast back.
        PelranoAudioTracks track = (PelranoAudioTracks)((int)arg1);
        PelranoAudioTrackLogic track_logic = (PelranoAudioTrackLogic)((int)arg2);
        int level = (int)arg3;

        AudioClip audio_clip = (AudioClip)asset_bundle.mainAsset;

        // Level 0 marks a shared track, which always counts as current. For any other level,
        // currency is decided when the download finishes. An Open track (level 3 or 8, the sphere
        // it was loaded for) that finishes after the user moved to sphere 4 is loaded but not
        // flagged current.
        int sphere_id = level == 0 ? currentSphereID : level;
        
        // SPECIAL CASE #4243: Intro tracks are loaded asynchronously while the game is running in parallel.
        //                     In a *delightful* bizarre case, the user may load a sphere AFTER they've loaded 
        //                     an audio track. In this case, the audio track starts playing immediatley (
        //                     because we're not feeding it the current level id, we're saying of "0", which means
        //                     it's never the current level). To deal with this, we will be feeding in the sphere id
        //                     that the track belongs to and then discerning whether it's currently being played back
        //                     based on that sphere id and the current one.
		bool currentSphere = (currentSphereID == sphere_id);
        AudioManager.Instance.FinishLoading(track, track_logic, asset_bundle, audio_clip, currentSphere);
		// Intro audio stops whenever an ambient track finishes, even one for a sphere that is no
		// longer current.
		if (track_logic == PelranoAudioTrackLogic.Ambient) {
			// All tracks should fade out the intro track.
			AudioManager.Instance.StopIntroAudio();
		}
    }

    /// <summary>
    /// level travels as callback arg3. It is the sphere id the track belongs to, or 0 for shared
    /// tracks.
    /// </summary>
    static private void LoadSingleAudioTrack(string url, PelranoAudioTracks track, PelranoAudioTrackLogic track_logic, int version, int level) {
        if (!AudioManager.Instance.IsAudioLoaded(track))
        {
            NetworkManager.Singleton.LoadBundle(NetworkManager.Singleton.api.baseAssetURL + "unity/audio/" + url, 0, version, false, SingleAudioTrackFinishedLoading, track, track_logic, level);
        }
        else if (track_logic == PelranoAudioTrackLogic.Ambient) {
			// If the track is already loaded, *but*, it's the ambient track, meaning it should be playing
			// because it's been loaded on initial load, we need to make sure the intro audio is stopped.
			AudioManager.Instance.StopIntroAudio();
		}
    }

    static private void LoadReefAudioBundles() {
        LoadSingleAudioTrack("Reef_Ambient.unity3d", PelranoAudioTracks.Reef_Ambient, PelranoAudioTrackLogic.Ambient, 1, (int)SphereName.CoralReef);
    }

    static private void LoadOpenAudioBundles() {
        // Spheres 3 and 8 share this set, so it belongs to whichever of them is current.
        LoadSingleAudioTrack("Open_Ambient.unity3d", PelranoAudioTracks.Open_Ambient, PelranoAudioTrackLogic.Ambient, 1, currentSphereID);
        LoadSingleAudioTrack("Open_Light.unity3d", PelranoAudioTracks.Open_Light, PelranoAudioTrackLogic.Light, 1, currentSphereID);
        LoadSingleAudioTrack("Open_Predator.unity3d", PelranoAudioTracks.Open_Predator, PelranoAudioTrackLogic.Predator, 1, currentSphereID);
    }

    static private void LoadCliffAudioBundles() {
        LoadSingleAudioTrack("Cliff_Ambient.unity3d", PelranoAudioTracks.Cliff_Ambient, PelranoAudioTrackLogic.Ambient, 2, (int)SphereName.Cliff);
    }

    static private void LoadMyGalleryAudioBundles() {
        LoadSingleAudioTrack("my-gallery-ambient.unity3d", PelranoAudioTracks.MyGallery_Ambient, PelranoAudioTrackLogic.Ambient, 2, (int)SphereName.MyGallery);
    }

    static private void LoadProchloroAudioBundles() {
        LoadSingleAudioTrack("prochloro-ambient.unity3d", PelranoAudioTracks.Prochloro_Ambient, PelranoAudioTrackLogic.Ambient, 2, (int)SphereName.Prochloro);
    }
        
    static private void LoadKelpAudioBundles() {
        LoadSingleAudioTrack("kelp-ambient.unity3d", PelranoAudioTracks.Kelp_Ambient, PelranoAudioTrackLogic.Ambient, 2, (int)SphereName.ScrippsKelp);
    }

    static private void LoadBlueWhaleAudioBundles() {
        LoadSingleAudioTrack("blu-whale-ambient.unity3d", PelranoAudioTracks.BlueWhale_Ambient, PelranoAudioTrackLogic.Ambient, 3, (int)SphereName.GlobalWhale);
    }

    static private void LoadGardenAudioBundles() {
        LoadSingleAudioTrack("garden-ambient.unity3d", PelranoAudioTracks.Garden_Ambient, PelranoAudioTrackLogic.Ambient, 3, (int)SphereName.CoralGarden);
    }

    static private void LoadDarkDepthsAudioBundles() {
        LoadSingleAudioTrack("dark-depths-ambient.unity3d", PelranoAudioTracks.DarkDepths_Ambient, PelranoAudioTrackLogic.Ambient, 3, (int)SphereName.TheDeep);
    }
	
	static private void LoadSeychellesAudioBundles() {
        LoadSingleAudioTrack("seychelles-ambient.unity3d", PelranoAudioTracks.Seychelles_Ambient, PelranoAudioTrackLogic.Ambient, 2, (int)SphereName.OuterSeychelles);
    }

    static private void LoadSandyAudioBundles() {
        LoadSingleAudioTrack("Sandy_Ambient.unity3d", PelranoAudioTracks.Sandy_Ambient, PelranoAudioTrackLogic.Ambient, 1, (int)SphereName.SandyBottom);
        LoadSingleAudioTrack("Sandy_Light.unity3d", PelranoAudioTracks.Sandy_Light, PelranoAudioTrackLogic.Light, 1, (int)SphereName.SandyBottom);
        LoadSingleAudioTrack("Sandy_Depth.unity3d", PelranoAudioTracks.Sandy_DeepWater, PelranoAudioTrackLogic.DeepWater, 1, (int)SphereName.SandyBottom);
        LoadSingleAudioTrack("Sandy_Reef.unity3d", PelranoAudioTracks.Sandy_Reef, PelranoAudioTrackLogic.Reef, 1, (int)SphereName.SandyBottom);
        LoadSingleAudioTrack("Sandy_Predator.unity3d", PelranoAudioTracks.Sandy_Predator, PelranoAudioTrackLogic.Predator, 1, (int)SphereName.SandyBottom);
    }

    static public void LoadCurrentLevelAudioBundles() {
		// Any id of 1 or less, including 0 before the first load, gets the reef ambient. Ids 3 and
		// 8 share the open-water set, and ids without a branch load no sphere audio.
		if (currentSphereID <= (int)SphereName.CoralReef) {
            LoadReefAudioBundles();
        }
		else if (currentSphereID == (int)SphereName.SandyBottom) {
            LoadSandyAudioBundles();
        }
        else if (currentSphereID == (int)SphereName.OpenWater || currentSphereID == (int)SphereName.KermadecTrench) {
            LoadOpenAudioBundles();
        }
        else if (currentSphereID == (int)SphereName.Cliff) {
            LoadCliffAudioBundles();
        }
        else if (currentSphereID == (int)SphereName.MyGallery) {
            LoadMyGalleryAudioBundles();
        }
        else if (currentSphereID == (int)SphereName.CoralGarden) {
            LoadGardenAudioBundles();
        }
        else if (currentSphereID == (int)SphereName.TheDeep) {
            LoadDarkDepthsAudioBundles();
        }
		else if (currentSphereID == (int)SphereName.OuterSeychelles) {
            LoadSeychellesAudioBundles();
        }
		else if (currentSphereID == (int)SphereName.ScrippsKelp) {
            LoadKelpAudioBundles();
        }
		else if (currentSphereID == (int)SphereName.GlobalWhale) {
            LoadBlueWhaleAudioBundles();
        }
		else if (currentSphereID == (int)SphereName.Prochloro) {
            LoadProchloroAudioBundles();
        }
    }

	/// <summary>
	/// Shared tracks use level 0, so they count as current whatever sphere is loaded.
	/// </summary>
	static public void LoadAudioBundles() {
        LoadSingleAudioTrack("Surface.unity3d", PelranoAudioTracks.Surf, PelranoAudioTrackLogic.Surf, 1, 0);
        LoadSingleAudioTrack("ScreenSaver1.unity3d", PelranoAudioTracks.ScreenSaver01, PelranoAudioTrackLogic.ScreenSaver, 1, 0);
        LoadSingleAudioTrack("ScreenSaver2.unity3d", PelranoAudioTracks.ScreenSaver02, PelranoAudioTrackLogic.ScreenSaver, 1, 0);
        LoadSingleAudioTrack("ScreenSaver3.unity3d", PelranoAudioTracks.ScreenSaver03, PelranoAudioTrackLogic.ScreenSaver, 1, 0);
        LoadSingleAudioTrack("ScreenSaver4.unity3d", PelranoAudioTracks.ScreenSaver04, PelranoAudioTrackLogic.ScreenSaver, 1, 0);
    }
	
	static public void UpdateSpheres() {
		SphereInstance.Instance.UpdateSphere();
	}
}

///////////////
// GENERIC DELEGATES
// These are just things like event and call back signatures
///////////////

public delegate void BasicDelegate();
public delegate void LoggedInWithinClientDelegate();
public delegate void LoggedInWithinUWKDelegate();
public delegate void NewAccountLoginCompleteDelegate();
public delegate void FatalDelegate(object obj);
public delegate void FadeFinishedFunc (object arg);
public delegate void FadedDelegate();
public delegate void RenderDelegate();
/// <summary>
/// Takes the UWKView concerned as its only argument.
/// </summary>
public delegate void LoadFinishedDelegate(UWKView view);
/// <summary>
/// Takes progress as a plain int; no range for it is enforced here.
/// </summary>
public delegate void LoadProgressDelegate(int progress);
public delegate void SharedPhotoDelegate(System.Collections.Hashtable data);
public delegate void SharedPostDelegate(System.Collections.Hashtable data);
public delegate void CookieReceivedFunc(string cookie);
/// <summary>
/// Delivers an AssetBundle together with three untyped object arguments.
/// </summary>
public delegate void LoadBundleReceivedFunc(UnityEngine.AssetBundle asset_bundle, 
	object arg1, 
	object arg2, 
	object arg3);
/// <summary>
/// Takes an already parsed JSONObject, unlike ItemVariantsReceivedFunc, which gets raw JSON text.
/// </summary>
public delegate void JSONReceivedFunc (JSONObject json);
public delegate void LoadMessages(JSONObject messages);
/// <summary>
/// Receives an item id and its variants as unparsed JSON text.
/// </summary>
public delegate void ItemVariantsReceivedFunc (int item_id, string json_text);
public delegate void CollectionSetRetrievedFunc (int set_id);
public delegate void OnGroundDownloaded (object main_asset);
public delegate void LoginCompleteDelegate();
public delegate void GenericDelegate();
public delegate void ForceTriggerWorldOceanDayDelegate ();
public delegate void OwnedMomentTriggeredDelegate(int user_id, int owned_id);
public delegate void OwnedSpheresChangedDelegate();
public delegate void SideMessagesLoadedDelegate ();
/// <summary>
/// Handlers get both the previous and the new UserData, so they can compare the two.
/// </summary>
public delegate void MyUserDataLoadedDelegate(UserData oldUser, UserData newUser);
/// <summary>
/// Takes a Log.LogLevel and the message text.
/// </summary>
public delegate void LoggingDelegate(Log.LogLevel eventLevel, string text);
public delegate void MissionReqCheckFinished(MessageInfo potentialMissionToStart);
public delegate void CompleteLoginTutorialPreviouslyCompletedDelegate();
public delegate void InvitePanelDestroyedDelegate();
public delegate void FamousUserPanelStartedDelegate();
public delegate void FamousUserPanelDestroyedDelegate();
public delegate void GUILoginSignupPanelDestroyedDelegate();
public delegate void InfoPanelClosedDelegate();
public delegate void GenericTSEventDelegate ();
public delegate void GUIFirstDiveInPromptDestroyedDelegate();
public delegate void GUILoginSignupPanelForTutorialDestroyedDelegate();
public delegate void GUIClickPromptDestroyedDelegate();
public delegate void GUILoginSignupPanelExitTutorialEarlyDelegate();
public delegate void GUIClickPromptForTutorialDestroyedDelegate();
public delegate void CinematicInviteDestroyedDelegate();
public delegate void ClientCritterDelegate(int variantId, int ownedId);
/// <summary>
/// Passes the CritterInfo of the critter and the other Unity collider; the exit form below has the
/// same shape.
/// </summary>
public delegate void CollisionEnteredDelegate(CritterInfo me, UnityEngine.Collider other);
public delegate void CollisionExitedDelegate(CritterInfo me, UnityEngine.Collider other);
public delegate void FacebookInvitesSentDelegate();
public delegate void FeedPanelDestroyedDelegate();
public delegate void FirstDiveInStartDelegate();
/// <summary>
/// These four delegates, and the pulse one after them, each take only the CritterInfo concerned.
/// </summary>
public delegate void PostEndDelegate(CritterInfo critter_info);
public delegate void PostStartDelegate(CritterInfo critter_info);
public delegate void PreEndDelegate(CritterInfo critter_info);
public delegate void PreStartDelegate(CritterInfo critter_info);
public delegate void PulseEffectDoneDelegate(CritterInfo critter_info);




///////////////
// Enumerators
///////////////

public enum ConnectPromptType
{
	Naming,
	GlobalMigration,
	Blank
}

public enum CameraState {
	Intro,
	Normal,
	Reveal,
	SetCompletion
}

/// <summary>
/// An enum's default is its zero member, so an unset CameraType is None; the same holds for
/// CameraCollisionType and CollectionSetType.
/// </summary>
public enum CameraType {
	None,
	FPSCamera,
	OLDFollowBehindCamera,
	FollowBehindCamera,
	FollowPlanarCamera,
	DriftCamera,
	PathCamera,
	RevealCamera,
	DynamicDriftCamera,
	PreviewSceneMakerDebugCamera,
	RotateAroundObjectCamera,
	IntroSwimmingCritterCamera,
	TravelCamera,
	StaticCamera,
	StaticFollowCamera,
	GraffitiCamera,
	MigrationCamera,
	CinematicCamera
}

public enum CameraCollisionType
{
	None,
	Ground,
	GroundAndCritters
}

public enum CollectionSetType {
	None,
	System,
	Wanderer,
	Connection,
	ComingSoon
}

public enum CollectionDelegateCalling {
	SetDataLocal,
	AllItemDataLocal,
	AllItemObjectsLocal,
	NewDataRetrieved
}

/// <summary>
/// UpdateManager passes Quit to GameStateManager.SetErrorResolutionType before each fatal
/// version-check error.
/// </summary>
public enum ErrorResolutionType
{
	Restart,
	Continue,
	Quit
}

public enum EventStreamType
{
	Roaming,
	GlobalObjective,
	Cinematic,
	NewVariant,
	StartCinematic
}

public enum ImageUploadResult
{
	Closed,
	Success,
	Failure
}
public enum IntroCameraState
{
	FadedBlack,
	Stalling,
	InMotion,
	DivingDown,
	FadingToGame,
	SaverBlocked
}

/// <summary>
/// Underlying values rise from Low 0 to High 2, so priorities compare numerically;
/// MessagePriorityLevel follows the same order in lowercase.
/// </summary>
public enum LoadBundlePriority {
	Low,
	Medium,
	High
}

public enum MessagePriorityLevel
{
    low,
    medium, 
    high
};

public enum PingStatus
{
	Good,
	Slow,
	Failed
}

public enum ScreenSaverMusicPlayingState
{
	FadingInScreenSaverTrack,
	FadingOutScreenSaverTrack,
	ScreenSaverTrackOn,
	ScreenSaverTrackOff,
	ScreenSaverOff
}

public enum SchoolingType {
	PARENT,
	ITEM,
	VARIANT
}

public enum ServerTarget {
	DEV,
	QA,
	STAGE,
	PRODUCTION,
	SANDBOX,
	CUSTOMBELOW
}

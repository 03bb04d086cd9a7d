public enum CritterMusicType
{
	PredatorTypeMusic,
	OpenTypeMusic,
	ReefTypeMusic
}

/// <summary>
/// Called with the camera mode whose cinematic has finished.
/// </summary>
public delegate void CinematicCameraFinished (BaseCameraMode my_camera);

public delegate void ClientSettingsInitedDelegate();

internal enum ConnectionState
{
	Good,
	OK,
	Bad
}

internal enum FishplosionStates
{
	Nothing,
	ComingTogether,
	Fishplosion
}

internal enum FloatingPanelType
{
	Settings,
	About, 
	Invite,
	Photo,
	CreditHelp,
	PanelLoadingHelp
}

/// <summary>
/// Explicit values 1 and -1, so a cast to int gives the sign directly.
/// </summary>
public enum FourierDirection {
	Forward		= 1,
	Backward	= -1
}
	
/// <summary>
/// There is no member for 0, so default(ItemType) is not a named value.
/// </summary>
public enum ItemType {
	CRITTER		= 1,
	SEABED		= 2
}

/// <summary>
/// Numbered 1–12 like calendar months. default(MonthType) is 0, which has no name.
/// </summary>
public enum MonthType {
	Jan		= 1,
	Feb		= 2,
	Mar		= 3,
	Apr		= 4,
	May		= 5,
	Jun		= 6,
	Jul		= 7,
	Aug		= 8,
	Sep		= 9,
	Oct		= 10,
	Nov		= 11,
	Dec		= 12
}

public enum MessageStatus {
	/// <summary>
	/// Unknown is 0, so it is the default for an unset status.
	/// </summary>
	Unknown,
    Init,           /* Initial status of messages at QueueMessage() time */
    Loading,        /* Content is loading and the ContentManager will load any required bundles          */
    Loaded,         /* Content is all loaded for the message but no primitive objects are created */
    Activated,      /* main asset for the message is popped to the top of the display stack and any requested primitive objects have been created but not rendered */ 
    Failed,         /* Content loading failed - need centralizd error message handling mechanisms to gather info from here and throw the player back into the right state */
    ForceQuit,      /* QuitMessages() was called but the message was not already completed - think of this as a failure - and the MessageObject will immediately go to Complete and everything is torn down. IT SHOULD NOT BE USED BY CONTENT - its a system to deal with content hanging on shutdown */
    Complete        /* QuitMessage() was called on a valid message and all primitive objects have been disconnected from the backing message instance and any displayed element is faded off eminently */
}

public enum NotificationType
{
	LevelingUp,
	Achievement,
	SphereCapacityIncrease,
	AgentCollected,
	LECollected,
	LESpawned,
	SetCollected,
	NewCamera,
	MissionCompleted,
	MissionAssigned,
	SphereExpansion,
	Tutorial,
	AgentInteractMissionAssigned,
	AgentInfo,
	ScoreIncrease,
	Connection,
	Roaming
}

public enum PointReachedType
{
	EnterTargetedMotion,
	ExitScene
}

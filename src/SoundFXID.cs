/// <summary>
/// Names thirteen sound effects, whose implicit values run from zero to twelve.
/// </summary>
public enum SoundFXID
{
	PanelClick,
	GetInfo,
	Purchased,
	SetCompletion,
	FoundWaldo,
	SoftBeep,
	NewWaldo,
	TravelTransition,
	OwnershipMoment,
	Roam1,
	Roam2,
	Roam3,
	Migration,
}

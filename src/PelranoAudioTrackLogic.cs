/// <summary>
/// Enumerates audio track kinds, with None as the default zero value.
/// </summary>
public enum PelranoAudioTrackLogic
{
	None,
	Intro,
	Ambient,
	Surf,
	DeepWater,
	Light,
	Predator,
	Reef,
	ScreenSaver,
}

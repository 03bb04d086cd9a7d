/// <summary>
/// The followed critter's current animation and how long it has been in the sphere, kept by the
/// sim for the debug labels shown while the sim is paused.
/// </summary>
public class CritterAnimationBase
{
	public static string animationString = string.Empty;
	public static string animationTime = string.Empty;
}

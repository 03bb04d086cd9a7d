/// <summary>
/// Sphere ids the travel panel treats specially: 0 while the account is still loading (no
/// destination yet), and the whale sphere.
/// </summary>
public enum TravelSphereID
{
	LOADING_SPHERE = 0,
	WHALE_SPHERE = 15
}

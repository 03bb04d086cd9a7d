/// <summary>
/// Raised once a sphere finishes loading, passing its sphere number.
/// </summary>
public delegate void SphereLoadedFinishedDelegate(int og_sphere);

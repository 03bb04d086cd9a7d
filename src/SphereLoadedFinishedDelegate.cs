/// <summary>
/// Raised once a sphere finishes loading, passing the id of the sphere it replaced (0 on the first
/// load).
/// </summary>
public delegate void SphereLoadedFinishedDelegate(int og_sphere);

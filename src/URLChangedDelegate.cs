/// <summary>
/// Callback receiving a UWKView together with a URL string.
/// </summary>
public delegate void URLChangedDelegate(UWKView view, string url);

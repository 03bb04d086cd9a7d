/// <summary>
/// Callback receiving a UWKView together with a title string.
/// </summary>
public delegate void TitleChangedDelegate(UWKView view, string title);

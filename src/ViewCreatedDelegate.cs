/// <summary>
/// Callback receiving the UWKView instance as its only argument.
/// </summary>
public delegate void ViewCreatedDelegate(UWKView view);

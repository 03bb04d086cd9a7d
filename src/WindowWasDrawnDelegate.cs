/// <summary>
/// Callback receiving the WebBrowserView instance as its sole argument.
/// </summary>
public delegate void WindowWasDrawnDelegate(WebBrowserView view);

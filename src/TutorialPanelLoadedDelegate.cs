/// <summary>
/// Void delegate with no parameters, used purely as a notification signature.
/// </summary>
public delegate void TutorialPanelLoadedDelegate();

/// <summary>
/// Parameterless delegate, so handlers receive no reference to the panel itself.
/// </summary>
public delegate void TutorialPanelDestroyedDelegate();

/// <summary>
/// Parameterless void delegate, so subscribers receive no reference to the panel.
/// </summary>
public delegate void UpdateUserInfoPanelDestroyedDelegate();

/// <summary>
/// Parameterless callback type whose handlers get only the fact that it was invoked.
/// </summary>
public delegate void TutorialReStartDelegate();

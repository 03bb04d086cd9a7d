/// <summary>
/// Callback type that takes no arguments and returns no value.
/// </summary>
public delegate void TutorialLoginStartDelegate();

/// <summary>
/// Parameterless void delegate, so subscribers receive a bare signal with no payload.
/// </summary>
public delegate void TutorialLoginLoadDelegate();

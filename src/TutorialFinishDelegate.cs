/// <summary>
/// Parameterless delegate to which any void method without parameters can be assigned.
/// </summary>
public delegate void TutorialFinishDelegate();

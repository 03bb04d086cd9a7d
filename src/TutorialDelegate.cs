/// <summary>
/// General parameterless callback type that carries no data.
/// </summary>
public delegate void TutorialDelegate();

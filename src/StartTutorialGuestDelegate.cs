/// <summary>
/// Parameterless callback type: subscribers get no arguments and return nothing.
/// </summary>
public delegate void StartTutorialGuestDelegate();

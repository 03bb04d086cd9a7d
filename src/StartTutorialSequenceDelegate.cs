/// <summary>
/// Parameterless void delegate type, usable by any number of multicast subscribers.
/// </summary>
public delegate void StartTutorialSequenceDelegate();

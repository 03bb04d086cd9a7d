/// <summary>
/// Parameterless callback type that signals an event without passing any data.
/// </summary>
public delegate void SphereOwnershipDataLoadedDelegate();

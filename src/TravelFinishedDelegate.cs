/// <summary>
/// Parameterless void callback type that passes no data to subscribers.
/// </summary>
public delegate void TravelFinishedDelegate();

/// <summary>
/// Signal-only callback type with no arguments and no return value.
/// </summary>
public delegate void TravelToCinematicDelegate();

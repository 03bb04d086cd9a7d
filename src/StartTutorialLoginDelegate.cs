/// <summary>
/// Callback type whose single bool argument is named is_tutorial.
/// </summary>
public delegate void StartTutorialLoginDelegate(bool is_tutorial);

/// <summary>
/// Callback carrying one bool flag, with the same shape as StartTutorialLoginDelegate.
/// </summary>
public delegate void StartTutorialSignupDelegate(bool is_tutorial);

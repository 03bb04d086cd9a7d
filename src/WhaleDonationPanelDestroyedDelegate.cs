/// <summary>
/// Parameterless void delegate type to which nothing is passed.
/// </summary>
public delegate void WhaleDonationPanelDestroyedDelegate();

/// <summary>
/// Four parameterless callbacks, one for each process lifecycle signal named here.
/// </summary>
public delegate void UWKProcessRestartedDelegate();
public delegate void UWKProcessStartedDelegate();
public delegate void UWKProcessWillRestartDelegate();
public delegate void UWKProcessZombifiedDelegate();

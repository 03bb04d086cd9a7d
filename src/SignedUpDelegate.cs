/// <summary>
/// Callback type that receives a UserData and returns nothing.
/// </summary>
public delegate void SignedUpDelegate(UserData user);

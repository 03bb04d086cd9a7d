/// <summary>
/// Callback receiving a user's integer id together with its UserData.
/// </summary>
public delegate void SingleUserReceivedFunc(int userId, UserData user);

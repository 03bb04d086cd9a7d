/// <summary>
/// Receives the points just awarded, or 0 when the total has been refreshed from the server.
/// </summary>
public delegate void UserPointsUpdatedDelegate(int added_points);

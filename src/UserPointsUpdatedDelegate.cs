/// <summary>
/// Receives the user's new points total, not the change.
/// </summary>
public delegate void UserPointsUpdatedDelegate(int new_points);

/// <summary>
/// Signature for callbacks that take a single integer argument, new_points.
/// </summary>
public delegate void ScoreDataInitedDelegate(int new_points);

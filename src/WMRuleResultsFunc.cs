/// <summary>
/// Callback that delivers a single boolean rule result.
/// </summary>
public delegate void WMRuleResultsFunc(bool result);

/// <summary>
/// Empty-signature delegate, so handlers learn only that it fired.
/// </summary>
public delegate void TutorialLoadDelegate();

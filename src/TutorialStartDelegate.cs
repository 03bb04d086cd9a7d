/// <summary>
/// Empty-signature void delegate that carries no state to its subscribers.
/// </summary>
public delegate void TutorialStartDelegate();

/// <summary>
/// Holds MaxMessages, a compile-time constant of 100.
/// </summary>
internal static class Constants
{
	public const int MaxMessages = 100;
}

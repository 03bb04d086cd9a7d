namespace Ese.Unity
{
	/// <summary>
	/// String helpers called as instance methods, e.g. text.IsNullOrEmpty().
	/// </summary>
	public static class StringExtensions
	{
		public static bool IsNullOrEmpty(this string text)
		{
			return string.IsNullOrEmpty(text);
		}
	}
}

namespace ElneDex
{
	/// <summary>
	/// The client's own version and build, sent to the version check, and the lowest server
	/// version this client works with (compared by CalraTia.UpdateManager.VersionComparison).
	/// </summary>
	public static class VersionInfo
	{
		public const string Version = "1.0.0";
		public const string MinAllowedServerVersion = "1.0.0";

		private const string BuildID = "100";

		public static string GetBuildID()
		{
			return BuildID;
		}
	}
}

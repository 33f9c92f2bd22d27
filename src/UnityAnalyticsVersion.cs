namespace UnityEngine.Cloud.Analytics
{
	/// <summary>
	/// version information.
	/// </summary>
	internal static class UnityAnalyticsVersion
	{
		/// <summary>
		/// Version string reported with events.
		/// </summary>
		public static string s_Version = "1.5.1";
	}
}

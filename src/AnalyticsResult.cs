namespace UnityEngine.Cloud.Analytics
{
	/// <summary>
	/// Values are fixed integers, so their numbers must stay stable for callers that store or
	/// compare them.
	/// </summary>
	public enum AnalyticsResult : int
	{
		/// <summary>
		/// Initialized and Analytics Enabled.
		/// </summary>
		Ok = 0,

		/// <summary>
		/// Analytics has not been initialized via StartWithAppId.  All analytics calls will have no effect.
		/// </summary>
		NotInitialized = 1,

		/// <summary>
		/// Analytics has been disabled by App Cloud.  All analytics calls will have no effect unless the application is updated.
		/// </summary>
		AnalyticsDisabled = 2,

		/// <summary>
		/// Too many items in the event.
		/// </summary>
		TooManyItems = 3,

		/// <summary>
		/// Event or event parameters too large.
		/// </summary>
		SizeLimitReached = 4,

		/// <summary>
		/// Rate limited, too many calls in a period of time.
		/// </summary>
		TooManyRequests = 5,

		/// <summary>
		/// Invalid Data.
		/// </summary>
		InvalidData = 6,
	}
}

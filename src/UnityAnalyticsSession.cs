/*
 * Gives one shared, lazily created SessionImpl as the analytics session, and maps the running
 * Unity platform to a short platform name. The name is worked out on the first call and kept in a
 * static field for every later call.
 */
namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalyticsSession
	{
		static SessionImpl s_Implementation;
		/// <summary>
		/// Builds the same shared instance as GetSingleton, so whichever is used first creates it
		/// and both return that object afterwards.
		/// </summary>
		static IUnityAnalyticsSession instance {
			get {
				return s_Implementation ?? (s_Implementation = new SessionImpl ());
			}
		}

		/// <summary>
		/// Gets the analytics singleton.
		/// </summary>
		/// <returns>The singleton.</returns>
		public static IUnityAnalyticsSession GetSingleton()
		{
			if (s_Implementation == null)
			{
				s_Implementation = new SessionImpl();
			}

			return s_Implementation;
		}
	}

	/// <summary>
	/// Platform information
	/// </summary>
	public class PlatformInfo
	{
		static string s_PlatformName;

		/// <summary>
		/// Get the PlatformName associated with the RuntimePlatform enum value from
		/// Application.platform.
		/// </summary>
		/// <returns>The platform name.</returns>
		public static string GetPlatformName()
		{
			// Cached after the first call, so Application.platform is read only once.
			if (s_PlatformName != null)
				return s_PlatformName;

			switch (Application.platform)
			{
			case RuntimePlatform.OSXEditor:
				s_PlatformName = "editor-mac";
				break;
			case RuntimePlatform.OSXPlayer:
				s_PlatformName = "mac";
				break;
			case RuntimePlatform.WindowsPlayer:
				s_PlatformName = "win";
				break;
			case RuntimePlatform.OSXWebPlayer:
				s_PlatformName = "web-mac";
				break;
			case RuntimePlatform.OSXDashboardPlayer:
				s_PlatformName = "dash-mac";
				break;
			case RuntimePlatform.WindowsWebPlayer:
				s_PlatformName = "web-win";
				break;
			case RuntimePlatform.WindowsEditor:
				s_PlatformName = "editor-win";
				break;
			case RuntimePlatform.IPhonePlayer:
				s_PlatformName = "ios";
				break;
			case RuntimePlatform.XBOX360:
				s_PlatformName = "xbox360";
				break;
			case RuntimePlatform.PS3:
				s_PlatformName = "ps3";
				break;
			case RuntimePlatform.Android:
				s_PlatformName = "android";
				break;
			case RuntimePlatform.LinuxPlayer:
				s_PlatformName = "linux";
				break;
			// Any platform not listed above is reported as "unity".
			default:
				s_PlatformName = "unity";
				break;
			}

			return s_PlatformName;
		}
	}
}

/*
 * Drops messages above the level set through SetLogLevel, or all messages when logging is
 * disabled, and passes the rest to Unity's Debug log.
 */
namespace UnityEngine.Cloud.Analytics
{
	internal static class Logger
	{
		static LogType s_LogType = LogType.Warning;
		static bool s_Enabled = true;

		public static void SetLogLevel (LogType logType, bool enableLogging)
		{
			s_LogType = logType;
			s_Enabled = enableLogging;
		}

		public static void Log (LogType logType, string message)
		{
			// With the default Warning (2), Error (0) passes and Log (3) is dropped.
			if (!s_Enabled || logType > s_LogType)
				return;
			if (logType == LogType.Log)
				Debug.Log (message);
			else if (logType == LogType.Warning)
				Debug.LogWarning (message);
			else
				Debug.LogError (message);
		}
	}
}

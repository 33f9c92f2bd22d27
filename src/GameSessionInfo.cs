/*
 * Holds one session's identity plus archive bookkeeping. It writes this either as the request
 * header, identity only, or as the full JSON an archive's info item stores, which RestoreFromJson
 * reads back. The factory makes a blank instance to restore into, or one filled in for a new
 * session.
 */
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	internal class GameSessionInfo : IGameSessionInfo
	{
		const string k_ArchivedTime = "archived_time";
		const string k_CountHighPriority = "count_high_priority";

		public string appId { get; set; }
		public string userId { get; set; }
		public long sessionId { get; set; }
		/// <summary>
		/// New instances take the current SDK version; restored ones keep the version their archive
		/// was written with.
		/// </summary>
		public string sdkVersion { get; set; } = UnityAnalyticsVersion.s_Version;
		public long archivedTime { get; set; }
		public long countHighPriority { get; set; }
		public bool debugDevice { get; set; }

		public IGameSessionInfo DeepCopy ()
		{
			// A shallow clone is a full copy here, since every property is a string, long or bool.
			return (IGameSessionInfo)MemberwiseClone ();
		}

		public void ResetNonSessionData ()
		{
			archivedTime = 0;
			countHighPriority = 0;
		}

		public void SaveSessionInfo (IDictionary<string, object> fields, bool allFields)
		{
			fields [EventParameterKeys.ApplicationId] = appId;
			fields [EventParameterKeys.UserId] = userId;
			fields [EventParameterKeys.SessionId] = sessionId;
			fields [EventParameterKeys.PlatformName] = PlatformInfo.GetPlatformName ();
			fields [EventParameterKeys.SdkVersion] = sdkVersion;
			fields [EventParameterKeys.DebugDevice] = debugDevice;
			if (allFields) {
				fields [k_ArchivedTime] = archivedTime;
				fields [k_CountHighPriority] = countHighPriority;
			}
		}

		public string ToStringJson ()
		{
			var fields = new Dictionary<string, object> ();
			SaveSessionInfo (fields, true);
			return Json.Serialize (fields);
		}

		public void RestoreFromJson (string jsonString)
		{
			// Json.Deserialize returns whole numbers as long, so the long casts hold; any missing
			// key throws.
			var fields = (Dictionary<string, object>)Json.Deserialize (jsonString);
			appId = (string)fields [EventParameterKeys.ApplicationId];
			userId = (string)fields [EventParameterKeys.UserId];
			sessionId = (long)fields [EventParameterKeys.SessionId];
			sdkVersion = (string)fields [EventParameterKeys.SdkVersion];
			debugDevice = (bool)fields [EventParameterKeys.DebugDevice];
			archivedTime = (long)fields [k_ArchivedTime];
			countHighPriority = (long)fields [k_CountHighPriority];
		}
	}

	internal class GameSessionInfoFactory : IGameSessionInfoFactory
	{
		public IGameSessionInfo CreateSessionInfo ()
		{
			return new GameSessionInfo ();
		}

		public IGameSessionInfo CreateSessionInfo (string appId, string userId, long sessionId)
		{
			return new GameSessionInfo () { appId = appId, userId = userId, sessionId = sessionId };
		}
	}
}

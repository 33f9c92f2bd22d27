/*
 * Holds the settings that pace sending and batching. Field defaults apply first, then the config
 * stored by an earlier run, then one fetched by RequestConfig. The fetch sends the stored ETag as
 * If-None-Match so the server can answer 304; on a 200 it applies the body, then stores it along
 * with its ETag. Other components read these properties on each use, so a config that arrives
 * later takes effect without rewiring.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
	internal class SessionConfig : ISessionConfig
	{
		// Names the service's base address; the real one is not part of this code.
		const string k_ServiceUrlVariable = "UNITY_ANALYTICS_SERVICE_URL";
		const string k_DefaultServiceUrl = "https://analytics.invalid";
		const string k_ConfigItem = "config";
		const string k_ETagItem = "config_etag";

		/// <summary>
		/// Read once per instance; without the variable, the default base address is used.
		/// </summary>
		string m_ServiceUrl = Environment.GetEnvironmentVariable (k_ServiceUrlVariable) ?? k_DefaultServiceUrl;
		IFileStore m_FileStore;
		bool m_AnalyticsEnabled = true;
		/// <summary>
		/// Minutes between heartbeats, indexed by beat, with the last entry repeating.
		/// </summary>
		long[] m_HeartBeatInMinutes = { 1 };
		long m_RequestNumbOfEvents = 100;
		long m_MaxNumbOfEventInGroup = 5;
		long m_MaxTimeoutForGrouping = 60;
		long m_MaxNumbOfEventInQueue = 1000;
		/// <summary>
		/// 30000 ms: a resume within 30 s continues the session, and a later one starts a new
		/// session.
		/// </summary>
		long m_ResumeTimeoutInMillSeconds = 30000;
		/// <summary>
		/// Seconds between dispatch passes, indexed by consecutive failures, with the last entry
		/// repeating.
		/// </summary>
		long[] m_DispatcherWaitTimeInSeconds = { 1, 5, 30 };
		bool m_DebugDevice;

		public SessionConfig (IFileStore fileStore)
		{
			m_FileStore = fileStore;
			// On a first run nothing is stored, so Load gets null and the defaults stand.
			Load (fileStore.GetStringItem (k_ConfigItem));
		}

		public bool analyticsEnabled { get { return m_AnalyticsEnabled; } }
		public string eventsEndPoint { get { return m_ServiceUrl + "/events"; } }
		public string configEndPoint { get { return m_ServiceUrl + "/config"; } }
		public long[] heartBeatInMinutes { get { return m_HeartBeatInMinutes; } }
		public long requestNumbOfEvents { get { return m_RequestNumbOfEvents; } }
		public long maxNumbOfEventInGroup { get { return m_MaxNumbOfEventInGroup; } }
		// In seconds.
		public long maxTimeoutForGrouping { get { return m_MaxTimeoutForGrouping; } }
		public long maxNumbOfEventInQueue { get { return m_MaxNumbOfEventInQueue; } }
		public long resumeTimeoutInMillSeconds { get { return m_ResumeTimeoutInMillSeconds; } }
		public long[] dispatcherWaitTimeInSeconds { get { return m_DispatcherWaitTimeInSeconds; } }
		public bool debugDevice { get { return m_DebugDevice; } set { m_DebugDevice = value; } }

		// A new config replaces the stored one; 304 and failures keep what is stored, or the defaults.
		public void RequestConfig (IRest rest, string appId)
		{
			var headers = new Dictionary<string, string> ();
			string etag = m_FileStore.GetStringItem (k_ETagItem);
			if (etag != null)
				headers ["If-None-Match"] = etag;
			rest.Execute (new RestParams () {
				url = configEndPoint + "?" + EventParameterKeys.ApplicationId + "=" + Uri.EscapeDataString (appId),
				verb = RestVerb.Get,
				headers = headers,
				callback = response => {
					if (response.statusCode != 200)
						return;
					string config = Encoding.UTF8.GetString (response.body);
					Load (config);
					// Load runs first, so a body that fails to parse throws before it can be
					// stored.
					m_FileStore.PutItem (k_ConfigItem, config);
					m_FileStore.PutItem (k_ETagItem, response.GetHeaderValue ("ETag") ?? "");
				}
			});
		}

		void Load (string config)
		{
			if (config == null)
				return;
			ISessionValues values = new SessionValues ((Dictionary<string, object>)Json.Deserialize (config));
			values.GetItemValue (nameof (analyticsEnabled), ref m_AnalyticsEnabled);
			values.GetItemValue (nameof (requestNumbOfEvents), ref m_RequestNumbOfEvents);
			values.GetItemValue (nameof (maxNumbOfEventInGroup), ref m_MaxNumbOfEventInGroup);
			values.GetItemValue (nameof (maxTimeoutForGrouping), ref m_MaxTimeoutForGrouping);
			values.GetItemValue (nameof (maxNumbOfEventInQueue), ref m_MaxNumbOfEventInQueue);
			values.GetItemValue (nameof (resumeTimeoutInMillSeconds), ref m_ResumeTimeoutInMillSeconds);
			values.GetItemValue (nameof (debugDevice), ref m_DebugDevice);
			m_HeartBeatInMinutes = LoadArray (values, nameof (heartBeatInMinutes), m_HeartBeatInMinutes);
			m_DispatcherWaitTimeInSeconds = LoadArray (values, nameof (dispatcherWaitTimeInSeconds), m_DispatcherWaitTimeInSeconds);
		}

		static long[] LoadArray (ISessionValues values, string name, long[] value)
		{
			List<object> list = null;
			// When GetItemValue reports false, the current array is kept.
			return values.GetItemValue (name, ref list) ? values.ConvertToArray<long> (list) : value;
		}
	}
}

/*
 * Implements the public session API. StartWithAppId wires the config, archive manager, event
 * manager and dispatcher over one file store, keeps or creates a persisted user id, attaches a
 * GameObserver and starts the first session. The setters, Transaction and CustomEvent each build
 * an event and go through QueueEvent. QueueEvent reports NotInitialized before that start,
 * AnalyticsDisabled when config turns analytics off, and TooManyRequests when the event manager
 * refuses. As the observer's listener, it archives and pauses sending on pause, starts a new
 * session on a late resume, and emits running events on heartbeats.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Cloud.Analytics
{
	internal class SessionImpl : IUnityAnalyticsSession, IGameObserverListener
	{
		const int k_MaxCustomEventParams = 10;
		const int k_MaxCustomEventSize = 500;
		const string k_UserIdItem = "userid";

		string m_AppId;
		string m_UserId;
		SessionConfig m_SessionConfig;
		EventManager m_EventManager;
		DataDispatcher m_DataDispatcher;
		long m_PauseTime;
		long m_Duration;
		int m_Clicks;
		int m_Keys;

		public AnalyticsResult StartWithAppId (string appId, IPlatformWrapper platform)
		{
			if (String.IsNullOrEmpty (appId))
				return AnalyticsResult.InvalidData;
			m_AppId = appId;
			// Config, user id and device snapshot sit at this root, with archives in its archives
			// sub-store.
			IFileStore fileStore = new FileStore (Path.Combine (Application.persistentDataPath, "UnityAnalytics"));
			m_SessionConfig = new SessionConfig (fileStore);
			// The reply arrives later; until then the stored config or the defaults apply.
			m_SessionConfig.RequestConfig (new RestProvider ().Provide (platform.GetIWWWRequestCreator ()), appId);
			var gameSessionInfoFactory = new GameSessionInfoFactory ();
			var sessionEventQueueFactory = new SessionEventQueueFactory ();
			var archiveManager = new ArchiveManager ();
			archiveManager.Initialize (m_SessionConfig, fileStore, gameSessionInfoFactory, sessionEventQueueFactory);
			m_EventManager = new EventManager ();
			m_EventManager.Initialize (m_SessionConfig, archiveManager, gameSessionInfoFactory, sessionEventQueueFactory);
			m_DataDispatcher = new DataDispatcher ();
			m_DataDispatcher.Initialize (m_SessionConfig, m_EventManager, platform.GetIWWWRequestCreator ());
			// Sending starts before any session exists; GetTotalNumbOfEvents already counts
			// archives left by earlier runs.
			m_DataDispatcher.Start ();

			string userId = fileStore.GetStringItem (k_UserIdItem);
			// An id stored by an earlier run is kept; only a first run generates one, and either
			// way it is written back.
			m_UserId = (userId == null ? GeneratedId.Generate () : GeneratedId.CreateFromValue (long.Parse (userId))).ToString ();
			fileStore.PutItem (k_UserIdItem, m_UserId);

			var gameObserver = (GameObserver)CoroutineManager.coroutineHost.gameObject.AddComponent (typeof (GameObserver));
			gameObserver.Initialize (this, m_SessionConfig);
			StartSession ();
			// AppStartEvent is queued first; StartWithAppId returns the result of queuing the
			// device info event.
			return QueueEvent (new DeviceInfoEvent (platform, fileStore));
		}

		public AnalyticsResult SetUserId (string userId)
		{
			return QueueEvent (new UserInfoEvent (EventParameterKeys.CustomUserId, userId));
		}

		public AnalyticsResult SetUserGender (string userGender)
		{
			return QueueEvent (new UserInfoEvent (EventParameterKeys.Gender, userGender));
		}

		public AnalyticsResult SetUserBirthYear (int birthYear)
		{
			return QueueEvent (new UserInfoEvent (EventParameterKeys.BirthYear, birthYear));
		}

		public AnalyticsResult Transaction (string productId, decimal amount,
		                                    string currency, string receiptPurchaseData, string signature)
		{
			if (String.IsNullOrEmpty (productId) || String.IsNullOrEmpty (currency))
				return AnalyticsResult.InvalidData;
			return QueueEvent (new TransactionEvent (productId, amount, currency, receiptPurchaseData, signature));
		}

		public AnalyticsResult CustomEvent (string customEventName, IDictionary<string, object> eventData)
		{
			if (String.IsNullOrEmpty (customEventName))
				return AnalyticsResult.InvalidData;
			if (eventData != null && eventData.Count > k_MaxCustomEventParams)
				return AnalyticsResult.TooManyItems;
			// Size is the serialized JSON's length: {"level":2} is 11 characters against the 500
			// limit, and null eventData serializes to null, 4 characters.
			if (Json.Serialize (eventData).Length > k_MaxCustomEventSize)
				return AnalyticsResult.SizeLimitReached;
			return QueueEvent (new CustomEvent (customEventName, eventData));
		}

		public void SetLogLevel (LogType logType, bool enableLogging)
		{
			Logger.SetLogLevel (logType, enableLogging);
		}

		public void OnAppPause ()
		{
			m_PauseTime = EpochTime.CreateFromNow ().UnixMilliseconds;
			m_EventManager.Pause ();
			m_DataDispatcher.Pause ();
		}

		public void OnAppResume ()
		{
			// With the default 30000 ms, a resume 45 s after pausing starts a new session, while
			// one after 10 s continues the old one.
			if (EpochTime.CreateFromNow ().UnixMilliseconds - m_PauseTime > m_SessionConfig.resumeTimeoutInMillSeconds) {
				// Stop archives the old session, so its events go out later as an ordinary archive
				// under the new session.
				m_EventManager.Stop ();
				StartSession ();
			} else {
				m_EventManager.Resume ();
			}
			m_DataDispatcher.Resume ();
		}

		public void OnHeartBeat (int delayInSeconds)
		{
			// Duration sums the delays: beats of 60 s give 60, 120, then 180, and StartSession
			// resets it.
			m_Duration += delayInSeconds;
			QueueEvent (new AppRunningEvent (m_Duration, m_Clicks, m_Keys));
			m_Clicks = 0;
			m_Keys = 0;
		}

		public void OnClick ()
		{
			m_Clicks++;
		}

		public void OnKey ()
		{
			m_Keys++;
		}

		public void OnLevelWasLoaded (int level)
		{
			// Queued directly, so scene loads skip the parameter-count and size checks of the
			// public CustomEvent.
			QueueEvent (new CustomEvent (EventParameterKeys.EventSceneLoad, new Dictionary<string, object> () {
				{ EventParameterKeys.SceneLevelNumber, level },
				{ EventParameterKeys.SceneLevelName, Application.loadedLevelName },
				{ EventParameterKeys.SceneTotalLevels, Application.levelCount },
			}));
		}

		void StartSession ()
		{
			m_EventManager.Start (m_AppId, m_UserId, GeneratedId.Generate ().Id);
			m_Duration = 0;
			QueueEvent (new AppStartEvent ());
		}

		AnalyticsResult QueueEvent (PlayRMEvent playRMEvent)
		{
			if (m_EventManager == null)
				return AnalyticsResult.NotInitialized;
			if (!m_SessionConfig.analyticsEnabled)
				return AnalyticsResult.AnalyticsDisabled;
			return m_EventManager.QueueEvent (playRMEvent) ? AnalyticsResult.Ok : AnalyticsResult.TooManyRequests;
		}
	}
}

/*
 * Declares the contracts between the analytics parts: an event manager that takes events for a
 * session, an archive manager that keeps session queues in a file store, a data producer that
 * hands blocks of queued events to a dispatcher, and REST and WWW layers that carry requests. The
 * archive manager, dispatcher and event manager receive their collaborators through an Initialize
 * method rather than a constructor, so they have them only after Initialize runs. Only
 * IPlatformWrapper and IUnityAnalyticsSession are public; every other interface here stays inside
 * the assembly.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	internal interface IArchiveManager
	{
		void Initialize(ISessionConfig sessionConfig, IFileStore fileStore, IGameSessionInfoFactory gameSessionInfoFactory, ISessionEventQueueFactory sessionEventQueueFactory);
		/// <summary>
		/// ArchiveSession stores a session's info together with its event queue;
		/// GetFirstArchiveSession returns one stored queue and hands back its matching info through
		/// the out parameter, which is the value DeleteArchiveSession takes to remove that entry.
		/// </summary>
		void ArchiveSession(IGameSessionInfo gameSessionInfo, ISessionEventQueue sessionEventQueue);
		void DeleteArchiveSession(IGameSessionInfo gameSessionInfo);
		ISessionEventQueue GetFirstArchiveSession(out IGameSessionInfo gameSessionInfo);
		IFileStore GetFirstArchive();
	}

	internal interface IDataDispatcher
	{
		void Initialize (ISessionConfig sessionConfig, IDataProducer dataProducer, IWWWRequestCreator wwwRequestCreator);
		void Start ();
		void Stop ();
		void Pause ();
		void Resume ();
	}

	internal interface IDataProducer
	{
		int GetTotalNumbOfEvents ();
		bool ShouldWaitForGroupedData ();
		/// <summary>
		/// The out counts say how many events, and how many of those are high priority, went into
		/// the returned string; OnDataBlockConsumed takes the same two counts.
		/// </summary>
		string GetDataBlock (int requestedNumbOfEvents, out int numbOfEvents, out int numbOfHighPriority);
		void OnDataBlockConsumed (int numbOfEvents, int numbOfHighPriority);
	}

	internal interface IEventManager
	{
		void Initialize (ISessionConfig sessionConfig, IArchiveManager archiveManager,
		                 IGameSessionInfoFactory gameSessionInfoFactory, ISessionEventQueueFactory sessionEventQueueFactory);
		/// <summary>
		/// Start takes the app id, user id and a numeric session id, and GetActiveSessionId returns
		/// a long of the same kind; QueueEvent reports through its bool whether the event was
		/// taken.
		/// </summary>
		void Start (string appId, string userId, long sessionId);
		void Stop ();
		void Pause ();
		void Resume ();
		bool QueueEvent (PlayRMEvent playRMEvent);
		bool IsReady ();
		long GetActiveSessionId();
	}

	internal interface IFileStore
	{
		/// <summary>
		/// Values are stored under a name as raw bytes, a single string or a string array, each
		/// with its own getter; CreateSubFileStore opens a nested store that HasSubStore and
		/// DeleteSubStore address by name.
		/// </summary>
		void PutItem (string name, byte[] value);
		void PutItem (string name, string[] value);
		void PutItem (string name, string value);
		byte[] GetItem (string name);
		string[] GetStringItems (string name);
		string GetStringItem (string name);
		void DeleteItem (string name);
		void DeleteSubStore (string name);
		void DeleteAll ();
		bool HasItem (string name);
		bool HasSubStore (string name);
		IFileStore CreateSubFileStore (string subPath);
		string[] GetSubStorePath ();
		string GetCachePath ();
		string GetStoreName ();
	}

	internal interface IGameObserverListener
	{
		void OnAppPause ();
		void OnAppResume ();
		/// <summary>
		/// The heartbeat delay is given in whole seconds, unlike ISessionConfig.heartBeatInMinutes.
		/// </summary>
		void OnHeartBeat (int delayInSeconds);
		void OnClick ();
		void OnKey ();
		void OnLevelWasLoaded (int level);
	}

	internal interface IGameSessionInfo
	{
		string appId { get; set; }

		string userId { get; set; }

		long sessionId { get; set; }

		string sdkVersion { get; set; }

		long archivedTime { get; set; }

		long countHighPriority { get; set; }

		bool debugDevice { get; set; }

		IGameSessionInfo DeepCopy ();
		void ResetNonSessionData ();
		void SaveSessionInfo (IDictionary<string, object> fields, bool allFields);
		/// <summary>
		/// ToStringJson and RestoreFromJson form a text round trip for the session info.
		/// </summary>
		string ToStringJson ();
		void RestoreFromJson (string jsonString);
	}

	internal interface IGameSessionInfoFactory
	{
		IGameSessionInfo CreateSessionInfo ();
		IGameSessionInfo CreateSessionInfo (string appId, string userId,
		                                    long sessionId);
	}

	/// <summary>
	/// Platform wrapper.
	/// </summary>
	public interface IPlatformWrapper
	{
		/// <summary>
		/// Public so that callers outside the assembly can pass their own platform details to
		/// StartWithAppId.
		/// </summary>
		string GetAppVersion ();
		string GetAppBundleIdentifier ();
		string GetAppInstallMode ();
		bool IsRootedOrJailbroken ();
		IWWWRequestCreator GetIWWWRequestCreator ();
	}

	/// <summary>
	/// Has no members; the outcome of a request reaches the caller only through the callback given
	/// to IWWWCreator.Create.
	/// </summary>
	internal interface IWWW
	{
	}

	internal interface IRest
	{
		void Execute (RestParams restParams);
	}

	internal interface IRestProvider
	{
		/// <summary>
		/// Each call receives the request creator that the returned IRest will use for its
		/// requests.
		/// </summary>
		IRest Provide (IWWWRequestCreator wwwRequestCreator);
	}

	internal interface ISessionConfig
	{
		/// <summary>
		/// Every setting is read-only except debugDevice. Units are part of the names: heartbeat in
		/// minutes, dispatcher waits in seconds and the resume timeout in milliseconds, and the
		/// heartbeat and dispatcher wait settings are arrays rather than single values.
		/// </summary>
		bool analyticsEnabled {
			get;
		}

		string eventsEndPoint {
			get;
		}

		string configEndPoint {
			get;
		}

		long[] heartBeatInMinutes {
			get;
		}

		long requestNumbOfEvents {
			get;
		}

		long maxNumbOfEventInGroup {
			get;
		}

		long maxTimeoutForGrouping {
			get;
		}

		long maxNumbOfEventInQueue {
			get;
		}

		long resumeTimeoutInMillSeconds {
			get;
		}

		long[] dispatcherWaitTimeInSeconds {
			get;
		}

		bool debugDevice { get; set; }
	}

	internal interface ISessionEventQueue
	{
		/// <summary>
		/// GetItems and PurgeItems both take a count, so reading a batch and removing it are two
		/// separate calls; Count gives the current size.
		/// </summary>
		void QueueEvent (string eventData);
		void SaveToFile (IFileStore fileStore, string name);
		void RestoreFromFile (IFileStore fileStore, string name);
		void PurgeQueue ();
		void PurgeItems (int numbOfItems);
		string[] GetItems (int numbOfItems);

		int Count {
			get;
		}
	}

	internal interface ISessionEventQueueFactory
	{
		ISessionEventQueue CreateSessionEventQueue ();
	}

	internal interface ISessionValues
	{
		void PutItem (string name, object value);
		object GetItem (string name);
		object GetItem (string name, object defaultValue);

		bool GetItemValue (string name, ref ISessionValues value);
		bool GetItemValue<T> (string name, ref T value);

		/// <summary>
		/// Turns a list of boxed objects into an array of the requested element type.
		/// </summary>
		T[] ConvertToArray <T> (List<object> list);
	}

	/// <summary>
	/// Unity analytics session interface.
	/// </summary>
	public interface IUnityAnalyticsSession
	{
		/// <summary>
		/// Starts the analytics with application identifier.
		/// </summary>
		/// <returns>The with app identifier.</returns>
		/// <param name="appId">App identifier.</param>
		/// <param name="platform"> Platform wrapper </param>
		AnalyticsResult StartWithAppId (string appId, IPlatformWrapper platform);

		/// <summary>
		/// Sets the user identifier.
		/// </summary>
		/// <returns>The user identifier.</returns>
		/// <param name="userId">User identifier.</param>
		AnalyticsResult SetUserId (string userId);

		/// <summary>
		/// Sets the user gender.
		/// </summary>
		/// <returns>The user gender.</returns>
		/// <param name="userGender">User gender.</param>
		AnalyticsResult SetUserGender (string userGender);

		/// <summary>
		/// Sets the user birth year.
		/// </summary>
		/// <returns>The user birth year.</returns>
		/// <param name="birthYear">Birth year.</param>
		AnalyticsResult SetUserBirthYear (int birthYear);

		/// <summary>
		/// Commit a transaction.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		/// <param name="amount">Amount.</param>
		/// <param name="currency">Currency in ISO-4217 3 letter code</param>
		/// <param name="receiptPurchaseData">Receipt purchase data.</param>
		/// <param name="signature">Signature.</param>
		AnalyticsResult Transaction (string productId, decimal amount,
		                                    string currency, string receiptPurchaseData, string signature);
		/// <summary>
		/// Log a custom event.
		/// </summary>
		/// <param name="customEventName">Custom event name.</param>
		/// <param name="eventData">Custom event params.</param>
		AnalyticsResult CustomEvent (string customEventName,
		                                    IDictionary<string, object> eventData);
				
		/// <summary>
		/// Sets the log level.
		/// </summary>
		/// <param name="logType">Log type.</param>
		/// <param name="enableLogging">True to enable logging.</param>
		void SetLogLevel (LogType logType, bool enableLogging);
	}

	internal interface IWWWCreator
	{
		/// <summary>
		/// The returned IWWW is only a handle; the response arrives later through resultCallback.
		/// </summary>
		IWWW Create (IWWWRequestCreator wwwRequestCreator, string url, byte[] body,
		             Dictionary<string, string> headers, Action<WWWResponse> resultCallback);
	}
}

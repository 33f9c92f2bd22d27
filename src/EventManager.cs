/*
 * Holds the active session's info and event queue and, as the dispatcher's data producer, picks
 * where the next block comes from. That is the oldest archive that isn't the active session's, and
 * only when there is none, the active queue. Archive writes the active session to disk, or deletes
 * its archive when the queue is empty. It runs on pause, on stop, on cache-immediately events and,
 * once the session has been written, after each purge. Initialize and then Start must run before
 * events are queued.
 */
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	// The active session's archive is a copy of it on disk: its events are sent from the active queue.
	internal class EventManager : IEventManager, IDataProducer
	{
		ISessionConfig m_SessionConfig;
		IArchiveManager m_ArchiveManager;
		IGameSessionInfoFactory m_GameSessionInfoFactory;
		ISessionEventQueueFactory m_SessionEventQueueFactory;
		IGameSessionInfo m_SessionInfo;
		ISessionEventQueue m_SessionEventQueue;
		/// <summary>
		/// Set once the active session has been written to disk, so OnDataBlockConsumed rewrites
		/// that copy after purging; Start clears it.
		/// </summary>
		bool m_Archived;
		/// <summary>
		/// The time the active queue last went from empty to non-empty; ShouldWaitForGroupedData
		/// measures the grouping wait from it.
		/// </summary>
		long m_FirstQueuedTime;

		public void Initialize (ISessionConfig sessionConfig, IArchiveManager archiveManager,
		                        IGameSessionInfoFactory gameSessionInfoFactory, ISessionEventQueueFactory sessionEventQueueFactory)
		{
			m_SessionConfig = sessionConfig;
			m_ArchiveManager = archiveManager;
			m_GameSessionInfoFactory = gameSessionInfoFactory;
			m_SessionEventQueueFactory = sessionEventQueueFactory;
		}

		public void Start (string appId, string userId, long sessionId)
		{
			m_SessionInfo = m_GameSessionInfoFactory.CreateSessionInfo (appId, userId, sessionId);
			m_SessionInfo.debugDevice = m_SessionConfig.debugDevice;
			m_SessionEventQueue = m_SessionEventQueueFactory.CreateSessionEventQueue ();
			m_Archived = false;
		}

		public void Stop ()
		{
			Archive ();
			m_SessionInfo = null;
			m_SessionEventQueue = null;
		}

		public void Pause ()
		{
			Archive ();
		}

		public void Resume ()
		{
		}

		public bool QueueEvent (PlayRMEvent playRMEvent)
		{
			// False before Start, after Stop, or at the cap: with maxNumbOfEventInQueue 1000, the
			// event arriving at count 999 is taken and the next one is refused.
			if (m_SessionEventQueue == null || m_SessionEventQueue.Count >= m_SessionConfig.maxNumbOfEventInQueue)
				return false;
			if (m_SessionEventQueue.Count == 0)
				m_FirstQueuedTime = EpochTime.CreateFromNow ().UnixMilliseconds;
			m_SessionEventQueue.QueueEvent (playRMEvent.ToDataString ());
			// countHighPriority tracks high-priority events still queued; OnDataBlockConsumed
			// subtracts the ones sent.
			if (playRMEvent.HighPriority)
				m_SessionInfo.countHighPriority++;
			if (playRMEvent.CacheImmediately)
				Archive ();
			return true;
		}

		public bool IsReady ()
		{
			return m_SessionEventQueue != null;
		}

		public long GetActiveSessionId ()
		{
			return m_SessionInfo == null ? 0 : m_SessionInfo.sessionId;
		}

		public int GetTotalNumbOfEvents ()
		{
			IGameSessionInfo archivedInfo;
			ISessionEventQueue archivedQueue = GetArchivedQueue (out archivedInfo);
			// Only the oldest archive counts, and it counts as zero when it is the active
			// session's own copy.
			return (archivedQueue == null ? 0 : archivedQueue.Count) + (m_SessionEventQueue == null ? 0 : m_SessionEventQueue.Count);
		}

		public bool ShouldWaitForGroupedData ()
		{
			IGameSessionInfo archivedInfo;
			if (GetArchivedQueue (out archivedInfo) != null || m_SessionEventQueue == null)
				return false;
			long waited = EpochTime.CreateFromNow ().UnixMilliseconds - m_FirstQueuedTime;
			// With groups of 5 and a 60 s timeout, three normal events whose first was queued 20 s
			// ago keep waiting. A fifth event, a high-priority one or 60 s passing releases them.
			return m_SessionEventQueue.Count < m_SessionConfig.maxNumbOfEventInGroup && m_SessionInfo.countHighPriority == 0
				&& waited < m_SessionConfig.maxTimeoutForGrouping * 1000;
		}

		public string GetDataBlock (int requestedNumbOfEvents, out int numbOfEvents, out int numbOfHighPriority)
		{
			IGameSessionInfo sessionInfo;
			// This is the same selection OnDataBlockConsumed makes, so the purge there hits the
			// queue read here.
			ISessionEventQueue sessionEventQueue = GetArchivedQueue (out sessionInfo);
			if (sessionEventQueue == null) {
				sessionInfo = m_SessionInfo;
				sessionEventQueue = m_SessionEventQueue;
			}
			var events = new List<object> ();
			numbOfHighPriority = 0;
			foreach (string item in sessionEventQueue.GetItems (requestedNumbOfEvents)) {
				int eventFlags;
				// Items are ToDataString output; the extracted event JSON is parsed so it nests in
				// the block as an object, not as a quoted string.
				events.Add (Json.Deserialize (PlayRMEvent.ExtractEventData (item, out eventFlags)));
				if ((eventFlags & (int)PlayRMEvent.EventFlags.HighPriority) != 0)
					numbOfHighPriority++;
			}
			numbOfEvents = events.Count;
			var header = new Dictionary<string, object> ();
			// Passing false leaves archived_time and count_high_priority out of the request
			// header.
			sessionInfo.SaveSessionInfo (header, false);
			return Json.Serialize (new Dictionary<string, object> () {
				{ EventParameterKeys.CommonHeader, header },
				{ EventParameterKeys.Events, events },
			});
		}

		public void OnDataBlockConsumed (int numbOfEvents, int numbOfHighPriority)
		{
			IGameSessionInfo archivedInfo;
			ISessionEventQueue archivedQueue = GetArchivedQueue (out archivedInfo);
			if (archivedQueue == null) {
				m_SessionEventQueue.PurgeItems (numbOfEvents);
				m_SessionInfo.countHighPriority -= numbOfHighPriority;
				// Keeps the disk copy in step with the sent events; if the queue is now empty,
				// Archive deletes the copy instead.
				if (m_Archived)
					Archive ();
				return;
			}
			archivedQueue.PurgeItems (numbOfEvents);
			archivedInfo.countHighPriority -= numbOfHighPriority;
			// Deleting an emptied archive lets the next call move on to the following one;
			// otherwise the archive is rewritten under its same name and keeps its place.
			if (archivedQueue.Count == 0)
				m_ArchiveManager.DeleteArchiveSession (archivedInfo);
			else
				m_ArchiveManager.ArchiveSession (archivedInfo, archivedQueue);
		}

		// The oldest archive, unless it is the active session's own copy.
		ISessionEventQueue GetArchivedQueue (out IGameSessionInfo archivedInfo)
		{
			ISessionEventQueue archivedQueue = m_ArchiveManager.GetFirstArchiveSession (out archivedInfo);
			if (archivedQueue != null && archivedInfo.sessionId == GetActiveSessionId ())
				return null;
			return archivedQueue;
		}

		void Archive ()
		{
			if (m_SessionEventQueue == null)
				return;
			if (m_SessionEventQueue.Count == 0) {
				m_ArchiveManager.DeleteArchiveSession (m_SessionInfo);
				return;
			}
			m_ArchiveManager.ArchiveSession (m_SessionInfo, m_SessionEventQueue);
			m_Archived = true;
		}
	}
}

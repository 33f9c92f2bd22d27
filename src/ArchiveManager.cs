/*
 * Stores copies of sessions under an archives sub-store, one sub-store per session, each holding
 * the session info as JSON and its event queue. Each archive is named by 19-digit UTC ticks, an
 * underscore and the session id. The ordinal sort in GetSubStorePath therefore puts the oldest
 * archive first, and the id suffix lets FindArchive find a session's archive again to rewrite or
 * delete it. Initialize must run before any other call.
 */
using System;

namespace UnityEngine.Cloud.Analytics
{
	internal class ArchiveManager : IArchiveManager
	{
		const string k_InfoItem = "info";
		const string k_EventsItem = "events";

		IFileStore m_FileStore;
		IGameSessionInfoFactory m_GameSessionInfoFactory;
		ISessionEventQueueFactory m_SessionEventQueueFactory;

		public void Initialize (ISessionConfig sessionConfig, IFileStore fileStore, IGameSessionInfoFactory gameSessionInfoFactory, ISessionEventQueueFactory sessionEventQueueFactory)
		{
			m_FileStore = fileStore.CreateSubFileStore ("archives");
			m_GameSessionInfoFactory = gameSessionInfoFactory;
			m_SessionEventQueueFactory = sessionEventQueueFactory;
		}

		// A session keeps the name of its first archive, so its place among the others stays.
		public void ArchiveSession (IGameSessionInfo gameSessionInfo, ISessionEventQueue sessionEventQueue)
		{
			// Works on a copy so stamping archivedTime leaves the live session info untouched;
			// MemberwiseClone is enough because every property is a string, long or bool.
			IGameSessionInfo archivedInfo = gameSessionInfo.DeepCopy ();
			archivedInfo.archivedTime = EpochTime.CreateFromNow ().UnixMilliseconds;
			// D19 pads the ticks to a fixed width, so string order matches time order: ticks 1234
			// with session 42 give 0000000000000001234_42.
			string name = FindArchive (archivedInfo.sessionId) ?? DateTime.UtcNow.Ticks.ToString ("D19") + "_" + archivedInfo.sessionId;
			IFileStore archive = m_FileStore.CreateSubFileStore (name);
			archive.PutItem (k_InfoItem, archivedInfo.ToStringJson ());
			sessionEventQueue.SaveToFile (archive, k_EventsItem);
		}

		public void DeleteArchiveSession (IGameSessionInfo gameSessionInfo)
		{
			string name = FindArchive (gameSessionInfo.sessionId);
			if (name != null)
				m_FileStore.DeleteSubStore (name);
		}

		public ISessionEventQueue GetFirstArchiveSession (out IGameSessionInfo gameSessionInfo)
		{
			gameSessionInfo = null;
			IFileStore archive = GetFirstArchive ();
			if (archive == null)
				return null;
			gameSessionInfo = m_GameSessionInfoFactory.CreateSessionInfo ();
			gameSessionInfo.RestoreFromJson (archive.GetStringItem (k_InfoItem));
			ISessionEventQueue sessionEventQueue = m_SessionEventQueueFactory.CreateSessionEventQueue ();
			sessionEventQueue.RestoreFromFile (archive, k_EventsItem);
			return sessionEventQueue;
		}

		public IFileStore GetFirstArchive ()
		{
			string[] names = m_FileStore.GetSubStorePath ();
			return names.Length == 0 ? null : m_FileStore.CreateSubFileStore (names [0]);
		}

		string FindArchive (long sessionId)
		{
			// The underscore keeps ids apart: session 42 matches a name ending in _42 but not one
			// ending in _142. Array.Find gives null when no archive matches.
			return Array.Find (m_FileStore.GetSubStorePath (), name => name.EndsWith ("_" + sessionId));
		}
	}
}

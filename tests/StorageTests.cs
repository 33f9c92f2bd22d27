/*
 * Checks that archived sessions come back oldest first, each holding what its queue held when it
 * was archived. It also checks that restoring a queue from a store without that file leaves the
 * queue empty.
 */
using System.IO;
using Xunit;

namespace UnityEngine.Cloud.Analytics
{
	public class StorageTests
	{
		[Fact]
		public void ArchivesComeBackOldestFirstEachWithItsOwnEvents ()
		{
			var fileStore = new FileStore (Directory.CreateTempSubdirectory ().FullName);
			var gameSessionInfoFactory = new GameSessionInfoFactory ();
			var sessionEventQueueFactory = new SessionEventQueueFactory ();
			var archiveManager = new ArchiveManager ();
			archiveManager.Initialize (null, fileStore, gameSessionInfoFactory, sessionEventQueueFactory);
			ISessionEventQueue queue = sessionEventQueueFactory.CreateSessionEventQueue ();
			foreach (long sessionId in new long[] { 1, 2, 1 }) {
				queue.QueueEvent ("event \"" + sessionId + "\"\n");
				archiveManager.ArchiveSession (gameSessionInfoFactory.CreateSessionInfo ("app", "user", sessionId), queue);
			}

			// Archived again, session 1 keeps its place and holds its newer events.
			IGameSessionInfo info;
			// There are three items because the shared queue is never drained, so the second
			// archiving of session 1 stores all three events.
			Assert.Equal (3, archiveManager.GetFirstArchiveSession (out info).Count);
			Assert.Equal (1, info.sessionId);
			archiveManager.DeleteArchiveSession (info);
			// Session 2's archive holds the two events queued when it was stored, so asking for
			// five gives just those two.
			Assert.Equal (new[] { "event \"1\"\n", "event \"2\"\n" }, archiveManager.GetFirstArchiveSession (out info).GetItems (5));
			Assert.Equal ("user", info.userId);
			Assert.NotEqual (0, info.archivedTime);
			archiveManager.DeleteArchiveSession (info);
			Assert.Null (archiveManager.GetFirstArchiveSession (out info));
		}

		[Fact]
		public void QueueRestoredFromAStoreWithoutItIsEmpty ()
		{
			var queue = new SessionEventQueue ();
			queue.QueueEvent ("stale");
			queue.RestoreFromFile (new FileStore (Directory.CreateTempSubdirectory ().FullName), "events");
			// The stale event is gone, so a restore replaces the queue's contents rather than
			// adding to them.
			Assert.Equal (0, queue.Count);
		}
	}
}

/*
 * Keeps a session's events as data strings, oldest first. GetItems reads from the front, and
 * PurgeItems later drops the same count once the events are sent. The whole list saves to, and
 * restores from, one JSON array item.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	internal class SessionEventQueue : ISessionEventQueue
	{
		List<string> m_Events = new List<string> ();

		public void QueueEvent (string eventData)
		{
			m_Events.Add (eventData);
		}

		public void SaveToFile (IFileStore fileStore, string name)
		{
			fileStore.PutItem (name, m_Events.ToArray ());
		}

		public void RestoreFromFile (IFileStore fileStore, string name)
		{
			string[] events = fileStore.GetStringItems (name);
			// A missing item restores an empty queue.
			m_Events = events == null ? new List<string> () : new List<string> (events);
		}

		public void PurgeQueue ()
		{
			m_Events.Clear ();
		}

		public void PurgeItems (int numbOfItems)
		{
			// Counts are clamped: purging 5 from 3 events removes 3, and GetItems does the same.
			m_Events.RemoveRange (0, Math.Min (numbOfItems, m_Events.Count));
		}

		public string[] GetItems (int numbOfItems)
		{
			return m_Events.GetRange (0, Math.Min (numbOfItems, m_Events.Count)).ToArray ();
		}

		public int Count {
			get {
				return m_Events.Count;
			}
		}
	}

	internal class SessionEventQueueFactory : ISessionEventQueueFactory
	{
		public ISessionEventQueue CreateSessionEventQueue ()
		{
			return new SessionEventQueue ();
		}
	}
}

/*
 * Sends queued events from one endless coroutine. When analytics is enabled, events are waiting
 * and the producer isn't holding them for grouping, it posts one JSON block to the events endpoint
 * and waits for the reply. A success purges the sent events and loops at once; a failure or an
 * idle pass waits a delay that grows with consecutive failures. Initialize must precede Start, and
 * Resume restarts the same coroutine handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
	internal class DataDispatcher : IDataDispatcher
	{
		ISessionConfig m_SessionConfig;
		IDataProducer m_DataProducer;
		IRest m_Rest;
		CoroutineHandler m_CoroutineHandler;

		public void Initialize (ISessionConfig sessionConfig, IDataProducer dataProducer, IWWWRequestCreator wwwRequestCreator)
		{
			m_SessionConfig = sessionConfig;
			m_DataProducer = dataProducer;
			m_Rest = new RestProvider ().Provide (wwwRequestCreator);
			m_CoroutineHandler = new CoroutineHandler (Dispatch (), CoroutineManager.coroutineHost);
		}

		public void Start ()
		{
			m_CoroutineHandler.Start ();
		}

		public void Stop ()
		{
			m_CoroutineHandler.Stop ();
		}

		public void Pause ()
		{
			m_CoroutineHandler.Pause ();
		}

		public void Resume ()
		{
			m_CoroutineHandler.Start ();
		}

		IEnumerator Dispatch ()
		{
			int failures = 0;
			while (true) {
				if (m_SessionConfig.analyticsEnabled && m_DataProducer.GetTotalNumbOfEvents () > 0 && !m_DataProducer.ShouldWaitForGroupedData ()) {
					int numbOfEvents, numbOfHighPriority;
					string block = m_DataProducer.GetDataBlock ((int)m_SessionConfig.requestNumbOfEvents, out numbOfEvents, out numbOfHighPriority);
					RestResponse response = null;
					m_Rest.Execute (new RestParams () {
						url = m_SessionConfig.eventsEndPoint,
						verb = RestVerb.Post,
						body = Encoding.UTF8.GetBytes (block),
						headers = new Dictionary<string, string> () { { "Content-Type", "application/json" } },
						callback = result => response = result,
					});
					// The REST callback sets response; until then the coroutine yields one frame
					// at a time.
					while (response == null)
						yield return null;
					if (String.IsNullOrEmpty (response.error)) {
						m_DataProducer.OnDataBlockConsumed (numbOfEvents, numbOfHighPriority);
						failures = 0;
						// Skips the wait so a backlog drains block after block while sends
						// succeed.
						continue;
					}
					failures++;
				}
				long[] waits = m_SessionConfig.dispatcherWaitTimeInSeconds;
				// With waits {1, 5, 30}: no failure waits 1 s, one failure 5 s, and two or more 30
				// s, because the last entry repeats.
				yield return new WaitForSeconds (waits [Math.Min (failures, waits.Length - 1)]);
			}
		}
	}
}

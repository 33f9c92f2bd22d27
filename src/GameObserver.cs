/*
 * Unity component that feeds the session's listener. It counts left clicks and key presses each
 * frame, forwards pause, resume and level loads, and runs the heartbeat that Initialize starts.
 */
using System;
using System.Collections;

namespace UnityEngine.Cloud.Analytics
{
	internal class GameObserver : MonoBehaviour
	{
		IGameObserverListener m_Listener;
		ISessionConfig m_SessionConfig;

		public void Initialize (IGameObserverListener listener, ISessionConfig sessionConfig)
		{
			m_Listener = listener;
			m_SessionConfig = sessionConfig;
			StartCoroutine (HeartBeat ());
		}

		void Update ()
		{
			if (Input.GetMouseButtonDown (0))
				m_Listener.OnClick ();
			if (Input.anyKeyDown)
				m_Listener.OnKey ();
		}

		void OnApplicationPause (bool paused)
		{
			if (paused)
				m_Listener.OnAppPause ();
			else
				m_Listener.OnAppResume ();
		}

		void OnLevelWasLoaded (int level)
		{
			m_Listener.OnLevelWasLoaded (level);
		}

		IEnumerator HeartBeat ()
		{
			for (int beat = 0; ; beat++) {
				long[] minutes = m_SessionConfig.heartBeatInMinutes;
				// Config is read on each beat; with {1, 5} the first beat comes after 60 s and
				// every later one after 300 s.
				int delayInSeconds = (int)minutes [Math.Min (beat, minutes.Length - 1)] * 60;
				yield return new WaitForSeconds (delayInSeconds);
				m_Listener.OnHeartBeat (delayInSeconds);
			}
		}
	}
}

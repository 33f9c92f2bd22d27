/*
 * Runs HTTP calls for the analytics code: Rest hands a RestParams to an IWWWCreator, wraps the
 * resulting WWWResponse into a RestResponse with a parsed status code, and passes it to the
 * caller's callback. RestProvider builds Rest on the concrete WWWCreator. CoroutineHandler drives
 * one enumerator on a MonoBehaviour and lets callers pause, resume or stop it between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	internal class RestResponse
	{
		public const int NonAuthoritativeInformation = 203;
		public const int Unauthorized = 401;
		public const int NotModified = 304;

		public RestResponse ()
		{
		}
		public int statusCode {
			get;
			set;
		}

		public string error {
			get;
			set;
		}

		public byte[] body {
			get;
			set;
		}

		public Dictionary<string, string> headers {
			get;
			set;
		}

		/// <summary>
		/// Tries the key as given, then in upper case, so "status" also finds a header stored as
		/// "STATUS"; returns null when headers are null or neither spelling is present.
		/// </summary>
		public string GetHeaderValue (string key)
		{
			string value = null;
			if (headers != null) {
				headers.TryGetValue (key, out value);
				if (value == null)
					headers.TryGetValue (key.ToUpper (), out value);
			}
			return value;
		}
	}

	internal class RestParams
	{
		public string url { get; set; }
		public RestVerb verb { get; set; }
		public byte[] body { get; set; }
		public Dictionary<string, string> headers { get; set; }
		public Action<RestResponse> callback { get; set; }
	}

	internal class Rest : IRest
	{
		IWWWCreator m_WWWCreator;
		IWWWRequestCreator m_WWWRequestCreator;

		public Rest (IWWWCreator wwwCreator, IWWWRequestCreator wwwRequestCreator)
		{
			m_WWWCreator = wwwCreator;
			m_WWWRequestCreator = wwwRequestCreator;
		}

		public void Execute (RestParams restParams)
		{
			// Only Post sends the body; any other verb goes out with a null body even if one is
			// set.
			byte[] body = restParams.verb == RestVerb.Post ? restParams.body : null;
			m_WWWCreator.Create (m_WWWRequestCreator, restParams.url, body, restParams.headers, wwwResponse => {
				var response = new RestResponse () { error = wwwResponse.error, body = wwwResponse.body, headers = wwwResponse.headers };
				// A failed request has no headers; its error then starts with the status, as in "404 Not Found".
				response.statusCode = StatusCode (response.GetHeaderValue ("STATUS") ?? response.error);
				restParams.callback (response);
			});
		}

		/// <summary>
		/// Returns the first space-separated token of exactly three characters that parses as an
		/// integer, or 0 if none does or the line is null. For "HTTP/1.1 200 OK" the token
		/// "HTTP/1.1" has eight characters and is skipped, so the result is 200.
		/// </summary>
		static int StatusCode (string statusLine)
		{
			foreach (string part in (statusLine ?? "").Split (' ')) {
				int code;
				if (part.Length == 3 && int.TryParse (part, out code))
					return code;
			}
			return 0;
		}
	}

	internal class RestProvider : IRestProvider
	{
		public IRest Provide (IWWWRequestCreator wwwRequestCreator)
		{
			return new Rest (new WWWCreator (), wwwRequestCreator);
		}
	}

	internal class CoroutineHandler
	{
		MonoBehaviour m_CoroutineHost = null;
		IEnumerator m_Coroutine = null;
		CoroutineState m_State = CoroutineState.Stopped;
		/// <summary>
		/// Each start from Stopped increments this, so after Stop then Start a wrapper left from
		/// the earlier run sees a different generation and ends instead of stepping the same
		/// enumerator alongside the new one.
		/// </summary>
		int m_Generation = 0;

		public CoroutineHandler (IEnumerator c, MonoBehaviour coroutineHost)
		{
			m_Coroutine = c;
			m_CoroutineHost = coroutineHost;
		}
			
		public void Start ()
		{
			Logger.Log (LogType.Log, "<<<< Handler Start >>>>");
			if (m_State == CoroutineState.Stopped) {
				m_State = CoroutineState.Running;
				m_CoroutineHost.StartCoroutine (CallWrapper (++m_Generation));
			} else {
				m_State = CoroutineState.Running;
			}
		}

		public	void Pause ()
		{
			Logger.Log (LogType.Log, "<<<< Handler Pause >>>>");
			if (m_State == CoroutineState.Running) {
				m_State = CoroutineState.Paused;
			}
		}

		public	 void Stop ()
		{
			Logger.Log (LogType.Log, "<<<< Handler Stop >>>>");
			m_State = CoroutineState.Stopped;
		}

		public CoroutineState state {
			get {
				return m_State;
			}
		}

		IEnumerator CallWrapper (int generation)
		{			
			// Waits one frame before the first step.
			yield return null;
			// The same enumerator is kept across runs, so starting again after Stop continues
			// where it left off instead of from the beginning.
			IEnumerator coroutine = m_Coroutine;
			while (m_State != CoroutineState.Stopped && generation == m_Generation) {
				if (m_State == CoroutineState.Paused) {
					yield return null;
				} else if (coroutine != null && coroutine.MoveNext ()) {
					// Yielding Current lets Unity honour whatever the inner enumerator yields,
					// such as a wait or a request.
					yield return coroutine.Current;
				} else {
					// The inner enumerator has no more steps, so the handler ends as if stopped.
					m_State = CoroutineState.Stopped;
				}
			}
		}

		internal enum CoroutineState
		{
			Stopped,
			Running,
			Paused,
		}
	}
}

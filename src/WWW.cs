/*
 * Sends a Unity WWW request and reports its outcome as a WWWResponse. WWWCreator builds a
 * WWWWrapper, whose constructor starts the Do coroutine at once; Do waits for the request, copies
 * its bytes and headers or only its error, disposes the WWW and then invokes the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
	internal class WWWResponse
	{
		public WWWResponse ()
		{
			// Starts with an empty dictionary, so a failed request still has non-null headers with
			// nothing in them; Rest then finds no STATUS header and reads the status from the
			// error instead.
			headers = new Dictionary<string, string> ();
		}
		public Dictionary<string, string> headers {
			get;
			set;
		}
			
		public byte[] body {
			get;
			set;
		}
			
		public string error {
			get;
			set;
		}

		/// <summary>
		/// An empty error string counts as no error.
		/// </summary>
		public bool hasError {
			get {
				return !String.IsNullOrEmpty (error);
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			if (hasError)
				sb.AppendLine ("Error:" + error);
				
			sb.AppendLine ("Headers:");
			if (headers != null) {
				foreach (KeyValuePair<string,string> pair in headers)
					sb.AppendLine ("  key:" + pair.Key + " value:" + pair.Value);
			}
				
			if (body != null)
				sb.AppendLine ("Body:" + System.Text.Encoding.UTF8.GetString (body, 0, body.Length));
				
			return sb.ToString ();
		}
	}

	internal class WWWCreator : IWWWCreator
	{
		public IWWW Create (IWWWRequestCreator wwwRequestCreator, string url, byte[] body,
		                             Dictionary<string, string> headers, Action<WWWResponse> resultCallback)
		{
			return new WWWWrapper (wwwRequestCreator, url, body, headers, resultCallback);
		}
	}

	internal class WWWWrapper : IWWW
	{
		public WWWWrapper (IWWWRequestCreator wwwRequestCreator, string url, byte[] body,
		    Dictionary<string, string> headers, Action<WWWResponse> resultCallback)
		{
			CoroutineManager.StartCoroutine (Do (wwwRequestCreator, url, body, headers, resultCallback));
		}

		IEnumerator Do (IWWWRequestCreator wwwRequestCreator, string url, byte[] body,
		    Dictionary<string, string> headers, Action<WWWResponse> resultCallback)
		{
			WWWResponse wwwResponse;
			using (WWW www = (WWW)wwwRequestCreator.CreateWWWRequest (url, body, headers)) {
				yield return www;

				wwwResponse = String.IsNullOrEmpty (www.error) ? new WWWResponse () { body = www.bytes, headers = www.responseHeaders }
				 : new WWWResponse () { error = www.error };
			}

			// Runs after the WWW has been disposed, once per request, with either the success form
			// or the error-only form.
			resultCallback.Invoke (wwwResponse);
		}
	}
}

/*
 * Checks the REST provider against the local collector, and checks a coroutine handler under the
 * engine stub's loop. Execute hands a request to the provider and runs one-second frames until the
 * callback fills in the response, because the answer arrives through the engine loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace UnityEngine.Cloud.Analytics
{
	public class RestTests
	{
		[Fact]
		public void RestSendsGetsAndReportsRefusals ()
		{
			using (var service = new Service ("{\"analyticsEnabled\":true}")) {
				IRest rest = new RestProvider ().Provide (new Platform ());
				string url = "http://127.0.0.1:" + service.Port;
				Assert.Equal (200, Execute (rest, url + "/events", RestVerb.Post, "{\"a\":1}").statusCode);
				// Zero frames are enough here, because the collector writes the body before it
				// closes the response that the client waited on.
				Assert.Equal (1, service.Batches (0) [0].GetProperty ("a").GetInt32 ());

				RestResponse config = Execute (rest, url + "/config", RestVerb.Get, null);
				Assert.Equal (200, config.statusCode);
				Assert.Equal ("{\"analyticsEnabled\":true}", Encoding.UTF8.GetString (config.body));
				var ifNoneMatch = new Dictionary<string, string> () { { "If-None-Match", config.GetHeaderValue ("ETag") } };
				// Sending back the ETag from the first answer makes the collector reply 304
				// without a body.
				Assert.Equal (RestResponse.NotModified, Execute (rest, url + "/config", RestVerb.Get, null, ifNoneMatch).statusCode);

				// A GET sends no body, so the events path refuses it.
				RestResponse refused = Execute (rest, url + "/events", RestVerb.Get, "{}");
				Assert.Equal (404, refused.statusCode);
				// This text is the status code and reason phrase that the WWW stub sets for an
				// unsuccessful status.
				Assert.Equal ("404 Not Found", refused.error);
			}
		}

		[Fact]
		public void HandlerStoppedAndStartedInOneFrameStepsOncePerFrame ()
		{
			int steps = 0;
			var handler = new CoroutineHandler (Steps (() => steps++), CoroutineManager.coroutineHost);
			handler.Start ();
			Engine.RunFrame (1f);
			handler.Stop ();
			handler.Start ();
			Engine.RunFrame (1f);
			handler.Stop ();
			// The count covers both starts and both frames. A second run still going beside the
			// restarted one would push it above two.
			Assert.Equal (2, steps);
		}

		static IEnumerator Steps (Action step)
		{
			while (true) {
				step ();
				yield return null;
			}
		}

		static RestResponse Execute (IRest rest, string url, RestVerb verb, string body, Dictionary<string, string> headers = null)
		{
			RestResponse response = null;
			rest.Execute (new RestParams () {
				url = url,
				verb = verb,
				body = body == null ? null : Encoding.UTF8.GetBytes (body),
				headers = headers,
				callback = result => response = result,
			});
			while (response == null)
				Engine.RunFrame (1f);
			return response;
		}
	}
}

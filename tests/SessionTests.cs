/*
 * Drives whole sessions against the local collector, with one Service per test and its own data
 * folder. Each test starts a session, feeds it calls or engine messages, and then reads every body
 * the collector has printed. Batches runs frames before reading, so the library's coroutines get
 * time to send. Tests that run Batches more than once see earlier bodies again, because the output
 * is never cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace UnityEngine.Cloud.Analytics
{
	public class SessionTests
	{
		/// <summary>
		/// The 1 ms resume timeout lets a 10 ms sleep during a pause count as a timeout in the
		/// resume test.
		/// </summary>
		const string k_Config = "{\"maxNumbOfEventInGroup\":1,\"resumeTimeoutInMillSeconds\":1}";

		[Fact]
		public void EachCallArrivesUnderTheSessionHeader ()
		{
			using (var service = new Service (k_Config)) {
				IUnityAnalyticsSession session = UnityAnalyticsSession.GetSingleton ();
				Assert.Equal (AnalyticsResult.Ok, session.StartWithAppId ("app", new Platform ()));
				Assert.Equal (AnalyticsResult.Ok, session.SetUserId ("player"));
				Assert.Equal (AnalyticsResult.Ok, session.SetUserGender ("F"));
				Assert.Equal (AnalyticsResult.Ok, session.SetUserBirthYear (1990));
				Assert.Equal (AnalyticsResult.Ok, session.Transaction ("gems", 0.99m, "USD", "data", "signature"));
				Assert.Equal (AnalyticsResult.Ok, session.CustomEvent ("won", new Dictionary<string, object> () { { "level", 2 } }));

				// Single shows that every call so far went out in one body within the three
				// frames.
				JsonElement batch = service.Batches ().Single ();
				Assert.Equal ("app", Service.Header (batch, "appid"));
				// The stub's Application.platform follows the host, so this value is the one a
				// Linux host yields.
				Assert.Equal ("linux", Service.Header (batch, "platform"));
				// Starting the session queues appStart and deviceInfo, and each of the three
				// SetUser calls adds its own userInfo.
				Assert.Equal (new[] { "appStart", "deviceInfo", "userInfo", "userInfo", "userInfo", "transaction", "custom" }, Service.Types (batch));
				List<JsonElement> events = Service.Events (new[] { batch });
				Assert.Equal ("player", events [2].GetProperty ("custom_userid").GetString ());
				// Percent-encoding the value keeps its &, = and ? from splitting it into further
				// URL parameters.
				Assert.EndsWith ("&custom_userid=a%26b%3Dc%3F", new UserInfoEvent ("custom_userid", "a&b=c?").GetUrlParams ());
				Assert.Equal (1990, events [4].GetProperty ("birth_year").GetInt32 ());
				Assert.Equal ("data", events [5].GetProperty ("receipt").GetProperty ("data").GetString ());
				Assert.Equal (2, events [6].GetProperty ("custom_params").GetProperty ("level").GetInt32 ());
				// Still one body after three more frames, so nothing was sent twice.
				Assert.Single (service.Batches ());
			}
		}

		[Fact]
		public void RefusedCallsAnswerWhyAndSendNothing ()
		{
			using (var service = new Service ("{\"maxNumbOfEventInGroup\":1,\"maxNumbOfEventInQueue\":1}")) {
				var session = new SessionImpl ();
				Assert.Equal (AnalyticsResult.NotInitialized, session.SetUserId ("player"));
				Assert.Equal (AnalyticsResult.InvalidData, session.StartWithAppId ("", new Platform ()));
				Assert.Equal (AnalyticsResult.NotInitialized, session.CustomEvent ("won", null));
				session.StartWithAppId ("app", new Platform ());
				// Counting the bodies now lets the last check look only at what the refused calls
				// and the two SetUserId calls produce.
				int sent = service.Batches ().Count;

				Assert.Equal (AnalyticsResult.InvalidData, session.CustomEvent ("", null));
				Assert.Equal (AnalyticsResult.InvalidData, session.Transaction ("gems", 1m, null, null, null));
				var tooMany = Enumerable.Range (0, 11).ToDictionary (i => "p" + i, i => (object)i);
				Assert.Equal (AnalyticsResult.TooManyItems, session.CustomEvent ("won", tooMany));
				var tooLarge = new Dictionary<string, object> () { { "text", new string ('x', 600) } };
				Assert.Equal (AnalyticsResult.SizeLimitReached, session.CustomEvent ("won", tooLarge));
				Assert.Equal (AnalyticsResult.Ok, session.SetUserId ("player"));
				// Under this config only the first of two identical calls is accepted, and the
				// next line shows that only its userInfo arrives.
				Assert.Equal (AnalyticsResult.TooManyRequests, session.SetUserId ("player"));
				Assert.Equal (new[] { "userInfo" }, Service.Types (service.Batches ().Skip (sent).ToArray ()));
			}
		}

		[Fact]
		public void EventsWaitForAGroupAndWhileTheServiceIsDownThenArriveOnce ()
		{
			var service = new Service ("{}");
			var session = new SessionImpl ();
			session.StartWithAppId ("app", new Platform ());
			// Under the default config the start events are held back, so three frames send
			// nothing.
			Assert.Empty (service.Batches ());
			service.Dispose ();
			session.Transaction ("gems", 1m, "USD", null, null);
			// These frames run while nothing listens on the port.
			service.Batches ();
			using (service = new Service ("{}", service.Port))
				Assert.Equal (new[] { "appStart", "deviceInfo", "transaction" }, Service.Types (service.Batches (40).Single ()));
		}

		[Fact]
		public void DisabledAnalyticsSendsNothingAndStaysDisabled ()
		{
			using (var service = new Service ("{\"analyticsEnabled\":false}")) {
				var session = new SessionImpl ();
				session.StartWithAppId ("app", new Platform ());
				Assert.Empty (service.Batches ());
				Assert.Equal (AnalyticsResult.AnalyticsDisabled, session.SetUserId ("player"));
				// A fresh session also reports disabled, so the refusal outlasts the session that
				// fetched the config.
				Assert.Equal (AnalyticsResult.AnalyticsDisabled, new SessionImpl ().StartWithAppId ("app", new Platform ()));
				Assert.Empty (service.Batches ());
			}
		}

		[Fact]
		public void ResumeAfterTheTimeoutStartsANewSession ()
		{
			using (var service = new Service (k_Config)) {
				new SessionImpl ().StartWithAppId ("app", new Platform ());
				service.Batches ();
				Engine.SendMessage ("OnApplicationPause", true);
				// The 10 ms sleep is longer than the 1 ms resume timeout in k_Config.
				Thread.Sleep (10);
				Engine.SendMessage ("OnApplicationPause", false);
				List<JsonElement> batches = service.Batches ();
				// batches[0] is the body from the first start, since the output keeps every body.
				Assert.Equal (new[] { "appStart" }, Service.Types (batches [1]));
				Assert.NotEqual (Service.Header (batches [0], "sessionid"), Service.Header (batches [1], "sessionid"));
			}
		}

		[Fact]
		public void HeartBeatAndLevelLoadArriveAsTheirEvents ()
		{
			using (var service = new Service (k_Config)) {
				new SessionImpl ().StartWithAppId ("app", new Platform ());
				// One frame with both inputs down gives exactly one click and one key in the
				// heartbeat.
				Engine.RunFrame (1f, true, true);
				Application.loadedLevelName = "castle";
				Application.levelCount = 4;
				Engine.SendMessage ("OnLevelWasLoaded", 2);
				// Sixty-two frames reach the heartbeat, which reports a duration of 60.
				List<JsonElement> events = Service.Events (service.Batches (62));

				JsonElement sceneLoad = events.Single (e => e.GetProperty ("type").GetString () == "custom").GetProperty ("custom_params");
				Assert.Equal ("{\"level_num\":2,\"level_name\":\"castle\",\"total_levels\":4}", sceneLoad.ToString ());
				JsonElement appRunning = events.Single (e => e.GetProperty ("type").GetString () == "appRunning");
				Assert.Equal (60, appRunning.GetProperty ("duration").GetInt32 ());
				Assert.Equal (1, appRunning.GetProperty ("clicks").GetInt32 ());
				Assert.Equal (1, appRunning.GetProperty ("keys").GetInt32 ());
			}
		}

		[Fact]
		public void EventsLeftFromAPausedSessionArriveFirstAtTheNextStart ()
		{
			using (var service = new Service (k_Config)) {
				var first = new SessionImpl ();
				first.StartWithAppId ("app", new Platform ());
				first.OnAppPause ();
				new SessionImpl ().StartWithAppId ("app", new Platform ());

				List<JsonElement> batches = service.Batches ();
				Assert.Equal (2, batches.Count);
				Assert.Equal (Service.Header (batches [0], "userid"), Service.Header (batches [1], "userid"));
				Assert.NotEqual (Service.Header (batches [0], "sessionid"), Service.Header (batches [1], "sessionid"));
				// The deviceInfo of the first session reports a change and the second does not,
				// and the two bodies keep their sessions' order.
				Assert.Equal (new[] { true, false }, Service.Events (batches).Where (e => e.GetProperty ("type").GetString () == "deviceInfo").Select (e => e.GetProperty ("changed").GetBoolean ()));
			}
		}

		[Fact]
		public void SetLogLevelDecidesWhatTheLoggerWrites ()
		{
			var output = new StringWriter ();
			TextWriter console = Console.Out;
			Console.SetOut (output);
			var session = new SessionImpl ();
			session.SetLogLevel (LogType.Warning, true);
			Logger.Log (LogType.Log, "hidden");
			Logger.Log (LogType.Error, "shown");
			// A false second argument mutes every level, errors included, until the next call.
			session.SetLogLevel (LogType.Log, false);
			Logger.Log (LogType.Error, "muted");
			session.SetLogLevel (LogType.Warning, true);
			Console.SetOut (console);
			// The "Error: " prefix comes from the stub's LogError, which writes to the console
			// that this test redirected.
			Assert.Equal ("Error: shown" + Environment.NewLine, output.ToString ());
		}
	}
}

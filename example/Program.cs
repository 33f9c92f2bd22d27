/*
 * Drives the session as a game would: StartWithAppId comes first, since before it every other call
 * returns NotInitialized. Each call's result is printed. Then the engine is stepped ten times and
 * OnApplicationPause is sent with true, the message GameObserver turns into a pause that archives
 * the session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

// What a game does: start the session, make its calls, run frames while the events go out, pause.
static class Program
{
	static void Main ()
	{
		IUnityAnalyticsSession analytics = UnityAnalyticsSession.GetSingleton ();
		Print ("StartWithAppId", analytics.StartWithAppId ("example-app", new Platform ()));
		Print ("SetUserId", analytics.SetUserId ("player-1"));
		Print ("SetUserGender", analytics.SetUserGender ("F"));
		Print ("SetUserBirthYear", analytics.SetUserBirthYear (1990));
		Print ("Transaction", analytics.Transaction ("gems_100", 0.99m, "USD", "receipt-data", "signature"));
		Print ("CustomEvent", analytics.CustomEvent ("level_up", new Dictionary<string, object> () { { "level", 2 } }));
		for (int frame = 0; frame < 10; frame++)
			Engine.RunFrame (1f);
		Engine.SendMessage ("OnApplicationPause", true);
		Console.WriteLine ("Paused; the end.");
	}

	static void Print (string call, AnalyticsResult result)
	{
		Console.WriteLine (call + ": " + result);
	}
}

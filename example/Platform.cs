using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

// The game's part: what it tells of itself, and how it makes a request.
public class Platform : IPlatformWrapper, IWWWRequestCreator
{
	public string GetAppVersion () { return Application.version; }
	public string GetAppBundleIdentifier () { return "com.example.game"; }
	public string GetAppInstallMode () { return "developer"; }
	public bool IsRootedOrJailbroken () { return false; }
	public IWWWRequestCreator GetIWWWRequestCreator () { return this; }

	public object CreateWWWRequest (string url, byte[] body, Dictionary<string, string> headers)
	{
		return new WWW (url, body, headers);
	}
}

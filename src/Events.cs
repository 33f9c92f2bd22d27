/*
 * Defines the event kinds the session queues. Each PlayRMEvent subclass fills its parameters in
 * its constructor through AppendParameter and names itself through GetEventName. Of these, only
 * TransactionEvent sets flags, so EventManager archives it at once and the dispatcher sends it
 * without waiting for grouping. DeviceInfoEvent also reports whether the device description
 * differs from the one stored on the previous run.
 */
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	internal class AppStartEvent : PlayRMEvent
	{
		public override string GetEventName () { return EventParameterKeys.EventAppStart; }
	}

	internal class AppRunningEvent : PlayRMEvent
	{
		/// <summary>
		/// SessionImpl passes the seconds summed over heartbeats since the session started, plus
		/// the clicks and keys counted since the previous heartbeat.
		/// </summary>
		public AppRunningEvent (long duration, int clicks, int keyPresses)
		{
			AppendParameter (EventParameterKeys.Duration, duration);
			AppendParameter (EventParameterKeys.Clicks, clicks);
			AppendParameter (EventParameterKeys.KeyPresses, keyPresses);
		}

		public override string GetEventName () { return EventParameterKeys.EventAppRunning; }
	}

	internal class DeviceInfoEvent : PlayRMEvent
	{
		const string k_DeviceInfoItem = "deviceinfo";

		public DeviceInfoEvent (IPlatformWrapper platform, IFileStore fileStore)
		{
			// One dictionary serves both as the event's parameters and as the snapshot stored for
			// the next run.
			var deviceInfo = new Dictionary<string, object> () {
				{ EventParameterKeys.AppVer, platform.GetAppVersion () },
				{ EventParameterKeys.AppName, platform.GetAppBundleIdentifier () },
				{ EventParameterKeys.AppInstallMode, platform.GetAppInstallMode () },
				{ EventParameterKeys.RootedJailbroken, platform.IsRootedOrJailbroken () },
				{ EventParameterKeys.OSVer, SystemInfo.operatingSystem },
				{ EventParameterKeys.DeviceModel, SystemInfo.deviceModel },
				{ EventParameterKeys.ProcessorType, SystemInfo.processorType },
				{ EventParameterKeys.SystemMemorySize, SystemInfo.systemMemorySize },
				{ EventParameterKeys.GameEngineVer, Application.unityVersion },
			};
			foreach (KeyValuePair<string, object> field in deviceInfo)
				AppendParameter (field.Key, field.Value);
			string deviceInfoJson = Json.Serialize (deviceInfo);
			// On a first run nothing is stored, GetStringItem gives null and Changed is true.
			// Later runs report true only when the serialized snapshot differs, for example after
			// an app or OS update.
			AppendParameter (EventParameterKeys.Changed, deviceInfoJson != fileStore.GetStringItem (k_DeviceInfoItem));
			fileStore.PutItem (k_DeviceInfoItem, deviceInfoJson);
		}

		public override string GetEventName () { return EventParameterKeys.EventDeviceInfo; }
	}

	internal class UserInfoEvent : PlayRMEvent
	{
		public UserInfoEvent (string key, object value)
		{
			AppendParameter (key, value);
		}

		public override string GetEventName () { return EventParameterKeys.EventUserInfo; }
	}

	internal class TransactionEvent : PlayRMEvent
	{
		public TransactionEvent (string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			m_Flags = (int)(EventFlags.HighPriority | EventFlags.CacheImmediately);
			AppendParameter (EventParameterKeys.TransactionProductId, productId);
			AppendParameter (EventParameterKeys.TransactionAmount, amount);
			AppendParameter (EventParameterKeys.TransactionCurrency, currency);
			// The receipt object is added only when receipt data is given; its signature goes in
			// as passed, null included.
			if (receiptPurchaseData != null) {
				AppendParameter (EventParameterKeys.TransactionReceipt, new Dictionary<string, object> () {
					{ EventParameterKeys.TransactionReceiptData, receiptPurchaseData },
					{ EventParameterKeys.TransactionSignature, signature },
				});
			}
		}

		public override string GetEventName () { return EventParameterKeys.EventTransaction; }
	}

	internal class CustomEvent : PlayRMEvent
	{
		public CustomEvent (string name, IDictionary<string, object> eventData)
		{
			AppendParameter (EventParameterKeys.CustomEventName, name);
			AppendParameter (EventParameterKeys.CustomParams, eventData);
		}

		public override string GetEventName () { return EventParameterKeys.EventCustom; }
	}
}

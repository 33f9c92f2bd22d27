/*
 * Holds the string constants that name event types and the fields written for each event, grouped
 * under headings for common, debug, app start, transaction, user info, custom, device info and
 * scene load data. Several values differ from their member names, such as Gender being "sex",
 * KeyPresses "keys" and TimeStamp "ts", so searching for a field as it appears in sent data has to
 * use the value, not the member name.
 */
using System;

namespace UnityEngine.Cloud.Analytics
{
	/// <summary>
	/// Being const, each value is fixed at compile time, so it can serve as a switch case label or
	/// an attribute argument.
	/// </summary>
	internal static class EventParameterKeys
	{
		//Common
		public const string EventType = "type";
		public const string ApplicationId = "appid";
		public const string UserId = "userid";
		public const string SessionId = "sessionid";
		public const string TimeStamp = "ts";
		public const string PlatformName = "platform";
		public const string SdkVersion = "sdk_ver";
		public const string Events = "events";
		public const string CommonHeader = "header";

		// Debug
		public const string DebugDevice = "debug_device";
			
		//  Event types
		public const string EventAppStart = "appStart";
		public const string EventAppRunning = "appRunning";

		// appStart Event
		public const string Duration = "duration";
		public const string Clicks = "clicks";
		public const string KeyPresses = "keys";

		// Transaction
		public const string EventTransaction = "transaction";
		public const string TransactionReceipt = "receipt";
		public const string TransactionReceiptData = "data";
		public const string TransactionSignature = "signature";
		public const string TransactionAmount = "amount";
		public const string TransactionCurrency = "currency";
		public const string TransactionId = "transactionid";
		public const string TransactionProductId = "productid";

		// User info
		public const string EventUserInfo = "userInfo";
		public const string CustomUserId = "custom_userid";
		public const string Gender = "sex";
		public const string BirthYear = "birth_year";

		// Custom Event
		public const string EventCustom = "custom";
		public const string CustomEventName = "name";
		public const string CustomParams = "custom_params";
		public const string CustomEventId = "eventid";
		public const string CustomEventCount = "custom_event_count";
		public const string CustomEventTime = "custom_event_time";

		// Device Info
		public const string EventDeviceInfo = "deviceInfo";
		public const string AppVer = "app_ver";
		public const string OSVer = "os_ver";
		public const string DeviceModel = "model";
		public const string Manufacturer = "manufacturer";
		public const string DeviceMake = "make";
		public const string GameEngineVer = "engine_ver";
		public const string ProcessorType = "processor_type";
		public const string SystemMemorySize = "system_memory_size";
		public const string DeviceId = "deviceid";
		public const string Timezone = "timezone";

		/// <summary>
		/// These four keys sit under the device info heading but form no named group of their own.
		/// </summary>
		public const string Changed = "changed";
		public const string AppName = "app_name";
		public const string AppInstallMode = "app_install_mode";
		public const string RootedJailbroken = "rooted_jailbroken";

		//Custom unity event names
		public const string UnityCustomEventNamePrefix = "unity.";
		/// <summary>
		/// The value is the prefix above followed by "sceneLoad", written out in full, so editing
		/// UnityCustomEventNamePrefix does not change this name.
		/// </summary>
		public const string EventSceneLoad = "unity.sceneLoad";

		// Scene load
		public const string SceneLevelNumber = "level_num";
		public const string SceneLevelName = "level_name";
		public const string SceneTotalLevels = "total_levels";
	}
}

// Stand-in for the game engine, not the engine: only the members that the library and its host call,
// and the engine's loop, which the host drives with Engine.RunFrame and Engine.SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 61,
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception,
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		OSXDashboardPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		XBOX360,
		PS3,
		Android,
		LinuxPlayer,
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogWarning (object message) { Console.WriteLine ("Warning: " + message); }
		public static void LogError (object message) { Console.WriteLine ("Error: " + message); }
	}

	public static class Application
	{
		/// <summary>
		/// Only the three player platforms come back, chosen by the host's operating system. Unity
		/// run in the editor reports an editor platform instead.
		/// </summary>
		public static RuntimePlatform platform {
			get {
				if (OperatingSystem.IsWindows ())
					return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS () ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>
		/// This and the two level fields below can be set here. In Unity they are read-only.
		/// </summary>
		public static string persistentDataPath { get; set; } = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "persistentData");
		public static string version { get; set; } = "1.0";
		/// <summary>
		/// This is a fixed string, where Unity gives the engine's version.
		/// </summary>
		public static string unityVersion { get { return "stand-in"; } }
		public static string loadedLevelName { get; set; }
		public static int levelCount { get; set; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return Environment.MachineName; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString (); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo ().TotalAvailableMemoryBytes >> 20); } }
	}

	public static class Input
	{
		internal static bool s_MouseDown;
		internal static bool s_KeyDown;

		public static bool anyKeyDown { get { return s_KeyDown; } }

		/// <summary>
		/// Only button 0 can read as pressed, and only during the Update of a frame that RunFrame
		/// was given mouseDown for. Unity reports every button.
		/// </summary>
		public static bool GetMouseButtonDown (int button)
		{
			return button == 0 && s_MouseDown;
		}
	}

	public class GameObject
	{
		internal static List<GameObject> s_Objects = new List<GameObject> ();
		internal List<MonoBehaviour> m_Components = new List<MonoBehaviour> ();

		public GameObject (string name)
		{
			this.name = name;
			s_Objects.Add (this);
		}

		public string name { get; set; }
		public HideFlags hideFlags { get; set; }

		/// <summary>
		/// Unlike Unity, no Awake or OnEnable runs on the new component. It only ever gets the
		/// messages that SendMessage names, such as Update.
		/// </summary>
		public MonoBehaviour AddComponent (Type componentType)
		{
			var component = (MonoBehaviour)Activator.CreateInstance (componentType);
			component.gameObject = this;
			m_Components.Add (component);
			return component;
		}

		// There are no scenes to unload here, so every object already lives on.
		public static void DontDestroyOnLoad (GameObject target)
		{
		}
	}

	public class MonoBehaviour
	{
		public GameObject gameObject { get; internal set; }

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			return Engine.StartCoroutine (routine);
		}
	}

	public sealed class Coroutine
	{
		internal Stack<IEnumerator> m_Routines = new Stack<IEnumerator> ();
		internal double m_WakeTime;
		internal Coroutine m_WaitFor;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds (float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public static class Engine
	{
		static List<Coroutine> s_Coroutines = new List<Coroutine> ();
		static double s_Time;

		// One frame of the given length: time moves on, the behaviours get Update, every coroutine steps once.
		public static void RunFrame (float seconds, bool mouseDown = false, bool keyDown = false)
		{
			s_Time += seconds;
			Input.s_MouseDown = mouseDown;
			Input.s_KeyDown = keyDown;
			SendMessage ("Update");
			Input.s_MouseDown = Input.s_KeyDown = false;
			foreach (Coroutine coroutine in s_Coroutines.ToArray ())
				Step (coroutine);
			s_Coroutines.RemoveAll (coroutine => coroutine.m_Done);
		}

		public static void SendMessage (string methodName, params object[] args)
		{
			foreach (MonoBehaviour behaviour in GameObject.s_Objects.SelectMany (go => go.m_Components).ToArray ()) {
				MethodInfo method = behaviour.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null)
					method.Invoke (behaviour, args);
			}
		}

		internal static Coroutine StartCoroutine (IEnumerator routine)
		{
			var coroutine = new Coroutine ();
			coroutine.m_Routines.Push (routine);
			s_Coroutines.Add (coroutine);
			Step (coroutine);
			return coroutine;
		}

		static void Step (Coroutine coroutine)
		{
			if (coroutine.m_Done || s_Time < coroutine.m_WakeTime || (coroutine.m_WaitFor != null && !coroutine.m_WaitFor.m_Done))
				return;
			coroutine.m_WaitFor = null;
			while (coroutine.m_Routines.Count > 0) {
				IEnumerator routine = coroutine.m_Routines.Peek ();
				if (!routine.MoveNext ()) {
					coroutine.m_Routines.Pop ();
					continue;
				}
				if (routine.Current is IEnumerator) {
					coroutine.m_Routines.Push ((IEnumerator)routine.Current);
					continue;
				}
				if (routine.Current is WaitForSeconds)
					coroutine.m_WakeTime = s_Time + ((WaitForSeconds)routine.Current).m_Seconds;
				coroutine.m_WaitFor = routine.Current as Coroutine;
				return;
			}
			coroutine.m_Done = true;
		}
	}

	// Makes the request at once; yielding it waits one frame.
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient ();

		public WWW (string url, byte[] postData, Dictionary<string, string> headers)
		{
			var request = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
				request.Content = new ByteArrayContent (postData);
			if (headers != null) {
				foreach (KeyValuePair<string, string> header in headers) {
					if (!request.Headers.TryAddWithoutValidation (header.Key, header.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation (header.Key, header.Value);
				}
			}
			try {
				using (HttpResponseMessage response = s_Client.Send (request)) {
					bytes = response.Content.ReadAsByteArrayAsync ().Result;
					string status = (int)response.StatusCode + " " + response.ReasonPhrase;
					responseHeaders = new Dictionary<string, string> ();
					responseHeaders ["STATUS"] = "HTTP/" + response.Version + " " + status;
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat (response.Content.Headers))
						responseHeaders [header.Key] = string.Join (", ", header.Value);
					if (!response.IsSuccessStatusCode)
						error = status;
				}
			} catch (HttpRequestException e) {
				error = e.Message;
			}
		}

		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }

		public void Dispose ()
		{
		}
	}
}

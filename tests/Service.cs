using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace UnityEngine.Cloud.Analytics
{
	// The collector on a free port of 127.0.0.1, with the library and the engine's data folder pointed at this test's own.
	class Service : IDisposable
	{
		public readonly string Folder = Directory.CreateTempSubdirectory ().FullName;
		public readonly int Port;
		readonly StringWriter m_Output = new StringWriter ();
		Collector m_Collector;

		// A port given is a service that comes back: the library keeps its folder and address.
		public Service (string config, int port = 0)
		{
			File.WriteAllText (Path.Combine (Folder, "config.json"), config);
			Port = port;
			if (port == 0) {
				var listener = new TcpListener (IPAddress.Loopback, 0);
				listener.Start ();
				Port = ((IPEndPoint)listener.LocalEndpoint).Port;
				listener.Stop ();
				Application.persistentDataPath = Folder;
				Environment.SetEnvironmentVariable ("UNITY_ANALYTICS_SERVICE_URL", "http://127.0.0.1:" + Port);
			}
			m_Collector = new Collector (Port, Path.Combine (Folder, "config.json"), TextWriter.Synchronized (m_Output));
		}

		// Every body received so far, after that many one-second frames.
		public List<JsonElement> Batches (int frames = 3)
		{
			for (int frame = 0; frame < frames; frame++)
				Engine.RunFrame (1f);
			return m_Output.ToString ().Split ('\n', StringSplitOptions.RemoveEmptyEntries).Select (line => JsonDocument.Parse (line).RootElement).ToList ();
		}

		public static List<JsonElement> Events (IEnumerable<JsonElement> batches)
		{
			return batches.SelectMany (batch => batch.GetProperty ("events").EnumerateArray ()).ToList ();
		}

		public static string[] Types (params JsonElement[] batches)
		{
			return Events (batches).Select (e => e.GetProperty ("type").GetString ()).ToArray ();
		}

		public static string Header (JsonElement batch, string name)
		{
			return batch.GetProperty ("header").GetProperty (name).ToString ();
		}

		public void Dispose ()
		{
			m_Collector.Dispose ();
		}
	}
}

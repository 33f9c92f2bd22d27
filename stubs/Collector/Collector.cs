// Stand-in for the analytics service, not the service: on 127.0.0.1, GET /config answers the config file
// with its ETag (304 when If-None-Match matches), POST /events prints the body as one line, all else is 404.
// Usage: Collector PORT CONFIG.json
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;

public class Collector : IDisposable
{
	HttpListener m_Listener = new HttpListener ();
	string m_ConfigPath;
	TextWriter m_Output;

	public Collector (int port, string configPath, TextWriter output)
	{
		m_ConfigPath = configPath;
		m_Output = output;
		m_Listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		m_Listener.Start ();
		new Thread (Serve) { IsBackground = true }.Start ();
	}

	static void Main (string[] args)
	{
		using (new Collector (int.Parse (args [0]), args [1], Console.Out))
			Thread.Sleep (Timeout.Infinite);
	}

	void Serve ()
	{
		while (m_Listener.IsListening) {
			HttpListenerContext context;
			try {
				context = m_Listener.GetContext ();
			} catch (HttpListenerException) {
				return;
			}
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string route = request.HttpMethod + " " + request.Url.AbsolutePath;
			if (route == "GET /config") {
				byte[] config = File.ReadAllBytes (m_ConfigPath);
				string etag = "\"" + Convert.ToHexString (SHA256.HashData (config), 0, 8) + "\"";
				response.AddHeader ("ETag", etag);
				if (request.Headers ["If-None-Match"] == etag)
					response.StatusCode = 304;
				else
					response.OutputStream.Write (config);
			} else if (route == "POST /events") {
				string body = new StreamReader (request.InputStream).ReadToEnd ();
				m_Output.WriteLine (body.Replace ("\r", "").Replace ("\n", " "));
			} else {
				response.StatusCode = 404;
			}
			response.Close ();
		}
	}

	public void Dispose ()
	{
		m_Listener.Close ();
	}
}

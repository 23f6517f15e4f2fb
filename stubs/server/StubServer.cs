// Stand-in: a loopback HTTP server that serves the answers of the promotion, ad, catalogue, social and tracking servers from files.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Serves files under folder/www on a loopback port, found by briefly binding port 0, one request
/// at a time on a background thread; {HOST} in xml, txt and html files becomes the request's host.
/// </summary>
public class StubServer
{
	public string Url;
	private HttpListener listener;
	private string root;

	public static StubServer Start(string folder)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		StubServer server = new StubServer();
		server.root = Path.Combine(folder, "www");
		server.Url = "http://127.0.0.1:" + port;
		server.listener = new HttpListener();
		server.listener.Prefixes.Add(server.Url + "/");
		server.listener.Start();
		Thread thread = new Thread(server.Serve);
		thread.IsBackground = true;
		thread.Start();
		return server;
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			Answer(context);
		}
	}

	private void Answer(HttpListenerContext context)
	{
		string request = context.Request.RawUrl;
		Console.WriteLine("SERVER GET " + request);

		string file = Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/'));
		byte[] body = new byte[0];
		if (!File.Exists(file))
		{
			context.Response.StatusCode = 404;
		}
		else if (file.EndsWith(".xml") || file.EndsWith(".txt") || file.EndsWith(".html"))
		{
			string text = File.ReadAllText(file).Replace("{HOST}", "http://" + context.Request.Headers["Host"]);
			body = Encoding.UTF8.GetBytes(text);
			context.Response.ContentType = "text/plain; charset=utf-8";
		}
		else
		{
			body = File.ReadAllBytes(file);
			context.Response.ContentType = "image/png";
		}
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	public void Stop()
	{
		listener.Close();
	}
}

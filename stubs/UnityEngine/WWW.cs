// Stand-in for the engine's web requests (UnityEngine.WWW): a real GET over http (HttpClient) or
// file://. Each frame waits a short real-time bound for requests in flight, so a local answer
// arrives on the next frame while a server that never answers lets simulated time run on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		// Setting: fixed hosts the game names, mapped to the address that serves them here.
		public static readonly Dictionary<string, string> hostMap = new Dictionary<string, string>();
		public static readonly List<string> requested = new List<string>();
		public static float waitBound = 2;
		internal static readonly List<WWW> inFlight = new List<WWW>();
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly Task<byte[]> task;
		readonly Stopwatch waited = new Stopwatch();
		string failure;
		AssetBundle bundle;

		public string url { get; private set; }
		public ThreadPriority threadPriority;

		public WWW(string url)
		{
			this.url = url;
			Debug.Log("WWW GET " + url);
			requested.Add(url);
			task = Fetch(url);
			inFlight.Add(this);
		}

		async Task<byte[]> Fetch(string address)
		{
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath);
				string host;
				if (hostMap.TryGetValue(uri.Host, out host)) uri = new Uri(uri.Scheme + "://" + host + uri.PathAndQuery);
				HttpResponseMessage response = await client.GetAsync(uri);
				byte[] body = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				return body;
			}
			catch (Exception e)
			{
				failure = e.Message;
				return new byte[0];
			}
		}

		internal static void WaitForRequests()
		{
			foreach (WWW www in inFlight.ToArray())
			{
				double left = waitBound * 1000 - www.waited.Elapsed.TotalMilliseconds;
				if (!www.task.IsCompleted && left > 0)
				{
					www.waited.Start();
					www.task.Wait(TimeSpan.FromMilliseconds(left));
					www.waited.Stop();
				}
				if (www.task.IsCompleted) inFlight.Remove(www);
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
		public string error { get { return isDone ? failure : null; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				LoadImageIntoTexture(t);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
			tex.name = Path.GetFileName(new Uri(url).LocalPath);
		}

		public AssetBundle assetBundle { get { return bundle ?? (bundle = new AssetBundle(text)); } }
	}
}

// Drives the player as its levels join the game: a fresh player per test, the typed commands.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Static fields here live across all tests, so the assembly attribute above runs tests one at a
/// time to keep them from sharing this state at once.
/// </summary>
public static class Play
{
	static StubServer server;
	static TcpListener silent;
	public static string folder;

	/// <summary>
	/// The server is started on first use and then reused by every later test.
	/// </summary>
	public static StubServer Server { get { return server ?? (server = StubServer.Start(Levels.Find("stubs/server"))); } }

	// A server that takes connections and never answers.
	public static string Silent
	{
		get
		{
			// Port 0 lets the system pick a free port, and the listener is created and started
			// once, so every test gets the same address.
			if (silent == null) { silent = new TcpListener(IPAddress.Loopback, 0); silent.Start(); }
			return "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
		}
	}

	// Nothing listens there.
	public static string Unreachable { get { return "http://127.0.0.1:1"; } }

	public static void Start(string serverUrl = null, bool sameData = false)
	{
		// Without sameData each start gets a new temporary folder; with it, the previous folder is
		// passed again, which tests use to restart over the data an earlier start left.
		if (!sameData) folder = Directory.CreateTempSubdirectory("tunnel").FullName;
		Levels.Start(serverUrl ?? Server.Url, folder);
		// Emptying both logs makes Requested and openedURLs report only what happened since this
		// start.
		WWW.requested.Clear();
		Application.openedURLs.Clear();
	}

	public static void Do(params string[] commands)
	{
		foreach (string command in commands) Commands.Run(command);
	}

	public static string Screen { get { return Commands.Screen(); } }

	public static void ToMenu(string serverUrl = null, bool sameData = false)
	{
		Start(serverUrl, sameData);
		Do("click English", "run 6");
	}

	public static void AddPlayer(string name)
	{
		Do("tap PlayButton", "tap NewPlayerButton", "type " + name, "tap OKButton");
	}

	// A new player's first run, after the tutorial.
	public static void ToRun()
	{
		ToMenu();
		AddPlayer("Ann");
		Do("tap Ann", "tap PlayButton", "run 0.5");
	}

	public static string Requested(string path)
	{
		// This returns the most recent logged URL that contains the given text, or null if none
		// does.
		return WWW.requested.LastOrDefault(url => url.Contains(path));
	}

	public static string Md5(string text)
	{
		// The result is uppercase hex of the MD5 of the ASCII bytes, so callers lowercase it where
		// the game's value is lowercase.
		return System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(text)));
	}

	public static object Call(object target, string method, params object[] args)
	{
		// Non-public instance methods are found too; an unknown name makes GetMethod return null,
		// and the Invoke call then throws NullReferenceException.
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	public static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}
}

// The player: starts the stub server, composes the levels, loads level 0 and runs the commands
// read from its input (typed or piped) until "quit" or the end of the input.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		StubServer server = StubServer.Start(Levels.Find("stubs/server"));
		Levels.Start(server.Url, args.Length > 0 ? args[0] : "player-data");
		Console.WriteLine(Commands.Usage);
		for (string line = Console.ReadLine(); line != null && Commands.Run(line); line = Console.ReadLine()) { }
		Engine.Quit();
		server.Stop();
	}
}

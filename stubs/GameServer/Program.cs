// Stand-in for the game's server: run alone, `dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:PORT` serves until killed.
using System;
using System.Threading;

public static class GameServerProgram
{
	public static int Main(string[] args)
	{
		// The port of --urls; without it the game's default address, port 8080.
		int port = 8080;
		int i = Array.IndexOf(args, "--urls");
		if (i >= 0 && i + 1 < args.Length)
		{
			port = new Uri(args[i + 1]).Port;
		}
		Console.WriteLine("GameServer listening on " + GameServerHost.Start(port));
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}

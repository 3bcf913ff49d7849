// Starts the stand-ins for the game's web server (WebServer.cs) and socket server (GameServer.cs) on 127.0.0.1.
// Usage: dotnet run --project stubs/Servers -- [webPort=8080] [gamePort=16100] [getpromo=<text>] [enableglass=<text>] [user=<nickname>:<password>]
// and run the game with BGO_HOST=http://127.0.0.1:<webPort> (Config.GAME_PORT is 16100).
using System;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int webPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
			int gamePort = args.Length > 1 ? int.Parse(args[1]) : 16100;
			WebServer web = new WebServer(webPort, Console.Out);
			for (int i = 2; i < args.Length; i++)
			{
				string[] setting = args[i].Split('=', 2);
				web.settings[setting[0]] = setting[1];
			}
			web.Start();
			GameServer game = new GameServer(gamePort, Console.Out);
			game.Start();
			Console.WriteLine("web server on http://127.0.0.1:" + webPort + "/, game server on 127.0.0.1:" + game.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

// Starts the stand-ins for the game's web server (WebServer.cs) and socket server (GameServer.cs) on 127.0.0.1.
// Usage: dotnet run --project stubs/Servers -- [webPort=8080] [gamePort=16100] [getpromo=<text>] [enableglass=<text>] [user=<nickname>:<password>]
// and run the game with BGO_HOST=http://127.0.0.1:<webPort> (Config.GAME_PORT is 16100).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (string arg in args)
			{
				string[] setting = arg.Split('=', 2);
				settings[setting[0]] = setting[1];
			}
			int webPort = int.Parse(settings.GetValueOrDefault("webPort", "8080"));
			int gamePort = int.Parse(settings.GetValueOrDefault("gamePort", "16100"));
			WebServer web = new WebServer(webPort, Console.Out);
			web.settings = settings;
			web.Start();
			GameServer game = new GameServer(gamePort, Console.Out);
			game.Start();
			Console.WriteLine("web server on http://127.0.0.1:" + webPort + "/, game server on 127.0.0.1:" + game.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

// The host's part of starting a game: Unity would load MonopolyScene and call its Start, which needs the
// scene. Here the view is made as Unity would make it, joined to the game's own CommandHandler and
// SinglePlayerController the way MonopolyScene.Start joins them, and frames are run for the given seconds.
using System;
using System.Diagnostics;
using System.Threading;
using Oblalin.Client;
using Oblalin.Server;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		int seconds = args.Length > 0 ? int.Parse(args[0]) : 30;
		int numPlayers = 4;

		// The scene's script object; the component stays disabled, so Start and Update (which need the
		// scene's objects) never run, while coroutines that the server starts on it do.
		GameObject scripts = new GameObject("Scripts");
		MonopolyScene view = scripts.AddComponent<MonopolyScene>();
		view.enabled = false;

		ModelLocator model = ModelLocator.getInstance();
		CommandHandler commandHandler = CommandHandler.getInstance();
		commandHandler.view = view;
		model.view = view;
		model.mode = ModelLocator.PASS_TO_PLAYER;
		EasyTimer.CurrentViewIndex++;

		// A pass-and-play game in which every seat is a robot.
		SinglePlayerServer.robotLevels = new int[] { 2, 2, 2, 2 };
		view._singlePlayerController = new SinglePlayerController(true, false, commandHandler, numPlayers, numPlayers, 1500, false, true, false, false, false);
		view._singlePlayerController.passClientHandler = view.passTo;
		view._singlePlayerController.startGame();

		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			Engine.Frame();
			Thread.Sleep(16);
		}
		view._singlePlayerController.leave();
	}
}

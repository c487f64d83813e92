// Stand-in of the Unity player: loads the game, calls its start and runs frames headless.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		PlayerOptions options;
		try { options = PlayerOptions.Parse(args); }
		catch (ArgumentException e)
		{
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine("usage: Player [--sandbox DIR] [--fast] [--server-port N] [--resources DIR] [--resources-overlay DIR] [--sns-account NAME] [COMMANDS-FILE]");
			return 2;
		}
		using var player = new StandInPlayer(options, Console.Out);
		player.Start();
		using TextReader commands = options.CommandsFile != null ? new StreamReader(options.CommandsFile) : Console.In;
		player.Run(commands);
		return 0;
	}
}

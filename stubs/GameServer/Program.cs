// Stand-in of the game's HTTP server: the console program.
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		/// <summary>GameServer [PORT (default 8080, 0 = free)] [--store FILE] [--quiet]: serves until Ctrl+C.</summary>
		static int Main(string[] args)
		{
			int port = 8080;
			string store = null;
			bool quiet = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--store" && i + 1 < args.Length) store = args[++i];
				else if (args[i] == "--quiet") quiet = true;
				else if (!int.TryParse(args[i], out port))
				{
					Console.Error.WriteLine("usage: GameServer [PORT] [--store FILE] [--quiet]");
					return 2;
				}
			}
			var server = new Server(null, store);
			if (!quiet) server.Log = Console.WriteLine;
			server.Start(port);
			Console.WriteLine("Game server stand-in listening on " + server.BaseUrl);
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			done.Wait();
			server.Stop();
			return 0;
		}
	}
}

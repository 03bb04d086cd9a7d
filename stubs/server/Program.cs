// Stand-in for the game's server: runs GameServer on 127.0.0.1 until stdin closes (or, when stdin
// is /dev/null, until killed).
//   Server [port] [--data DIR] [--update optional|required] [--whale-zone N] [--verbose]
using System;
using System.IO;
using System.Threading;

namespace StandInServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 0;
			string data = Path.Combine(AppContext.BaseDirectory, "data"), update = null;
			int whaleZone = -1;
			bool verbose = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
				case "--data": data = args[++i]; break;
				case "--update": update = args[++i].ToLowerInvariant(); break;
				case "--whale-zone": whaleZone = int.Parse(args[++i]); break;
				case "--verbose": verbose = true; break;
				default: port = int.Parse(args[i]); break;
				}
			}
			GameServer server = new GameServer(data) { NewerBuild = update, Echo = verbose ? Console.Out : null };
			if (whaleZone >= 0)
				server.WhaleZone = whaleZone;
			Console.WriteLine("listening on http://127.0.0.1:" + server.Start(port));
			FileSystemInfo stdin = File.ResolveLinkTarget("/proc/self/fd/0", false);
			if (stdin != null && stdin.FullName == "/dev/null")
				Thread.Sleep(Timeout.Infinite);
			while (Console.In.ReadLine() != null) { }
			server.Stop();
		}
	}
}

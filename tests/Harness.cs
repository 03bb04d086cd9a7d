using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using StandInServer;

// The games run one at a time: each Player is timed by its frames, and a loaded machine would
// let real-time downloads fall behind them.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// One game for a test: the server stand-in in-process on a free loopback port, and the Player
// run as a user runs it, one process a start, with its own PlayerPrefs file kept between starts.
public class Game : IDisposable
{
	public GameServer Server;
	public int Port;
	public string PrefsFile;
	public Dictionary<string, string> Settings = new Dictionary<string, string>();
	string folder;

	public Game(bool withServer = true)
	{
		folder = Path.Combine(Path.GetTempPath(), "ocean-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		PrefsFile = Path.Combine(folder, "playerprefs.json");
		Server = new GameServer(Path.Combine(AppContext.BaseDirectory, "data"));
		Port = withServer ? Server.Start(0) : FreePort();
	}

	static int FreePort()
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Starts the Player, types the commands into it and gives back all that it printed.
	public string Play(params string[] commands) { return Play((object[])commands); }

	// As above; an Action among the commands runs once the Player has done the commands before it.
	public string Play(params object[] commands)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			UseShellExecute = false, WorkingDirectory = folder
		};
		info.Environment["BLU_GRAFFITI_SERVER"] = "local";
		info.Environment["BLU_LOCAL_SERVER"] = "http://127.0.0.1:" + Port;
		info.Environment["BLU_SOCIAL_SERVER"] = "http://127.0.0.1:" + Port;
		info.Environment["BLU_EXTERNAL_IP_SERVER"] = "http://127.0.0.1:" + Port + "/ip/";
		info.Environment["BLU_PLAYERPREFS"] = PrefsFile;
		info.Environment["HOME"] = folder;
		foreach (var setting in Settings)
			info.Environment[setting.Key] = setting.Value;
		using (var process = Process.Start(info))
		{
			var error = process.StandardError.ReadToEndAsync();
			var output = new StringBuilder();
			var reading = Task.Run(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) lock (output) output.AppendLine(line); });
			int steps = 0;
			foreach (object command in commands)
			{
				if (command is Action step)
				{
					// the Player echoes a command when it starts it, so this echo means the ones before are done
					process.StandardInput.WriteLine("frames 0");
					process.StandardInput.Flush();
					steps++;
					while (!process.HasExited && Regex.Matches(Text(output), "^> frames 0$", RegexOptions.Multiline).Count < steps)
						Thread.Sleep(20);
					step();
				}
				else
					process.StandardInput.WriteLine(command);
			}
			process.StandardInput.WriteLine("quit");
			process.StandardInput.Close();
			if (!process.WaitForExit(240000))
				process.Kill(true);
			reading.Wait();
			return Text(output) + error.Result;
		}
	}

	static string Text(StringBuilder output) { lock (output) return output.ToString(); }

	public void Dispose()
	{
		Server.Stop();
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}
}

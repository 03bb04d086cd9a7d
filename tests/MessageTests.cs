using System.Linq;
using Xunit;

public class MessageTests
{
	const string Guest = "click 480 493";
	const string Email = "click 730 300", Password = "click 730 335";
	const string Submit = "click 805 495";

	static void Save(string name, string text) { System.IO.File.WriteAllText("/tmp/msgjobs/t-" + name + ".txt", text); }

	[Fact]
	public void ScratchWhale()
	{
		using (var game = new Game())
		{
			game.Settings["BLU_FORCE_LOGIN_EMAIL"] = "marina@example.com";
			game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = "seahorse";
			Save("whale", game.Play("until Marina 2000", "until nothing 1300", (System.Action)(() => { lock (game.Server.Sync) game.Server.WhaleZone = game.Server.WhaleZone % 12 + 1; }),
				"until migrated 700", "screen", "click migrated", "frames 5", "screen", "frames 300", "screen"));
		}
	}

	[Fact]
	public void ScratchGuestTwice()
	{
		using (var game = new Game())
		{
			Save("guest2", game.Play("until Welcome 2000", Guest, "frames 60") + game.Play("until Anonymous 2000", "frames 200", "screen"));
		}
	}
}

using System;
using System.Linq;
using System.Net.Http;
using StandInServer;
using Xunit;

// The web panels (a box titled with the panel and its page in the stand-in web view) and the
// page's calls to the game (the Player's js command).
public class WebPanelTests
{
	const string Guest = "click 480 493";   // the first dive-in prompt's guest button (it shows no text)

	// The user JSON a page hands over on a log in: the server's own answer for that session.
	internal static string UserJson(Game game, string email)
	{
		string token;
		lock (game.Server.Sync)
			token = game.Server.Users.Find(u => u.Email == email).Token;
		using (var http = new HttpClient())
			return http.GetStringAsync("http://127.0.0.1:" + game.Port + "/api/1.0/Session?authtoken=" + token).Result;
	}

	[Fact]
	public void WebPanelsOpenAndThePageCallsTheGameBack()
	{
		using (var game = new Game())
		{
			string site = "http://127.0.0.1:" + game.Port;
			string output = game.Play("until Welcome 2000", Guest, "frames 60",
				"click Store", "frames 5", "screen", "click Close", "frames 5",
				"click Help", "frames 5", "screen", "click Close", "frames 5",
				"click User Info", "frames 5", "screen", "click Close", "frames 5",
				"click My Profile", "frames 5", "screen", "click Close", "frames 200",
				"click Follow Fish", "frames 60", "screen", "click Close", "frames 5",
				"js LoggedIn " + UserJson(game, "marina@example.com"), "until Marina 300", "frames 100",
				"js TravelToSphere 2", "frames 400");
			Assert.Contains("StorePanel: " + site + "/store", output);
			Assert.Contains("js: theStore.ShowCauses();", output);
			Assert.Contains("FAQPanel: " + site + "/faq", output);
			Assert.Contains("InventoryPanel: " + site + "/inventory", output);
			Assert.Contains("elneDex.ClickedUserAvatar.Raise()", output);
			Assert.Contains("FishInfoPanel: " + site + "/infopanel", output);
			Assert.Contains("until: found Marina", output);
			Assert.Contains("Arrived in Sandy Bottom (2)", output);
			lock (game.Server.Sync)
			{
				foreach (string page in new[] { "/store", "/faq", "/inventory", "/infopanel" })
					Assert.Contains(game.Server.Requests, r => r.Path == page && r.Status == 200);
				Assert.Contains(game.Server.Requests, r => r.Path.StartsWith("/api/1.0/Session?authtoken=") && r.Status == 200);
			}
		}
	}

	[Fact]
	public void APurchaseThePageReportsStaysUnpaid()
	{
		using (var game = new Game())
		{
			game.Play("until Welcome 2000", Guest, "frames 60", "js PurchaseCompleted {\"sphereid\":4}", "frames 400");
			lock (game.Server.Sync)
				Assert.DoesNotContain(4, game.Server.Users.Single(u => u.Guest).Spheres);
			// the next start asks the server, which sold nothing
			string output = game.Play("until About 2000", "frames 200", "screen");
			Assert.Contains("tooltip=\"The Cliff\" style=travel-locked", output);
		}
	}

	[Fact]
	public void TheUpdateDialogWaitsWhileTheCritterInfoIsOpen()
	{
		const string Installer = "/localfiles/public/installers/OceanClientSetup-101.exe";
		using (var game = new Game())
		{
			game.Server.NewerBuild = "optional";
			lock (game.Server.Sync) game.Server.HeldPaths.Add(Installer);
			string output = game.Play("until Welcome 2000", Guest, "frames 260", "click Follow Fish", "frames 60",
				// the installer downloads outside the engine's frames: give it real time
				(Action)(() => { lock (game.Server.Sync) game.Server.HeldPaths.Clear(); System.Threading.Thread.Sleep(1500); }),
				"frames 100", "screen", "click Close", "frames 20", "screen");
			string[] screens = output.Split("> screen");
			Assert.Contains("FishInfoPanel:", screens[1]);
			Assert.DoesNotContain("Update Ready to Install", screens[1]);
			Assert.Contains("Update Ready to Install", screens[2]);
		}
	}
}

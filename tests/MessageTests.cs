using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using Xunit;

// The first dive-in prompt, mission messages, side messages, small messages and gifts, from the
// Player against the server stand-in. Buttons that show only an image are clicked by place.
public class MessageTests
{
	const string Guest = "click 480 493";   // the first dive-in prompt's guest button
	const string Email = "click 730 300", Password = "click 730 335", Submit = "click 805 495";   // the login popup
	const string MessageOk = "click 640 414";   // the button of a 400 x 200 message box

	static void LogIn(Game game, string email, string password)
	{
		game.Settings["BLU_FORCE_LOGIN_EMAIL"] = email;
		game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = password;
	}

	[Fact]
	public void NewGuestGetsThePromptAndChoosingGuestCompletesTheIntro()
	{
		using (var game = new Game())
		{
			// a second click during the prompt's fade-out is ignored
			string[] screens = game.Play("until Welcome 2000", "screen", Guest, "frames 5", Guest, "frames 60", "screen").Split("> screen");
			Assert.Contains("\"Welcome to elneDex!\" style=txt-title", screens[1]);
			Assert.Contains("style=guest", screens[1]);
			Assert.Contains("\"Anonymous\" style=txt-username", screens[2]);   // the HUD is back and the guest explores on
			Assert.DoesNotContain("style=guest", screens[2]);
			Assert.Single(screens[1].Split('\n'), l => l.Contains("GUEST CHOSEN"));
			lock (game.Server.Sync)
			{
				User guest = Assert.Single(game.Server.Users, u => u.Guest);
				Assert.Single(game.Server.Requests, r => r.Method == "POST" && r.Path == "/api/missions/progress/1.json");
				Assert.Contains(game.Server.MissionProgress, p => p.UserId == guest.Id && p.MissionId == 1 && p.Complete);
			}

			// the intro is done: the next start comes back without the prompt
			string output = game.Play("until Anonymous 2000", "frames 100", "screen");
			Assert.DoesNotContain("Welcome to elneDex!", output);

			// a new guest's sign up and log in open their panels
			File.Delete(game.PrefsFile);
			Assert.Contains("\"signup for a FREE account\" style=txt-title", game.Play("until Welcome 2000", "click signup", "frames 60", "screen"));
			File.Delete(game.PrefsFile);
			Assert.Contains("\"login\" style=txt-title", game.Play("until Welcome 2000", "click login", "frames 60", "screen"));

			// the server refuses the intro's progress: the save is not taken as done
			File.Delete(game.PrefsFile);
			game.Server.FailPaths["/api/missions/progress/1.json"] = 500;
			output = game.Play("until Welcome 2000", Guest, "frames 60");
			Assert.Contains("Error attempting to save message data.", output);
			Assert.DoesNotContain("SaveMessageDataNetworkCallComplete", output);
		}
	}

	[Fact]
	public void MissionMessagesShowAndTheirButtonsActAndSmallMessagesFade()
	{
		using (var game = new Game())
		{
			// a registered user whose tutorial is not done gets it
			lock (game.Server.Sync)
				game.Server.Users.Add(new User { Id = 3001, Nickname = "Kai", Email = "kai@example.com", Password = "reef", Token = "kai-token", Spheres = new List<int> { 1 } });
			LogIn(game, "kai@example.com", "reef");
			game.Server.Missions.Add(JsonNode.Parse("{\"id\":11,\"type\":\"ProUpgradeSuccess\",\"name\":\"Welcome to Pro\",\"description\":\"\",\"metadata\":{\"priority\":1,\"width\":400,\"height\":200}}"));
			Assert.Contains("until: found Follow some famous ocean lovers", game.Play("until Follow some famous ocean lovers 2000"));

			// a guest logs in: the login success message, whose button closes it; then a new
			// follower brings the small message, which fades by itself
			game.Settings.Clear();
			File.Delete(game.PrefsFile);
			string[] screens = game.Play("until Welcome 2000", Guest, "frames 60", "click Login", "frames 30", "click email", "frames 2",
				Email, "type marina@example.com", Password, "type seahorse", Submit, "until Welcome back! 600", "screen", MessageOk, "frames 60", "screen",
				(Action)(() => { lock (game.Server.Sync) game.Server.Users.Find(u => u.Id == 1001).NewFollowers.Add(2001); }),
				"until New followers: 1 1400", "screen", "frames 200", "screen",
				// the store page reports two upgrades at once: one message object for the one message
				"js ProUpgrade", "js ProUpgrade", "until Welcome to Pro 600", MessageOk, "frames 60").Split("> screen");
			Assert.Contains("\"You are logged in. Your habitats and critters are ready.\" style=txt-description", screens[1]);
			Assert.Contains("style=ok", screens[1]);
			Assert.DoesNotContain("Welcome back!", screens[2]);
			Assert.Contains("\"New followers: 1\" style=txt-description", screens[3]);
			Assert.DoesNotContain("New followers: 1", screens[4]);
			Assert.Single(screens[4].Split('\n'), l => l.Contains("CREATED NEW MESSAGE: 11"));
			lock (game.Server.Sync)
				Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/api/missions/progress/3.json");   // login success is shown again next time
		}
	}

	[Fact]
	public void SideMessagesShowTimeOutAndTheirClickActs()
	{
		using (var game = new Game())
		{
			LogIn(game, "marina@example.com", "seahorse");
			// a critter of the visited user's is tagged and its info closed: later points are side messages
			string output = game.Play("until Marina 2000", "js VisitUserSphere 2001", "until You are currently visiting 2000", "frames 200",
				"click Follow Fish", "frames 60", "click Close", "frames 20", "js UserGotPoints 25", "until You earned 25 points 400", "screen",
				"click You earned 25 points", "frames 5", "screen", "click Close", "frames 20",
				// a follower found by the 60 s poll; the message goes by itself
				(Action)(() => { lock (game.Server.Sync) game.Server.Users.Find(u => u.Id == 1001).NewFollowers.Add(2001); }),
				"until You have 1 new followers 1400", "frames 220", "screen", "frames 300",
				(Action)(() => { lock (game.Server.Sync) { Assert.Contains(game.Server.Requests, r => r.Path == "/api/1.0/Roamers/Whale/Zone"); game.Server.WhaleZone = game.Server.WhaleZone % 12 + 1; } }),
				"until The blue whale has migrated 700", "click The blue whale has migrated", "frames 300");
			string[] screens = output.Split("> screen");
			Assert.Contains("USER SOCIAL TAGGED VARIANT", screens[0]);
			Assert.Contains("\"You earned 25 points\" style=txt-description1", screens[1]);
			Assert.Contains("UWK InventoryPanel js: invPanel.ShowProfile();", screens[1]);   // the click opens the web panel
			Assert.Contains("\"InventoryPanel: http://127.0.0.1:" + game.Port + "/inventory\"", screens[2]);
			Assert.DoesNotContain("You earned 25 points", screens[2]);
			Assert.Contains("until: found You have 1 new followers", screens[2]);
			Assert.DoesNotContain("new followers", screens[3]);
			Assert.Contains("Arrived in Blue Whale (15)", screens[3]);
		}
	}

	[Fact]
	public void ASideMessageListThatIsNoListLosesNoTag()
	{
		using (var game = new Game())
		{
			LogIn(game, "marina@example.com", "seahorse");
			game.Server.FailPaths["/api/1.0/data/side_messages.json"] = 200;   // an error object in place of the list
			string output = game.Play("until Marina 2000", "js VisitUserSphere 2001", "until You are currently visiting 2000", "frames 200",
				"click Follow Fish", "frames 60", "screen", "js UserGotPoints 25", "frames 20");
			Assert.Contains("USER SOCIAL TAGGED VARIANT", output);
			Assert.Contains("\"FishInfoPanel: http://127.0.0.1:" + game.Port + "/infopanel\"", output.Split("> screen")[1]);   // the tag goes on to the critter's info
			Assert.DoesNotContain("NullReferenceException", output);
		}
	}

	[Fact]
	public void AnUnclaimedGiftBringsTheGiftMessageAndClaimingAddsTheCritter()
	{
		using (var game = new Game())
		{
			LogIn(game, "marina@example.com", "seahorse");
			Gift gift = game.Server.AddGift(1001, 101, 2001);
			// the poll finds the gift again every 20 s while it waits: it stays one message
			string output = game.Play("until You received a gift! 600", "frames 900", "screen", "click claim", "frames 100", "screen");
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Another diver sent you a critter.\" style=txt-description", screens[1]);
			Assert.Single(screens[1].Split('\n'), l => l.Contains("style=claim"));
			Assert.True(output.Split("GIFT FOUND").Length > 3);
			Assert.Single(output.Split('\n'), l => l.Contains("CREATED NEW MESSAGE: 4"));
			Assert.Contains("\"Clownfish\" style=Text-Center-XLarge-Wht", screens[2]);   // the ownership moment of the new critter
			lock (game.Server.Sync)
			{
				Assert.True(gift.Claimed);
				Assert.Contains(game.Server.OwnedVariants, o => o.UserId == 1001 && o.VariantId == 101);
			}
		}
	}
}

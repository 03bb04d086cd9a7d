using System;
using System.Collections.Generic;
using System.Linq;
using StandInServer;
using Xunit;

// Sign up and log in from the personal panel and the first dive-in prompt. The email popup of the
// login / sign-up panel sits at the screen's centre: its fields and buttons are clicked by place.
public class AccountTests
{
	const string Guest = "click 480 493";   // the first dive-in prompt's guest button (it shows no text)
	const string Nickname = "click 730 265", Email = "click 730 300", Password = "click 730 335", Confirm = "click 730 370";
	const string Submit = "click 805 495";  // the popup's sign up / log in button, and the ok under an error
	const string ClosePopup = "click 850 220";

	// A registered user who has done the intro and the tutorial.
	static void AddUser(Game game, int id, string nickname, string email, string password)
	{
		User u = new User { Id = id, Nickname = nickname, Email = email, Password = password, Token = Guid.NewGuid().ToString("N"), Spheres = new List<int> { 1 } };
		lock (game.Server.Sync)
		{
			game.Server.Users.Add(u);
			foreach (int mission in new[] { 1, 2 })
				game.Server.MissionProgress.Add(new MissionProgress { UserId = id, MissionId = mission, Progress = 1, Complete = true });
		}
	}

	[Fact]
	public void GuestSignsUpAndTheHudShowsTheNewNickname()
	{
		using (var game = new Game())
		{
			string output = game.Play("until Welcome 2000", Guest, "frames 60",
				"click Signup", "frames 30", "click email", "frames 2",
				Submit, "frames 1", "screen", Submit, "frames 1",
				Nickname, "type Finn", Email, "type finn@example.com", Password, "type abc123", Confirm, "type abc124",
				Submit, "frames 1", "screen", Submit, "frames 1",
				Password, "type abc123", Confirm, "type abc123", Submit,
				"until CREATING NEW ACCOUNT 5", "until Finn 600", "screen");
			Assert.Contains("\"Please fill out all fields to signup for elneDex\"", output);
			Assert.Contains("\"Password fields not equal\"", output);
			Assert.Contains("until: found CREATING NEW ACCOUNT", output);
			Assert.Contains("\"Finn\" style=txt-username", output);
			lock (game.Server.Sync)
			{
				User finn = Assert.Single(game.Server.Users, u => u.Email == "finn@example.com");
				Assert.False(finn.Guest);
				Assert.Equal("Finn", finn.Nickname);
				Assert.Equal("abc123", finn.Password);
				Assert.DoesNotContain(game.Server.Users, u => u.Guest);   // the guest became the account
			}
		}
	}

	[Fact]
	public void FirstDiveInPromptSignsUpOrLogsIn()
	{
		using (var game = new Game())
		{
			string output = game.Play("until Welcome 2000", "click signup", "frames 60", "click email", "frames 2", "screen",
				Nickname, "type Finn", Email, "type finn@example.com", Password, "type abc123", Confirm, "type abc123", Submit,
				"until Follow some famous ocean lovers 600");
			Assert.Contains("\"signup for a FREE account\" style=txt-title", output);
			Assert.Contains("until: found Follow some famous", output);   // the registered user's tutorial goes on
			lock (game.Server.Sync)
				Assert.Single(game.Server.Users, u => u.Email == "finn@example.com" && u.Nickname == "Finn" && !u.Guest);

			System.IO.File.Delete(game.PrefsFile);   // a new guest on this machine
			output = game.Play("until Welcome 2000", "click login", "frames 60", "click email", "frames 2",
				Email, "type marina@example.com", Password, "type seahorse", Submit, "until Marina 600", "frames 60", "screen");
			Assert.Contains("\"Marina\" style=txt-username", output);   // her tutorial is done: the HUD comes back
			Assert.DoesNotContain("\"login\" style=txt-title", output.Substring(output.LastIndexOf("> screen")));
		}
	}

	[Fact]
	public void SocialSignInOpensItsPageInTheWebView()
	{
		using (var game = new Game())
		{
			string output = game.Play("until Welcome 2000", Guest, "frames 60", "click Login", "frames 30", "click facebook", "frames 5", "screen",
				"js FacebookGrantedPermission", "frames 5", "screen",
				// the site's page then hands the game the signed-in user
				"js LoggedIn " + WebPanelTests.UserJson(game, "marina@example.com"), "until Marina 600", "frames 60", "screen");
			string[] screens = output.Split("> screen");
			Assert.Contains("FacebookAuthPopup: http://127.0.0.1:" + game.Port + "/api/1.0/Social/Auth?scope=publish_stream,offline_access&display=popup", screens[1]);
			Assert.Contains("LOADING FACEBOOK ACCOUNT...", screens[2]);
			Assert.DoesNotContain("FacebookAuthPopup", screens[2]);
			Assert.Contains("\"Marina\" style=txt-username", screens[3]);
			Assert.DoesNotContain("\"login\" style=txt-title", screens[3]);
		}
	}

	[Fact]
	public void UserLogsInByEmailTwiceInOneRun()
	{
		using (var game = new Game())
		{
			AddUser(game, 3001, "Kai", "kai@example.com", "reef");
			string output = game.Play("until Welcome 2000", Guest, "frames 60",
				"click Login", "frames 30", "click email", "frames 2",
				Email, "type marina@example.com", Password, "type wrong", Submit, "frames 20", "screen",
				// a refused try, then the panel closed and opened again
				Submit, "frames 1", ClosePopup, "frames 1", "click close", "frames 30",
				"click Login", "frames 30", "click email", "frames 2",
				Email, "type marina@example.com", Password, "type seahorse", Submit, "frames 300", "screen",
				// a web page asks for a log in: the second one in this run
				"js UserRequestedLogin", "frames 30", "click email", "frames 2",
				Email, "type kai@example.com", Password, "type reef", Submit, "frames 300", "screen");
			Assert.Contains("\"The email or password you entered is incorrect.\"", output);
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Marina\" style=txt-username", screens[2]);
			Assert.Contains("\"120\" style=txt-points", screens[2]);
			Assert.Contains("tooltip=\"Sandy Bottom\" style=travel-owned", screens[2]);
			Assert.DoesNotContain("LOADING ACCOUNT INFORMATION", screens[2]);
			Assert.Contains("\"Kai\" style=txt-username", screens[3]);
			Assert.DoesNotContain("LOADING ACCOUNT INFORMATION", screens[3]);
			Assert.DoesNotContain("\"login\" style=txt-title", screens[3]);
			lock (game.Server.Sync)
				Assert.Equal(3, game.Server.Requests.Count(r => r.Method == "POST" && r.Path == "/api/1.0/Session"));
		}
	}
}

using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using StandInServer;
using Xunit;

// The HUD: top row, settings, invite, the registered user's tutorial chain, photo and the idle fade.
public class HudTests
{
	// A fresh guest who chose to explore as a guest, with the HUD up.
	static readonly string[] Guest = { "until Welcome 2000", "click guest", "frames 100" };

	/// <summary>
	/// Sets two entries in game.Settings, which Play copies into the Player's environment on every
	/// later start of that Game, not just the next one.
	/// </summary>
	static void LogIn(Game game)
	{
		game.Settings["BLU_FORCE_LOGIN_EMAIL"] = "marina@example.com";
		game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = "seahorse";
	}

	[Fact]
	public void TopRowButtonsDoWhatTheyName()
	{
		using (var game = new Game())
		{
			string output = game.Play(Guest.Concat(new[] {
				"click About", "frames 5", "screen", "click 955 121", "frames 5",
				"frames 200", "click Follow Fish", "click Next View", "frames 5",
				"click Store", "frames 5", "click Close", "frames 5", "click Help", "frames 5", "screen", "click Close", "frames 5",
				"click Quit", "frames 10" }).ToArray());
			// screens[0] is everything before the first "> screen" echo, screens[1] runs from the
			// About dump up to the Help dump, and screens[2] runs from there to the end.
			string[] screens = output.Split("> screen");
			Assert.Contains("\"About elneDex\"", screens[1]);
			Assert.Contains("An ocean world on your desktop.", screens[1]);
			Assert.Contains("Camera follows ", output);
			// Taking the part after the echoed click means the view line must come after that
			// click, not from earlier output such as the Follow Fish step.
			Assert.Contains("Camera: view ", output.Split("> click Next View")[1]);
			Assert.Contains("StorePanel js: theStore.ShowCauses();", output);
			Assert.Contains("\"FAQPanel: ", screens[2]);
			Assert.Contains("Application.Quit", output);
		}
	}

	[Fact]
	public void SettingsTogglesChangeWhatIsShownAndHeardAndAreKept()
	{
		using (var game = new Game())
		{
			string output = game.Play(Guest.Concat(new[] { "click Settings", "frames 5", "click fishname-off", "click audio-on", "frames 5", "screen" }).ToArray());
			string settings = output.Split("> screen")[1];
			Assert.Contains("style=fishname-on", settings);
			Assert.Contains("style=audio-off", settings);
			Assert.Contains("Audio muted", output);

			// the next start shows and does what was kept: names on, audio muted (no sound is played)
			output = game.Play("until Follow Fish 2000", "click Settings", "frames 5", "screen");
			settings = output.Split("> screen")[1];
			Assert.Contains("style=fishname-on", settings);
			Assert.Contains("style=audio-off", settings);
			// No PanelClick sound line may appear even though Settings was clicked, because the
			// muted state came back from the prefs file.
			Assert.DoesNotContain("Sound: PanelClick", output);
		}
	}

	[Fact]
	public void InviteClaimsAnEarnedRewardAndSendsAnEmailInvite()
	{
		using (var game = new Game())
		{
			LogIn(game);
			// The server runs in this process and serves the Player on other threads, so its lists
			// are changed and read only while holding Sync.
			lock (game.Server.Sync)
				game.Server.InviteRewards.Add(new InviteReward { Id = 900, UserId = 1001, FromUserId = 2001, VariantId = 103 });
			// Each field is emptied with eleven Backspace presses before the real text is typed.
			var clear = Enumerable.Repeat("key Backspace", 11);
			// a submit with the fields' hints still in them sends nothing
			string output = game.Play(new[] { "until Marina 2000", "frames 60", "click Invite", "frames 20", "click submit", "frames 5",
				"click enter name" }.Concat(clear).Concat(new[] { "type Ann", "click enter email" }).Concat(clear)
				.Concat(new[] { "type ann@example.com", "click submit", "frames 40", "screen", "click Invite", "frames 20", "click claim", "frames 20" }).ToArray());
			lock (game.Server.Sync)
			{
				Assert.NotNull(game.Server.InviteRewards.Single(r => r.Id == 900).ClaimedAt);
				// The assertion checks an exact count rather than mere presence, so the claim must
				// leave precisely this many rows.
				Assert.Equal(2, game.Server.OwnedVariants.Count(v => v.UserId == 1001 && v.VariantId == 103));
				Invite invite = Assert.Single(game.Server.Invites);
				Assert.Equal(("Ann", "ann@example.com"), (invite.ToName, invite.ToEmail));
			}
			Assert.Contains("Invite sent", output.Split("> screen")[1]);
		}
	}

	[Fact]
	public void SignedUpUserIsTakenThroughFamousUsersProfileAndTutorialInvite()
	{
		using (var game = new Game())
		{
			string output = game.Play(Guest.Concat(new[] {
				"click Signup", "frames 40", "click 780 280", "frames 10",
				"type Diver", "click 700 300", "type diver@example.com", "click 700 335", "type pw1234", "click 700 370", "type pw1234",
				// each step's second click, during its fade-out, is ignored
				"click 805 495", "until Follow some famous 600", "click follow", "frames 5", "click next", "frames 5", "click skip", "until Tell us about 200",
				"type I dive a lot", "click 700 470", "type Whales", "click next", "frames 5", "click next", "frames 60",
				"click 935 142", "until Invite your friends 200", "click 770 360", "frames 5",
				"click 700 265", "type Bob", "click 700 300", "type bob@example.com", "click send", "frames 20", "screen",
				"click next", "frames 5", "click next", "frames 60" }).ToArray());
			lock (game.Server.Sync)
			{
				User diver = game.Server.Users.Single(u => u.Nickname == "Diver");
				Assert.Contains(game.Server.Follows, f => f.UserId == diver.Id && f.FollowedId == 2002);
				Assert.Equal(("I dive a lot", "Whales"), (diver.Blurb, diver.LoveOceanBlurb));
				Assert.Contains(game.Server.Invites, i => i.UserId == diver.Id && i.ToEmail == "bob@example.com");
				// Single requires the profile text to reach the server in exactly one PUT carrying
				// love_ocean_blurb, even though Next is clicked several times.
				Assert.Single(game.Server.Requests, r => r.Method == "PUT" && r.Body.Contains("love_ocean_blurb"));
			}
			// Each marker must appear exactly once in the whole output, so a tutorial step that is
			// shown or started twice fails.
			foreach (string step in new[] { "Tutorial/UpdateUserInfo/Shown", "CLICK PROMPT - START" })
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, step));
			// once an invite is sent the tutorial invite's Next is active
			Assert.Contains("\"Email Sent\"", output.Split("> screen")[1]);
			Assert.Contains("Button (845,515,100,40) style=next", output.Split("> screen")[1]);
			Assert.DoesNotContain("next-inactive", output.Split("> screen")[1]);
		}
	}

	[Fact]
	public void TakePhotoHidesTheHudThenSharesThePhotoOnTheSocialSite()
	{
		using (var game = new Game())
		{
			string output = game.Play(Guest.Concat(new[] { "click Take Photo", "screen", "frames 3", "screen",
				"click ok", "frames 20", "js FacebookGrantedPermission", "frames 200", "screen" }).ToArray());
			string[] screens = output.Split("> screen");
			// screens[1] is dumped right after the click with no frames run, so the HUD must
			// already be hidden at that moment.
			Assert.DoesNotContain("Take Photo", screens[1]);
			Assert.Contains("\"Share your Photo!\"", screens[2]);
			Assert.Contains("texture=Photo", screens[2]);
			Assert.Contains("tooltip=\"Take Photo\"", screens[2]);
			lock (game.Server.Sync)
			{
				SocialPost post = Assert.Single(game.Server.SocialPosts);
				Assert.Equal("/me/photos", post.Path);
				Assert.Equal("I took this great photo in elneDex!", post.Fields["message"]);
				// the screen's pixels: opaque, where a new texture is clear
				Assert.Equal((1280, 720), (FeedsAndDisplayTests.BigEndian(post.File, 16), FeedsAndDisplayTests.BigEndian(post.File, 20)));
				// The first five bytes inflated from a fixed stretch of the posted file must be
				// four zeros followed by 255.
				using (var pixels = new ZLibStream(new MemoryStream(post.File, 41, post.File.Length - 57), CompressionMode.Decompress))
					Assert.Equal(new byte[] { 0, 0, 0, 0, 255 }, new[] { pixels.ReadByte(), pixels.ReadByte(), pixels.ReadByte(), pixels.ReadByte(), pixels.ReadByte() }.Select(b => (byte)b));
			}
			// once shared the panel is closed: the idle HUD fades
			Assert.Contains("style=randomcam alpha=0\n", screens[3].Replace("\r", ""));
		}
	}

	[Fact]
	public void HudFadesWhenIdleAndComesBackOnInput()
	{
		using (var game = new Game())
		{
			// a click while the cursor fades out, then no input: it fades out again
			string output = game.Play(Guest.Concat(new[] { "frames 200", "screen", "click 640 400", "frames 60", "screen",
				"frames 35", "click 500 300", "frames 300", "screen" }).ToArray());
			string[] screens = output.Split("> screen");
			// Removing carriage returns lets the trailing newline match on any platform, and the
			// newline makes alpha=0 an exact value, so alpha=0.5 would not match.
			Assert.Contains("style=randomcam alpha=0\n", screens[1].Replace("\r", ""));
			Assert.Contains("texture=normalCursor alpha=0.01", screens[1]);
			// Here the style is followed directly by a newline, so no alpha field is printed once
			// the click has brought the HUD back.
			Assert.Contains("style=randomcam\n", screens[2].Replace("\r", ""));
			Assert.Contains("texture=normalCursor alpha=0.01", screens[3]);
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using StandInServer;
using Xunit;

public class FeedsAndDisplayTests
{
	[Fact]
	public void FeedsShowThePublicEntriesAndTheFollowerStripAndTheLoginPostsItsDiveIn()
	{
		using (var game = new Game())
		{
			game.Settings["BLU_FORCE_LOGIN_EMAIL"] = "marina@example.com";
			game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = "seahorse";
			lock (game.Server.Sync)
				game.Server.Follows.Add(new Follow { UserId = 1001, FollowedId = 2001 });
			// the followed user travels a second after the client's first look at the feed (the client
			// reckons the server's time from the ping, a little ahead of it)
			Func<int> polls = () => { lock (game.Server.Sync) return game.Server.Requests.Count(r => r.Path.StartsWith("/api/1.0/User/1001/Feed?")); };
			Func<int, Action> travels = id => {
				int before = polls();
				return () => {
					for (int i = 0; i < 500 && polls() == before; i++)
						Thread.Sleep(20);
					Thread.Sleep(1000);
					lock (game.Server.Sync)
						game.Server.FeedEvents.Add(new FeedEvent { Id = id, UserId = 2001, Type = "habitat", Content = "Traveled to Sandy Bottom", CreatedAt = DateTime.UtcNow });
				};
			};
			string output = game.Play("until Marina 2000", travels(900), "until Sylvia Deep - Traveled to Sandy Bottom 1400", "click Sandy Bottom", "until You are Here 2000");
			Assert.Contains("until: found Sylvia Deep - Traveled to Sandy Bottom", output);
			lock (game.Server.Sync)
			{
				Assert.Contains(game.Server.FeedEvents, e => e.UserId == 1001 && e.Type == "divein" && e.Content == "Dove into elneDex");
				Assert.Contains(game.Server.FeedEvents, e => e.UserId == 1001 && e.Type == "habitat" && e.Content == "Traveled to Sandy Bottom");
			}

			// the public display shows the people of the followed feed in its strip
			game.Settings["BLU_TIMES_SQUARE"] = "1";
			output = game.Play("until People across the globe 2000", travels(901), "until Sylvia Deep 1400", "screen");
			Assert.Contains("\"Sylvia Deep\" style=txt-tooltip-front", output.Split("> screen")[1]);
		}
	}

	[Fact]
	public void PublicDisplayRunsCountdownThenCreditsAndFinaleWithAvatars()
	{
		using (var game = new Game())
		{
			game.Settings["BLU_TIMES_SQUARE"] = "1";
			game.Server.ExperienceEndsAt = DateTime.UtcNow.AddSeconds(10);
			lock (game.Server.Sync)
			{
				game.Server.FindUser(2001).Avatar = "/unity/img/sylvia.png";
				game.Server.FeedEvents.Add(new FeedEvent { Id = 900, UserId = 2001, Type = "divein", Content = "Dove into elneDex", CreatedAt = DateTime.UtcNow });
			}
			string output = game.Play("until 00:00: 400", "screen", (Action)(() => Thread.Sleep(Math.Max(0, (int)(game.Server.ExperienceEndsAt.Value - DateTime.UtcNow).TotalMilliseconds))),
				"until shared by everyone 1500", "screen", "until Thank you 400", "until Keep exploring 400", "frames 40", "screen");
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Ocean Live\" style=txt-ticker", screens[1]);
			Assert.Contains("style=txt-countdown", screens[1]);
			Assert.Contains("texture=connectionGoodImg", screens[1]);
			Assert.Contains("People across the globe following", screens[1]);
			Assert.Contains("texture=bluLogo", screens[2]);
			Assert.Contains("until: found Thank you", output);
			// the finale shows, on the screen, the avatar of the user who dove in during the experience
			Match avatar = Regex.Match(screens[3], "DrawTexture \\(\\d+,(\\d+),50,50\\) texture=http://127.0.0.1:\\d+/unity/img/sylvia.png");
			Assert.True(avatar.Success, screens[3]);
			Assert.InRange(int.Parse(avatar.Groups[1].Value), 0, 720 - 50);

			// started after the end: the credits wait for the intro, and the follower strip goes
			output = game.Play("until Keep exploring 3000", "frames 40", "screen");
			Assert.True(output.IndexOf("Shared experience over") > output.IndexOf("Intro dive finished"));
			Assert.DoesNotContain("People across the globe", output.Split("> screen")[1]);
		}
	}

	[Fact]
	public void WhaleCinematicEndsWithTheDonationPanelWhoseDonateOpensTheStore()
	{
		using (var game = new Game())
		{
			string output = game.Play("until Welcome 2000", "click 480 493", "frames 60", "js ViewWhaleCinematic", "until Save the Oceans 800", "screen",
				"click Donate", "frames 5", "screen", "click Close", "frames 5",
				// closing it without owning the whale's habitat travels back to an owned one; quit and
				// donate clicks during its fade-out are ignored
				"click 965 155", "frames 5", "click 965 155", "click Donate", "frames 300", "screen",
				// the page reports a donation while the panel is up: panel and store close, and no second cinematic
				"js ViewWhaleCinematic", "until Save the Oceans 800", "click Donate", "frames 5", "js UserDonated", "frames 100", "screen");
			string[] screens = output.Split("> screen");
			Assert.Contains("Whale migration cinematic finished", screens[0]);
			Assert.Contains("tooltip=\"Donate\"", screens[1]);
			Assert.Contains("StorePanel js: theStore.ShowDonate();", output);
			Assert.Contains("\"StorePanel: ", screens[2]);
			Assert.Contains("Arrived in Coral Reef (1)", screens[2]);
			Assert.Single(Regex.Matches(screens[2], "QuitDonation"));
			Assert.DoesNotContain("ShowDonate", screens[2]);
			Assert.DoesNotContain("\"Save the Oceans", screens[3]);
			Assert.DoesNotContain("\"Save the Oceans", screens[4]);
			Assert.DoesNotContain("\"StorePanel: ", screens[4]);
			Assert.Contains("tooltip=\"Follow Fish\" style=randomcam", screens[4]);
			lock (game.Server.Sync)
				Assert.Empty(game.Server.FeedEvents);   // a guest's travels are not posted to the feeds
		}
	}

	[Fact]
	public void TutorialPagesGoForwardAndBackThenTheInviteFollows()
	{
		using (var game = new Game())
		{
			// a registered user who has not done the tutorial yet
			lock (game.Server.Sync)
				game.Server.Users.Add(new User { Id = 3001, Nickname = "Kai", Email = "kai@example.com", Password = "reef", Token = "kaitoken", Spheres = { 1 } });
			game.Settings["BLU_FORCE_LOGIN_EMAIL"] = "kai@example.com";
			game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = "reef";
			const string Next = "click 680 582", Previous = "click 600 582";
			string output = game.Play("until Follow some 2000", "click skip", "until Tell us 300", "frames 30", "click skip", "frames 100", "screen",
				Next, "frames 2", "screen", Next, "frames 2", "screen", Previous, "frames 2", "screen", Next, "frames 2", Next, "frames 2", Next, "frames 100", "screen");
			string[] screens = output.Split("> screen");
			Assert.Contains("/unity/img/tutorial-page-1.png", screens[1]);
			Assert.DoesNotContain("texture=prevPage", screens[1]);
			Assert.Contains("/unity/img/tutorial-page-2.png", screens[2]);
			Assert.Contains("/unity/img/tutorial-page-3.png", screens[3]);
			Assert.Contains("/unity/img/tutorial-page-2.png", screens[4]);
			// next on the last page closes the pages (a second next during the fade is ignored) and the tutorial's invite step opens
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("\"Invite your friends\"", screens[5]);
			Assert.DoesNotContain("tutorial-page", screens[5]);
		}
	}

	[Fact]
	public void ChosenAvatarFileIsResizedAndUploaded()
	{
		using (var game = new Game())
		{
			string image = Path.Combine(Path.GetDirectoryName(game.PrefsFile), "portrait.png");
			File.WriteAllBytes(image, Picture(1024, 768).EncodeToPNG());
			game.Settings["BLU_FILE_WINDOW_PATH"] = image;
			string output = game.Play("until Welcome 2000", "js ChooseAvatar", "frames 20");
			Assert.Contains("InventoryPanel js: invPanel.PopulateSettings();", output);
			lock (game.Server.Sync)
			{
				AvatarUpload upload = Assert.Single(game.Server.AvatarUploads);
				UnityEngine.Texture2D uploaded = new UnityEngine.Texture2D(2, 2);
				Assert.True(uploaded.LoadImage(upload.Data));
				Assert.Equal((512, 384), (uploaded.width, uploaded.height));
				// the picture's colours where they were: green on the left, red on the right
				Assert.Equal(Picture(512, 384).GetPixels(), uploaded.GetPixels());
			}

			// nothing chosen: the page hears that the upload failed, and nothing is sent
			game.Settings.Remove("BLU_FILE_WINDOW_PATH");
			output = game.Play("until Welcome 2000", "js ChooseAvatar", "frames 20");
			Assert.Contains("elneDex.AvatarUploadFailed.Raise()", output);
			lock (game.Server.Sync)
				Assert.Single(game.Server.AvatarUploads);
		}
	}

	// A picture green on its left half and red on its right.
	static UnityEngine.Texture2D Picture(int width, int height)
	{
		UnityEngine.Texture2D picture = new UnityEngine.Texture2D(width, height);
		picture.SetPixels(Enumerable.Range(0, width * height).Select(i => i % width < width / 2 ? new UnityEngine.Color(0, 1, 0) : new UnityEngine.Color(1, 0, 0)).ToArray());
		return picture;
	}

	internal static int BigEndian(byte[] data, int at)
	{
		return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
	}
}

using System;
using System.Linq;
using Xunit;

public class UpdateAndErrorTests
{
	const string Installer = "/localfiles/public/installers/OceanClientSetup-101.exe";

	// The text printed by the n-th "screen" command.
	static string Screen(string output, int n)
	{
		// Takes the text after the n-th "> screen" echo up to the next echoed command; n=1 is the
		// first dump, and n=0 is everything before it.
		return output.Split("> screen\n")[n].Split("\n> ")[0];
	}

	// The update check.
	[Fact]
	public void NewerOptionalBuildIsOfferedAndLaterOrInstallAct()
	{
		using (var game = new Game())
		{
			game.Server.NewerBuild = "optional";
			string output = game.Play("until Update Ready to Install 600", "screen", "click later", "until Welcome 2000");
			Assert.Contains("until: found Update Ready to Install", output);
			Assert.Contains("Smoother travel between habitats.", Screen(output, 1));
			Assert.Contains("UpdateChoice/OptionalInstallNo", output);
			Assert.Contains("Sphere loaded: Coral Reef", output);

			output = game.Play("until Update Ready to Install 600", "click install", "frames 30");
			Assert.Contains("OpenURL: elneDexCache/OceanClientSetup-101.exe", output);
			Assert.Contains("Application.Quit", output);
			lock (game.Server.Sync)
				Assert.Equal(2, game.Server.Requests.Count(r => r.Path == Installer));
		}
	}

	// Required builds (installer downloading, ready, failed) and a client that is up to date.
	[Fact]
	public void RequiredBuildStopsTheDiveIn()
	{
		using (var game = new Game())
		{
			game.Server.NewerBuild = "required";
			// While the installer request is held, the Downloading dialog stays up until the
			// Action clears HeldPaths.
			lock (game.Server.Sync) game.Server.HeldPaths.Add(Installer);
			string output = game.Play("until Required Update Downloading. 600", "click continue", "frames 5", "screen",
				(Action)(() => { lock (game.Server.Sync) game.Server.HeldPaths.Clear(); }),
				"until Required Update Ready! 600", "screen", "frames 200");
			Assert.Contains("until: found Required Update Downloading.", output);
			Assert.DoesNotContain("Required Update", Screen(output, 1));
			Assert.Contains("until: found Required Update Ready!", output);
			Assert.Contains("style=install", Screen(output, 2));
			// No sphere loads anywhere in the run, so the required build keeps the dive-in from
			// going on.
			Assert.DoesNotContain("Sphere loaded", output);

			lock (game.Server.Sync) game.Server.HeldPaths.Add(Installer);
			output = game.Play("until Required Update Downloading. 600", "click quit", "frames 30");
			Assert.Contains("OpenURL: http://127.0.0.1:" + game.Port + "/download", output);
			Assert.Contains("Application.Quit", output);

			// Clearing the hold and failing the installer with 500 leads to the Update Required
			// dialog instead of the Downloading one.
			lock (game.Server.Sync) { game.Server.HeldPaths.Clear(); game.Server.FailPaths[Installer] = 500; }
			output = game.Play("until Update Required! 600", "click upgrade", "frames 30");
			Assert.Contains("OpenURL: http://127.0.0.1:" + game.Port + "/download", output);
			Assert.Contains("Application.Quit", output);

			// A null build kind makes the server offer nothing, so the version dialog is never
			// engaged.
			game.Server.NewerBuild = null;
			output = game.Play("until Welcome 2000");
			Assert.Contains("updateType: None", output);
			Assert.DoesNotContain("Engaging version UI", output);
		}
	}

	// The fatal-error dialog.
	[Fact]
	public void FailedRequiredRequestShowsTheErrorBox()
	{
		using (var game = new Game())
		{
			game.Server.FailPaths["/api/sphere/all"] = 500;
			string output = game.Play("until ERROR 600", "screen", "click quit", "frames 30");
			Assert.Contains("A required network call has failed", Screen(output, 1));
			Assert.Contains("style=quit", Screen(output, 1));
			Assert.Contains("Application.Quit", output);
		}
	}

	// The other callers of the error box, each with the button of its resolution.
	[Fact]
	public void EachFatalPathShowsItsButton()
	{
		using (var game = new Game())
		{
			// a sphere list the client can't read: Continue closes the box and the game goes on
			game.Server.FailPaths["/api/sphere/all"] = 200;
			string output = game.Play("until ERROR 600", "screen", "click continue", "frames 30", "screen");
			Assert.Contains("Could not parse sphere data!", Screen(output, 1));
			Assert.Contains("style=continue", Screen(output, 1));
			Assert.DoesNotContain("ERROR", Screen(output, 2));
			Assert.DoesNotContain("Application.Quit", output);

			// FailPaths keeps its entries between starts, so it is cleared before each new failure
			// is set.
			game.Server.FailPaths.Clear();
			game.Server.FailPaths["/api/1.0/data/versions.json"] = 500;
			output = game.Play("until ERROR 600", "screen");
			Assert.Contains("VersionCheck failed, cannot continue.", Screen(output, 1));
			Assert.Contains("style=quit", Screen(output, 1));

			game.Server.FailPaths.Clear();
			game.Server.FailPaths["/localfiles/public/unity/spheres/coralreef.unity3d"] = 500;
			output = game.Play("until ERROR 600", "screen");
			Assert.Contains("No owned spheres available", Screen(output, 1));
			Assert.Contains("style=quit", Screen(output, 1));
		}
	}

	// The network status. The status poll runs every 200 frames (10 s).
	[Fact]
	public void LostConnectionImageShowsWhileTheServerIsAway()
	{
		using (var game = new Game())
		{
			// the dive-in waits on a required update, so the loading screen stays, where the image is drawn
			game.Server.NewerBuild = "required";
			// 220 frames exceed the 200-frame poll, so the first dump follows at least one good
			// poll, and each 240-frame wait lets a poll run after the server stops or restarts.
			string output = game.Play("frames 220", "screen",
				(Action)(() => game.Server.Stop()),
				"frames 240", "screen",
				(Action)(() => game.Server.Start(game.Port)),
				"frames 240", "screen");
			Assert.DoesNotContain("failureTexture", Screen(output, 1));
			Assert.Contains("failureTexture", Screen(output, 2));
			Assert.DoesNotContain("failureTexture", Screen(output, 3));
		}
	}

	[Fact]
	public void ConnectionDotFollowsTheStatusPollInGame()
	{
		using (var game = new Game())
		{
			game.Settings["BLU_FORCE_LOGIN_EMAIL"] = "marina@example.com";
			game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = "seahorse";
			// The server restarts on the same port, so the addresses the Player was given reach it
			// again.
			string output = game.Play("frames 260", "screen",
				(Action)(() => game.Server.Stop()),
				"frames 240", "screen",
				(Action)(() => game.Server.Start(game.Port)),
				"frames 240", "screen");
			Assert.Contains("texture=connectionGoodImg", Screen(output, 1));
			Assert.Contains("texture=connectionFailedImg", Screen(output, 2));
			Assert.Contains("texture=connectionGoodImg", Screen(output, 3));
			Assert.DoesNotContain("ERROR", output);
		}
	}
}

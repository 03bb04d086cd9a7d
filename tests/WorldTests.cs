using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Travel, critters, visitors and roamers, visiting a user's habitat: the seeded account
// (it owns Coral Reef and Sandy Bottom) logs in at start through the client's login setting.
public class WorldTests
{
	static Game Marina()
	{
		Game game = new Game();
		game.Settings["BLU_FORCE_LOGIN_EMAIL"] = "marina@example.com";
		game.Settings["BLU_FORCE_LOGIN_PASSWORD"] = "seahorse";
		return game;
	}

	static int Count(Game game, string method, string path)
	{
		lock (game.Server.Sync)
			return game.Server.Requests.Count(r => r.Method == method && r.Path.Contains(path));
	}

	[Fact]
	public void TravelToAnOwnedSphereArrivesAndALockedOneOpensTheStore()
	{
		using (Game game = Marina())
		{
			// Marina also owns an open-water sphere (8), which shares the open-water tracks of sphere 3
			JsonNode open = game.Server.Spheres[1].DeepClone();
			open["sphereid"] = 8; open["name"] = "Open Water"; open["bundleurl"] = "unity/spheres/openwater.unity3d";
			game.Server.Spheres.Add(open);
			game.Server.Users.Find(u => u.Id == 1001).Spheres.Add(8);
			string output = game.Play("until Marina 2000", "click Sandy Bottom", "until Traveling to Sandy Bottom 200",
				"until You are Here 2000", "frames 60", "click Open Water", "until Traveling to Open Water 200", "until You are Here 2000",
				"click The Cliff", "frames 5", "screen");
			Assert.Contains("Arrived in Open Water (8)", output);
			Assert.Contains("Music: Open_Ambient", output);
			Assert.Contains("until: found Traveling to Sandy Bottom", output);
			Assert.Contains("Sphere loaded: Sandy Bottom (2)", output);
			Assert.Contains("Arrived in Sandy Bottom (2)", output);
			Assert.Equal(1, Count(game, "GET", "/unity/spheres/sandybottom.unity3d"));
			lock (game.Server.Sync)
				Assert.Contains(game.Server.FeedEvents, e => e.Type == "habitat" && e.Metadata.Contains("2"));
			// The Cliff is not owned: no travel, the store shows it
			Assert.Contains("StorePanel js: theStore.ShowSpheres( 4 );", output);
			Assert.Matches("Box \\(.*\\) \"StorePanel", output);
			Assert.DoesNotContain("Traveling to The Cliff", output);
		}
	}

	[Fact]
	public void ASphereThatFailsToDownloadGivesWayToAnOwnedOneOnce()
	{
		using (Game game = Marina())
		{
			game.Server.FailPaths["/localfiles/public/unity/spheres/sandybottom.unity3d"] = 404;
			string output = game.Play("until Marina 2000", "click Sandy Bottom", "until Traveling to Sandy Bottom 200", "frames 400");
			string fallback = output.Substring(output.IndexOf("Could not load sphereID 2. Switching aribtraily to sphere 1"));
			Assert.Contains("Arrived in Coral Reef (1)", fallback);
			// the fallback is not loaded over again: its critters stay and the rules keep running
			Assert.DoesNotContain("All critters removed", fallback);
			Assert.DoesNotContain("Rule evaluations paused", fallback);
		}
	}

	[Fact]
	public void NewCrittersAreOwnedAndAutoNamedAndAFollowedOneIsTagged()
	{
		using (Game game = Marina())
		{
			// the user comes to own two critters elsewhere (add owned): the first has its ownership
			// moment, then the second is named after the user and has its own; the page renames it
			string owned = null;
			using (HttpClient http = new HttpClient())
				foreach (int variant in new[] { 101, 102 })
					owned = Regex.Match(http.PostAsync("http://127.0.0.1:" + game.Port + "/api/itemvariants/addowned/" + variant + "/foruser/1001.json", new StringContent("mode=graffiti"))
						.Result.Content.ReadAsStringAsync().Result, "\"userownedvariantid\":(\\d+)").Groups[1].Value;
			string output = game.Play("until Marina 2000", "frames 600", "js UserNamedVariant {\"userownedvariantid\":" + owned + ",\"name\":\"Bubbles\"}",
				"click Follow Fish", "frames 40", "screen");
			Assert.Contains("Critter Blue Tang (variant 102, owned " + owned + ", \"Marin's Fish\") entered the sphere", output);
			Assert.Single(Regex.Matches(output, "Ownership moment of owned critter " + owned + " \\("));
			Assert.Contains("Name label of Blue Tang: Bubbles", output);
			Assert.Equal(2, Count(game, "PUT", "/api/1.0/User/1001/Owned/Variant/"));
			// the followed critter's info shows, its first tag sounds and is posted once
			Match info = Regex.Match(output, "> click Follow Fish(.*\\n)*.*FishInfoPanel js: .*ClickedVariant.Raise\\(\\{variantId:(\\d+),");
			Assert.True(info.Success);
			Assert.Contains("Sound: FoundWaldo", output);
			Assert.Matches("Box \\(.*\\) \"FishInfoPanel", output);
			lock (game.Server.Sync)
				Assert.Single(game.Server.Requests, r => r.Method == "POST" && r.Path == "/api/1.0/User/1001/Variant/" + info.Groups[2].Value + "/PassportEvent");

			// the next start has the critter from the server, unnamed there: following it shows its info
			output = game.Play("until Marina 2000", "frames 300", "js FollowVariant 102", "frames 40", "screen");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("Camera follows Blue Tang", output);
			Assert.Matches("Box \\(.*\\) \"FishInfoPanel", output.Split("> screen")[1]);

			// the maker has no avatar, and a set holds a whole item whose critter has no bundle and
			// lives in a sphere the client has no data of: the lists still fill; a critter owned
			// while playing is told to the population at once
			lock (game.Server.Sync)
			{
				foreach (JsonNode variant in game.Server.Variants)
					variant["maker"].AsObject().Remove("avatar");
				JsonObject mandarin = game.Server.Variants.First(v => (int)v["id"] == 107).AsObject();
				mandarin.Remove("version");
				mandarin["sphereid"] = 3;
				game.Server.Sets[0]["content"].AsArray().Add(new JsonObject { ["type"] = "item", ["typeid"] = 17 });
			}
			output = game.Play("until Marina 2000", "frames 300", (Action)(() => owned = Regex.Match(new HttpClient().PostAsync("http://127.0.0.1:" + game.Port
				+ "/api/itemvariants/addowned/103/foruser/1001.json", new StringContent("mode=graffiti")).Result.Content.ReadAsStringAsync().Result, "\"userownedvariantid\":(\\d+)").Groups[1].Value), "frames 800");
			Assert.DoesNotContain("Exception", output);
			Assert.Matches("Owned critters changed \\(1\\)(.*\\n)*.*Critter Golden Seahorse \\(variant 103, owned " + owned + ", .*\\n.*Ownership moment of owned critter " + owned, output);
		}
	}

	[Fact]
	public void VisitorsComeAndGoAndTheWhaleMigrates()
	{
		using (Game game = Marina())
		{
			// the whale moves on after the client's first look at its zone; the limited edition
			// critter comes after five minutes in the game
			Task move = Task.Run(() => {
				for (int i = 0; i < 10000 && Count(game, "GET", "/Roamers/Whale/Zone") == 0; i++)
					Thread.Sleep(20);
				lock (game.Server.Sync)
					game.Server.WhaleZone = 4;
			});
			string output = game.Play("until Marina 2000", "until The blue whale has migrated to Iceland 2500", "frames 5500");
			Assert.True(move.IsCompleted);
			Assert.True(Count(game, "GET", "/api/1.0/Roamers?nativesphereid=1") > 0);
			Assert.Matches("Visitor Clownfish \\(variant 101, owned \\d+, \"Nemo's Cousin\", of user 2001\\) entered the sphere", output);
			Assert.Matches("Visitor .* left the sphere", output);
			Assert.Contains("until: found The blue whale has migrated to Iceland", output);
			Assert.Contains("Roamer Mandarin Fish (variant 107) entered the sphere", output);
			Assert.Equal(1, Count(game, "POST", "/api/itemvariants/addspawned/107.json"));
		}
	}

	[Fact]
	public void VisitorsAreNeverAskedForFromTheGalleryBase()
	{
		using (Game game = Marina())
		{
			// Coral Reef takes only visitors from elsewhere; The Cliff, the one sphere for sale to
			// visit from, has none, and the gallery base is for sale too
			foreach (JsonNode sphere in game.Server.Spheres)
			{
				int id = (int)sphere["sphereid"];
				sphere["forsale"] = id == 4 || id == 5;
				if (id == 1) { sphere["ownednativepercent"] = 0; sphere["ownednonnativepercent"] = 100; }
			}
			game.Play("until Marina 2000", "frames 2400");
			Assert.True(Count(game, "GET", "/api/1.0/Roamers?nativesphereid=4") > 3);
			Assert.Equal(0, Count(game, "GET", "/api/1.0/Roamers?nativesphereid=5"));
		}
	}

	[Fact]
	public void VisitingAUsersHabitatShowsTheirBanner()
	{
		using (Game game = Marina())
		{
			string output = game.Play("until Marina 2000", "js VisitUserSphere 2001", "until Traveling to Sylvia Deep's Habitat 200",
				"until You are currently visiting Sylvia Deep's Habitat 2000", "frames 200", "click Coral Reef", "until Traveling to Coral Reef 200", "until You are Here 2000", "screen");
			Assert.Contains("until: found You are currently visiting Sylvia Deep's Habitat", output);
			Assert.Contains("Sphere loaded: My Habitat (5)", output);
			Assert.Matches("Critter Clownfish \\(variant 101, owned \\d+, \"Nemo's Cousin\"\\) entered the sphere", output);
			// back home the banner is gone
			string home = output.Substring(output.LastIndexOf("> screen"));
			Assert.DoesNotContain("You are currently visiting", home);
		}
	}
}

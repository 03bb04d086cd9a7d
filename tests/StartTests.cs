using System.Linq;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartMakesAGuestAndDivesIn()
	{
		using (var game = new Game())
		{
			string output = game.Play("until Welcome 2000", "screen");
			Assert.Contains("until: found Welcome", output);
			Assert.Contains("Sphere loaded: Coral Reef", output);
			Assert.Single(game.Server.Users, u => u.Guest);
			string[] asked = game.Server.Requests.Select(r => r.Path).ToArray();
			int ping = System.Array.IndexOf(asked, "/api/1.0");
			Assert.InRange(ping, 0, System.Array.FindIndex(asked, p => p.StartsWith("/api/1.0/User")));

			// a second start comes back as the same user through the saved session cookie
			game.Play("until Welcome 2000");
			Assert.Single(game.Server.Users, u => u.Guest);
		}
	}

	[Fact]
	public void NoServerShowsTheFatalErrorBox()
	{
		using (var game = new Game(withServer: false))
		{
			string output = game.Play("until ERROR 600", "screen");
			Assert.Contains("until: found ERROR", output);
			Assert.Contains("Cannot contact server", output);
		}
	}
}

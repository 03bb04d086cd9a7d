using System.Linq;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartMakesAGuestAndDivesIn()
	{
		using (var game = new Game())
		{
			string output = game.Play("until % 2000", "until Welcome 2000", "click guest", "until Take Photo 600", "screen");
			Assert.Contains("until: found %", output);
			Assert.Contains("until: found Welcome", output);
			Assert.Contains("Sphere loaded: Coral Reef", output);
			Assert.Single(game.Server.Users, u => u.Guest);
			string[] asked = game.Server.Requests.Select(r => r.Path).ToArray();
			int ping = System.Array.IndexOf(asked, "/api/1.0");
			// InRange from 0 also fails when the ping path is missing (-1), and when no User path
			// was requested the upper bound is -1, so both must be present with the ping first.
			Assert.InRange(ping, 0, System.Array.FindIndex(asked, p => p.StartsWith("/api/1.0/User")));
			string screen = output.Substring(output.LastIndexOf("> screen"));
			Assert.Contains("tooltip=\"Follow Fish\"", screen);
			Assert.Contains("\"Anonymous\" style=txt-username", screen);
			// a second start comes back as the same user through the saved session cookie
			output = game.Play("until Take Photo 2000");
			Assert.Contains("until: found Take Photo", output);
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

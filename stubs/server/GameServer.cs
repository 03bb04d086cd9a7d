// Stand-in for the game's server and asset host: a small HTTP server on 127.0.0.1 that answers the
// client's requests in the JSON shapes the client reads. Its data are the JSON files in its data
// directory; users, sessions, owned critters, mission progress, gifts, follows, invites and posts
// are kept in memory while it runs. Images are a blank PNG, bundles placeholder bytes, and the web
// panels plain HTML pages. Purchases are always answered unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandInServer
{
	/// <summary>
	/// Serves HTTP requests: Start (given 0, it takes a free port from a briefly opened
	/// TcpListener) runs a background thread that passes each request to the thread pool for
	/// Answer. Answer reads the body and waits in 50 ms steps while the path is in HeldPaths. Then,
	/// under Sync, it resolves the session cookie to a user, parses fields through ParseBody and
	/// logs the request. It replies with the FailPaths error, else the first route whose regex and
	/// method match, else a 404. A handler's NullReferenceException becomes a 404, any other
	/// exception a 400. Handlers read and change the in-memory lists and loaded JSON.
	/// </summary>
	public class LoggedRequest { public string Method, Path, Body; public int Status; }
	public class User
	{
		public int Id, Points, Credits;
		public string Email, Password, Nickname, Token, Location = "", CountryCode = "", Avatar, Blurb, LoveOceanBlurb;
		public bool Guest, Celebrity;
		public double Latitude, Longitude;
		public List<int> Spheres = new List<int>();
		public List<int> NewFollowers = new List<int>();
	}
	public class OwnedVariant { public int Id, UserId, VariantId; public string Name, Birthplace, OwnedMomentAt; public DateTime CreatedAt; }
	public class MissionProgress { public int UserId, MissionId, Progress; public bool Complete; public Dictionary<string, string> Metadata = new Dictionary<string, string>(); }
	public class PassportEvent { public int UserId, VariantId, OwnedId; }
	public class Gift { public int Id, UserId, FromUserId, VariantId; public string Message; public bool Claimed; public DateTime CreatedAt; }
	public class Follow { public int UserId, FollowedId; }
	public class Invite { public int UserId; public string ToEmail, ToName, Message; }
	public class InviteReward { public int Id, UserId, FromUserId, VariantId; public DateTime? ClaimedAt; }
	public class FeedEvent { public int Id, UserId; public string Type, Content, Metadata; public DateTime CreatedAt; }
	public class SocialPost { public string Path; public Dictionary<string, string> Fields; public byte[] File; }
	public class AvatarUpload { public int UserId; public byte[] Data; }
	public class Spawn { public int VariantId; public DateTime At; }

	public class GameServer
	{
		// Everything below is read and changed under this lock while requests are answered.
		public readonly object Sync = new object();
		public readonly string DataDir;
		public int Port;
		public TextWriter Echo;                  // when set, one line per request
		public readonly List<LoggedRequest> Requests = new List<LoggedRequest>();
		public readonly List<User> Users = new List<User>();
		public readonly List<OwnedVariant> OwnedVariants = new List<OwnedVariant>();
		public readonly List<MissionProgress> MissionProgress = new List<MissionProgress>();
		public readonly List<PassportEvent> PassportEvents = new List<PassportEvent>();
		public readonly List<Gift> Gifts = new List<Gift>();
		public readonly List<Follow> Follows = new List<Follow>();
		public readonly List<Invite> Invites = new List<Invite>();
		public readonly List<InviteReward> InviteRewards = new List<InviteReward>();
		public readonly List<FeedEvent> FeedEvents = new List<FeedEvent>();
		public readonly List<SocialPost> SocialPosts = new List<SocialPost>();
		public readonly List<AvatarUpload> AvatarUploads = new List<AvatarUpload>();
		public readonly List<Spawn> Spawns = new List<Spawn>();
		public readonly List<int> FoundVariants = new List<int>();
		public readonly HashSet<int> UnlockedSets = new HashSet<int>();
		public JsonArray Spheres, Variants, Sets, Missions;
		public string NewerBuild;                // null, "optional" or "required": the versions list then offers a newer build
		public readonly Dictionary<string, int> FailPaths = new Dictionary<string, int>();   // paths answered with an error object and this status (500: a failing server)
		public readonly HashSet<string> HeldPaths = new HashSet<string>();   // paths not answered while listed, as a slow download
		public int WhaleZone, GeoLocatedSphere;
		public DateTime? ExperienceEndsAt;       // the shared experience's end; when unset, the first request sets it experienceSeconds ahead
		public List<int> NewUserSpheres;

		readonly JsonNode settings;
		readonly List<(string method, Regex path, Func<Req, Match, Reply> handle)> routes = new List<(string, Regex, Func<Req, Match, Reply>)>();
		HttpListener listener;
		int nextId = 5000;
		static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		class Req
		{
			public HttpListenerRequest Http;
			public string Body;
			public Dictionary<string, string> Fields = new Dictionary<string, string>();
			public byte[] File;
			public User User;
			public string F(string key) { string v; return Fields.TryGetValue(key, out v) ? v : null; }
			public string Q(string key) { return Http.QueryString[key]; }
		}
		class Reply
		{
			public int Status = 200;
			public string Type = "application/json";
			public byte[] Data;
			public string Cookie;
			public Reply WithCookie(string token) { Cookie = token; return this; }
		}

		public GameServer(string dataDir)
		{
			DataDir = dataDir;
			settings = Load("server");
			Spheres = Load("spheres").AsArray();
			Variants = Load("variants").AsArray();
			Sets = Load("sets").AsArray();
			Missions = Load("missions").AsArray();
			WhaleZone = (int)settings["whaleZone"];
			GeoLocatedSphere = (int)settings["geoLocatedSphere"];
			NewUserSpheres = settings["newUserSpheres"].AsArray().Select(n => (int)n).ToList();
			foreach (JsonNode s in Sets)
				if ((int?)s["unlocked"] == 1)
					UnlockedSets.Add((int)s["id"]);
			foreach (JsonNode j in Load("users").AsArray())
			{
				User u = new User { Id = (int)j["userid"], Nickname = (string)j["nickname"], Email = (string)j["email"], Password = (string)j["password"],
					Location = (string)j["location"] ?? "", CountryCode = (string)j["countrycode"] ?? "", Latitude = (double?)j["latitude"] ?? 0, Longitude = (double?)j["longitude"] ?? 0,
					Points = (int?)j["points"] ?? 0, Credits = (int?)j["credits"] ?? 0, Celebrity = (bool?)j["celebrity"] ?? false, Token = Guid.NewGuid().ToString("N") };
				u.Spheres = j["spheres"] != null ? j["spheres"].AsArray().Select(n => (int)n).ToList() : new List<int>(NewUserSpheres);
				Users.Add(u);
				foreach (JsonNode o in (j["owned"] ?? new JsonArray()).AsArray())
					AddOwned(u.Id, (int)o["itemvariantid"], (string)o["name"], (string)o["ownedMomentAt"] ?? "2024-01-01 00:00:00");
				foreach (JsonNode m in (j["completedMissions"] ?? new JsonArray()).AsArray())
					MissionProgress.Add(new MissionProgress { UserId = u.Id, MissionId = (int)m, Progress = 1, Complete = true });
			}
			AddRoutes();
		}

		public int Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() => {
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); } catch (Exception) { return; }
					ThreadPool.QueueUserWorkItem(_ => Answer(context));
				}
			}) { IsBackground = true }.Start();
			return port;
		}

		public void Stop()
		{
			if (listener != null)
				listener.Close();
		}

		// A gift from another user to userId, found by the client's gift poll.
		public Gift AddGift(int userId, int variantId, int fromUserId, string message = "A gift for you!")
		{
			lock (Sync)
			{
				Gift g = new Gift { Id = nextId++, UserId = userId, VariantId = variantId, FromUserId = fromUserId, Message = message, CreatedAt = DateTime.UtcNow };
				Gifts.Add(g);
				return g;
			}
		}

		public User FindUser(int id) { lock (Sync) return Users.Find(u => u.Id == id); }
		bool Held(string path) { lock (Sync) return HeldPaths.Contains(path); }

		JsonNode Load(string name) { return JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, name + ".json"))); }
		string Base { get { return "http://127.0.0.1:" + Port; } }
		static string Time(DateTime t) { return t.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture); }
		static JsonArray Array(IEnumerable<JsonNode> nodes) { return new JsonArray(nodes.ToArray()); }
		static Reply Json(JsonNode node, int status = 200) { return new Reply { Status = status, Data = Encoding.UTF8.GetBytes(node == null ? "null" : node.ToJsonString(Relaxed)) }; }
		static Reply Error(int status, string title, string content) { return Json(new JsonObject { ["title"] = title, ["content"] = content }, status); }
		static Reply Ok() { return Json(new JsonObject { ["ok"] = true }); }
		static Reply Page(string title, string body)
		{
			string html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title + "</h1>" + body + "</body></html>";
			return new Reply { Type = "text/html; charset=utf-8", Data = Encoding.UTF8.GetBytes(html) };
		}
		JsonNode Variant(int id) { return Variants.FirstOrDefault(v => (int)v["id"] == id); }
		User UserOf(Match m, int group = 1) { return Users.Find(u => u.Id == int.Parse(m.Groups[group].Value)); }
		string AvatarUrl(User u) { return Base + (u.Avatar ?? "/unity/img/user-avatar-default-icon.png"); }
		int Action(string name) { return (int?)Load("score_actions")[name] ?? 0; }

		User NewUser(bool guest)
		{
			User u = new User { Id = nextId++, Guest = guest, Token = Guid.NewGuid().ToString("N"), Spheres = new List<int>(NewUserSpheres) };
			Users.Add(u);
			return u;
		}

		OwnedVariant AddOwned(int userId, int variantId, string name, string ownedMomentAt)
		{
			JsonNode v = Variant(variantId);
			JsonNode sphere = v == null ? null : Spheres.FirstOrDefault(s => (int)s["sphereid"] == (int)v["sphereid"]);
			OwnedVariant o = new OwnedVariant { Id = nextId++, UserId = userId, VariantId = variantId, Name = name, OwnedMomentAt = ownedMomentAt,
				Birthplace = sphere == null ? "" : (string)sphere["name"], CreatedAt = DateTime.UtcNow };
			OwnedVariants.Add(o);
			return o;
		}

		JsonObject UserJson(User u, bool self)
		{
			string b = "/api/1.0/User/" + u.Id;
			JsonObject o = new JsonObject {
				["userid"] = u.Id, ["id"] = u.Id, ["guest"] = u.Guest, ["nickname"] = u.Nickname ?? "", ["location"] = u.Location, ["countrycode"] = u.CountryCode,
				["latitude"] = u.Latitude, ["longitude"] = u.Longitude, ["points"] = u.Points, ["credits"] = u.Credits,
				["avatar"] = AvatarUrl(u), ["avatars"] = new JsonObject { ["small"] = AvatarUrl(u) }, ["blurb"] = u.Blurb, ["love_ocean_blurb"] = u.LoveOceanBlurb,
				["urls"] = new JsonObject {
					["user"] = b, ["ownedSpheres"] = b + "/Owned/Spheres", ["score"] = b + "/Score", ["passportEvents"] = b + "/PassportEvents",
					["ownedVariants"] = b + "/Owned/Variants", ["gifts"] = b + "/Gifts", ["connectionNotifications"] = b + "/Connection/Notifications",
					["feed"] = b + "/Feed", ["feedevent"] = b + "/FeedEvent", ["invite"] = b + "/Invite", ["inviterewards"] = b + "/InviteRewards" } };
			if (self)
			{
				o["authtoken"] = u.Token;
				o["email"] = u.Email;
			}
			return o;
		}

		JsonObject OwnedJson(OwnedVariant o)
		{
			return new JsonObject { ["userownedvariantid"] = o.Id, ["id"] = o.Id, ["itemvariantid"] = o.VariantId, ["userid"] = o.UserId, ["birthplace"] = o.Birthplace,
				["ownedMomentAt"] = o.OwnedMomentAt, ["name"] = o.Name, ["createdAt"] = Time(o.CreatedAt),
				["urls"] = new JsonObject { ["self"] = "/api/1.0/User/" + o.UserId + "/Owned/Variant/" + o.Id } };
		}

		JsonObject GiftJson(Gift g)
		{
			User from = Users.Find(u => u.Id == g.FromUserId);
			JsonNode v = Variant(g.VariantId);
			return new JsonObject { ["id"] = g.Id, ["userid"] = g.UserId, ["fromuserid"] = g.FromUserId, ["nickname"] = from == null ? null : from.Nickname,
				["avatar"] = from == null ? null : AvatarUrl(from), ["itemvariantid"] = g.VariantId, ["name"] = v == null ? null : (string)v["name"], ["message"] = g.Message,
				["createdAt"] = Time(g.CreatedAt), ["claimedAt"] = null,
				["urls"] = new JsonObject { ["claim"] = "/api/1.0/User/" + g.UserId + "/Gift/" + g.Id + "/Claim" } };
		}

		JsonObject FeedJson(FeedEvent e)
		{
			User u = Users.Find(x => x.Id == e.UserId);
			return new JsonObject { ["id"] = e.Id, ["userid"] = e.UserId, ["nickname"] = u == null ? null : u.Nickname, ["avatar"] = u == null ? null : AvatarUrl(u),
				["countrycode"] = u == null ? null : u.CountryCode, ["type"] = e.Type, ["content"] = e.Content, ["metadata"] = e.Metadata, ["createdAt"] = Time(e.CreatedAt) };
		}

		// Newest first, only those after the client's createdSince cursor (when given).
		Reply Feed(Req r, Func<FeedEvent, bool> which)
		{
			string since = r.Q("createdSince");
			return Json(Array(FeedEvents.Where(which).Where(e => since == null || string.CompareOrdinal(Time(e.CreatedAt), since) > 0)
				.OrderByDescending(e => e.CreatedAt).Select(e => (JsonNode)FeedJson(e))));
		}

		JsonObject SetJson(JsonNode set)
		{
			JsonObject s = set.DeepClone().AsObject();
			s.Remove("unlocked");
			s["progress"] = new JsonObject { ["unlocked"] = UnlockedSets.Contains((int)set["id"]) ? 1 : 0 };
			return s;
		}

		JsonNode MissionJson(JsonNode mission, MissionProgress p)
		{
			JsonNode m = mission.DeepClone();
			if (p != null)
				m["progress"] = new JsonObject { ["progress"] = p.Progress, ["complete"] = p.Complete ? 1 : 0,
					["metadata"] = new JsonObject(p.Metadata.Select(kv => new KeyValuePair<string, JsonNode>(kv.Key, int.TryParse(kv.Value, out int n) ? JsonValue.Create(n) : JsonValue.Create(kv.Value)))) };
			return m;
		}

		JsonNode Versions()
		{
			JsonNode versions = Load("versions");
			if (NewerBuild != null)
			{
				JsonNode build = settings["newerBuild"].DeepClone();
				build["required"] = NewerBuild == "required";
				versions["versions"][0]["builds"].AsArray().Insert(0, build);
			}
			return versions;
		}

		void Route(string method, string pattern, Func<Req, Match, Reply> handle) { routes.Add((method, new Regex("^" + pattern + "$"), handle)); }

		void AddRoutes()
		{
			// Status, data files, pages
			Route("GET", "/api/1\\.0/?", (r, m) => Json(new JsonObject { ["version"] = (string)settings["version"], ["time"] = Time(DateTime.UtcNow),
				["urls"] = new JsonObject { ["helperMessages"] = "/api/1.0/data/helper_messages.json", ["celebrities"] = "/api/1.0/User/Celebrities",
					["facebookAuth"] = "/api/1.0/Social/Auth", ["getRoamers"] = "/api/1.0/Roamers", ["publicfeed"] = "/api/1.0/Feed",
					["sharedExperience"] = "/api/1.0/SharedExperience" } }));
			Route("GET", "/api/1\\.0/Status", (r, m) => Json(new JsonObject { ["status"] = "ok", ["time"] = Time(DateTime.UtcNow) }));
			Route("GET", "/api/1\\.0/data/versions\\.json", (r, m) => Json(Versions()));
			// The files the server keeps as its own state (users, spheres, ...) are not served as they are.
			Route("GET", "/api/1\\.0/data/([\\w-]+)\\.json", (r, m) => File.Exists(Path.Combine(DataDir, m.Groups[1].Value + ".json"))
				&& !new[] { "server", "users", "spheres", "variants", "sets", "missions" }.Contains(m.Groups[1].Value)
				? Json(Load(m.Groups[1].Value)) : Error(404, "Not found", m.Groups[1].Value));
			Route("GET", "/(store|inventory|faq|infopanel|facebookinvite)", (r, m) => Page(m.Groups[1].Value, "<p>" + Base + "/" + m.Groups[1].Value + "</p>"
				+ (m.Groups[1].Value != "store" ? "" : "<form method=\"post\" action=\"/api/1.0/Purchase\"><input name=\"variantid\" value=\"107\"><button>Buy</button></form><p>Nothing is charged here: every purchase is answered unpaid.</p>")));
			Route("GET", "/download", (r, m) => Page("Download", "<p>A newer build of the client is available.</p>"));
			Route("POST", "/api/1\\.0/Purchase", (r, m) => Json(new JsonObject { ["paid"] = false, ["title"] = "Purchase not completed", ["content"] = "No payment was taken, so nothing was bought." }, 402));

			// Users and sessions
			Route("GET", "/api/1\\.0/User", (r, m) => r.User == null ? Error(403, "Not logged in", "There is no session.") : Json(UserJson(r.User, true)));
			Route("POST", "/api/1\\.0/User", (r, m) => { User u = NewUser(true); return Json(UserJson(u, true)).WithCookie(u.Token); });
			Route("GET", "/api/1\\.0/User/Celebrities", (r, m) => Json(Array(Users.Where(u => u.Celebrity).Select(u => (JsonNode)new JsonObject { ["userid"] = u.Id,
				["nickname"] = u.Nickname, ["avatar"] = AvatarUrl(u), ["countrycode"] = u.CountryCode,
				["follow"] = r.User != null && Follows.Any(f => f.UserId == r.User.Id && f.FollowedId == u.Id) }))));
			Route("GET", "/api/1\\.0/User/(\\d+)", (r, m) => UserOf(m) is User u ? Json(UserJson(u, false)) : Error(404, "Not found", "No such user."));
			Route("PUT", "/api/1\\.0/User/(\\d+)", (r, m) => {
				User u = UserOf(m);
				if (u == null)
					return Error(404, "Not found", "No such user.");
				if (r.F("email") == null && r.F("password") == null)
				{
					u.Blurb = r.F("blurb") ?? u.Blurb;
					u.LoveOceanBlurb = r.F("love_ocean_blurb") ?? u.LoveOceanBlurb;
					return Json(UserJson(u, false));
				}
				if (string.IsNullOrEmpty(r.F("nickname")) || string.IsNullOrEmpty(r.F("email")) || string.IsNullOrEmpty(r.F("password")))
					return Error(400, "Signup Data Invalid", "Please fill out all fields to sign up.");
				if (Users.Any(x => x != u && string.Equals(x.Email, r.F("email"), StringComparison.OrdinalIgnoreCase)))
					return Error(409, "Email already registered", "An account with this email already exists. Please log in.");
				u.Guest = false;
				u.Nickname = r.F("nickname");
				u.Email = r.F("email");
				u.Password = r.F("password");
				return Json(UserJson(u, true)).WithCookie(u.Token);
			});
			Route("POST", "/api/1\\.0/Session", (r, m) => {
				User u = Users.Find(x => x.Email != null && string.Equals(x.Email, r.F("email"), StringComparison.OrdinalIgnoreCase));
				if (u == null || u.Password != r.F("password"))
					return Error(401, "Login Failed", "The email or password you entered is incorrect.");
				return Json(UserJson(u, true)).WithCookie(u.Token);
			});
			Route("GET", "/api/1\\.0/Session", (r, m) => Users.Find(x => x.Token == r.Q("authtoken")) is User u
				? Json(UserJson(u, true)).WithCookie(u.Token) : Error(403, "Not logged in", "Unknown authtoken."));
			Route("GET", "/api/1\\.0/User/(\\d+)/Owned/Spheres", (r, m) => Json(Array(UserOf(m).Spheres.Select(s => (JsonNode)s))));
			Route("GET", "/api/1\\.0/User/(\\d+)/Score", (r, m) => Json(new JsonObject { ["user"] = new JsonObject { ["credits"] = UserOf(m).Credits, ["points"] = UserOf(m).Points } }));
			Route("POST", "/api/user/uploadavatar", (r, m) => {
				if (r.User == null || r.File == null)
					return Error(r.User == null ? 403 : 400, "Upload failed", "No session or no avatar file.");
				AvatarUploads.Add(new AvatarUpload { UserId = r.User.Id, Data = r.File });
				r.User.Avatar = "/unity/img/avatars/" + r.User.Id + ".png?v=" + AvatarUploads.Count;
				return Json(new JsonObject { ["avatar"] = AvatarUrl(r.User) });
			});

			// Tags, owned critters, gifts
			Route("GET", "/api/1\\.0/User/(\\d+)/PassportEvents/Native", (r, m) => Json(Array(PassportEvents.Where(p => p.UserId == UserOf(m).Id && p.OwnedId == 0)
				.Select(p => p.VariantId).Distinct().Select(v => (JsonNode)new JsonObject { ["itemvariantid"] = v }))));
			Route("GET", "/api/1\\.0/User/(\\d+)/PassportEvents/Owned", (r, m) => Json(Array(PassportEvents.Where(p => p.UserId == UserOf(m).Id && p.OwnedId != 0)
				.Select(p => p.OwnedId).Distinct().Select(o => (JsonNode)new JsonObject { ["userownedvariantid"] = o }))));
			Route("POST", "/api/1\\.0/User/(\\d+)/Variant/(\\d+)/PassportEvent", (r, m) => {
				User u = UserOf(m);
				int variant = int.Parse(m.Groups[2].Value);
				if (!PassportEvents.Any(p => p.UserId == u.Id && p.OwnedId == 0 && p.VariantId == variant))
					u.Points += Action("passportevent");
				PassportEvents.Add(new PassportEvent { UserId = u.Id, VariantId = variant });
				return Json(new JsonObject { ["points"] = u.Points });
			});
			Route("POST", "/api/1\\.0/User/(\\d+)/Owned/Variant/(\\d+)/PassportEvent", (r, m) => {
				OwnedVariant o = OwnedVariants.Find(x => x.Id == int.Parse(m.Groups[2].Value));
				PassportEvents.Add(new PassportEvent { UserId = r.User == null ? 0 : r.User.Id, OwnedId = int.Parse(m.Groups[2].Value), VariantId = o == null ? 0 : o.VariantId });
				return Ok();
			});
			Route("GET", "/api/1\\.0/User/(\\d+)/Owned/Variants", (r, m) => {
				DateTime since;
				bool filter = DateTime.TryParse(r.Q("createdSince"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since);
				return Json(Array(OwnedVariants.Where(o => o.UserId == UserOf(m).Id && (!filter || o.CreatedAt > since))
					.Take(int.TryParse(r.Q("limit"), out int limit) ? limit : 1000).Select(o => (JsonNode)OwnedJson(o))));
			});
			Route("PUT", "/api/1\\.0/User/(\\d+)/Owned/Variant/(\\d+)", (r, m) => {
				OwnedVariant o = OwnedVariants.Find(x => x.Id == int.Parse(m.Groups[2].Value));
				if (o == null)
					return Error(404, "Not found", "No such owned critter.");
				o.Name = r.F("name") ?? o.Name;
				if (r.F("ownedMomentAt") != null)
					o.OwnedMomentAt = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				return Json(OwnedJson(o));
			});
			Route("POST", "/api/itemvariants/addowned/(\\d+)/foruser/(\\d+)\\.json", (r, m) =>
				Json(OwnedJson(AddOwned(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[1].Value), null, null))));
			Route("GET", "/api/1\\.0/User/(\\d+)/Gifts", (r, m) => Json(Array(Gifts.Where(g => g.UserId == UserOf(m).Id && (r.Q("claimed") == null || g.Claimed == (r.Q("claimed") == "1")))
				.Select(g => (JsonNode)GiftJson(g)))));
			Route("POST", "/api/1\\.0/User/(\\d+)/Gift/(\\d+)/Claim", (r, m) => {
				Gift g = Gifts.Find(x => x.Id == int.Parse(m.Groups[2].Value) && x.UserId == UserOf(m).Id);
				if (g == null || g.Claimed)
					return Error(404, "No gift", "This gift does not exist or was claimed already.");
				g.Claimed = true;
				return Json(new JsonObject { ["ownedVariant"] = OwnedJson(AddOwned(g.UserId, g.VariantId, null, null)), ["gift"] = GiftJson(g) });
			});

			// Follows, feeds, invites
			Route("(POST|DELETE)", "/api/1\\.0/User/(\\d+)/Connection/(\\d+)", (r, m) => {
				int me = UserOf(m).Id, other = int.Parse(m.Groups[2].Value);
				Follows.RemoveAll(f => f.UserId == me && f.FollowedId == other);
				if (r.Http.HttpMethod == "POST")
				{
					Follows.Add(new Follow { UserId = me, FollowedId = other });
					User followed = Users.Find(u => u.Id == other);
					if (followed != null)
						followed.NewFollowers.Add(me);
				}
				return Ok();
			});
			Route("GET", "/api/1\\.0/User/(\\d+)/Connection/Notifications", (r, m) => {
				User u = UserOf(m);
				JsonArray list = Array(u.NewFollowers.Select(id => (JsonNode)new JsonObject { ["userid"] = id, ["type"] = "follow" }));
				u.NewFollowers.Clear();
				return Json(list);
			});
			Route("GET", "/api/1\\.0/User/(\\d+)/Feed", (r, m) => {
				int me = UserOf(m).Id;
				return Feed(r, e => e.UserId == me || Follows.Any(f => f.UserId == me && f.FollowedId == e.UserId));
			});
			Route("GET", "/api/1\\.0/Feed", (r, m) => Feed(r, e => true));
			Route("POST", "/api/1\\.0/User/(\\d+)/FeedEvent", (r, m) => {
				FeedEvent e = new FeedEvent { Id = nextId++, UserId = UserOf(m).Id, Type = r.F("type"), Content = r.F("content"), Metadata = r.F("metadata"), CreatedAt = DateTime.UtcNow };
				FeedEvents.Add(e);
				return Json(FeedJson(e));
			});
			Route("POST", "/api/1\\.0/User/(\\d+)/Invite", (r, m) => {
				User u = UserOf(m);
				if (string.IsNullOrEmpty(r.F("toemail")))
					return Error(400, "Invite failed", "No email address.");
				Invites.Add(new Invite { UserId = u.Id, ToEmail = r.F("toemail"), ToName = r.F("toname"), Message = r.F("message") });
				// The stand-in lets the friend join at once: the inviter gets the next invite reward from them.
				User friend = Users.Find(x => string.Equals(x.Email, r.F("toemail"), StringComparison.OrdinalIgnoreCase)) ?? NewUser(false);
				friend.Email = r.F("toemail");
				friend.Nickname = friend.Nickname ?? r.F("toname");
				JsonNode reward = Load("invite_rewards").AsArray().FirstOrDefault(x => !InviteRewards.Any(ir => ir.UserId == u.Id && ir.VariantId == (int)x["itemvariantid"]));
				if (reward != null)
					InviteRewards.Add(new InviteReward { Id = nextId++, UserId = u.Id, FromUserId = friend.Id, VariantId = (int)reward["itemvariantid"] });
				return Ok();
			});
			Route("GET", "/api/1\\.0/User/(\\d+)/InviteRewards", (r, m) => Json(Array(InviteRewards.Where(ir => ir.UserId == UserOf(m).Id).Select(ir => (JsonNode)new JsonObject {
				["id"] = ir.Id, ["itemvariantid"] = ir.VariantId, ["userid"] = ir.FromUserId, ["claimedAt"] = ir.ClaimedAt == null ? null : Time(ir.ClaimedAt.Value),
				["urls"] = new JsonObject { ["fromuser"] = "/api/1.0/User/" + ir.FromUserId, ["claim"] = "/api/1.0/User/" + ir.UserId + "/InviteReward/" + ir.Id + "/Claim" } }))));
			Route("POST", "/api/1\\.0/User/(\\d+)/InviteReward/(\\d+)/Claim", (r, m) => {
				InviteReward ir = InviteRewards.Find(x => x.Id == int.Parse(m.Groups[2].Value) && x.UserId == UserOf(m).Id);
				if (ir == null || ir.ClaimedAt != null)
					return Error(404, "No reward", "This reward does not exist or was claimed already.");
				ir.ClaimedAt = DateTime.UtcNow;
				return Json(new JsonObject { ["rewardVariant"] = OwnedJson(AddOwned(ir.UserId, ir.VariantId, null, null)) });
			});

			// Spheres, items, variants, sets
			Route("GET", "/api/sphere/all", (r, m) => Json(Spheres.DeepClone()));
			Route("GET", "/api/1\\.0/Sphere/GeoLocated", (r, m) => Json(new JsonObject { ["sphereid"] = GeoLocatedSphere }));
			Route("GET", "/api/items/filter/by=id/include=[^/]*/(\\d+)\\.json", (r, m) => {
				List<JsonNode> list = Variants.Where(v => (int)v["itemid"] == int.Parse(m.Groups[1].Value)).ToList();
				if (list.Count == 0)
					return Json(new JsonObject { ["items"] = new JsonArray() });
				JsonObject item = list[0]["item"].DeepClone().AsObject();
				item["variants"] = Array(list.Select(v => { JsonObject c = v.DeepClone().AsObject(); c.Remove("item"); return (JsonNode)c; }));
				return Json(new JsonObject { ["items"] = new JsonArray(item) });
			});
			Route("GET", "/api/itemvariants/filter/by=ids?/include=[^/]*/([\\d,]*)\\.json", (r, m) => {
				HashSet<string> ids = new HashSet<string>(m.Groups[1].Value.Split(','));
				return Json(new JsonObject { ["variants"] = Array(Variants.Where(v => ids.Contains(((int)v["id"]).ToString())).Select(v => v.DeepClone())) });
			});
			Route("GET", "/api/itemvariants/include=[^/]*/limited\\.json", (r, m) =>
				Json(new JsonObject { ["variants"] = Array(Variants.Where(v => (bool)v["limitededition"]).Select(v => v.DeepClone())) }));
			Route("GET", "/api/itemvariants/spawncount/(\\d+)/for/(\\d+)\\.json", (r, m) => Json(new JsonObject { ["count"] = Spawns.Count(s =>
				s.VariantId == int.Parse(m.Groups[1].Value) && s.At > DateTime.UtcNow.AddSeconds(-int.Parse(m.Groups[2].Value))) }));
			Route("POST", "/api/itemvariants/addspawned/(\\d+)\\.json", (r, m) => { Spawns.Add(new Spawn { VariantId = int.Parse(m.Groups[1].Value), At = DateTime.UtcNow }); return Ok(); });
			Route("POST", "/api/game/found/(\\d+)\\.json", (r, m) => { FoundVariants.Add(int.Parse(m.Groups[1].Value)); return Ok(); });
			Route("GET", "/api/sets/filter/by=id/include=[^/]*/(\\d+)\\.json", (r, m) =>
				Json(new JsonObject { ["sets"] = Array(Sets.Where(s => (int)s["id"] == int.Parse(m.Groups[1].Value)).Select(s => (JsonNode)SetJson(s))) }));
			Route("GET", "/api/sets/filter/include=[^/]*/by=userid/(\\d+)\\.json.*", (r, m) => Json(new JsonObject { ["sets"] = Array(Sets.Select(s => (JsonNode)SetJson(s))) }));
			Route("POST", "/api/sets/unlock/by=id/(\\d+)\\.json", (r, m) => { UnlockedSets.Add(int.Parse(m.Groups[1].Value)); return Ok(); });

			// Missions
			Route("GET", "/api/missions/include=progress/my/(unstarted|complete)\\.json", (r, m) => {
				if (r.User == null)
					return Error(403, "Not logged in", "There is no session.");
				bool complete = m.Groups[1].Value == "complete";
				int num = int.TryParse(r.Q("num"), out int n) ? n : 50, page = int.TryParse(r.Q("p"), out int p) ? p : 1;
				List<JsonNode> list = Missions.Select(x => MissionJson(x, MissionProgress.Find(mp => mp.UserId == r.User.Id && mp.MissionId == (int)x["id"])))
					.Where(x => (x["progress"] != null && (int)x["progress"]["complete"] == 1) == complete).Skip((page - 1) * num).Take(num).ToList();
				// "total" counts this page's missions, so the client's paging stops at the first empty page.
				return Json(new JsonObject { ["missions"] = Array(list), ["total"] = list.Count, ["page"] = page });
			});
			Route("POST", "/api/missions/progress/(\\d+)\\.json", (r, m) => {
				if (r.User == null)
					return Error(403, "Not logged in", "There is no session.");
				int id = int.Parse(m.Groups[1].Value);
				MissionProgress mp = MissionProgress.Find(x => x.UserId == r.User.Id && x.MissionId == id);
				if (mp == null)
					MissionProgress.Add(mp = new MissionProgress { UserId = r.User.Id, MissionId = id });
				mp.Progress = int.TryParse(r.F("progress"), out int progress) ? progress : mp.Progress;
				mp.Complete = mp.Complete || r.F("complete") == "1";
				foreach (KeyValuePair<string, string> kv in r.Fields)
					if (kv.Key.StartsWith("metadata[") && kv.Key.EndsWith("]"))
						mp.Metadata[kv.Key.Substring(9, kv.Key.Length - 10)] = kv.Value;
				return Ok();
			});

			// Visitors, the whale, the shared experience
			Route("GET", "/api/1\\.0/Roamers", (r, m) => {
				int sphere = int.TryParse(r.Q("nativesphereid"), out int s) ? s : 0, offset = int.TryParse(r.Q("offset"), out int o) ? o : 0;
				List<OwnedVariant> list = OwnedVariants.Where(x => (r.User == null || x.UserId != r.User.Id) && Variant(x.VariantId) is JsonNode v && (int)v["sphereid"] == sphere).ToList();
				return Json(Array(list.Skip(list.Count == 0 ? 0 : offset % list.Count).Concat(list).Take(Math.Min(3, list.Count)).Select(x => (JsonNode)new JsonObject {
					["userownedvariantid"] = x.Id, ["itemvariantid"] = x.VariantId, ["userid"] = x.UserId, ["name"] = x.Name })));
			});
			Route("GET", "/api/1\\.0/Roamers/Whale/Zone", (r, m) => Json(new JsonObject { ["current_zone"] = WhaleZone }));
			Route("GET", "/api/1\\.0/SharedExperience", (r, m) => Json(new JsonObject { ["id"] = 1, ["name"] = "Ocean Live", ["hasCountdownPanel"] = true, ["hasFeedsPanel"] = true,
				["endsAt"] = Time((ExperienceEndsAt = ExperienceEndsAt ?? DateTime.UtcNow.AddSeconds((int)settings["experienceSeconds"])).Value),
				["urls"] = new JsonObject { ["diveins"] = "/api/1.0/SharedExperience/1/DiveIns" } }));
			Route("GET", "/api/1\\.0/SharedExperience/1/DiveIns", (r, m) => Json(Array(FeedEvents.Where(e => e.Type == "divein").Select(e => e.UserId).Distinct()
				.Select(id => Users.Find(u => u.Id == id)).Where(u => u != null).Select(u => (JsonNode)new JsonObject { ["userid"] = u.Id, ["nickname"] = u.Nickname, ["avatar"] = AvatarUrl(u) }))));

			// The social site's calls (its base is pointed here by BLU_SOCIAL_SERVER)
			Route("POST", "/me/(feed|photos)", (r, m) => {
				SocialPost post = new SocialPost { Path = "/me/" + m.Groups[1].Value, Fields = new Dictionary<string, string>(r.Fields), File = r.File };
				SocialPosts.Add(post);
				return Json(new JsonObject { ["id"] = "post_" + SocialPosts.Count, ["post_id"] = "post_" + SocialPosts.Count });
			});
			Route("GET", "/ip/", (r, m) => new Reply { Type = "text/plain", Data = Encoding.UTF8.GetBytes(r.Http.RemoteEndPoint.Address.ToString()) });
			Route("GET", "/home", (r, m) => Page("Social site", "<p>Share your status:</p><p>" + WebUtility.HtmlEncode(r.Q("status") ?? "") + "</p>"));
			Route("GET", "/api/1\\.0/Social/Auth", (r, m) => Page("Sign in to the social site", "<p>Scope: " + WebUtility.HtmlEncode(r.Q("scope") ?? "")
				+ "</p><button onclick=\"Unity.FacebookGrantedPermission()\">Allow</button> <button onclick=\"Unity.FacebookDeniedPermission()\">Deny</button>"));

			// Asset host: uploaded avatars, a blank PNG for every image, placeholder bytes for bundles and installers
			Route("GET", "/(unity/img|unity/audio|localfiles/public)/(.*)", (r, m) => {
				string file = m.Groups[2].Value;
				Match avatar = Regex.Match(file, "^avatars/(\\d+)\\.png$");
				AvatarUpload upload = avatar.Success ? AvatarUploads.LastOrDefault(a => a.UserId == int.Parse(avatar.Groups[1].Value)) : null;
				if (upload != null)
					return new Reply { Type = "image/png", Data = upload.Data };
				if (m.Groups[1].Value == "unity/audio" || file.EndsWith(".unity3d") || file.StartsWith("installers/"))
					return new Reply { Type = "application/octet-stream", Data = Encoding.ASCII.GetBytes("placeholder bundle: " + file + "\n" + new string('.', 64 * 1024)) };
				return new Reply { Type = "image/png", Data = BlankPng };
			});
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest http = context.Request;
			Reply reply;
			LoggedRequest logged;
			byte[] raw;
			using (MemoryStream ms = new MemoryStream())
			{
				http.InputStream.CopyTo(ms);
				raw = ms.ToArray();
			}
			while (listener.IsListening && Held(http.Url.AbsolutePath))
				Thread.Sleep(50);
			lock (Sync)
			{
				Req r = new Req { Http = http, Body = Encoding.UTF8.GetString(raw) };
				Cookie session = http.Cookies["session"];
				r.User = session == null ? null : Users.Find(u => u.Token == session.Value);
				ParseBody(r, raw, http.ContentType ?? "");
				logged = new LoggedRequest { Method = http.HttpMethod, Path = http.RawUrl, Body = r.Body };
				Requests.Add(logged);
				reply = FailPaths.TryGetValue(http.Url.AbsolutePath, out int failure) ? Error(failure, "Server error", "The stand-in server fails this request.") : null;
				foreach ((string method, Regex path, Func<Req, Match, Reply> handle) in routes)
				{
					Match m = path.Match(http.Url.AbsolutePath);
					if (reply == null && m.Success && Regex.IsMatch(http.HttpMethod, "^(" + method + ")$"))
					{
						try { reply = handle(r, m); }
						catch (Exception e) { reply = Error(e is NullReferenceException ? 404 : 400, "Bad request", e.Message); }
						break;
					}
				}
				reply = reply ?? Error(404, "Not found", "The stand-in server has no answer for " + http.HttpMethod + " " + http.Url.AbsolutePath);
				logged.Status = reply.Status;
			}
			if (Echo != null)
				lock (Echo) Echo.WriteLine(logged.Method + " " + logged.Path + " -> " + reply.Status);
			try
			{
				HttpListenerResponse response = context.Response;
				response.StatusCode = reply.Status;
				response.ContentType = reply.Type;
				if (reply.Cookie != null)
					response.Headers.Add("Set-Cookie", "session=" + reply.Cookie + "; Path=/; Expires=" + DateTime.UtcNow.AddYears(1).ToString("R"));
				response.ContentLength64 = reply.Data.Length;
				response.OutputStream.Write(reply.Data, 0, reply.Data.Length);
				response.Close();
			}
			catch (Exception) { }
		}

		// JSON bodies (a Hashtable the client sends), url-encoded and multipart forms (WWWForm).
		static void ParseBody(Req r, byte[] raw, string contentType)
		{
			if (raw.Length == 0)
				return;
			if (contentType.Contains("json"))
			{
				if (JsonNode.Parse(r.Body) is JsonObject o)
					foreach (KeyValuePair<string, JsonNode> kv in o)
						r.Fields[kv.Key] = kv.Value == null ? null : kv.Value is JsonValue v && v.TryGetValue(out string s) ? s : kv.Value.ToJsonString();
			}
			else if (contentType.Contains("multipart/form-data"))
			{
				string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
				string text = Encoding.Latin1.GetString(raw);
				r.Body = "";
				foreach (string part in text.Split(boundary).Skip(1))
				{
					int split = part.IndexOf("\r\n\r\n");
					if (split < 0)
						continue;
					string headers = part.Substring(0, split), content = part.Substring(split + 4);
					content = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content;
					string name = Regex.Match(headers, "name=\"?([^\";\r\n]*)").Groups[1].Value;
					if (headers.Contains("filename=") || headers.Contains("application/octet-stream") || headers.Contains("image/"))
					{
						r.File = Encoding.Latin1.GetBytes(content);
						r.Body += name + "=[" + r.File.Length + " bytes]&";
					}
					else
					{
						r.Fields[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(content));
						r.Body += name + "=" + r.Fields[name] + "&";
					}
				}
			}
			else
				foreach (string pair in r.Body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					r.Fields[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
		}
	}
}

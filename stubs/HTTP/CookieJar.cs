// Stands in for the HTTP library's cookie jar: keeps the cookies servers set and sends them with
// every Request; NetworkManager saves its Serialize() text in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;

namespace HTTP
{
	public class CookieJar
	{
		public static readonly CookieJar Instance = new CookieJar();

		public event ContentsChangedDelegate ContentsChanged;

		CookieContainer cookies = new CookieContainer();

		// The Cookie header value for the given address (empty when none).
		internal string GetCookieHeader(Uri uri)
		{
			return cookies.GetCookieHeader(uri);
		}

		internal void SetCookies(Uri uri, IEnumerable<string> setCookieHeaders)
		{
			bool changed = false;
			foreach (string header in setCookieHeaders)
			{
				try { cookies.SetCookies(uri, header); changed = true; }
				catch (CookieException) { }
			}
			if (changed && ContentsChanged != null)
				ContentsChanged();
		}

		public string Serialize()
		{
			List<string[]> list = new List<string[]>();
			foreach (Cookie c in cookies.GetAllCookies())
				if (!c.Expired)
					list.Add(new string[] { c.Name, c.Value, c.Path, c.Domain, c.Expires == DateTime.MinValue ? "" : c.Expires.ToUniversalTime().ToString("o") });
			return JsonSerializer.Serialize(list);
		}

		public void Deserialize(string text, bool clear)
		{
			if (clear)
				cookies = new CookieContainer();
			if (string.IsNullOrEmpty(text))
				return;
			foreach (string[] c in JsonSerializer.Deserialize<List<string[]>>(text))
			{
				Cookie cookie = new Cookie(c[0], c[1], c[2], c[3]);
				if (c[4] != "")
					cookie.Expires = DateTime.Parse(c[4], null, System.Globalization.DateTimeStyles.RoundtripKind);
				cookies.Add(cookie);
			}
		}
	}
}

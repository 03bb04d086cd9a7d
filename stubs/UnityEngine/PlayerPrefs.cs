// Part of the engine stand-in (UnityEngine is not rebuilt here): PlayerPrefs, kept in a JSON file
// (env BLU_PLAYERPREFS, default playerprefs.json in the current directory), read at first use and
// written by Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		static string Path { get { return Environment.GetEnvironmentVariable("BLU_PLAYERPREFS") ?? "playerprefs.json"; } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}

		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static void Save() { File.WriteAllText(Path, JsonSerializer.Serialize(Values)); }
	}
}

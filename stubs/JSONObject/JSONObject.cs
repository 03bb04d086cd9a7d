// Stands in for the JSONObject library: a JSON value tree parsed from text (System.Text.Json), with
// the static Lookup helpers the game calls on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public bool b;
	double number;

	public float n { get { return (float)number; } }

	// Text that is not JSON gives a NULL object.
	public JSONObject(string text)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(text ?? ""))
				Read(doc.RootElement);
		}
		catch (JsonException)
		{
		}
	}

	JSONObject(JsonElement e)
	{
		Read(e);
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			type = Type.OBJECT;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				keys.Add(p.Name);
				list.Add(new JSONObject(p.Value));
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			foreach (JsonElement item in e.EnumerateArray())
				list.Add(new JSONObject(item));
			break;
		case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
		case JsonValueKind.Number: type = Type.NUMBER; number = e.GetDouble(); break;
		case JsonValueKind.True: type = Type.BOOL; b = true; break;
		case JsonValueKind.False: type = Type.BOOL; b = false; break;
		}
	}

	// The field's value, or null when this is not an object holding that field.
	public JSONObject GetField(string name)
	{
		int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
		return i < 0 ? null : list[i];
	}

	public string print(bool pretty)
	{
		MemoryStream stream = new MemoryStream();
		using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			Write(w);
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	public override string ToString()
	{
		return print(false);
	}

	void Write(Utf8JsonWriter w)
	{
		switch (type)
		{
		case Type.OBJECT:
			w.WriteStartObject();
			for (int i = 0; i < keys.Count; i++)
			{
				w.WritePropertyName(keys[i]);
				list[i].Write(w);
			}
			w.WriteEndObject();
			break;
		case Type.ARRAY:
			w.WriteStartArray();
			foreach (JSONObject item in list)
				item.Write(w);
			w.WriteEndArray();
			break;
		case Type.STRING: w.WriteStringValue(str); break;
		case Type.NUMBER: w.WriteNumberValue(number); break;
		case Type.BOOL: w.WriteBooleanValue(b); break;
		default: w.WriteNullValue(); break;
		}
	}

	// The field as text: a string's own text, other values as JSON; null when absent or null.
	public static string Lookup(JSONObject obj, string key)
	{
		JSONObject field = obj == null ? null : obj.GetField(key);
		if (field == null || field.type == Type.NULL)
			return null;
		return field.type == Type.STRING ? field.str : field.print(false);
	}

	// The field as a number (a number written as a string counts); 0 when absent or not a number.
	static double LookupNumber(JSONObject obj, string key)
	{
		JSONObject field = obj == null ? null : obj.GetField(key);
		double value;
		if (field == null)
			return 0;
		if (field.type == Type.NUMBER)
			return field.number;
		if (field.type == Type.BOOL)
			return field.b ? 1 : 0;
		if (field.type == Type.STRING && double.TryParse(field.str, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			return value;
		return 0;
	}

	public static int LookupInt(JSONObject obj, string key)
	{
		return (int)LookupNumber(obj, key);
	}

	public static long LookupLong(JSONObject obj, string key)
	{
		return (long)LookupNumber(obj, key);
	}

	public static float LookupFloat(JSONObject obj, string key)
	{
		return (float)LookupNumber(obj, key);
	}

	// True for true, a non-zero number, or the text "true" / a non-zero number as a string.
	public static bool LookupBool(JSONObject obj, string key)
	{
		JSONObject field = obj == null ? null : obj.GetField(key);
		if (field != null && field.type == Type.STRING && field.str.Equals("true", StringComparison.OrdinalIgnoreCase))
			return true;
		return LookupNumber(obj, key) != 0;
	}
}

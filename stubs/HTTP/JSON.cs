// Stands in for the JSON helper the HTTP library decodes with: JSON text to and from Hashtable /
// ArrayList. Global namespace, as its callers name it. Whole numbers decode as int (long when too
// big), other numbers as double.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class JSON
{
	public static object JsonDecode(string json, ref bool success)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json ?? ""))
			{
				success = true;
				return Decode(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			success = false;
			return null;
		}
	}

	static object Decode(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject())
				table[p.Name] = Decode(p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in e.EnumerateArray())
				list.Add(Decode(item));
			return list;
		case JsonValueKind.String: return e.GetString();
		// Whole numbers come back here as int or long, while the library's decoder gives every
		// number as a double. Casting one of these boxed ints straight to double throws an
		// InvalidCastException.
		case JsonValueKind.Number:
			int i;
			long l;
			if (e.TryGetInt32(out i)) return i;
			if (e.TryGetInt64(out l)) return l;
			return e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}

	public static string JsonEncode(object value)
	{
		MemoryStream stream = new MemoryStream();
		using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			Encode(writer, value);
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	/// <summary>
	/// A value of any type not handled below is written as its ToString text. The library's encoder
	/// instead fails for such a value and gives null for the whole text.
	/// </summary>
	static void Encode(Utf8JsonWriter w, object value)
	{
		if (value == null) w.WriteNullValue();
		else if (value is string) w.WriteStringValue((string)value);
		else if (value is bool) w.WriteBooleanValue((bool)value);
		else if (value is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				w.WritePropertyName(entry.Key.ToString());
				Encode(w, entry.Value);
			}
			w.WriteEndObject();
		}
		else if (value is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object item in (IEnumerable)value)
				Encode(w, item);
			w.WriteEndArray();
		}
		else if (value is int || value is long || value is short || value is byte) w.WriteNumberValue(Convert.ToInt64(value));
		else if (value is float) w.WriteNumberValue((float)value);
		else if (value is double || value is decimal) w.WriteNumberValue(Convert.ToDouble(value));
		else w.WriteStringValue(value.ToString());
	}
}

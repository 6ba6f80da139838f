// Stand-in for the JSON serializer the game calls (Prime31's Serializer, MiniJSON style): System.Text.Json underneath.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class Serializer
{
	static readonly JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	/// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long, other numbers double; invalid text null.</summary>
	public static object Deserialize(string json)
	{
		if (string.IsNullOrWhiteSpace(json))
		{
			return null;
		}
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					d[p.Name] = Read(p.Value);
				}
				return d;
			case JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (JsonElement i in e.EnumerateArray())
				{
					l.Add(Read(i));
				}
				return l;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	/// <summary>Compact JSON; a game DataModel is written as its Data dictionary.</summary>
	public static string Serialize(object obj)
	{
		ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
		using (Utf8JsonWriter w = new Utf8JsonWriter(buffer, options))
		{
			Write(w, obj);
		}
		return Encoding.UTF8.GetString(buffer.WrittenSpan);
	}

	static void Write(Utf8JsonWriter w, object o)
	{
		if (ModelData(o, out Dictionary<string, object> data))
		{
			o = data;
		}
		switch (o)
		{
			case null:
				w.WriteNullValue();
				break;
			case string s:
				w.WriteStringValue(s);
				break;
			case bool b:
				w.WriteBooleanValue(b);
				break;
			case Enum:
			case sbyte or byte or short or ushort or int or uint or long:
				w.WriteNumberValue(Convert.ToInt64(o, CultureInfo.InvariantCulture));
				break;
			case ulong u:
				w.WriteNumberValue(u);
				break;
			case decimal m:
				w.WriteNumberValue(m);
				break;
			case float or double:
				double v = Convert.ToDouble(o, CultureInfo.InvariantCulture);
				if (double.IsFinite(v))
				{
					if (o is float f)
					{
						w.WriteNumberValue(f);
					}
					else
					{
						w.WriteNumberValue(v);
					}
				}
				else
				{
					w.WriteNullValue();
				}
				break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry e in dict)
				{
					w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
					Write(w, e.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (object i in list)
				{
					Write(w, i);
				}
				w.WriteEndArray();
				break;
			default:
				w.WriteStringValue(Convert.ToString(o, CultureInfo.InvariantCulture));
				break;
		}
	}

	/// <summary>The stubs cannot see the game's DataModel: found by its name in the base chain and its public Data dictionary.</summary>
	static bool ModelData(object o, out Dictionary<string, object> data)
	{
		data = null;
		if (o == null)
		{
			return false;
		}
		Type t = o.GetType();
		Type b = t;
		while (b != null && b.Name != "DataModel")
		{
			b = b.BaseType;
		}
		if (b == null)
		{
			return false;
		}
		PropertyInfo p = t.GetProperty("Data", BindingFlags.Public | BindingFlags.Instance);
		FieldInfo f = t.GetField("Data", BindingFlags.Public | BindingFlags.Instance);
		if (p != null && p.PropertyType == typeof(Dictionary<string, object>))
		{
			data = (Dictionary<string, object>)p.GetValue(o);
			return true;
		}
		if (f != null && f.FieldType == typeof(Dictionary<string, object>))
		{
			data = (Dictionary<string, object>)f.GetValue(o);
			return true;
		}
		return false;
	}
}

namespace Extensions
{
	/// <summary>Only named by the game's alias directives; the game calls the global Serializer.</summary>
	public static class Serializer
	{
	}
}

namespace p31.Serializer
{
	/// <summary>Keeps the namespace the game imports.</summary>
	internal static class Placeholder
	{
	}
}

namespace RestKit
{
	/// <summary>Keeps the namespace the game imports.</summary>
	internal static class Placeholder
	{
	}
}

namespace P31RestKit
{
	/// <summary>Keeps the namespace the game imports.</summary>
	internal static class Placeholder
	{
	}
}

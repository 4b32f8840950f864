// Stand-in for MiniJSON2: Json.Deserialize reads JSON (through System.Text.Json) into dictionaries, lists and plain values; Json.Serialize writes them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON2
{
	public static class Json
	{
		// Objects come back as Dictionary<string, object>, arrays as List<object>, integer numbers as
		// long, other numbers as double, then bool, string or null. Text that is not JSON gives null.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ReadElement(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					dict[property.Name] = ReadElement(property.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(ReadElement(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long longValue;
				if (element.TryGetInt64(out longValue))
				{
					return longValue;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		// Writes dictionaries (keys by ToString), lists, strings, numbers, bools, null and enums (as
		// their number); any other object is written as the string of its ToString().
		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, obj);
			return builder.ToString();
		}

		static void WriteValue(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is Enum)
			{
				// As MiniJSON: an enum is not one of its number types, so it is written as its name.
				WriteString(builder, value.ToString());
			}
			else if (value is char)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is decimal || value is int || value is long || value is short || value is byte
				|| value is sbyte || value is uint || value is ulong || value is ushort)
			{
				builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				WriteObject(builder, (IDictionary)value);
			}
			else if (value is IEnumerable)
			{
				WriteArray(builder, (IEnumerable)value);
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		static void WriteObject(StringBuilder builder, IDictionary dict)
		{
			bool first = true;
			builder.Append('{');
			foreach (DictionaryEntry entry in dict)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteString(builder, entry.Key.ToString());
				builder.Append(':');
				WriteValue(builder, entry.Value);
				first = false;
			}
			builder.Append('}');
		}

		static void WriteArray(StringBuilder builder, IEnumerable list)
		{
			bool first = true;
			builder.Append('[');
			foreach (object item in list)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteValue(builder, item);
				first = false;
			}
			builder.Append(']');
		}

		static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						builder.Append(c);
					}
					break;
				}
			}
			builder.Append('"');
		}
	}
}

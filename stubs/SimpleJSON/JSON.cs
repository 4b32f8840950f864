// Stand-in for SimpleJSON: JSON.Parse (through System.Text.Json's JsonDocument) into a tree of JSONNode (JSONClass, JSONArray, JSONData).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// Text that is not JSON gives null.
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(aJSON))
				{
					return Read(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JSONNode Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				JSONClass obj = new JSONClass();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					obj[property.Name] = Read(property.Value);
				}
				return obj;
			case JsonValueKind.Array:
				JSONArray array = new JSONArray();
				foreach (JsonElement item in element.EnumerateArray())
				{
					array.Add(Read(item));
				}
				return array;
			case JsonValueKind.String:
				return new JSONData(element.GetString(), true);
			case JsonValueKind.Number:
				return new JSONData(element.GetRawText(), false);
			case JsonValueKind.True:
				return new JSONData("true", false);
			case JsonValueKind.False:
				return new JSONData("false", false);
			default:
				return new JSONData(null, false);
			}
		}

		internal static void WriteString(StringBuilder builder, string text)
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

	// A node of the tree. A missing key or index gives an empty node: Value "", AsInt 0, Count 0.
	public class JSONNode : IEnumerable<JSONNode>
	{
		public virtual JSONNode this[string aKey]
		{
			get { return new JSONNode(); }
			set { }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONNode(); }
			set { }
		}

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public int AsInt
		{
			get
			{
				double number;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					return (int)number;
				}
				return 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float number;
				if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					return number;
				}
				return 0;
			}
		}

		public bool AsBool
		{
			get
			{
				bool flag;
				if (bool.TryParse(Value, out flag))
				{
					return flag;
				}
				return !string.IsNullOrEmpty(Value) && Value != "0";
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		public virtual IEnumerator<JSONNode> GetEnumerator()
		{
			yield break;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			Write(builder);
			return builder.ToString();
		}

		internal virtual void Write(StringBuilder builder)
		{
			builder.Append("null");
		}
	}

	// A string, number, bool or null.
	public class JSONData : JSONNode
	{
		string value;
		bool isString;

		public JSONData(string aValue, bool aIsString)
		{
			value = aValue;
			isString = aIsString;
		}

		public JSONData(string aValue) : this(aValue, true)
		{
		}

		public override string Value
		{
			get { return value ?? ""; }
			set
			{
				this.value = value;
				isString = true;
			}
		}

		internal override void Write(StringBuilder builder)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (isString)
			{
				JSON.WriteString(builder, value);
			}
			else
			{
				builder.Append(value);
			}
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= items.Count)
				{
					return new JSONNode();
				}
				return items[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= items.Count)
				{
					items.Add(value);
				}
				else
				{
					items[aIndex] = value;
				}
			}
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public void Add(JSONNode aItem)
		{
			items.Add(aItem);
		}

		public override IEnumerator<JSONNode> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		internal override void Write(StringBuilder builder)
		{
			builder.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				items[i].Write(builder);
			}
			builder.Append(']');
		}
	}

	// A JSON object; keys keep the order they were read in. Enumeration gives the values.
	public class JSONClass : JSONNode
	{
		Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (aKey != null && members.TryGetValue(aKey, out node))
				{
					return node;
				}
				return new JSONNode();
			}
			set { members[aKey] = value; }
		}

		public override int Count
		{
			get { return members.Count; }
		}

		public IEnumerable<string> Keys
		{
			get { return members.Keys; }
		}

		public override IEnumerator<JSONNode> GetEnumerator()
		{
			return members.Values.GetEnumerator();
		}

		internal override void Write(StringBuilder builder)
		{
			bool first = true;
			builder.Append('{');
			foreach (KeyValuePair<string, JSONNode> member in members)
			{
				if (!first)
				{
					builder.Append(',');
				}
				JSON.WriteString(builder, member.Key);
				builder.Append(':');
				member.Value.Write(builder);
				first = false;
			}
			builder.Append('}');
		}
	}
}

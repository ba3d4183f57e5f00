// Stand-in for the MiniJSON plug-in: JSON text to and from Dictionary<string, object>, List<object>, long,
// double, string, bool and null. System.Text.Json does the parsing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// The value the text holds, or null when it is not valid JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return Convert(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						dictionary[property.Name] = Convert(property.Value);
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(Convert(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, obj);
			return builder.ToString();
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
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							builder.Append(c);
						break;
				}
			}
			builder.Append('"');
		}

		static void Write(StringBuilder builder, object value)
		{
			if (value == null)
				builder.Append("null");
			else if (value is string || value is char)
				WriteString(builder, value.ToString());
			else if (value is bool)
				builder.Append((bool)value ? "true" : "false");
			else if (value is IDictionary)
			{
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
						builder.Append(',');
					first = false;
					Write(builder, entry.Key.ToString());
					builder.Append(':');
					Write(builder, entry.Value);
				}
				builder.Append('}');
			}
			else if (value is IList)
			{
				builder.Append('[');
				for (int i = 0; i < ((IList)value).Count; i++)
				{
					if (i > 0)
						builder.Append(',');
					Write(builder, ((IList)value)[i]);
				}
				builder.Append(']');
			}
			else if (value is float || value is double || value is decimal)
				builder.Append(System.Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is Enum)
				builder.Append(System.Convert.ToInt64(value));
			else if (value.GetType().IsPrimitive)
				builder.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
			else
				Write(builder, value.ToString());
		}
	}
}

/*
 * Encoding walks the value recursively into one StringBuilder. Decoding is a recursive-descent
 * parser whose helpers share a position passed by ref, each advancing it past what it reads. Any
 * exception during parsing becomes a null result in JsonDecode.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// JSON text to and from Hashtable (objects), ArrayList (arrays), string, double (numbers), bool and null
public class JSON
{
	public static string JsonEncode(object value)
	{
		StringBuilder builder = new StringBuilder();
		Encode(value, builder);
		return builder.ToString();
	}

	/// Returns null when the text isn't valid JSON
	public static object JsonDecode(string json)
	{
		int index = 0;
		try
		{
			object value = Decode(json, ref index);
			SkipSpace(json, ref index);
			// Only whitespace may follow the value; e.g. "1 2" stops at index 2 of 3, so the
			// result is null.
			return index == json.Length ? value : null;
		}
		catch (Exception)
		{
			// Catches truncated text (reading past the end), Expect's FormatException and a bad
			// number from double.Parse; null or empty text also lands here.
			return null;
		}
	}

	private static void Encode(object value, StringBuilder builder)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary)
		{
			string separator = string.Empty;
			builder.Append('{');
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				builder.Append(separator);
				// Keys go through ToString, so any key type comes out as a JSON string.
				EncodeString(entry.Key.ToString(), builder);
				builder.Append(':');
				Encode(entry.Value, builder);
				separator = ",";
			}
			builder.Append('}');
		}
		else if (value is IList)
		{
			string separator = string.Empty;
			builder.Append('[');
			foreach (object item in (IList)value)
			{
				builder.Append(separator);
				Encode(item, builder);
				separator = ",";
			}
			builder.Append(']');
		}
		else if (value is string || !(value is IFormattable))
		{
			EncodeString(value.ToString(), builder);
		}
		else
		{
			// The invariant culture keeps a dot as the decimal point, e.g. 1.5 is written "1.5"
			// under any current culture.
			builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		}
	}

	private static void EncodeString(string text, StringBuilder builder)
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
				{
					builder.Append("\\u" + ((int)c).ToString("x4"));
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

	private static object Decode(string json, ref int index)
	{
		SkipSpace(json, ref index);
		switch (json[index])
		{
		case '{':
			Hashtable table = new Hashtable();
			index++;
			// A comma is required between entries once the table holds one; a trailing comma as in
			// {"a":1,} fails when DecodeString expects a quote at '}'.
			while (!Closes(json, ref index, '}', table.Count > 0))
			{
				SkipSpace(json, ref index);
				string key = DecodeString(json, ref index);
				SkipSpace(json, ref index);
				Expect(json, ref index, ':');
				// A repeated key keeps the last value.
				table[key] = Decode(json, ref index);
			}
			return table;
		case '[':
			ArrayList list = new ArrayList();
			index++;
			while (!Closes(json, ref index, ']', list.Count > 0))
			{
				list.Add(Decode(json, ref index));
			}
			return list;
		case '"':
			return DecodeString(json, ref index);
		}
		foreach (string word in new string[] { "true", "false", "null" })
		{
			if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
			{
				index += word.Length;
				return word == "null" ? null : (object)(word == "true");
			}
		}
		int start = index;
		// Any run of these characters is taken and left for double.Parse to judge, so "1-2" or an
		// empty run throws; every number comes back a double, e.g. 3 as 3.0.
		while (index < json.Length && "+-.eE0123456789".IndexOf(json[index]) >= 0)
		{
			index++;
		}
		return double.Parse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// True when the closing character follows (and takes it); else takes the comma before the next item
	private static bool Closes(string json, ref int index, char closing, bool commaFirst)
	{
		SkipSpace(json, ref index);
		// At the end of the text this index throws, so an unclosed object or array fails the whole
		// decode.
		if (json[index] == closing)
		{
			index++;
			return true;
		}
		if (commaFirst)
		{
			Expect(json, ref index, ',');
		}
		return false;
	}

	private static string DecodeString(string json, ref int index)
	{
		StringBuilder builder = new StringBuilder();
		Expect(json, ref index, '"');
		while (json[index] != '"')
		{
			char c = json[index++];
			if (c == '\\')
			{
				// Escapes not listed, such as \" \\ and \/, keep the character after the
				// backslash.
				c = json[index++];
				switch (c)
				{
				case 'b': c = '\b'; break;
				case 'f': c = '\f'; break;
				case 'n': c = '\n'; break;
				case 'r': c = '\r'; break;
				case 't': c = '\t'; break;
				case 'u':
					// Exactly four hex digits make one UTF-16 unit, so a surrogate pair needs two
					// escapes.
					c = (char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber);
					index += 4;
					break;
				}
			}
			builder.Append(c);
		}
		// Steps past the closing quote.
		index++;
		return builder.ToString();
	}

	private static void Expect(string json, ref int index, char expected)
	{
		if (json[index] != expected)
		{
			throw new FormatException("'" + expected + "' expected at " + index);
		}
		index++;
	}

	private static void SkipSpace(string json, ref int index)
	{
		// Can leave index at json.Length, where the next read by a caller throws.
		while (index < json.Length && char.IsWhiteSpace(json[index]))
		{
			index++;
		}
	}
}

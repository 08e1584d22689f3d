// Stands in for Facebook.MiniJSON: real JSON reading into Dictionary<string, object> / List<object> / string / long / double / bool / null, and printing of such values.
namespace Facebook.MiniJSON
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;
    using System.Text.Json;
    using System.Collections.Generic;

    public static class Json
    {
        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long,
        /// other numbers double. Null or malformed text gives null.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                    return ToValue(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Prints dictionaries, lists, strings, numbers, bools and null; a DateTime as its ISO 8601
        /// text, anything else as the string of its ToString().
        /// </summary>
        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, obj);
            return builder.ToString();
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                        dict[property.Name] = ToValue(property.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(ToValue(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long integer;
                    if (element.TryGetInt64(out integer))
                        return integer;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(StringBuilder builder, object value)
        {
            // In this stub a DateTime is written as ISO 8601 text and a decimal by its own digits,
            // unlike Facebook's MiniJSON, which writes a DateTime's quoted ToString() text and
            // turns a decimal into a double first.
            if (value == null)
                builder.Append("null");
            else if (value is string || value is char)
                WriteString(builder, value.ToString());
            else if (value is bool)
                builder.Append((bool)value ? "true" : "false");
            else if (value is float)
                builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is double)
                builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is int || value is long || value is short || value is byte || value is sbyte
                || value is uint || value is ulong || value is ushort || value is decimal)
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is DateTime)
                WriteString(builder, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            else if (value is IDictionary)
            {
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    builder.Append(':');
                    Write(builder, entry.Value);
                }
                builder.Append('}');
            }
            else if (value is IEnumerable)
            {
                // Any IEnumerable becomes a JSON array in this stub, while Facebook's MiniJSON
                // makes arrays only of IList values and writes other enumerables as the quoted
                // text of their ToString().
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    Write(builder, item);
                }
                builder.Append(']');
            }
            else
                WriteString(builder, value.ToString());
        }

        private static void WriteString(StringBuilder builder, string text)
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
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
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
    }
}

// Stand-in for MiniJSON, handed on to System.Text.Json: objects become Dictionary<string,object>,
// arrays List<object>, whole numbers long, other numbers double; null for text that is not JSON.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (System.IO.MemoryStream s = new System.IO.MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(s)) Write(w, obj);
                return System.Text.Encoding.UTF8.GetString(s.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object o)
        {
            if (o == null) w.WriteNullValue();
            else if (o is string) w.WriteStringValue((string)o);
            else if (o is bool) w.WriteBooleanValue((bool)o);
            else if (o is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry kv in (IDictionary)o) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
                w.WriteEndObject();
            }
            else if (o is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object x in (IEnumerable)o) Write(w, x);
                w.WriteEndArray();
            }
            else if (o is float || o is double || o is decimal) w.WriteNumberValue(System.Convert.ToDouble(o, CultureInfo.InvariantCulture));
            else if (o is int || o is long || o is short || o is byte || o is uint || o is ulong) w.WriteNumberValue(System.Convert.ToInt64(o, CultureInfo.InvariantCulture));
            else if (o is char) w.WriteStringValue(o.ToString());
            else w.WriteStringValue(o.ToString());
        }
    }
}

// Stand-in for MiniJSON (namespace MiniJSON): Json.Deserialize and Json.Serialize, handed on to
// System.Text.Json. Objects read as Dictionary<string,object>, arrays as List<object>, integers as
// long, other numbers as double; text that is not JSON reads as null.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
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
                using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object obj)
        {
            // An enum reaches the IConvertible branch and is written here as its number, whereas
            // MiniJSON writes an enum as its name in quotes.
            if (obj == null) w.WriteNullValue();
            else if (obj is string) w.WriteStringValue((string)obj);
            else if (obj is bool) w.WriteBooleanValue((bool)obj);
            else if (obj is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry de in (IDictionary)obj) { w.WritePropertyName(de.Key.ToString()); Write(w, de.Value); }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)obj) Write(w, item);
                w.WriteEndArray();
            }
            else if (obj is float || obj is double || obj is decimal) w.WriteNumberValue(System.Convert.ToDouble(obj));
            else if (obj is System.IConvertible && !(obj is char)) w.WriteNumberValue(System.Convert.ToInt64(obj));
            else w.WriteStringValue(obj.ToString());
        }
    }
}

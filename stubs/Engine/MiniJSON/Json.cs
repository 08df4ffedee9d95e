// Stands in for MiniJSON: parses with System.Text.Json into Dictionary<string,object>, List<object>, long, double, string, bool, null.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Returns null for text that is not JSON, as MiniJSON does.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { using (JsonDocument d = JsonDocument.Parse(json)) return conv(d.RootElement); }
            catch (JsonException) { return null; }
        }

        static object conv(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = conv(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(conv(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                // In this stub an exponent without a decimal point, as in 1e3, gives the double
                // 1000, whereas MiniJSON returns the long 0 for it.
                case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}

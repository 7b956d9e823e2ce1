// Stand-in for the fastJSON library's parser: a JSON object to Dictionary<string, object>, arrays to
// List<object>; success is false for text that is not JSON.
using System.Collections.Generic;
using System.Text.Json;

namespace fastJSON
{
    public class JsonParser
    {
        public static object JsonDecode(string json, ref bool success)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json ?? string.Empty))
                {
                    success = true;
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                success = false;
                return null;
            }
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
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}

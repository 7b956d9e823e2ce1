// Stand-in for the MiniJSON plugin script: JSON to and from Hashtable, ArrayList, string, bool and
// numbers. The parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
    /// <summary>Objects become Hashtable, arrays ArrayList, whole numbers int, other numbers double;
    /// text that is not JSON gives null.</summary>
    public static object JsonDecode(string json) { return Decode(json, () => new ArrayList()); }

    internal static object Decode(string json, Func<IList> newList)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json ?? string.Empty))
                return Convert(doc.RootElement, newList);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonElement e, Func<IList> newList)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable h = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Convert(p.Value, newList);
                return h;
            case JsonValueKind.Array:
                IList l = newList();
                foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x, newList));
                return l;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number:
                int i;
                if (e.TryGetInt32(out i)) return i;
                long n;
                if (e.TryGetInt64(out n)) return n;
                return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static string JsonEncode(object o)
    {
        StringBuilder sb = new StringBuilder();
        Encode(o, sb);
        return sb.ToString();
    }

    static void Encode(object o, StringBuilder sb)
    {
        if (o == null) sb.Append("null");
        else if (o is string || o is char) sb.Append(JsonSerializer.Serialize(o.ToString()));
        else if (o is bool) sb.Append((bool)o ? "true" : "false");
        else if (o is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry de in (IDictionary)o)
            {
                if (!first) sb.Append(',');
                first = false;
                Encode(de.Key.ToString(), sb);
                sb.Append(':');
                Encode(de.Value, sb);
            }
            sb.Append('}');
        }
        else if (o is IEnumerable)
        {
            sb.Append('[');
            bool first = true;
            foreach (object x in (IEnumerable)o)
            {
                if (!first) sb.Append(',');
                first = false;
                Encode(x, sb);
            }
            sb.Append(']');
        }
        else sb.Append(System.Convert.ToString(o, CultureInfo.InvariantCulture));
    }
}

// Stand-in for the JSONParse plugin script (UnityScript): JSON to Hashtable, UnityScript.Lang.Array,
// strings and numbers. C# cannot declare a method named like its own class, so the static method
// lives in a base class and JSONParse.JSONParse(x) compiles unchanged.
public class JSONParseBase
{
    public static object JSONParse(object json)
    {
        return MiniJSON.Decode(json as string, () => new UnityScript.Lang.Array());
    }
}

public class JSONParse : JSONParseBase
{
}

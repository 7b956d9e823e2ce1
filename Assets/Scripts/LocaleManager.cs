using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the game, by key, from the locale table Resources/Locale/en.json. A text may hold
/// named values written as {name}.
/// </summary>
public class LocaleManager
{
	private static Dictionary<string, string> literals;

	public static void loadCurrentLocale()
	{
		if (literals != null) return;
		TextAsset table = (TextAsset)Resources.Load("Locale/en", typeof(TextAsset));
		literals = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(table.text);
	}

	/// <summary>
	/// Fills each named value into the text: getLiteral("user scored", "user", "Ann", "points", "12").
	/// Returns null for a key the table lacks.
	/// </summary>
	public static string getLiteral(string key, params string[] values)
	{
		loadCurrentLocale();
		string text;
		if (key == null || !literals.TryGetValue(key, out text)) return null;
		for (int i = 0; i + 1 < values.Length; i += 2) text = text.Replace("{" + values[i] + "}", values[i + 1]);
		return text;
	}
}

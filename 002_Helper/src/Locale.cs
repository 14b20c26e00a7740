using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Keyed UI text of the game language. Each language is a text asset Resources/Locale/&lt;code&gt;
/// of "key=value" lines (blank lines and lines starting with '#' are skipped; the value is kept as
/// written, so "\n" stays two characters for callers that replace it). A language with no asset
/// falls back to English.
/// </summary>
public class Locale
{
	/// <summary>
	/// Saved as a byte in the global save and stepped through by index in the settings, so the order
	/// is fixed.
	/// </summary>
	public enum Languages
	{
		ENGLISH,
		RUSSIAN,
		FRENCH,
		CHINESE,
	}

	private const string DefaultLocale = "en";

	private static Locale instance = null;

	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	private Languages language;

	/// <summary>
	/// The locale in the game language. When the language has changed since the last load, the
	/// texts are loaded again.
	/// </summary>
	public static Locale Instance
	{
		get
		{
			Languages currentLanguage = getGameLanguage();
			if (instance == null || instance.language != currentLanguage)
			{
				Locale locale = new Locale();
				locale.load(currentLanguage);
				instance = locale;
			}
			return instance;
		}
	}

	public static bool IsInitialized
	{
		get
		{
			return instance != null;
		}
	}

	/// <summary>
	/// The code of the locale whose texts were loaded, e.g. "en".
	/// </summary>
	public string LoadedLocale { get; private set; }

	/// <summary>
	/// The language of this machine's UI culture; English for any language the game has no texts
	/// for.
	/// </summary>
	public static Languages GetDeviceLanguage()
	{
		switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
			case "ru":
				return Languages.RUSSIAN;
			case "fr":
				return Languages.FRENCH;
			case "zh":
				return Languages.CHINESE;
			default:
				return Languages.ENGLISH;
		}
	}

	/// <summary>
	/// The text of a key. A missing key gives defaultValue, or the key itself when no default is
	/// given.
	/// </summary>
	public string Get(string key, string defaultValue = null)
	{
		string text;
		if (key != null && texts.TryGetValue(key, out text))
		{
			return text;
		}
		return defaultValue ?? key;
	}

	public bool ContainsKey(string key)
	{
		return key != null && texts.ContainsKey(key);
	}

	private static Languages getGameLanguage()
	{
		// A saved language applies from the first text, so an existing global save is loaded from
		// here; before it exists the device language applies.
		return GlobalPlayerData.IsInitialized || GlobalPlayerData.DoesSaveExist() ? GlobalPlayerData.S.GameLanguage : GetDeviceLanguage();
	}

	private static string getLocaleCode(Languages language)
	{
		switch (language)
		{
			case Languages.RUSSIAN:
				return "ru";
			case Languages.FRENCH:
				return "fr";
			case Languages.CHINESE:
				return "zh";
			default:
				return DefaultLocale;
		}
	}

	private void load(Languages gameLanguage)
	{
		language = gameLanguage;
		string code = getLocaleCode(gameLanguage);
		TextAsset asset = Resources.Load<TextAsset>("Locale/" + code);
		if (asset == null && code != DefaultLocale)
		{
			code = DefaultLocale;
			asset = Resources.Load<TextAsset>("Locale/" + code);
		}
		LoadedLocale = code;
		if (asset == null)
		{
			Debug.LogError("Locale: no texts for locale " + code);
			return;
		}
		parse(asset.text);
	}

	private void parse(string content)
	{
		string[] lines = content.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0 || line[0] == '#')
			{
				continue;
			}
			int separator = line.IndexOf('=');
			if (separator <= 0)
			{
				continue;
			}
			// A key listed twice keeps its last text.
			texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
		}
	}
}

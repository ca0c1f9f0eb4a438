using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Translation. Each language is a table Resources/Languages/<code>.txt, one key=text a line
/// (# starts a comment, \n in a text is a line break, {0}..{8} are the GetFormat places). The
/// language chosen last is kept in PlayerPrefs; without one the first of GameConfig's
/// localisation list is used. A key missing from the table translates as the key itself, so a
/// label holding plain text keeps it.
/// </summary>
public class Trl
{
	[System.NonSerialized] public static string languagesPath = "Languages/";

	[System.NonSerialized] private static Dictionary<string, string> texts;

	private static void Init()
	{
		if(texts != null)
			return;
		string lan = PlayerPrefs.GetString("Language", string.Empty);
		if(lan.Length > 0 && Load(lan))
			return;
		LocalizationInfo[] all = GameConfig.GetLocalizationsInfo();
		if(all.Length > 0 && Load(all[0].languageCode))
			return;
		texts = new Dictionary<string, string>();
	}

	private static bool Load(string lan)
	{
		TextAsset table = Resources.Load(languagesPath + lan) as TextAsset;
		if(table == null) {
			Debug.LogError("Trl - no language table " + lan);
			return false;
		}
		Dictionary<string, string> t = new Dictionary<string, string>();
		foreach(string line in table.text.Replace("\r\n", "\n").Split('\n')) {
			if(line.Length == 0 || line.StartsWith("#"))
				continue;
			int eq = line.IndexOf('=');
			if(eq <= 0)
				continue;
			t[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
		texts = t;
		return true;
	}

	public static string Get(string key)
	{
		Init();
		string text;
		if(key != null && texts.TryGetValue(key, out text))
			return text;
		return key;
	}

	public static bool Has(string key)
	{
		Init();
		return key != null && texts.ContainsKey(key);
	}

	/// <summary>
	/// The text of the key with {0}, {1}... replaced by the arguments.
	/// </summary>
	public static string GetFormat(string key, params string[] args)
	{
		string text = Get(key);
		if(text == null)
			return text;
		for(int i = 0; i < args.Length; i++)
			text = text.Replace("{" + i + "}", args[i]);
		return text;
	}

	/// <summary>
	/// Switches to the language and keeps the choice; an unknown language leaves the current one.
	/// </summary>
	public static void SetLanguage(string lan)
	{
		Init();
		if(!Load(lan))
			return;
		PlayerPrefs.SetString("Language", lan);
		PlayerPrefs.Save();
	}
}

using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's settings: the local values of settings.txt (Resources/settings.txt, one key=value a
/// line, # starts a comment), over which the values downloaded from the game's server are laid when
/// they arrive (ApplyDownloadedConfigValues). A missing key reads as "" (0, false, no items).
/// </summary>
[System.Serializable]
public class GameConfig : MonoBehaviour
{
	[System.NonSerialized] public static GameConfig instance;

	[System.NonSerialized] public static string settingsResource = "settings";

	[System.NonSerialized] private static Dictionary<string, string> values;
	[System.NonSerialized] private static bool downloadSucceeded = false;
	[System.NonSerialized] private static System.Action configValuesDownloaded;
	[System.NonSerialized] private static string newLanguageInfo = string.Empty;
	[System.NonSerialized] private static string newLanguageInfoCode = string.Empty;

	public virtual void Awake()
	{
		// One persistent instance; a second one from a reloaded scene removes itself.
		if(instance && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		DownloadConfig();
	}

	/// <summary>
	/// Asks the game's server (MultiplayerWWW.serverUrl) for fresh values; they are applied when
	/// the answer arrives.
	/// </summary>
	public static void DownloadConfig()
	{
		MultiplayerWWW.Get("/config", ApplyDownloadedConfigValues, err => OnConfigDownloadFailed());
	}

	public virtual void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	// ============================================================
	// VALUES
	// ============================================================
	private static Dictionary<string, string> Values()
	{
		if(values == null) {
			TextAsset settings = Resources.Load(settingsResource) as TextAsset;
			if(settings == null) {
				Debug.LogError("GameConfig - no " + settingsResource + ".txt");
				values = new Dictionary<string, string>();
			} else {
				values = ParseValues(settings.text);
			}
		}
		return values;
	}

	private static Dictionary<string, string> ParseValues(string text)
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		foreach(string line in text.Replace("\r\n", "\n").Split('\n')) {
			string l = line.Trim();
			if(l.Length == 0 || l.StartsWith("#"))
				continue;
			int eq = l.IndexOf('=');
			if(eq <= 0)
				continue;
			ret[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim();
		}
		return ret;
	}

	public static bool HaveConfigValue(string key)
	{
		return Values().ContainsKey(key);
	}

	public static string GetConfigValue(string key)
	{
		string val;
		return Values().TryGetValue(key, out val) ? val : string.Empty;
	}

	/// <summary>
	/// "1", "true" and "yes" are true, as is any other non-zero number.
	/// </summary>
	public static bool GetConfigValueAsBool(string key)
	{
		string val = GetConfigValue(key).ToLowerInvariant();
		if(val == "true" || val == "yes")
			return true;
		return GetConfigValueAsInt(key) != 0;
	}

	public static int GetConfigValueAsInt(string key)
	{
		int val;
		return int.TryParse(GetConfigValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : 0;
	}

	/// <summary>
	/// Numbers separated by spaces or commas, e.g. "1 2 3 4".
	/// </summary>
	public static int[] GetConfigValueAsIntArray(string key)
	{
		string[] parts = GetConfigValue(key).Split(new char[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
		int[] ret = new int[parts.Length];
		for(int i = 0; i < parts.Length; i++)
			int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out ret[i]);
		return ret;
	}

	// ============================================================
	// VALUES FROM THE GAME'S SERVER
	// ============================================================
	/// <summary>
	/// The game's server answered with fresh values (text in the form of settings.txt): they
	/// replace the values of the same keys, and the registered callbacks are told.
	/// </summary>
	public static void ApplyDownloadedConfigValues(string text)
	{
		Dictionary<string, string> current = Values();
		foreach(KeyValuePair<string, string> kv in ParseValues(text))
			current[kv.Key] = kv.Value;
		downloadSucceeded = true;
		if(configValuesDownloaded != null)
			configValuesDownloaded();
	}

	/// <summary>
	/// The game's server could not be reached; the values stay as they are.
	/// </summary>
	public static void OnConfigDownloadFailed()
	{
		downloadSucceeded = false;
	}

	public static bool IsCurrentConfigDownloadConnectionSucceeded()
	{
		return downloadSucceeded;
	}

	public static void RegisterConfigValuesDownloadedCallback(System.Action callback)
	{
		configValuesDownloaded -= callback;
		configValuesDownloaded += callback;
	}

	public static void UnregisterConfigValuesDownloadedCallback(System.Action callback)
	{
		configValuesDownloaded -= callback;
	}

	/// <summary>
	/// Drops the downloaded values and reads settings.txt again on the next read.
	/// </summary>
	public static void ReloadLocalValues()
	{
		values = null;
		downloadSucceeded = false;
		newLanguageInfo = string.Empty;
		newLanguageInfoCode = string.Empty;
	}

	// ============================================================
	// VERSION
	// ============================================================
	public static string GetApplicationVersion()
	{
		return Application.version;
	}

	/// <summary>
	/// "major.minor.patch" as one number: "1.2" is 12000, "1.2.3" is 12003; 0 when it is no
	/// version.
	/// </summary>
	public static int GetVersionNumber(string version)
	{
		int[] mul = new int[] { 10000, 1000, 1 };
		string[] parts = version.Split('.');
		int ret = 0;
		for(int i = 0; i < parts.Length && i < mul.Length; i++) {
			int part;
			if(!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out part))
				return 0;
			ret += part * mul[i];
		}
		return ret;
	}

	/// <summary>
	/// The version the server names as the latest ("LatestApplicationVersion"), when it is newer
	/// than this one; else "".
	/// </summary>
	public static string GetNewerApplicationVersionAvailable()
	{
		string latest = GetConfigValue("LatestApplicationVersion");
		if(latest.Length > 0 && GetVersionNumber(latest) > GetVersionNumber(GetApplicationVersion()))
			return latest;
		return string.Empty;
	}

	// ============================================================
	// LANGUAGES
	// ============================================================
	/// <summary>
	/// The languages of "Localizations": "code name" entries separated by ';'.
	/// </summary>
	public static LocalizationInfo[] GetLocalizationsInfo()
	{
		List<LocalizationInfo> ret = new List<LocalizationInfo>();
		foreach(string entry in GetConfigValue("Localizations").Split(';')) {
			string e = entry.Trim();
			if(e.Length == 0)
				continue;
			int sp = e.IndexOf(' ');
			if(sp < 0)
				ret.Add(new LocalizationInfo(e, e));
			else
				ret.Add(new LocalizationInfo(e.Substring(0, sp), e.Substring(sp + 1).Trim()));
		}
		return ret.ToArray();
	}

	/// <summary>
	/// After a language change: the config may hold a notice for that language
	/// ("NewLanguageInfo_<code>"), shown once until the player confirms it.
	/// </summary>
	public virtual void CheckUpdateChangedLanguage(string lan)
	{
		string msg = GetConfigValue("NewLanguageInfo_" + lan);
		if(msg.Length > 0 && PlayerPrefs.GetInt("NewLanguageInfoShown_" + lan, 0) == 0) {
			newLanguageInfo = msg;
			newLanguageInfoCode = lan;
		} else {
			newLanguageInfo = string.Empty;
			newLanguageInfoCode = string.Empty;
		}
	}

	public virtual void OnApplyNewLanguageChange()
	{
		if(newLanguageInfoCode.Length > 0) {
			PlayerPrefs.SetInt("NewLanguageInfoShown_" + newLanguageInfoCode, 1);
			PlayerPrefs.Save();
		}
		newLanguageInfo = string.Empty;
		newLanguageInfoCode = string.Empty;
	}

	public static bool HaveNewLanguageInfo()
	{
		return newLanguageInfo.Length > 0;
	}

	public static string GetNewLanguageInfoMessage()
	{
		return newLanguageInfo;
	}
}

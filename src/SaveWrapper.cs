using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The game's save store on disk: a key/value store where each key is a file of its own (the
/// player's progress is the file "player", Player.savePlayerName) in the folder "saves" under
/// Application.persistentDataPath, apart from the PlayerPrefs that hold options and encrypted
/// values. Changes are kept in memory until Save() writes them.
/// </summary>
public static class SaveWrapper
{
	public static string folderName = "saves";

	// Changes not yet written: a value, or null for a deleted key.
	static Dictionary<string, string> pending = new Dictionary<string, string>();

	static string Folder { get { return Path.Combine(Application.persistentDataPath, folderName); } }
	static string FilePath(string key) { return Path.Combine(Folder, key); }

	public static bool HasKey(string key)
	{
		string value;
		if (pending.TryGetValue(key, out value))
			return value != null;
		return File.Exists(FilePath(key));
	}

	/// <summary>
	/// "" when there is no such key.
	/// </summary>
	public static string GetString(string key)
	{
		string value;
		if (pending.TryGetValue(key, out value))
			return value ?? string.Empty;
		string path = FilePath(key);
		return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : string.Empty;
	}

	public static void SetString(string key, string value)
	{
		pending[key] = value ?? string.Empty;
	}

	public static void SetInt(string key, int value)
	{
		pending[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public static void DeleteKey(string key)
	{
		pending[key] = null;
	}

	/// <summary>
	/// Deletes every key of the store (at the next Save).
	/// </summary>
	public static void DeleteAll()
	{
		foreach (string key in new List<string>(pending.Keys))
			pending[key] = null;
		if (Directory.Exists(Folder))
		{
			foreach (string path in Directory.GetFiles(Folder))
				pending[Path.GetFileName(path)] = null;
		}
	}

	/// <summary>
	/// Writes the changes to disk.
	/// </summary>
	public static void Save()
	{
		if (pending.Count == 0)
			return;
		Directory.CreateDirectory(Folder);
		foreach (KeyValuePair<string, string> change in pending)
		{
			string path = FilePath(change.Key);
			if (change.Value == null)
				File.Delete(path);
			else
				File.WriteAllText(path, change.Value, Encoding.UTF8);
		}
		pending.Clear();
	}
}

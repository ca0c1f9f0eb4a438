using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-game debug console: keeps the last lines logged to it and passes them to the log.
/// </summary>
public class DevConsole
{
	[System.NonSerialized] public static int maxLines = 100;
	[System.NonSerialized] public static List<string> lines = new List<string>();

	public static void Log(string msg)
	{
		lines.Add(msg);
		if(lines.Count > maxLines)
			lines.RemoveAt(0);
		Debug.Log(msg);
	}
}

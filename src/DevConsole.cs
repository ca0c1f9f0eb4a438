using UnityEngine;

/// <summary>
/// The in-game debug console: what is logged to it goes to the log.
/// </summary>
public class DevConsole
{
	public static void Log(string msg)
	{
		Debug.Log(msg);
	}
}

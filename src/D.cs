using UnityEngine;

/// <summary>
/// Short debug log.
/// </summary>
public class D
{
	public static void Log(string msg)
	{
		Debug.Log(msg);
	}
}

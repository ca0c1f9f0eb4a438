using UnityEngine;

/// <summary>
/// Opens a web page outside the game. As a button it opens the url it was given (SetUrl) on Click.
/// </summary>
[System.Serializable]
public class OpenUrl : MonoBehaviour
{
	public string url = string.Empty;

	public static void Open(string link)
	{
		Application.OpenURL(link);
	}

	public virtual void SetUrl(string link)
	{
		url = link;
	}

	public virtual void Click()
	{
		if (url.Length > 0) Open(url);
	}
}

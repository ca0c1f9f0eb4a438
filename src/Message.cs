using UnityEngine;

/// <summary>
/// The hint bar of a mission: Show puts a translated hint in it, Hide takes it away. The state is
/// static; the bar object of the scene shows it.
/// </summary>
[System.Serializable]
public class Message : MonoBehaviour
{
	public GameObject bar;
	public TextMesh text;

	[System.NonSerialized]
	static Message instance;
	[System.NonSerialized]
	static bool shown;
	[System.NonSerialized]
	static string shownText = string.Empty;

	public virtual void Awake()
	{
		instance = this;
		shown = false;
		Refresh();
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			shown = false;
		}
	}

	public static void Show(string key)
	{
		string translated = Trl.Get(key);
		if (shown && translated == shownText)
			return;
		shownText = translated;
		shown = true;
		Refresh();
	}

	public static void Hide()
	{
		if (!shown)
			return;
		shown = false;
		Refresh();
	}

	static void Refresh()
	{
		if (!instance)
			return;
		if (instance.bar)
			instance.bar.SetActive(shown);
		if (instance.text && shown)
		{
			instance.text.text = shownText;
			instance.text.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
}

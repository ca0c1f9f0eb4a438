using UnityEngine;

/// <summary>
/// The dialogue window of a mission: Show opens it with a translated text (and plays its
/// voice-over), ShowTranslated with a text as it is, ShowVictory with a text after which the
/// victory follows (UI_Victory.Victory) when it closes. It stays open until it is closed by a
/// click (the window's click forwarder sends Click to this component) or by Close; a new text
/// replaces the shown one. The state is static, so missions and the tutorial can wait on IsOpen;
/// the window object of the scene shows it. While chestDialogue is set, a shown dialogue gets the
/// chest icon.
/// </summary>
[System.Serializable]
public class Dialogue : MonoBehaviour
{
	public GameObject window;
	public TextMesh text;
	public GameObject chestIcon;

	[System.NonSerialized]
	public static bool chestDialogue;
	[System.NonSerialized]
	static Dialogue instance;
	[System.NonSerialized]
	static bool open;
	[System.NonSerialized]
	static bool chest;
	[System.NonSerialized]
	static bool victoryOnClose;
	[System.NonSerialized]
	static string shownText = string.Empty;

	public virtual void Awake()
	{
		// A new window starts closed.
		instance = this;
		open = false;
		victoryOnClose = false;
		Refresh();
	}

	public virtual void OnDestroy()
	{
		// The window goes with its scene, and so does what it showed.
		if (instance == this)
		{
			instance = null;
			open = false;
			victoryOnClose = false;
		}
	}

	public static void Show(string key)
	{
		Show(key, null);
	}

	public static void Show(string key, AudioClip voice)
	{
		Open(Trl.Get(key), false);
		if (voice)
			VoiceManager.PlayClip(voice);
	}

	public static void ShowTranslated(string text)
	{
		Open(text, false);
	}

	public static void ShowVictory(string key)
	{
		Open(Trl.Get(key), true);
	}

	public static bool IsOpen()
	{
		return open;
	}

	public static void Close()
	{
		if (!open)
			return;
		open = false;
		Refresh();
		if (victoryOnClose)
		{
			victoryOnClose = false;
			UI_Victory.Victory();
		}
	}

	public virtual void Click()
	{
		Close();
	}

	static void Open(string text, bool victory)
	{
		shownText = text;
		chest = chestDialogue;
		open = true;
		victoryOnClose = victoryOnClose || victory;
		Refresh();
	}

	static void Refresh()
	{
		if (!instance)
			return;
		if (instance.window)
			instance.window.SetActive(open);
		if (instance.chestIcon)
			instance.chestIcon.SetActive(open && chest);
		if (instance.text && open)
		{
			instance.text.text = shownText;
			instance.text.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
}

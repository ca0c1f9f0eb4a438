using UnityEngine;

/// <summary>
/// The modal message window: Show(text) with an OK button, or a Yes/No question whose answer goes
/// to the callable given (Call(new object[]{ bool yes })). The window's buttons send OnOk, OnYes
/// or OnNo to this object; Answer(yes) does the same from code. The text and state can be read
/// without a window in the scene.
/// </summary>
[System.Serializable]
public class MessageBox : MonoBehaviour
{
	public GameObject window;
	public TextMesh text;
	public GameObject buttonOk;
	public GameObject buttonYes;
	public GameObject buttonNo;

	static MessageBox instance;
	static Boo.Lang.ICallable onAnswer;
	static string shownText = string.Empty;
	static bool shown;

	public virtual void Awake()
	{
		instance = this;
		onAnswer = null;
		shown = false;
		if (!window) window = gameObject;
		window.SetActive(false);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public static void Show(string text)
	{
		Show(text, false, false, null);
	}

	/// <summary>secondConfirmation is set on the second of two confirmations; it changes nothing here.</summary>
	public static void Show(string text, bool yesNo, bool secondConfirmation, Boo.Lang.ICallable answer)
	{
		shownText = text;
		onAnswer = answer;
		shown = true;
		if (!instance) return;
		if (instance.text)
		{
			instance.text.text = text;
			instance.text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
		if (instance.buttonOk) instance.buttonOk.SetActive(!yesNo);
		if (instance.buttonYes) instance.buttonYes.SetActive(yesNo);
		if (instance.buttonNo) instance.buttonNo.SetActive(yesNo);
		instance.window.SetActive(true);
	}

	public static bool IsShown() { return shown; }
	public static string GetText() { return shown ? shownText : string.Empty; }

	/// <summary>Closes the window; a question's callable gets the answer after it closes, so it may show the next one.</summary>
	public static void Answer(bool yes)
	{
		Boo.Lang.ICallable callback = onAnswer;
		onAnswer = null;
		shown = false;
		if (instance) instance.window.SetActive(false);
		if (callback != null) callback.Call(new object[] { yes });
	}

	public virtual void OnOk() { Answer(true); }
	public virtual void OnYes() { Answer(true); }
	public virtual void OnNo() { Answer(false); }
}

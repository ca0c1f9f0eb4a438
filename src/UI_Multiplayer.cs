using UnityEngine;

/// <summary>
/// The multiplayer match's interface: the finish window, a timed message line, and the way back
/// from a match to the base.
/// </summary>
[System.Serializable]
public class UI_Multiplayer : MonoBehaviour
{
	public GameObject finishWindow;
	public GameObject messageWindow;
	public TextMesh messageText;

	static UI_Multiplayer instance;
	static float messageHideTime;

	public virtual void Awake()
	{
		instance = this;
		if (messageWindow) messageWindow.SetActive(false);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public virtual void Update()
	{
		if (messageWindow && messageWindow.activeSelf && Time.time >= messageHideTime)
			messageWindow.SetActive(false);
	}

	/// <summary>Leaves the match: Player records how, then the current race's base loads.</summary>
	public static void BackFromMissionToBase(eBackFromMulti result)
	{
		Player.BackFromMulti(result);
		LoadingLevel.LoadLevel(Player.GetBaseSceneName((eRace)Player.currentRace), false);
	}

	public static GameObject GetFinishWindow()
	{
		return instance ? instance.finishWindow : null;
	}

	/// <summary>Shows text for the given seconds; a message still showing is replaced only when replace is set.</summary>
	public static void MessageInfo(string text, float seconds, bool replace)
	{
		if (!instance || !instance.messageWindow) return;
		if (instance.messageWindow.activeSelf && !replace) return;
		if (instance.messageText)
		{
			instance.messageText.text = text;
			instance.messageText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
		instance.messageWindow.SetActive(true);
		messageHideTime = Time.time + seconds;
	}
}

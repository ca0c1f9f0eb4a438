using UnityEngine;

/// <summary>
/// The end of a mission. Victory records the win through Player.Victory (a star for the mission
/// when it was played at its own difficulty or harder, the mission's scrolls, the save) and shows
/// the victory window with the mission's stars; Defeat shows the defeat window; FinishTutorial
/// shows the victory window with the given text (the tutorial saves its own completion). A
/// mission ends once: later calls do nothing. Leaving a finished mission (its scene ends) asks
/// AdsManager for an interstitial.
/// </summary>
[System.Serializable]
public class UI_Victory : MonoBehaviour
{
	public GameObject victoryWindow;
	public GameObject defeatWindow;
	public TextMesh victoryText;
	public GameObject[] stars;

	[System.NonSerialized] public static bool shown;
	static bool defeat;
	static UI_Victory instance;

	public virtual void Awake()
	{
		instance = this;
		shown = false;
		defeat = false;
		if (victoryWindow) victoryWindow.SetActive(false);
		if (defeatWindow) defeatWindow.SetActive(false);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
		// Leaving a finished mission is the interstitial's place; AdsManager's delays and remove-ads decide.
		if (shown) AdsManager.ShowFullScreen();
	}

	public static bool IsDefeatVisible()
	{
		return defeat;
	}

	public static void Victory()
	{
		if (shown) return;
		shown = true;
		Player.Victory(Player.GetDifficulty() >= Player.GetDifficultyWithoutOverwrite());
		if (!instance) return;
		if (instance.stars != null)
		{
			int starCount = MissionManager.GetStars(Player.currentMission);
			for (int i = 0; i < instance.stars.Length; i++)
				if (instance.stars[i]) instance.stars[i].SetActive(i < starCount);
		}
		if (instance.victoryWindow) instance.victoryWindow.SetActive(true);
	}

	public static void Defeat()
	{
		if (shown) return;
		shown = true;
		defeat = true;
		if (instance && instance.defeatWindow) instance.defeatWindow.SetActive(true);
	}

	public static void FinishTutorial(string key)
	{
		if (shown) return;
		shown = true;
		if (!instance) return;
		if (instance.victoryText) instance.victoryText.text = Trl.Get(key);
		if (instance.stars != null)
			foreach (GameObject s in instance.stars)
				if (s) s.SetActive(false);
		if (instance.victoryWindow) instance.victoryWindow.SetActive(true);
	}
}

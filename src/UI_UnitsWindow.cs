using UnityEngine;

/// <summary>
/// The player's units panel: its buttons, one a unit slot, show as many slots as the local player
/// has units. Units call UpdateButtons when they appear, die or are removed.
/// </summary>
[System.Serializable]
public class UI_UnitsWindow : MonoBehaviour
{
	public GameObject[] buttons;

	static UI_UnitsWindow instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public virtual void Start()
	{
		UpdateButtons();
	}

	public static void UpdateButtons()
	{
		if (!instance || instance.buttons == null) return;
		int unitCount = UnitManager.CountUnits(Party.GetLocalPlayerParty());
		for (int i = 0; i < instance.buttons.Length; i++)
			if (instance.buttons[i]) instance.buttons[i].SetActive(i < unitCount);
	}
}

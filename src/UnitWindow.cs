using UnityEngine;

/// <summary>
/// The selected unit's window: its name, health, soldiers, attack, armour and moves, and its
/// info text. While a scroll is picked the scroll panel (its description and icon) shows instead.
/// </summary>
[System.Serializable]
public class UnitWindow : MonoBehaviour
{
	public GameObject window;
	public TextMesh nameText;
	public TextMesh statsText;
	public TextMesh infoText;
	public GameObject scrollWindow;
	public TextMesh scrollText;
	public Renderer scrollIcon;

	static UnitWindow instance;
	static Unit unit;

	public virtual void Awake()
	{
		instance = this;
		if (!window) window = gameObject;
		window.SetActive(false);
		if (scrollWindow) scrollWindow.SetActive(false);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public static void Show(Unit u)
	{
		unit = u;
		Show();
	}

	/// <summary>Shows the current unit again with its values now; hides the window when it is gone.</summary>
	public static void Show()
	{
		if (!instance) return;
		if (instance.scrollWindow) instance.scrollWindow.SetActive(false);
		if (!unit)
		{
			instance.window.SetActive(false);
			return;
		}
		if (instance.nameText) instance.nameText.text = unit.uName;
		if (instance.statsText)
			instance.statsText.text = unit.GetHP() + "/" + (int)unit.GetMaxHP() + "\n" + unit.count + "/" + unit.GetMaxCount() + "\n"
				+ (int)unit.GetAttack() + "\n" + (int)unit.armor + "%\n" + unit.moveRange;
		if (instance.infoText) instance.infoText.text = unit.info.Length > 0 ? Trl.Get(unit.info) : string.Empty;
		instance.window.SetActive(true);
	}

	public static void Hide()
	{
		if (!instance) return;
		instance.window.SetActive(false);
		if (instance.scrollWindow) instance.scrollWindow.SetActive(false);
	}

	public static void ShowScroll(string text, Material icon)
	{
		if (!instance || !instance.scrollWindow) return;
		instance.window.SetActive(false);
		if (instance.scrollText) instance.scrollText.text = text;
		if (instance.scrollIcon) instance.scrollIcon.material = icon;
		instance.scrollWindow.SetActive(true);
	}

	public static bool IsVisibleScroll()
	{
		return instance && instance.scrollWindow && instance.scrollWindow.activeSelf;
	}
}

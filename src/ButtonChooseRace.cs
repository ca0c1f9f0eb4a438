using UnityEngine;

/// <summary>
/// The race choice. GetDwarfGameUrl: where builds without the dwarf race send the player for the
/// separate dwarf game (config value DwarfGameUrl); one character or less means none.
/// </summary>
[System.Serializable]
public class ButtonChooseRace : MonoBehaviour
{
	public static string GetDwarfGameUrl()
	{
		return GameConfig.GetConfigValue("DwarfGameUrl");
	}
}

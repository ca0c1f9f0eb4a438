using UnityEngine;

/// <summary>
/// The base's upgrades and market screen. CanShowFreeBonusItemInfo: whether the market, where the
/// free bonus item is offered, may be shown; builds without the in-app shop have none.
/// </summary>
[System.Serializable]
public class UI_Upgrades : MonoBehaviour
{
	public static bool CanShowFreeBonusItemInfo()
	{
		return !Platform.noIAPshop;
	}
}

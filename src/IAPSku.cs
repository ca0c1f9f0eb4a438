using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-app shop catalogue: gem packs (consumable), remove-ads and the race unlocks
/// (non-consumable), and the premium units, one item for each premium UParam with an sku (its
/// price is the first of its skuPrice, e.g. "0.99$/1.99$" gives "$0.99"; allTemplars brings the
/// units it groups). Content is given only through OnPurchasedItem.
/// </summary>
public class IAPSku
{
	public const string sku_hexheroes_gems_5 = "hexheroes_gems_5";
	public const string sku_hexheroes_gems_15 = "hexheroes_gems_15";
	public const string sku_hexheroes_gems_40 = "hexheroes_gems_40";
	public const string sku_hexheroes_remove_ads = "hexheroes_remove_ads";
	public const string sku_hexheroes_unlock_greenskin = "hexheroes_unlock_greenskin";
	public const string sku_hexheroes_unlock_elf = "hexheroes_unlock_elf";
	public const string sku_hexheroes_unlock_dwarf = "hexheroes_unlock_dwarf";

	[System.NonSerialized] private static IAPSkuItem[] fixedItems = new IAPSkuItem[] {
		new IAPSkuItem(sku_hexheroes_gems_5,           true,  "$0.99", 5,  new eUpgrade[0]),
		new IAPSkuItem(sku_hexheroes_gems_15,          true,  "$2.99", 15, new eUpgrade[0]),
		new IAPSkuItem(sku_hexheroes_gems_40,          true,  "$6.99", 40, new eUpgrade[0]),
		new IAPSkuItem(sku_hexheroes_remove_ads,       false, "$1.99", 0,  new eUpgrade[] { eUpgrade.removeAds }),
		new IAPSkuItem(sku_hexheroes_unlock_greenskin, false, "$2.99", 0,  new eUpgrade[] { eUpgrade.greenskin_Race }),
		new IAPSkuItem(sku_hexheroes_unlock_elf,       false, "$2.99", 0,  new eUpgrade[] { eUpgrade.elf_Race }),
		new IAPSkuItem(sku_hexheroes_unlock_dwarf,     false, "$2.99", 0,  new eUpgrade[] { eUpgrade.dwarf_Race })
	};

	public static IAPSkuItem[] GetAllItems()
	{
		List<IAPSkuItem> all = new List<IAPSkuItem>(fixedItems);
		foreach(eUpgrade u in System.Enum.GetValues(typeof(eUpgrade))) {
			UParam param = Upgrades.GetParam((int)u);
			if(!param || !param.premium || param.sku.Length == 0 || FindIn(all, param.sku) != null)
				continue;
			List<eUpgrade> upgrades = new List<eUpgrade>();
			upgrades.Add(u);
			if(u == eUpgrade.allTemplars)
				upgrades.AddRange(UParam.allTemplarsUpgrades);
			all.Add(new IAPSkuItem(param.sku, false, "$" + param.skuPrice.Split('/')[0].Replace("$", string.Empty).Trim(), 0, upgrades.ToArray()));
		}
		return all.ToArray();
	}

	private static IAPSkuItem FindIn(List<IAPSkuItem> items, string sku)
	{
		for(int i = 0; i < items.Count; i++)
			if(items[i].sku == sku)
				return items[i];
		return null;
	}

	/// <summary>
	/// The item with this sku, or null.
	/// </summary>
	public static IAPSkuItem FindItem(string sku)
	{
		return FindIn(new List<IAPSkuItem>(GetAllItems()), sku);
	}

	/// <summary>
	/// True when the item is non-consumable and the player already has all it gives.
	/// </summary>
	public static bool IsNonConsumablePurchased(string sku)
	{
		IAPSkuItem item = FindItem(sku);
		if(item == null || item.consumable)
			return false;
		for(int i = 0; i < item.upgrades.Length; i++)
			if(!Player.HasUpgrade(item.upgrades[i]))
				return false;
		return true;
	}

	/// <summary>
	/// Gives the bought item's content to the player: its gems, and every upgrade it brings that the
	/// player does not have yet (so a restore gives nothing twice).
	/// </summary>
	public static void OnPurchasedItem(IAPSkuItem item)
	{
		if(item.gems > 0)
			Player.AddGems(item.gems);
		for(int i = 0; i < item.upgrades.Length; i++)
			if(!Player.HasUpgrade(item.upgrades[i]))
				Player.AddUpgrade(item.upgrades[i]);
	}
}

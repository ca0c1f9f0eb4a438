/// <summary>
/// One item of the in-app shop: its store id, whether it can be bought again, its price in
/// dollars ("$1.99"), and what it gives: gems and/or upgrades (remove-ads, a race, premium units).
/// </summary>
[System.Serializable]
public class IAPSkuItem
{
	public string sku;
	public bool consumable;
	public string price;
	public int gems;
	public eUpgrade[] upgrades;

	public IAPSkuItem(string _sku, bool _consumable, string _price, int _gems, eUpgrade[] _upgrades)
	{
		this.sku = _sku;
		this.consumable = _consumable;
		this.price = _price;
		this.gems = _gems;
		this.upgrades = _upgrades;
	}
}

using UnityEngine;

/// <summary>
/// An upgrade's buy button in the base: its label shows the price, the store's price for a paid
/// (premium) upgrade, else the gems.
/// </summary>
[System.Serializable]
public class UpgradeButton : MonoBehaviour
{
	public eUpgrade upgrade;
	public TextMesh priceText;

	public virtual void Start()
	{
		UpdatePrice();
	}

	public virtual void UpdatePrice()
	{
		UParam p = Upgrades.GetParam((int)upgrade);
		if (!priceText || !p) return;
		if (p.premium)
			priceText.text = IAPManager.Instance() ? IAPManager.Instance().GetRealPriceInfo(p.sku) : string.Empty;
		else
			priceText.text = string.Empty + p.UpgradePriceGem();
	}
}

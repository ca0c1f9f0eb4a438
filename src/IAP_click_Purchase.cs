using UnityEngine;

/// <summary>
/// A store item's buy button: its label shows the store's price for sku, and a Click asks the
/// store to buy it (IAPManager, which grants the item only when the store reports it paid).
/// </summary>
[System.Serializable]
public class IAP_click_Purchase : MonoBehaviour
{
	public string sku = string.Empty;
	public TextMesh priceText;

	public virtual void Start()
	{
		UpdatePrice();
	}

	public virtual void UpdatePrice()
	{
		if (priceText && IAPManager.Instance()) priceText.text = IAPManager.Instance().GetRealPriceInfo(sku);
	}

	public virtual void Click()
	{
		if (IAPManager.Instance()) IAPManager.Instance().BuySku(sku);
	}
}

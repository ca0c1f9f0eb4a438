// Stand-in for the third-party store modules for Unity IAP (Soomla for Cafe Bazaar, Onet NK): the
// modules route to the same billing stand-in as the standard one (see Purchasing.cs); the stores
// keep the prices and exchange rates the game sets up, and the store shows those prices.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

public class SoomlaPurchasingModule : IPurchasingModule
{
	static readonly SoomlaPurchasingModule instance = new SoomlaPurchasingModule();
	public static SoomlaPurchasingModule Instance() { return instance; }
}

public class OnetNKPurchasingModule : IPurchasingModule
{
	static readonly OnetNKPurchasingModule instance = new OnetNKPurchasingModule();
	public static OnetNKPurchasingModule Instance() { return instance; }
}

public class StoreItemSetup
{
	public decimal price;	// in dollars, as the game's catalogue gives it
}

public static class SoomlaIAPStore
{
	public static int exchangeRateToman;
	public static readonly Dictionary<string, StoreItemSetup> items = new Dictionary<string, StoreItemSetup>();
	public static void SetupPrice(string sku, decimal price, bool consumable) { items[sku] = new StoreItemSetup { price = price }; }
}

public static class OnetNKIAPStore
{
	public static int exchangeRateEGB;
	public static readonly Dictionary<string, StoreItemSetup> items = new Dictionary<string, StoreItemSetup>();
	public static void SetupPrice(string sku, decimal price, bool consumable, string title) { items[sku] = new StoreItemSetup { price = price }; }
}

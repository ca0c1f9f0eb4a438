/*
 * Implements Unity IAP's IStoreListener. Init picks a purchasing module from the Platform flags,
 * registers every IAPSku item and starts UnityPurchasing, which later calls OnInitialized or
 * OnInitializeFailed. PurchaseSku sets purchasingSku, so ProcessPurchase can tell a purchase the
 * player started, reported through OnIAPPurchaseResult, from a restored or unrequested one,
 * reported through OnIAPRestored. Receipts are checked with CrossPlatformValidator unless
 * Platform.amazon, cafeBazaar or onet is set. Each report to IAPManager is skipped if Instance()
 * returns null.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

[System.Serializable]
public class IAPListener : IStoreListener
{
    /// <summary>
    /// Set only by OnInitialized; null before then or after a failed initialization.
    /// </summary>
    private IStoreController controller;
	private IExtensionProvider extensions;

    /// <summary>
    /// initialized becomes true after either callback; initializedSuccess only after OnInitialized.
    /// </summary>
    private bool initialized = false;
    private bool initializedSuccess = false;

    /// <summary>
    /// True from PurchaseSku until that purchase reaches ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    private bool purchasingSku = false;

    private bool restoringTransactions = false;

    /// <summary>
    /// Created on the first validated purchase and reused afterwards.
    /// </summary>
    private CrossPlatformValidator validator;

    public IAPListener()
    {
    }

    public virtual void Init()
    {
        IPurchasingModule module = null;

        if (Platform.cafeBazaar)
            module = SoomlaPurchasingModule.Instance();
        else if (Platform.onet && Platform.onetNK)
            module = OnetNKPurchasingModule.Instance();
        else
            module = StandardPurchasingModule.Instance();

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        IAPSkuItem[] allItems = IAPSku.GetAllItems();

        for (int i = 0; i < allItems.Length; i++) {
            AddSku(builder, allItems[i].sku, allItems[i].consumable);
            // For these flags the IAPSku price string is parsed with "$" removed, so "$1.99"
            // becomes 1.99; a failed parse leaves 0. Both store setups receive every price.
            if (Platform.cafeBazaar || Platform.onet) {
                float priceFloat = 0;
                float.TryParse(allItems[i].price.Replace("$", string.Empty), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out priceFloat);
                SoomlaIAPStore.SetupPrice(allItems[i].sku, (decimal)priceFloat, allItems[i].consumable);
                OnetNKIAPStore.SetupPrice(allItems[i].sku, (decimal)priceFloat, allItems[i].consumable, Trl.Get("tName_" + allItems[i].sku));
            }
        }

        IAPManager.Log("IAP: Listener Init, added items count " + allItems.Length);
        // Initialization finishes later, through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    protected virtual void AddSku(ConfigurationBuilder builder, string sku, bool consumable)
    {
        builder.AddProduct(sku, consumable ? ProductType.Consumable : ProductType.NonConsumable);
    }

    public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IAPManager.Log("IAP: Listener OnInitialized");

        this.controller = controller;
        this.extensions = extensions;

        initialized = true;
        initializedSuccess = true;
    }

    public virtual void OnInitializeFailed(InitializationFailureReason error)
    {
        IAPManager.Log("IAP: Listener OnInitializeFailed " + error);
        initialized = true;
        initializedSuccess = false;
    }

    public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Starts true, so purchases on stores that skip validation are accepted.
        bool validPurchase = true;
        IAPManager.Log("IAP: Listener ProcessPurchase " + e.purchasedProduct.definition.id);

        if (!Platform.amazon && !Platform.cafeBazaar && !Platform.onet) {
            try {
                // Set back to false: only a receipt entry whose product id matches, with or
                // without the "osx_" prefix, makes the purchase valid.
                validPurchase = false;
                
                if (validator == null) {
                    validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityChannelTangle.Data(), Application.identifier);
                }
                var result = validator.Validate(e.purchasedProduct.receipt);

                IAPManager.Log("IAP:  Receipt is valid. Contents:");
                foreach(IPurchaseReceipt productReceipt in result) {
                    IAPManager.Log("IAP:  productReceipt.productID " + productReceipt.productID);
                    IAPManager.Log("IAP:  productReceipt.purchaseDate " + productReceipt.purchaseDate);
                    IAPManager.Log("IAP:  productReceipt.transactionID " + productReceipt.transactionID);

                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (null != google) {
                        IAPManager.Log("IAP:  google.purchaseState " + google.purchaseState);
                        IAPManager.Log("IAP:  google.purchaseToken " + (string.IsNullOrEmpty(google.purchaseToken) ? "(none)" : "(hidden)"));
                    }

                    UnityChannelReceipt unityChannel = productReceipt as UnityChannelReceipt;
                    if (null != unityChannel) {
                        IAPManager.Log("IAP:  unityChannel.productID " + unityChannel.productID);
                        IAPManager.Log("IAP:  unityChannel.purchaseDate " + unityChannel.purchaseDate);
                        IAPManager.Log("IAP:  unityChannel.transactionID " + unityChannel.transactionID);
                    }
                    
                    AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                    if (null != apple) {
                        IAPManager.Log("IAP:  apple.originalTransactionIdentifier " + apple.originalTransactionIdentifier);
                        IAPManager.Log("IAP:  apple.subscriptionExpirationDate " + apple.subscriptionExpirationDate);
                        IAPManager.Log("IAP:  apple.cancellationDate " + apple.cancellationDate);
                        IAPManager.Log("IAP:  apple.quantity " + apple.quantity);
                    }

                    if (productReceipt.productID == e.purchasedProduct.definition.id || productReceipt.productID == "osx_" + e.purchasedProduct.definition.id) validPurchase = true;
                }
            }
            catch (IAPSecurityException) {
                IAPManager.Log("IAP:  Invalid receipt, not unlocking content");
                validPurchase = false;
            }
        }

        // During a restore, or with no purchase pending from PurchaseSku, only valid purchases are
        // reported, as restored. Otherwise the pending flag is cleared and the result is reported
        // with its validity.
        if (restoringTransactions || !purchasingSku ) {
            if (validPurchase && IAPManager.Instance()) IAPManager.Instance().OnIAPRestored(
                e.purchasedProduct.definition.id);
        }
        else {
            purchasingSku = false;
            if (IAPManager.Instance()) IAPManager.Instance().OnIAPPurchaseResult(e.purchasedProduct.definition.id, validPurchase);
        }

        // Complete tells Unity IAP the transaction is finished, whether or not it was valid.
        return PurchaseProcessingResult.Complete;
    }

    public virtual void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        IAPManager.Log("IAP: Listener OnPurchaseFailed " + i.definition.id + " " + p);
        // Failures are forwarded only for purchases started through PurchaseSku.
        if (purchasingSku) {
            purchasingSku = false;
            if (IAPManager.Instance()) IAPManager.Instance().OnIAPPurchaseResult(i.definition.id, false);
        }
    }
    
    public virtual bool IsInitialized()
    {
        return initialized;
    }

    public virtual bool IsInitializedSuccess()
    {
        return initializedSuccess;
    }

    public virtual void PurchaseSku(string sku)
    {
        // Before a successful initialization the request is dropped, and IAPManager gets no
        // result.
        if (!initializedSuccess) return;
        if (controller == null) return;
        
        purchasingSku = true;

        controller.InitiatePurchase(sku);
    }

    public virtual string GetRealPrice(string sku)
    {
        if (!IsInitializedSuccess()) return string.Empty;
        // Returns the store's localized price string, or empty if the sku is not found.
        for (int i = 0; i < controller.products.all.Length; i++) {
            if (sku == controller.products.all[i].definition.id) {
                return controller.products.all[i].metadata.localizedPriceString;
            }
        }
        return string.Empty;
    }

    public virtual void RestorePurchases()
    {
        IAPManager.Log("IAP: Listener RestorePurchases");
        // A second request during a restore is ignored, and OnIAPRestoreFinished is not called for
        // it.
        if (restoringTransactions) {
            return;
        }
        // Without a working store, IAPManager is told at once that the restore finished.
        if (!initializedSuccess || extensions == null) {
            if (IAPManager.Instance()) IAPManager.Instance().OnIAPRestoreFinished();
            return;
        }

        // The store sends each owned product to ProcessPurchase while restoringTransactions is
        // set, then calls OnTransactionsRestored.
        restoringTransactions = true;
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
    }

    protected virtual void OnTransactionsRestored(bool success)
    {
        IAPManager.Log("IAP: Listener OnTransactionsRestored " + success);
        // Cleared before notifying, so later ProcessPurchase calls count as restores only if no
        // purchase from PurchaseSku is pending.
        restoringTransactions = false;
        if (IAPManager.Instance()) IAPManager.Instance().OnIAPRestoreFinished();
    }
}

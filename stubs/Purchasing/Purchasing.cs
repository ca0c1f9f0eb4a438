// Stand-in for Unity IAP (UnityEngine.Purchasing, old 1.x API) over a billing stand-in that
// answers "unpaid": UnityPurchasing.Initialize initialises with the products the game configured,
// and every purchase fails as declined, unless a test's own call has set that product paid
// (StandInStore.SetPaid), in which case the purchase goes to ProcessPurchase with a receipt.
// Callbacks come synchronously, from inside the game's own call.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreExtension { }
	// Restore of owned products: the store sends each to ProcessPurchase, then calls back (success).
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString ?? ""; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public IPurchasingModule module { get; private set; }
		ConfigurationBuilder(IPurchasingModule module) { this.module = module; }
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(first); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if(builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			Product[] all = builder.products.ConvertAll(d => new Product(d, new ProductMetadata(StandInStore.GetPrice(d.id, builder.module)))).ToArray();
			listener.OnInitialized(new StandInStore.Controller(listener, new ProductCollection(all)), new StandInStore.Extensions());
		}
	}

	// The billing stand-in. Test hooks: SetPaid(id) pays for one purchase of the product, Reset
	// forgets it. A third-party store module shows the price the game set up with it, the standard
	// store none.
	public static class StandInStore
	{
		static readonly Dictionary<string, int> paid = new Dictionary<string, int>();
		static int nextTransaction = 1;

		public static void SetPaid(string productId) { int n; paid.TryGetValue(productId, out n); paid[productId] = n + 1; }
		public static void Reset() { paid.Clear(); }
		internal static string GetPrice(string productId, IPurchasingModule module)
		{
			StoreItemSetup s = null;
			if(module is SoomlaPurchasingModule) SoomlaIAPStore.items.TryGetValue(productId, out s);
			else if(module is OnetNKPurchasingModule) OnetNKIAPStore.items.TryGetValue(productId, out s);
			return s != null ? "$" + s.price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "";
		}

		static bool TakePaid(string productId)
		{
			int n;
			if(!paid.TryGetValue(productId, out n) || n <= 0) return false;
			if(n == 1) paid.Remove(productId); else paid[productId] = n - 1;
			return true;
		}

		// Restore: nothing was bought from this store in an earlier run, so it brings nothing back.
		internal class Extensions : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
			public void RestoreTransactions(Action<bool> callback) { if(callback != null) callback(true); }
		}

		internal class Controller : IStoreController
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; private set; }
			public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				if(product == null) { listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata("")), PurchaseFailureReason.ProductUnavailable); return; }
				if(!TakePaid(productId)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
				product.transactionID = "standin-" + nextTransaction++;
				product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

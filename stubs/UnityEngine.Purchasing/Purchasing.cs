// Stand-in for Unity IAP (UnityEngine.Purchasing): the library's calls that the game makes. Billing answers
// unpaid: every purchase fails, unless a test's own StoreStandIn.PayNext() came first. Receipts last one run (the products live as long as the game).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public static class StoreStandIn
	{
		static int paid;

		public static void PayNext() => paid++;
		internal static void Forget() => paid = 0;   // a new run: nothing paid

		internal static bool Pay()
		{
			if (paid == 0) return false;
			paid--;
			return true;
		}
	}

	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { }
	public interface IExtensionProvider { }
	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> Products = new List<Product>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
		public bool hasReceipt;
	}

	public class ProductCollection
	{
		public Product[] all;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// OnInitialized runs before Initialize returns and gets null extensions; Unity IAP
			// calls back later with an extension provider.
			listener.OnInitialized(new Controller { listener = listener, products = new ProductCollection { all = builder.Products.ToArray() } }, null);
		}

		class Controller : IStoreController
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(string productId)
			{
				Product product = products.all.First(p => p.definition.id == productId);
				// The listener hears the outcome before InitiatePurchase returns; Unity IAP
				// reports it later, once the store answers.
				if (!StoreStandIn.Pay())
				{
					Engine.Out.WriteLine("purchase " + productId + ": failed (unpaid)");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.hasReceipt = true;
				Engine.Out.WriteLine("purchase " + productId + ": paid");
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
		}
	}
}

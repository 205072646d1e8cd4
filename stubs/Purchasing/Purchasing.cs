// Stand-in for Unity IAP (UnityEngine.Purchasing, billing not rebuilt): purchases answer unpaid unless a test approves one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
  public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
  public enum ProductType { Consumable }
  public enum PurchaseProcessingResult { Complete }
  public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, PaymentDeclined }
  public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

  public interface IExtensionProvider { }

  public interface IGooglePlayConfiguration {
    void SetPublicKey(string key);
  }

  public static class GooglePlay {
    public const string Name = "GooglePlay";
  }

  public interface IStoreListener {
    void OnInitializeFailed(InitializationFailureReason error);
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
  }

  public interface IStoreController {
    ProductCollection products { get; }
    void InitiatePurchase(Product product, string payload = "");
  }

  public class PurchaseEventArgs {
    public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    public Product purchasedProduct { get; private set; }
  }

  public class ProductDefinition {
    public ProductDefinition(string id, string storeSpecificId, ProductType type) {
      this.id = id;
      this.storeSpecificId = storeSpecificId;
      this.type = type;
    }
    public string id { get; private set; }
    public string storeSpecificId { get; private set; }
    public ProductType type { get; private set; }
  }

  public class ProductMetadata {
    public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice) {
      localizedPriceString = priceString;
      localizedTitle = title;
      localizedDescription = description;
      isoCurrencyCode = currencyCode;
      this.localizedPrice = localizedPrice;
    }
    public string localizedPriceString { get; private set; }
    public string localizedTitle { get; private set; }
    public string localizedDescription { get; private set; }
    public string isoCurrencyCode { get; private set; }
    public decimal localizedPrice { get; private set; }
  }

  public class Product {
    internal Product(ProductDefinition definition, ProductMetadata metadata) {
      this.definition = definition;
      this.metadata = metadata;
    }
    public ProductDefinition definition { get; private set; }
    public ProductMetadata metadata { get; private set; }
    public bool availableToPurchase { get; internal set; }
    public string receipt { get; internal set; }
    public string transactionID { get; internal set; }
  }

  public class ProductCollection {
    internal ProductCollection(Product[] all) { this.all = all; }
    public Product[] all { get; private set; }
  }

  public class IDs : IEnumerable<KeyValuePair<string, string>> {
    readonly Dictionary<string, string> _idByStore = new Dictionary<string, string>();
    public void Add(string id, params string[] stores) {
      foreach (var store in stores) _idByStore[store] = id;
    }
    internal string For(string store, string fallback) { return _idByStore.TryGetValue(store, out var id) ? id : fallback; }
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _idByStore.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  // Whatever useFakeStoreUIMode says, there is no store dialog here.
  public class StandardPurchasingModule {
    public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    public FakeStoreUIMode useFakeStoreUIMode { get; set; }
  }

  public class ConfigurationBuilder {
    internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

    public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

    public T Configure<T>() { return (T)(object)new GooglePlayConfiguration(); }

    public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null) {
      definitions.RemoveAll(d => d.id == id);
      definitions.Add(new ProductDefinition(id, storeIDs == null ? id : storeIDs.For(GooglePlay.Name, id), type));
      return this;
    }

    class GooglePlayConfiguration : IGooglePlayConfiguration {
      public void SetPublicKey(string key) { }
    }
  }

  public static class UnityPurchasing {
    static readonly List<Action> _nextFrame = new List<Action>();
    static string _approvedReceipt;
    static int _transactions;

    static UnityPurchasing() {
      EngineLoop.RxTick += () => {
        var due = _nextFrame.ToArray();
        _nextFrame.Clear();
        foreach (var answer in due) answer();
      };
      EngineLoop.Resetting += () => {
        _nextFrame.Clear();
        _approvedReceipt = null;
      };
    }

    // Initialization answers at once, with the builder's products priced as Unity's fake store prices them.
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
      var products = builder.definitions.Select(d => new Product(d,
        new ProductMetadata("$0.01", "Fake title for " + d.id, "Fake description for " + d.id, "USD", 0.01m)) { availableToPurchase = true });
      listener.OnInitialized(new StoreController(listener, new ProductCollection(products.ToArray())), new ExtensionProvider());
    }

    // Test hook: the next InitiatePurchase is approved with this receipt (written by the test) instead of declined.
    public static void ApproveNextPurchase(string receipt) { _approvedReceipt = receipt; }

    class ExtensionProvider : IExtensionProvider { }

    // A purchase answers on the next frame, as a store would after its dialog.
    class StoreController : IStoreController {
      readonly IStoreListener _listener;

      public StoreController(IStoreListener listener, ProductCollection products) {
        _listener = listener;
        this.products = products;
      }

      public ProductCollection products { get; private set; }

      public void InitiatePurchase(Product product, string payload = "") {
        if (product == null) {
          Debug.LogError("InitiatePurchase: unknown product");
          return;
        }
        var receipt = _approvedReceipt;
        _approvedReceipt = null;
        _nextFrame.Add(() => {
          if (receipt == null) {
            _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            return;
          }
          product.receipt = receipt;
          product.transactionID = "test-transaction-" + ++_transactions;
          _listener.ProcessPurchase(new PurchaseEventArgs(product));
        });
      }
    }
  }
}

/*
 * Describes a shop product and how it is paid for. Products priced in virtual currency carry an
 * in-game cost, while those paid with real money carry app-store details instead. Each constructor
 * accepts only its own kind, checked against currencyType. AppStoreProductDetails falls back to
 * its stored USD cost and the "USD" code until a Unity IAP Product is attached, then reads the
 * product's localized metadata.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ProductDetails {
  public ProductDetails(Product product, CurrencyType productType, int bundleSize, CurrencyType currencyType, int cost) {
    if (currencyType == CurrencyType.Real) {
      throw new UnityException("extra info needed for real items");
    }
    Product = product;
    ProductType = productType;
    BundleSize = bundleSize;
    CurrencyType = currencyType;
    _virtualCost = cost;
  }
  public ProductDetails(Product product, CurrencyType productType, int bundleSize, CurrencyType currencyType, string androidId, string savings, decimal costUsd) {
    if (currencyType != CurrencyType.Real) {
      throw new UnityException("extra info not needed for real items");
    }
    Product = product;
    ProductType = productType;
    BundleSize = bundleSize;
    CurrencyType = currencyType;

    _appStoreProductDetails = new AppStoreProductDetails(androidId, savings, costUsd);
  }

  public Product Product  {
    get; private set;
  }
  public CurrencyType ProductType {
    get; private set;
  }

  public CurrencyType CurrencyType { get; private set; }

  /// <summary>
  /// Null for real-money products, so VirtualCost throws InvalidOperationException for them.
  /// </summary>
  private int? _virtualCost;
  public int VirtualCost {
    get {
      return _virtualCost.Value;
    }
  }
  public int BundleSize { get; private set; }

  public bool IsAppStoreItem {
    get {
      return CurrencyType == CurrencyType.Real;
    }
  }

  /// <summary>
  /// Null for virtual-currency products, so AppStoreDetails throws for them.
  /// </summary>
  private AppStoreProductDetails _appStoreProductDetails;
  public AppStoreProductDetails AppStoreDetails {
    get {
      if (_appStoreProductDetails == null) {
        throw new UnityException("missing apps store product details");
      }
      return _appStoreProductDetails;
    }
  }
}

public class AppStoreProductDetails {
  public AppStoreProductDetails(string androidId, string savings, decimal costUsd) {
    AndroidId = androidId;
    Savings = savings;
    _costUsd = costUsd;
  }

  public string Savings { get; private set; }
  public string AndroidId { get; private set; }

  /// <summary>
  /// Null until SetIapProduct or InitializeWithProduct is called; both assign this same field.
  /// </summary>
  UnityEngine.Purchasing.Product _product;

  public decimal LocalizedPrice {
    get {
      return _product != null ? _product.metadata.localizedPrice : _costUsd;
    }
  }

  public decimal CostUsd {
    get {
      return _costUsd;
    }
  }

  private decimal _costUsd;

  private string _costLocalized;

  public string CurrencyCode {
    get {
      return _product != null ? _product.metadata.isoCurrencyCode : "USD";
    }
  }

  public void SetIapProduct(UnityEngine.Purchasing.Product product) {
    this._product = product;
  }


  public string Cost {
    get {
      // The fallback formats the decimal in the current culture after a dollar sign, e.g. 0.99
      // becomes "$0.99".
      return _product != null ? _product.metadata.localizedPriceString : "$" + _costUsd;
    }
  }

  public UnityEngine.Purchasing.Product IapProduct {
    get {
      return this._product;
    }
  }


  public void InitializeWithProduct(UnityEngine.Purchasing.Product product) {
    this._product = product;
  }
}

/*
 * Keeps the catalog of purchasable products, built once in the constructor, and handles buying
 * them. Each entry is either a real-money store item or a virtual item paid for with gold.
 * InitializeStore registers the store items with Unity IAP, and OnInitialized copies store data
 * back into the catalog and announces it through OnProductDetailsUpdate. Purchase sends store
 * items to the store controller, which needs a finished initialization, and ProcessPurchase then
 * unpacks the receipt. Virtual items go straight to FulfillOrder, which charges the selected team,
 * credits the bundle, records it, notifies OnPurchaseApproved and saves.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UniRx;

public class Products : IStoreListener
{
    public IObservable<Unit> OnProductDetailsUpdate { get { return _onProductDetailsUpdate; } }
    /// <summary>
    /// Emits once each time store initialization succeeds, after the store data has been copied
    /// into every catalog entry, so subscribers can reread AllProducts.
    /// </summary>
    public Subject<Unit> _onProductDetailsUpdate = new Subject<Unit>();
    /// <summary>
    /// Set only when initialization fails with PurchasingUnavailable and never cleared; after that
    /// Purchase returns without doing anything for store items.
    /// </summary>
    private bool _isBillingDisabled;

    private static Products _Inst;
    /// <summary>
    /// The first access creates the instance, which runs the constructor and builds the whole
    /// catalog.
    /// </summary>
    public static Products Inst // lazy property pattern
    {
        get
        {
            if( _Inst == null )
                _Inst = new Products();
            return _Inst;
        }
    }

    public IEnumerable<ProductDetails> AllProducts { get { return _details.Values; }}
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for any product the constructor did not
    /// add.
    /// </summary>
    public ProductDetails Details(Product product) { return _details[product]; }

    /// <summary>
    /// Linear scan over the catalog; only store items are compared, so virtual products never
    /// match. An unknown SKU throws, and that exception leaves the store callback that called this.
    /// </summary>
    private Product FromAndroidSku(string SKU)
    {
        foreach(var pair in _details)
        {
            if(pair.Value.IsAppStoreItem && pair.Value.AppStoreDetails.AndroidId == SKU)
                return pair.Key;
        }
        
        throw new UnityException("unknown android sku: " + SKU);
    }

    #region Cash
    /// <summary>
    /// AddProduct assigns by key, so adding a product twice keeps only the last registration.
    /// </summary>
    private Dictionary<Product, ProductDetails> _details = new Dictionary<Product, ProductDetails>();
    
    public Products()
    {
        // The six-argument overload makes real-money items, for example Gold_2 gives 140 gold for
        // 1.99 USD with no savings label.
        AddProduct(Product.Gold_2, CurrencyType.Gold,140,"mirevik.leaguefootball.gold2",string.Empty,1.99M);
        AddProduct(Product.Gold_5, CurrencyType.Gold,370,"mirevik.leaguefootball.gold5","5%",4.99M);
        AddProduct(Product.Gold_10, CurrencyType.Gold,800,"mirevik.leaguefootball.gold10","14%",9.99M);
        AddProduct(Product.Gold_20, CurrencyType.Gold,1700,"mirevik.leaguefootball.gold20","21%",19.99M);
        AddProduct(Product.Gold_50, CurrencyType.Gold,5400,"mirevik.leaguefootball.gold50","28%",49.99M);
        AddProduct(Product.Gold_100, CurrencyType.Gold,9500,"mirevik.leaguefootball.gold100","35%",99.99M);
        
        // The five-argument overload makes virtual items, for example Stamina_1 gives 80 stamina
        // for 20 gold.
        AddProduct(Product.Stamina_1, CurrencyType.Stamina, 80, CurrencyType.Gold,20);
        AddProduct(Product.Stamina_2, CurrencyType.Stamina, 80, CurrencyType.Gold,20);
        AddProduct(Product.Stamina_3, CurrencyType.Stamina, 80, CurrencyType.Gold,25);
        AddProduct(Product.Stamina_4, CurrencyType.Stamina, 80, CurrencyType.Gold,25);
        AddProduct(Product.Stamina_5, CurrencyType.Stamina, 80, CurrencyType.Gold,40);
        AddProduct(Product.Stamina_6, CurrencyType.Stamina, 80, CurrencyType.Gold,60);
        AddProduct(Product.Stamina_7, CurrencyType.Stamina, 80, CurrencyType.Gold,60);
           
        // For example Cash_1 credits 26500 cash and charges 20 gold in FulfillOrder.
        AddProduct(Product.Cash_1, CurrencyType.Cash, 26500, CurrencyType.Gold,20);
        AddProduct(Product.Cash_2, CurrencyType.Cash, 27000, CurrencyType.Gold,20);
        AddProduct(Product.Cash_3, CurrencyType.Cash, 27500, CurrencyType.Gold,40);
        AddProduct(Product.Cash_4, CurrencyType.Cash, 28000, CurrencyType.Gold,40);
        AddProduct(Product.Cash_5, CurrencyType.Cash, 28500, CurrencyType.Gold,40);
        AddProduct(Product.Cash_6, CurrencyType.Cash, 29000, CurrencyType.Gold,40);
        AddProduct(Product.Cash_7, CurrencyType.Cash, 29500, CurrencyType.Gold,100);
        AddProduct(Product.Cash_8, CurrencyType.Cash, 30000, CurrencyType.Gold,100);
        AddProduct(Product.Cash_9, CurrencyType.Cash, 30500, CurrencyType.Gold,100);
        AddProduct(Product.Cash_10, CurrencyType.Cash, 31000, CurrencyType.Gold,100);        
    }
    
    private void AddProduct(Product product, CurrencyType type, int bundleSize, CurrencyType currencyType, int cost)
    {
        _details[product] = new ProductDetails(product, type, bundleSize, currencyType, cost);
    }
    
    private void AddProduct(Product product, CurrencyType type, int bundleSize, string androidId, string savings, decimal costUsd)
    {
        // Payment currency is always CurrencyType.Real for this overload.
        _details[product] = new ProductDetails(product, type, bundleSize, CurrencyType.Real, androidId, savings, costUsd);
    }

    #endregion
    
    /// <summary>
    /// Fires from FulfillOrder after the team has been credited and the purchase recorded, before
    /// the save to disk.
    /// </summary>
    private Subject<Product> _onPurchaseApproved = new Subject<Product>();
    public IObservable<Product> OnPurchaseApproved { get { return _onPurchaseApproved; } }

    private string PlayServicesKey {
        get {
            return "GOOGLE_PLAY_PUBLIC_KEY_PLACEHOLDER";
        }
    }

    public bool HasInitializedStore { get; private set; }
    public bool IsInitializingStore { get; private set; }
    IStoreController _controller;

    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        // HasInitializedStore stays false here, so clearing this flag lets a later InitializeStore
        // call try again.
        IsInitializingStore = false;

        switch(error)
        {
        case  InitializationFailureReason.AppNotKnown: Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
            break;
        case InitializationFailureReason.PurchasingUnavailable: Debug.LogError("Billing disabled!");
            _isBillingDisabled = true;
            break;
        case InitializationFailureReason.NoProductsAvailable: Debug.LogError("No products available for purchase!");
            break;
        }
    }

    public void InitializeStore()
    {
        // Makes repeated calls do nothing while an initialization is pending or after one has
        // succeeded.
        if(HasInitializedStore || IsInitializingStore)
            return;

        IsInitializingStore = true;
            var module = StandardPurchasingModule.Instance();
            module.useFakeStoreUIMode = Launcher.Inst.FakeStoreUiMode;
            
        var builder=ConfigurationBuilder.Instance(module);
        
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(PlayServicesKey);
            
        // Each store item is registered as a consumable under its Android ID, mapped to Google
        // Play. That same ID later comes back as the definition id that FromAndroidSku resolves.
        foreach(var pair in _details)
        {
            if(pair.Value.IsAppStoreItem)
                builder.AddProduct( pair.Value.AppStoreDetails.AndroidId, ProductType.Consumable, new IDs{ {pair.Value.AppStoreDetails.AndroidId, GooglePlay.Name} } );
        }
        
        // The call returns at once; the result arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IsInitializingStore = false;
        HasInitializedStore = true;

        _controller = controller;
        
        Debug.Log("product retrieve success");
                
        // Each product the store returns is matched back to its catalog entry by id. An id that is
        // not in the catalog throws, and the update event is then not raised.
        foreach(var product in controller.products.all)
        {
            Details(FromAndroidSku(product.definition.id)).AppStoreDetails.InitializeWithProduct(product);
        }
        
        _onProductDetailsUpdate.OnNext(Unit.Default);
    }

    void IStoreListener.OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureReason p)
    {                          
        // The three expected reasons only go to analytics; any other reason is also logged as an
        // error.
        if(p == PurchaseFailureReason.PaymentDeclined)
            Analytics.LogEvent("purchase", "payment declined", i.definition.id);
        else if(p == PurchaseFailureReason.PurchasingUnavailable)
            Analytics.LogEvent("purchase", "purchasing unavailable", i.definition.id);
        else if(p == PurchaseFailureReason.UserCancelled)
            Analytics.LogEvent("purchase", "user cancelled", i.definition.id);
        else
        {
            Analytics.LogEvent("purchase", "error - "+p, i.definition.id);
            Debug.LogError("purchase failed for " + i.definition.id + " " + p);
        }
    }

    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
    {
        //      receipt is a json blob. inside contains Payload which is a further json blob
        //      holding json, signature and optionally developerPayload, itself a json blob
        //      from which we can figure out the purchase context
        var receipt = e.purchasedProduct.receipt;
        // The receipt is parsed in layers, and each indexer below throws if its key is missing.
        var rawJson = Json.Deserialize( receipt ) as Dictionary<string,object>;
        
        Debug.Log("purchase recipt:\n" + receipt);
        var transactionId = (string)rawJson["TransactionID"];    //      transaction id    
        var payload = (string)rawJson["Payload"];
        var googlePayload = Json.Deserialize(payload) as Dictionary<string,object>;
        var purchaseData = (string)googlePayload["json"];       //      receipt json data    
        var signature = (string)googlePayload["signature"];     //      receipt signature
        var purchaseContext = string.Empty;
        
        // The purchaseContext key read here matches the one Purchase serializes into the payload
        // it passes to InitiatePurchase.
        if(googlePayload.ContainsKey("developerPayload"))
        {
            var developerPayload = Json.Deserialize( (string)googlePayload["developerPayload"] ) as Dictionary<string,object>;
            if(developerPayload.ContainsKey("purchaseContext"))
            {
                purchaseContext = (string)developerPayload["purchaseContext"];
            }
        }
        
        // Fulfillment always gets a non-empty context, falling back to "unknown".
        if(string.IsNullOrEmpty(purchaseContext))
        {
            Debug.LogWarning("unknown purchase context: " + receipt);
            purchaseContext = "unknown";
        }
        
        FulfillOrder( FromAndroidSku( e.purchasedProduct.definition.id ), purchaseContext, transactionId, purchaseData, signature );
        
        // Complete is reached only if FulfillOrder did not throw, and it tells Unity IAP that the
        // purchase has been handled.
        return PurchaseProcessingResult.Complete;
    }
     
    /// <summary>
    /// analyticsName is used both as the store purchase context and as the analytics label.
    /// </summary>
    public void Purchase(Product purchase, string analyticsName)
    {        
        var details = Details(purchase);
        if(details == null)
            Debug.LogError("unable to look up product details for " + purchase);
        
        if(details.IsAppStoreItem)
        {
            // Returns without a log or callback, so the caller gets no signal that nothing
            // happened.
            if(_isBillingDisabled)
            {
                return;
            }
            else
            {
                var data = new Dictionary<string,object>(){ {"purchaseContext",analyticsName} };
                var payload = Json.Serialize(data);
                
                // The controller is null until OnInitialized has run.
                if(_controller==null)
                {
                    Debug.LogError("_controller not initialied");
                    return;
                }
                    
                _controller.InitiatePurchase(details.AppStoreDetails.IapProduct, payload);
            }
        }
        else
        {
            // Virtual items skip the store and are charged and credited at once.
            FulfillOrder(purchase, analyticsName);
        }
    }
    
    /// <summary>
    /// The receipt arguments keep their empty defaults on the virtual path and are used only to log
    /// store purchases.
    /// </summary>
    void FulfillOrder(Product purchase, string analyticsName, string transactionId = "", string receipt = "", string signature = "")
    {        
        var details = Details(purchase);
        var teamData = TeamManager.Selected;
        
        // Store items are already paid for, so they are only logged. Virtual items spend the
        // currency that matches their cost type, for example Cash_1 spends 20 gold.
        if(details.IsAppStoreItem)
            Analytics.LogActualPurchase(purchase, analyticsName, transactionId, receipt, signature);
        else if(details.CurrencyType == CurrencyType.Cash)
            teamData.SpendCash( details.VirtualCost );
        else if(details.CurrencyType == CurrencyType.Gold)
            teamData.SpendGold( details.VirtualCost );
        
        // The product's own type decides what is credited; any other type throws before the
        // purchase is recorded, the event fires or the data is saved.
        if(details.ProductType == CurrencyType.Cash)
            teamData.AddCash( details.BundleSize );
        else if(details.ProductType == CurrencyType.Gold)
            teamData.AddGold( details.BundleSize );
        else if(details.ProductType == CurrencyType.Stamina)
            teamData.AddStamina( details.BundleSize );
        else
            throw new UnityException("unknown product type: " + details.ProductType);
            
        teamData.RecordPurchase(purchase);
        _onPurchaseApproved.OnNext(purchase);

        // Saving comes last so that the spend, credit and record are written together.
        TeamManager.SaveToDisk();
    }
}

/*
 * Handles in-app purchases through Unity IAP, with one lazily created instance acting as the store
 * listener. getInstance runs init, which restores the ad-free flag from a stored expiry date and,
 * while no store controller exists, registers the coin packs and the no-ads subscription with the
 * store. Buying only proceeds after OnInitialized has stored the shared controller. The store then
 * calls ProcessPurchase, which either asks the server to add coins or starts a 31-day ad-free
 * period. Config.OS picks the product table: android and windows use PRICES, and any other value
 * uses PRICES_IOS.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using System;
using System.Collections.Generic;

using Oblalin.Client;

using Elnovex;
using System.Text;
using System.Globalization;

public class Billing : IStoreListener {
    private static Billing instance = null;

    /// <summary>
    /// Set by init when a stored expiry date is still ahead, or by a processed subscription
    /// purchase; nothing in this class sets it back to false.
    /// </summary>
    public bool adsDisabled = false;

    /// <summary>
    /// Set true when the store finishes initializing, when an iOS or macOS restore reports back,
    /// and after each processed purchase.
    /// </summary>
    public bool restored = false;

    private bool debug = false;

    /// <summary>
    /// Store product id mapped to coins granted and listed price. These keys are registered with
    /// the store, and getProductIDByIndex walks them in enumeration order.
    /// </summary>
    public static Dictionary<string, IAPItem> PRICES = new Dictionary<string, IAPItem>(){
        { "monopoli_coins_10" , new IAPItem( 10, 0.99f ) },
        { "monopoli_coins_25" , new IAPItem( 25,  1.99f ) },
        { "monopoli_coins_60" , new IAPItem( 60,  3.99f ) },
        { "monopoli_coins_160", new IAPItem(160,  8.99f) }
    };

    /// <summary>
    /// Same packs under other ids, with counts and prices matching PRICES entry for entry.
    /// </summary>
    public static Dictionary<string, IAPItem> PRICES_IOS = new Dictionary<string, IAPItem>(){
        { "oblalin_coins10"  , new IAPItem( 10, 0.99f ) },
        { "oblalin_coins25"  , new IAPItem( 25,  1.99f ) },
        { "oblalin_coins60"  , new IAPItem( 60,  3.99f ) },
        { "oblalin_coins160" , new IAPItem(160,  8.99f) }
    };

    private ModelLocator _model = ModelLocator.getInstance();
    static IStoreController m_StoreController;
    static IExtensionProvider m_StoreExtensionProvider;

    public static string kProductIDSubscription = "no_ads_subscription_cheap";

    static string kProductNameAppleSubscription = "no_ads_subscription_cheap";

    static string kProductNameGooglePlaySubscription = "no_ads_subscription_cheap";

    public static Billing getInstance()
    {
        if( instance == null )
        {
            instance = new Billing();
            instance.init();
        }
        return instance;
    }

    public void init()
    {
        // With IAP disabled, init neither loads the ad-free date nor sets up the store, so later
        // buy and restore calls fail their initialization checks.
        if( !Config.ENABLE_IAP )
        {
            return;
        }

        string adsDisabledTo = PlayerPrefs.GetString("adsDisabledTo", string.Empty);
        if (adsDisabledTo.Length > 0) {
            // ParseExact throws FormatException unless the stored text is exactly yyyy-MM-dd. The
            // result is midnight of that date, so with the strict comparison below ads return at
            // the start of the stored day.
            DateTime dateTo = DateTime.ParseExact(adsDisabledTo, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (DateTime.Compare(dateTo, DateTime.Now) > 0) {
                this.adsDisabled = true;
            }
        }

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

    }

    public void purchaseCoins( string product )
    {
        if( !Config.ENABLE_IAP ){ Utils.trace("IAP IS DISABLED. NOT PURCHASING"); return; }

        Debug.Log( "purchase coins " + product);

		BuyConsumable( product );
    }

    public void removeADS()
    {
        BuySubscription();
    }

    public int getNumCoinsByProduct( string product )
    {
        // An id missing from the chosen table throws KeyNotFoundException. For example,
        // "monopoli_coins_60" on android returns 60.
        return (Config.OS == "android" || Config.OS == "windows") ? PRICES[product].value :  PRICES_IOS[product].value;
    }

    public string getProductIDByIndex( int index )
    {
        Dictionary<string, IAPItem> res = (Config.OS == "android" || Config.OS == "windows") ? PRICES :  PRICES_IOS;

        int count = 0;
        // Counts entries until the position matches, so index 2 on iOS yields "oblalin_coins60". A
        // negative or too-large index falls through to the error trace and null.
        foreach( KeyValuePair<string, IAPItem> pair in res )
        {
            if( count == index ) { return pair.Key; }
            ++count;
        }


        Utils.trace( "[ERROR] Billing::unable to find product index " + index);
        return null;
    }

    public void reloadCoins( int numCoins )
    {
        WWWClient client = new WWWClient( _model.currentMonoScene, Config.RELOAD_COINS_URL );
        client.AddData("userID", _model.selfPlayerInfo.id+"");
        client.AddData("reload", numCoins+"");
        client.OnDone = ( WWW www ) => {
            Debug.Log("Coins Reloaded " + www.text );
            // The reply body replaces numCoins as the new total rather than being added to it. The
            // flag lets LoggedLobbyScene refresh its coin display.
            _model.numCoins = Utils.parseInt( www.text );
            LoggedLobbyScene.pendingCoinsUpdate = true;
        };

        client.Request();
        client.OnFail = delegate(WWW www){
            Utils.trace("[ERROR] Coins Reload fail " + www.text );
        };
        client.Timeout = 15f;
    }

    private void reportBuyProblem( string msg ){
        WWWClient client = new WWWClient( _model.currentMonoScene, Config.SUGGEST_URL );
        client.AddData("version", Application.version);
        client.AddData("username", ModelLocator.getInstance().selfPlayerInfo.nickname);
        // Sends at most the last 8000 trace characters: a 10000-character log starts at 2000,
        // while for a 5000-character log Math.Max gives 0 and the whole log goes.
        client.AddData("msg", "[OBLALIN UNITY BUY PROBLEM]"+msg +"\n \n VERSION [" + Application.version + "] plrID:" + ModelLocator.getInstance().selfPlayerInfo.id + "\n TRACES:\n"+Utils.traceTexts.Substring(Math.Max(0, Utils.traceTexts.Length - 8000)) );
        client.Request();
        client.Timeout = 8f;
    }

    public void InitializePurchasing()
    {

        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        Dictionary<string, IAPItem> res = (Config.OS == "android" || Config.OS == "windows")  ? PRICES :  PRICES_IOS;

        foreach( KeyValuePair<string, IAPItem> pair in res )
        {
            builder.AddProduct( pair.Key, ProductType.Consumable );
        }

        // The subscription maps its generic id to a per-store name for App Store and Google Play,
        // here the same string for both.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
            { kProductNameAppleSubscription, AppleAppStore.Name},
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });

        // Initialization is asynchronous; its outcome arrives later through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize (this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(string id)
    {
        BuyProductID( id );
    }

    public void BuyNonConsumable(string id)
    {
        BuyProductID( id );
    }

    public void BuySubscription()
    {
        BuyProductID( kProductIDSubscription );
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                if( debug)
                {
                    PopupManager.instance.ShowPopup("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
                Utils.trace("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            if( debug)
            {
                PopupManager.instance.ShowPopup("BuyProductID FAIL. Not initialized");
            }
            Utils.trace("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Utils.trace("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if ( ! (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ) )
        {
            Utils.trace("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            return;
        }
        Debug.Log("RestorePurchases started ...");

        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();

        // Restored transactions come back through ProcessPurchase. This callback only reports
        // completion and sets restored, whatever result is.
        apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                this.restored = true;
            });
    }

    /// <summary>
    /// Storing both references makes IsInitialized true, which unlocks BuyProductID and
    /// RestorePurchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP Initialized");
        this.restored = true;

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if( debug ){
            PopupManager.instance.ShowPopup("init failed " + error );
        }
        Utils.trace("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string product = args.purchasedProduct.definition.id;

        // Any id containing "coins" counts as a coin pack and is checked before the subscription.
        // For "oblalin_coins60" on iOS, getNumCoinsByProduct gives 60 and reloadCoins asks the
        // server to add 60.
        if( product.IndexOf( "coins" ) > -1 )
        {
            if( debug ){
                PopupManager.instance.ShowPopup("Purchased " + product);
            }

            reloadCoins( getNumCoinsByProduct( product ) );
        } else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            this.adsDisabled = true;

            // Expiry is now plus 31 days, stored without the time of day, so ads return at the
            // start of the 31st day after purchase. A second purchase overwrites the date instead
            // of extending it.
            DateTime dateTo = DateTime.Now;
            dateTo = dateTo.AddDays(31);
            PlayerPrefs.SetString("adsDisabledTo", dateTo.ToString("yyyy-MM-dd"));
        }
        else
        {
            Utils.trace(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

            if( debug ){
                PopupManager.instance.ShowPopup("PURCHASE ?!? "+args.purchasedProduct.definition.id);
            }
        }

        this.restored = true;

        // Complete tells Unity IAP the transaction is finished, including for unrecognized ids.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if( debug ){
            PopupManager.instance.ShowPopup("PURCHASE FAILED " +failureReason+ " | " + product);
        }

        Utils.trace(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",product.definition.storeSpecificId, failureReason));
    }

}

/// <summary>
/// Entry in the price tables: value is the number of coins granted and price the listed amount. The
/// constructor takes value first.
/// </summary>
public class IAPItem
{
    public IAPItem( int value, float price )
    {
        this.price = price;
        this.value = value;
    }

    public int value { get; set; }

    public float price { get; set;}
}

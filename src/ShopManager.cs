/*
 * Runs the in-game shop: it loads the catalogue from the HTTP API, registers its real-money
 * products with Unity IAP, and routes purchases either to the app store or to the game server. A
 * ProfileReceived notification triggers CheckForPurchaseComplete, which either reports a finished
 * store purchase to the server or loads the catalogue. Loading leads to InitializePurchasing, then
 * OnInitialized, which copies localized prices into the catalogue and posts ShopDataReady. Store
 * purchases stay pending until the server answers: an IAPurchase notification confirms the
 * transaction and clears the purchase state, while IAPurchaseFailed raises Failed. Most lookups
 * assume the catalogue is loaded.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.Purchasing;
using Product = UnityEngine.Purchasing.Product;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Unity IAP calls the IStoreListener members (OnInitialized, OnInitializeFailed, ProcessPurchase,
/// OnPurchaseFailed) once UnityPurchasing.Initialize has been given this object.
/// </summary>
public class ShopManager : Singleton<ShopManager>, IStoreListener
{
    public Action Success;

    public Action Failed;

    private ShopData shopData;

    /// <summary>
    /// The store product of the purchase in progress or awaiting server confirmation; it is set
    /// before buying and again by ProcessPurchase, and cleared on server success.
    /// </summary>
    private Product latestPurchasedProduct;

    /// <summary>
    /// Together with purchaseSuccessful and latestPurchasedProduct, this decides whether
    /// CheckForPurchaseComplete sends a receipt to the server or reloads the catalogue.
    /// </summary>
    private bool attemptedToPurchase;

    private bool purchaseSuccessful;

    /// <summary>
    /// Set only after store initialization succeeds; while it is false, each ProfileReceived
    /// notification loads the catalogue again.
    /// </summary>
    public bool isDataLoaded;

    public bool ShouldOpenVIPTab;

    /// <summary>
    /// Static, so the store connection outlives this instance and a later catalogue load skips
    /// re-initialization.
    /// </summary>
    static IStoreController m_StoreController;
    static IExtensionProvider m_StoreExtensionProvider;

    private ShopManager()
    {

    }

    void Start()
    {
        base.Start();
        attemptedToPurchase = false;
        purchaseSuccessful = false;
        isDataLoaded = false;
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileReceived, CheckForPurchaseComplete);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.IAPurchase, IAPPurchasedSuccessfully);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.IAPurchaseFailed, IAPPurchaseFailed);
    }

    void Update()
    {
    }

    public void WakeUp()
    {
    }

    /// <summary>
    /// Returns the image of the first product in a section unlocked exactly at the player's current
    /// level that has more than one content entry; for example base B and id "x" give B + "x.png".
    /// Returns null when nothing matches or the catalogue is not loaded.
    /// </summary>
    public string GetUnlockedItemImageURL()
    {
        if (shopData == null)
        {
            return null;
        }

        for (int i = 0; i < shopData.ItemSections.Count; i++)
        {
            ItemSection section = shopData.ItemSections[i];
            if (section.LevelLimit == ProfileViewModel.Instance.MyProfile.Level)
            {
                for (int j = 0; j < section.Products.Count; j++)
                {
                    ItemProduct item = section.Products[j];
                    if (item.Contents.Count > 1)
                    {
                        return GetBaseURL() + item.Id + ".png";
                    }
                }
            }
        }

        return null;
    }

    public bool HasShopData()
    {
        return (shopData != null);
    }

    void LoadIAPProducts()
    {
        // The catalogue is replaced on every successful load, but the store is initialized only
        // once; the error callback does nothing, so a failed load leaves the previous state as it
        // was.
        HTTPAPI.Instance.LoadIAPProducts((ShopData data) => {
            shopData = data;
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
        },
        (string obj) => {
            
        });
    }

    /// <summary>
    /// Registers every product priced in real money from the sections, the VIP list and the
    /// campaign; products priced in gems or coins are bought through the server and never reach the
    /// store. It needs shopData loaded.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        ShopSection shopSection;
        EvleTra.Product product;

        for (int i = 0; i < shopData.Sections.Count; i++)
        {
            shopSection = shopData.Sections[i];
            for (int j = 0; j < shopSection.Products.Count; j++)
            {
                product = shopSection.Products[j];
                if (product.Currency == OKConstants.Currency.IAP)
                {
                    // Everything is registered as Consumable, so the store lets the same id be
                    // bought again once each purchase is confirmed.
                    builder.AddProduct(product.Id, ProductType.Consumable);
                }
            }
        }

        VIPProduct vipProduct;
        for (int i = 0; i < shopData.VIPProducts.Count; i++)
        {
            vipProduct = shopData.VIPProducts[i];
            if (vipProduct.Currency == OKConstants.Currency.IAP)
            {
                builder.AddProduct(vipProduct.Id, ProductType.Consumable);
            }
        }

        // The campaign is registered without a currency check, which matches IsProductIAP always
        // treating a campaign as a real-money purchase.
        if (shopData.Campaign != null && shopData.Campaign.ProductId != null)
        {
            builder.AddProduct(shopData.Campaign.ProductId, ProductType.Consumable);
        }

        // Initialization is asynchronous; the result arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Does nothing when the store is not initialized; when the product is missing or not for sale,
    /// it drops the pending product so CheckForPurchaseComplete will not report it.
    /// </summary>
    void BuyProduct(Product product)
    {
        if (IsInitialized())
        {
            if (product != null && product.availableToPurchase)
            {
                // Success is cleared here and set again only by ProcessPurchase, so a cancelled or
                // failed purchase never looks complete.
                attemptedToPurchase = true;
                purchaseSuccessful = false;
                m_StoreController.InitiatePurchase(product);
            }
            else
            {                
                latestPurchasedProduct = null;
                attemptedToPurchase = false;
            }
        }
        else
        {   
        }
    }

    /// <summary>
    /// Only Apple platforms ask the store to restore transactions; restored purchases come back
    /// through ProcessPurchase.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            IAppleExtensions appleExtensions = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            appleExtensions.RestoreTransactions((bool result) =>
            {
            });
        }
        else
        {
        }
    }

    /// <summary>
    /// Saving the controller and extensions makes IsInitialized true before prices are bound and
    /// before ShopDataReady is posted.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        BindProductsDataToModel();
        CheckIfAnyReceiptsPending();

        // Set last so that CheckForPurchaseComplete stops reloading the catalogue only after the
        // products are bound.
        isDataLoaded = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }   

    /// <summary>
    /// Called by Unity IAP for each completed transaction, including ones replayed at startup. It
    /// always returns Pending, so the store keeps the transaction until ConfirmPendingPurchase runs
    /// after the server answers.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {        
        if (!IsInitialized())
        {
        }

        // No purchase started in this session, such as a replayed transaction: it is adopted as
        // the current purchase and reported at once when the socket is connected, otherwise on the
        // next ProfileReceived.
        if (latestPurchasedProduct == null) 
        {
            latestPurchasedProduct = args.purchasedProduct;                        
            attemptedToPurchase = true;
            purchaseSuccessful = true;

            if (WSAPI.Instance.IsConnected)
            {
                CheckForPurchaseComplete(null);
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, latestPurchasedProduct.definition.id, StringComparison.Ordinal))
        {
            // The purchase the user started has finished; the server report waits for the next
            // ProfileReceived notification. Transactions for any other id are left pending and
            // untouched.
            purchaseSuccessful = true;
            latestPurchasedProduct = args.purchasedProduct;
        }
        else
        {
        }

        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Store-side failures, such as a cancel, only raise Failed; latestPurchasedProduct and the
    /// flags are left as they are.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (Failed != null)
        {
            Failed.Invoke();
        }
    }

    public List<ShopSection> GetSections()
    {
        if (shopData == null)
        {
            return null;
        }

        return shopData.Sections;
    }

    public List<ItemSection> GetItemSections()
    {
        if (shopData == null)
        {
            return null;
        }

        return shopData.ItemSections;
    }

    public List<VIPProduct> GetVIPProducts()
    {
        if (shopData == null)
        {
            return null;
        }

        return shopData.VIPProducts;
    }

    public string GetURLPrefix()
    {
        return shopData.Extra.ImgBaseURL;
    }

    public string GetURLPrefixForVIPIcons()
    {
        return shopData.Extra.IconBaseURL;
    }


    /// <summary>
    /// Routes by the catalogue type and currency of the id: store products go through the store,
    /// gem and coin prices and every item product go to the server through StorePurchase, and
    /// campaigns always use the store. An unknown id matches no branch and does nothing.
    /// </summary>
    public void BuyItemWithId(string id)
    {
        object prod = findProductWithId(id);

        if (prod is EvleTra.Product)
        {
            if (prod == null)
            {
                if (Failed != null)
                {
                    Failed.Invoke();
                }
                return;
            }

            // Buying a real-money id needs the store initialized, because m_StoreController is
            // dereferenced here.
            if (((EvleTra.Product)prod).Currency == OKConstants.Currency.IAP)
            {
                latestPurchasedProduct = m_StoreController.products.WithID(id);
                if (latestPurchasedProduct != null)
                {
                    BuyProduct(latestPurchasedProduct);
                }
            }
            else if (((EvleTra.Product)prod).Currency == OKConstants.Currency.Gem)
            {
                WSAPI.Instance.StorePurchase(id);
            }
        }
        else if (prod is VIPProduct)
        {
            if (prod == null)
            {
                if (Failed != null)
                {
                    Failed.Invoke();
                }
                return;
            }

            if (((VIPProduct)prod).Currency == OKConstants.Currency.IAP)
            {
                latestPurchasedProduct = m_StoreController.products.WithID(id);
                if (latestPurchasedProduct != null)
                {
                    BuyProduct(latestPurchasedProduct);
                }
            }
            else if (((VIPProduct)prod).Currency == OKConstants.Currency.Gem)
            {
                WSAPI.Instance.StorePurchase(id);
            }
            else if (((VIPProduct)prod).Currency == OKConstants.Currency.Coin)
            {
                WSAPI.Instance.StorePurchase(id);
            }
        }
        else if (prod is ItemProduct)
        {
            if (prod == null)
            {
                if (Failed != null)
                {
                    Failed.Invoke();
                }
                return;
            }

            Debug.Log("BUY ITEM!");
            WSAPI.Instance.StorePurchase(id);
        }
        else if (prod is Campaign)
        {
            if (prod == null)
            {
                if (Failed != null)
                {
                    Failed.Invoke();
                }
                return;
            }

            latestPurchasedProduct = m_StoreController.products.WithID(id);
            if (latestPurchasedProduct != null)
            {
                BuyProduct(latestPurchasedProduct);
            }
        }
    }

    /// <summary>
    /// Skips the purchase when there is no campaign or its product id is null or empty.
    /// </summary>
    public void BuyCampaign()
    {
        if (shopData.Campaign != null && shopData.Campaign.ProductId != null && shopData.Campaign.ProductId != string.Empty)
        {
            this.BuyItemWithId(shopData.Campaign.ProductId);
        }
    }

    public bool AmIPromoted(string id)
    {
        return (shopData.Extra.BestValue == id || shopData.Extra.MostPopular == id);
    }

    /// <summary>
    /// Returns rich text with size tags for the promotion label; MostPopular is checked first, so
    /// an id set as both MostPopular and BestValue gets the MostPopular text.
    /// </summary>
    public string GetPromotionText(string id)
    {
        if (shopData.Extra.MostPopular == id)
        {
            return "<size=48>EN</size>\n<size=22>POPÜLER</size>";
        }
        else if (shopData.Extra.BestValue == id)
        {
            return "<size=48>EN</size>\n<size=22>KÂRLI</size>";
        }

        return string.Empty;
    }

    public Sprite GetPromotionImage(string id)
    {
        if (shopData.Extra.MostPopular == id)
        {
            return Resources.Load<Sprite>("mostpopuler_bg");
        }
        else if (shopData.Extra.BestValue == id)
        {
            return Resources.Load<Sprite>("besta_value_bg");
        }

        return null;
    }

    /// <summary>
    /// Campaigns always count as real-money purchases; item products and unknown ids give false.
    /// </summary>
    public bool IsProductIAP(string id)
    {
        object prod = findProductWithId(id);

        if (prod != null)
        {
            if (prod is EvleTra.Product)
            {
                return ((EvleTra.Product)prod).Currency == OKConstants.Currency.IAP;
            }
            else if (prod is VIPProduct)
            {
                return ((VIPProduct)prod).Currency == OKConstants.Currency.IAP;
            }
            else if (prod is Campaign)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds the confirmation title from the amount or title of the product; campaigns and unknown
    /// ids give an empty string.
    /// </summary>
    public string GetAlertHeaderForProductId(string id)
    {
        object prod = findProductWithId(id);

        if (prod is EvleTra.Product)
        {
            return ((EvleTra.Product)prod).Amount.FormatTR() + " ALTIN AL";
        }
        else if (prod is VIPProduct)
        {
            return ((VIPProduct)prod).Amount + " " + GetStringForVIPAmountType((VIPProduct)prod) + " V.I.P.";
        }
        else if (prod is ItemProduct)
        {
            return ((ItemProduct)prod).Title;
        }

        return string.Empty;
    }

    public string GetAlertDescriptionForProductId(string id)
    {
        object prod = findProductWithId(id);

        if (prod is EvleTra.Product)
        {
            return ((EvleTra.Product)prod).Cost.FormatTR() + " " + GetStringForCurrency(((EvleTra.Product)prod).Currency)  + " karşılığında " + ((EvleTra.Product)prod).Amount.FormatTR()  + " ALTIN almak ister misin?";
        }
        else if (prod is VIPProduct)
        {
            // For a real-money price GetStringForCurrency returns an empty string, so no currency
            // word appears after the cost.
            return ((VIPProduct)prod).Cost.FormatTR() + " "+ GetStringForCurrency(((VIPProduct)prod).Currency) + " karşılığında " + ((VIPProduct)prod).Amount + " " + GetStringForVIPAmountType((VIPProduct)prod) + " VIP üye olmak ister misin?";
        }
        else if (prod is ItemProduct)
        {
            return ((ItemProduct)prod).Cost.FormatTR() + " "+ GetStringForCurrency(((ItemProduct)prod).Currency) + " karşılığında " + ((ItemProduct)prod).Title + " almak ister misin?";
        }

        return string.Empty;
    }

    public string GetStringForVIPAmountType(VIPProduct vipProduct)
    {
        if (vipProduct.VIPAmountType == OKConstants.VIPAmountType.Daily)
        {
            return "GÜNLÜK";
        }
        else if (vipProduct.VIPAmountType == OKConstants.VIPAmountType.Weekly)
        {
            return "HAFTALIK";
        }
        else if (vipProduct.VIPAmountType == OKConstants.VIPAmountType.Monthly)
        {
            return "AYLIK";
        }

        return string.Empty;
    }

    public string GetBaseURL()
    {
        return shopData.Extra.ImgBaseURL;
    }

    /// <summary>
    /// Called with null from ProcessPurchase or from the ProfileReceived notification. With a
    /// finished store purchase, it sends the platform's proof to the server. Otherwise, it loads
    /// the catalogue until store initialization has succeeded.
    /// </summary>
    void CheckForPurchaseComplete(Notification notification)
    {
        if (attemptedToPurchase && purchaseSuccessful && latestPurchasedProduct != null)
        {
            OKConstants.StoreType storeType = OKConstants.StoreType.IOs;
            if (Application.platform == RuntimePlatform.Android)
            {
                // The Android receipt is JSON nested three deep: the outer object holds Payload as
                // a string, Payload holds "json" as a string, and that holds orderId and
                // purchaseToken.
                string receipt = latestPurchasedProduct.receipt;
                JObject obj = JObject.Parse(receipt);
                string store = obj.Value<string>("Store");
                string payload = obj.Value<string>("Payload");
                JObject payloadObj = JObject.Parse(payload);
                JObject purchaseApiObj = JObject.Parse( payloadObj.Value<string>("json") );

                storeType = OKConstants.StoreType.Android;
                WSAPI.Instance.IAPurchase(purchaseApiObj.Value<string>("orderId"), storeType, latestPurchasedProduct.definition.id, purchaseApiObj.Value<string>("purchaseToken"));
                // Convert.ToInt32 on the price rounds to the nearest whole number (4.99 becomes 5)
                // before the purchase is tracked for analytics.
                Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackPurchaseEvent(latestPurchasedProduct.metadata.isoCurrencyCode, Convert.ToInt32(latestPurchasedProduct.metadata.localizedPrice), 
                "gemPack", latestPurchasedProduct.definition.id, "shop");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                storeType = OKConstants.StoreType.IOs;
                var configBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                // On iOS the whole app receipt from the Apple configuration is sent, together with
                // the transaction id, rather than the receipt of one product.
                string receipt = configBuilder.Configure<IAppleConfiguration>().appReceipt;
                WSAPI.Instance.IAPurchase(latestPurchasedProduct.transactionID, storeType, latestPurchasedProduct.definition.id, receipt);
                Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackPurchaseEvent(latestPurchasedProduct.metadata.isoCurrencyCode, Convert.ToInt32(latestPurchasedProduct.metadata.localizedPrice), 
                "gemPack", latestPurchasedProduct.definition.id, "shop");
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                // WebGL reports to the server but tracks no analytics; other platforms send
                // nothing, so the purchase stays pending.
                storeType = OKConstants.StoreType.Facebook;
                WSAPI.Instance.IAPurchase(latestPurchasedProduct.transactionID, storeType, latestPurchasedProduct.definition.id, latestPurchasedProduct.receipt);
            }


        }
        else
        {
            bool shouldLoadData = false;
            if (!isDataLoaded || shouldLoadData)
            {
                LoadIAPProducts();
            }
        }
    }

    /// <summary>
    /// Server accepted the receipt: the store transaction is confirmed and the purchase state is
    /// cleared so the next ProfileReceived does not send it again.
    /// </summary>
    void IAPPurchasedSuccessfully(Notification Notification)
    {
        m_StoreController.ConfirmPendingPurchase(latestPurchasedProduct);
        attemptedToPurchase = false;
        purchaseSuccessful = false;
        latestPurchasedProduct = null;
    }

    /// <summary>
    /// Failed is raised whenever the server rejects the purchase.
    /// </summary>
    void IAPPurchaseFailed(Notification obj)
    {
        if (Failed != null)
        {
            Failed.Invoke();
        }

        // The transaction is confirmed (dropped) unless the server sent "retry" or no reason; in
        // those cases it stays pending, so the store can deliver it again through ProcessPurchase
        // later.
        if (obj.Data != null && (string)obj.Data != "retry" && latestPurchasedProduct != null)
        {
            m_StoreController.ConfirmPendingPurchase(latestPurchasedProduct);
        }
    }

    string GetStringForCurrency(OKConstants.Currency currency)
    {
        string currencyStr = string.Empty;
        switch (currency)
        {
            // Real-money prices carry their own currency in the store's localized price, so no
            // word is added.
            case OKConstants.Currency.IAP:
                {
                    break;
                }
            case OKConstants.Currency.Gem:
                {
                    currencyStr = "ELMAS";
                    break;
                }
            case OKConstants.Currency.Coin:
                {
                    currencyStr = "ALTIN";
                    break;
                }
        }
        return currencyStr;
    }

    /// <summary>
    /// Copies the store's localized price string and title onto the matching catalogue entries;
    /// store products whose id is not in the catalogue are skipped. Posts ShopDataReady once every
    /// product has been handled.
    /// </summary>
    public void BindProductsDataToModel()
    {
        object p;
        foreach (var product in m_StoreController.products.all)
        {
            p = findProductWithId(product.definition.id); 

            if (p is EvleTra.Product)
            {
                ((EvleTra.Product)p).LocalizedPrize = product.metadata.localizedPriceString;
                ((EvleTra.Product)p).LocalizedTitle = product.metadata.localizedTitle;

                // When the title ends with the fixed suffix, the suffix and the space before it
                // are removed; for example "100 X (suffix)" becomes "100 X".
                if (((EvleTra.Product)p).LocalizedTitle.EndsWith("(Okey Kolik - Çanak Kır, Ödülleri Kazan!)"))
                {
                    ((EvleTra.Product)p).LocalizedTitle  = ((EvleTra.Product)p).LocalizedTitle.Replace(" (Okey Kolik - Çanak Kır, Ödülleri Kazan!)", string.Empty);
                }
            }
            else if (p is VIPProduct)
            {
                ((VIPProduct)p).LocalizedPrize = product.metadata.localizedPriceString;
                ((VIPProduct)p).LocalizedTitle = product.metadata.localizedTitle;

                if (((VIPProduct)p).LocalizedTitle.EndsWith("(Okey Kolik - Çanak Kır, Ödülleri Kazan!)"))
                {
                    ((VIPProduct)p).LocalizedTitle  = ((VIPProduct)p).LocalizedTitle.Replace(" (Okey Kolik - Çanak Kır, Ödülleri Kazan!)", string.Empty);
                }
            }
            else if (p is Campaign)
            {
                ((Campaign)p).LocalizedPrize = product.metadata.localizedPriceString;
                ((Campaign)p).LocalizedTitle = product.metadata.localizedTitle;

                if (((Campaign)p).LocalizedTitle.EndsWith("(Okey Kolik - Çanak Kır, Ödülleri Kazan!)"))
                {
                    ((Campaign)p).LocalizedTitle  = ((Campaign)p).LocalizedTitle.Replace(" (Okey Kolik - Çanak Kır, Ödülleri Kazan!)", string.Empty);
                }
            }
        }

        EvleTra.NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ShopDataReady);
    }

    /// <summary>
    /// Searches in a fixed order (coin sections, VIP products, item sections, then the campaign),
    /// so an id found in an earlier group hides the same id in a later one. Returns null when the
    /// id is not found, and throws if the catalogue is not loaded.
    /// </summary>
    public object findProductWithId(string id)
    {
        object targetProduct = null;

        ShopSection shopSection;
        for (int i = 0; i < shopData.Sections.Count; i++)
        {
            shopSection = shopData.Sections[i];
            for (int j = 0; j < shopSection.Products.Count; j++)
            {
                if (shopSection.Products[j].Id == id)
                {
                    targetProduct = shopSection.Products[j];
                    break;
                }
            }

            if (targetProduct != null)
            {
                break;
            }
        }

        if (targetProduct == null)
        {
            VIPProduct vipProduct;

            for (int k = 0; k < shopData.VIPProducts.Count; k++)
            {
                vipProduct = shopData.VIPProducts[k];
                if (vipProduct.Id == id)
                {
                    targetProduct = shopData.VIPProducts[k];
                }

                if (targetProduct != null)
                {
                    break;
                }
            }
        }

        if (targetProduct == null)
        {
            ItemSection itemSection;
            // The inner break leaves only the current section, so if an id repeats across item
            // sections, the last section holding it wins.
            for (int i = 0; i < shopData.ItemSections.Count; i++)
            {
                itemSection = shopData.ItemSections[i];
                for (int j = 0; j < itemSection.Products.Count; j++)
                {
                    if (itemSection.Products[j].Id == id)
                    {
                        targetProduct = itemSection.Products[j];
                        break;
                    }
                }
            }
        }

        // The campaign is matched by its ProductId, which is the id it was registered under with
        // the store.
        if (targetProduct == null && shopData.Campaign != null && shopData.Campaign.ProductId == id)
        {
            targetProduct = shopData.Campaign;
        }

        return targetProduct;
    }

    public void CheckIfAnyReceiptsPending()
    {
    }

    public Campaign GetCampaign()
    {
        if (shopData != null && shopData.Campaign != null)
        {
            return shopData.Campaign;
        }
        return null;
    }

    /// <summary>
    /// After this, findProductWithId no longer finds the campaign id and BuyCampaign does nothing;
    /// the catalogue must be loaded before this is called.
    /// </summary>
    public void RemoveCampaign()
    {
        shopData.Campaign = null;
    }
}

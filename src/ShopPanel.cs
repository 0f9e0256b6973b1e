/*
 * Runs a shop screen that slides in from the left and fills three scrollable tabs (pots, items,
 * VIP) from ShopManager data. Purchase taps pass through type-specific checks and yes/no alerts
 * before ShopManager.BuyItemWithId is called. Only one panel lives at a time, through a static
 * GameObject slot. The coin and gem counters animate in Update only after SetupLayout has seeded
 * them. The tap handlers store lastTappedProductId, and the notification handlers that react to
 * purchase results read it to show reward panels and then clear it, so a tap must come before its
 * result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EvleTra;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.APIs;
using System;

public class ShopPanel : TELSAREXBaseMonoBehaviour
{
    /// <summary>
    /// Invoked by closeShop, if set, before the slide-out animation starts.
    /// </summary>
    public UnityEngine.Events.UnityAction closeFunc;
    public Text gemText;
    public Text coinText;

    /// <summary>
    /// Holds the selected tab as an int section value and starts at the int default 0, so
    /// TabSelected ignores a first request for whichever tab has that value.
    /// </summary>
    private int currentTab;

    public ScrollRect scrollRect;
    public GameObject content;
    public GameObject sectionPrefab;

    public GameObject itemsContent;
    public GameObject itemsSectionPrefab;

    public PotDetail potDetailInstance;

    public ScrollRect productsScrollRect;
    public ScrollRect vipScrollRect;
    public ScrollRect itemsScrollRect;

    /// <summary>
    /// Static singleton slot shared by all ShopPanel objects; Start fills it or destroys a newer
    /// duplicate, and closeShop empties it so a new shop can open.
    /// </summary>
    private static GameObject instance;

    /// <summary>
    /// Coin value currently shown on screen, stepped toward the real balance in Update; -1 until
    /// SetupLayout copies the balance in.
    /// </summary>
    private int previousCoin = -1;
    /// <summary>
    /// Gem value currently shown, handled like previousCoin.
    /// </summary>
    private int previousGem = -1;

    public Image girlImage;
    public Image girlVIPImage;

    public GameObject VIPTimerPanel;
    public Text VIPEndsAt;

    /// <summary>
    /// The two flags below stay false until SetupLayout runs, so Update never counts from the -1
    /// starting values.
    /// </summary>
    bool canAnimateCoin = false;
    /// <summary>
    /// Signed per-frame coin step; 0 means no count is running, and the next change of balance then
    /// computes a fresh step.
    /// </summary>
    int incAmountCoin = 0;
    Color defaultCoinTextColor;

    bool canAnimate = false;
    int incAmount = 0;
    Color defaultTextColor;

    /// <summary>
    /// LeanTween ids of the color and scale tweens started by the counters, cancelled together in
    /// closeShop.
    /// </summary>
    List<int> tweens = new List<int>();

    AlertWindow alertWindow;
    PotDetail potDetail;
    int sceneId = -1;
    /// <summary>
    /// Id of the pending TrySetupLayout delayed call, so closeShop can cancel the polling.
    /// </summary>
    int setupTweenId = -1;

    /// <summary>
    /// Set by closeShop so Update stops reacting to Escape and stops animating while the panel
    /// slides out.
    /// </summary>
    private bool IsDestroyed = false;

    VIPFeaturesAlert vipFeaturesAlert;

    /// <summary>
    /// Parsed from a hex string in Start and used as the tint while a counter falls.
    /// </summary>
    Color redColor;

    public Toggle vipToggle;
    public Toggle productsToggle;

    public GameObject indicator;

    public UpgradedItemReward BoughtItemPanel;
    public Image VipGirl;
    public Image Girl;
    /// <summary>
    /// Product chosen by the latest tap, read by BuyItem, HandleIAPurchase and
    /// StorePurchaseComplete, and cleared after cancel or after a result is handled.
    /// </summary>
    string lastTappedProductId;

    // Use this for initialization
    void Start()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeIn, 0);

        sceneId = SceneManager.Instance.AddToOnScreenList();

        // A second panel destroys itself and returns here, before base.Start and before any
        // subscription, so only the first panel handles notifications.
        if (instance == null)
        {
            instance = this.gameObject;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        base.Start();
        alertWindow = AlertWindow.Instance();
        GameAnalyticsManager.Instance.TrackDesignEvent("PageView:" + this.GetType().Name);

        IsDestroyed = false;
        defaultCoinTextColor = coinText.color;
        defaultTextColor = gemText.color;
        ColorUtility.TryParseHtmlString("#e94a49ff", out redColor);

        // Starts one screen width to the left and eases to x = 0 over 0.4 seconds.
        this.gameObject.transform.position = new Vector2(-Screen.width, 0);
        LeanTween.moveX(this.gameObject, 0, .4f).setEase(LeanTweenType.easeOutQuad);

        // These handlers drive the purchase flow: profile changes refresh the VIP look, and store
        // results hide the busy indicator and show reward panels.
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.StorePurchase, StorePurchaseComplete);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.IAPurchase, HandleIAPurchase);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.StorePurchaseFailed, CloseIndicator);

        // If the shop data has not arrived yet, TrySetupLayout polls for it once a second.
        if (ShopManager.Instance.isDataLoaded)
        {
            SetupLayout();
        }
        else
        {
            TrySetupLayout();
        }

        // Kept false while the shop is open; closeShop sets it back to true.
        SceneManager.Instance.IsSceneActive = false;
        // Both ShopManager callbacks only hide the busy indicator that BuyItem and the IAP
        // branches show.
        ShopManager.Instance.Failed = () => CloseIndicator(null);
        ShopManager.Instance.Success = () => CloseIndicator(null);

        if (ProfileViewModel.Instance.MyProfile.isVip)
        {
            girlImage.gameObject.SetActive(false);
            girlVIPImage.gameObject.SetActive(true);

            VIPTimerPanel.gameObject.SetActive(true);
            // VIPEndsAt is taken as Unix seconds, shifted by timestampDelta, turned into a
            // DateTime from the 1970 epoch and printed day, month name and year in Turkish
            // culture.
            double timestamp = ProfileViewModel.Instance.ProfileExtra.VIPEndsAt + SettingsManager.Instance.timestampDelta;
            System.DateTime date = new System.DateTime(1970, 1, 1).AddSeconds(timestamp);

            VIPEndsAt.text = date.ToString("dd MMMM yyyy", new System.Globalization.CultureInfo("tr-TR"));
        }
        else
        {
            girlImage.gameObject.SetActive(true);
            girlVIPImage.gameObject.SetActive(false);

            VIPTimerPanel.gameObject.SetActive(false);
        }

        // Either flag opens the VIP tab; both flags are reset here, so the VIP tab and the
        // features alert open only once per request.
        if (ShopManager.Instance.ShouldOpenVIPTab || HintsManager.Instance.ShouldSeeVIPFeatures)
        {
            ShopManager.Instance.ShouldOpenVIPTab = false;
            TabSelected((int)OKConstants.SectionType.Vip);
            vipToggle.isOn = true;

            if (HintsManager.Instance.ShouldSeeVIPFeatures)
            {
                HintsManager.Instance.ShouldSeeVIPFeatures = false;
                ShowVIPFeaturesAlert();
            }
        }
        
        VipGirl.sprite = AssetBundleManager.Instance.GetSprite("vipshop_girl");
        Girl.sprite = AssetBundleManager.Instance.GetSprite("shopgirl");
    }

    /// <summary>
    /// Reschedules itself through LeanTween every second until isDataLoaded is true, then builds
    /// the layout once; only one call is pending at a time, and its id is kept for cancelling.
    /// </summary>
    private void TrySetupLayout()
    {
        if (ShopManager.Instance.isDataLoaded)
        {
            SetupLayout();
        }
        else
        {
            setupTweenId = LeanTween.delayedCall(1f, TrySetupLayout).id;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsDestroyed)
        {
            return;
        }

        // The Escape key closes the shop the same way as the close button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            closeShop();
        }

        // Counts the shown coin value toward the profile balance one step per frame. Example:
        // shown 1000, balance 1350 gives amount 350, step ceil(3.5) = 4; after 87 frames it shows
        // 1348, on the 88th it reaches 1352, which passes 1350, so it snaps to 1350.
        if (canAnimateCoin)
        {
            if (previousCoin != ProfileViewModel.Instance.MyProfile.Coin)
            {
                float animationCap = 0.0018f;
                // The step is computed only when no count is running; a balance change during a
                // count keeps the old step until the shown value reaches or passes the new
                // balance.
                if (incAmountCoin == 0)
                {
                    int amount = 0;
                    int changeMultiplier = 1;

                    if (previousCoin > ProfileViewModel.Instance.MyProfile.Coin)
                    {
                        amount = previousCoin - ProfileViewModel.Instance.MyProfile.Coin;
                        changeMultiplier = -1;
                    }
                    else if (previousCoin < ProfileViewModel.Instance.MyProfile.Coin)
                    {
                        amount = ProfileViewModel.Instance.MyProfile.Coin - previousCoin;
                        changeMultiplier = 1;
                    }


                    // Dividing by 100 and rounding up makes most changes finish in about 100
                    // frames, and any nonzero change gives a step of at least 1.
                    incAmountCoin = Mathf.CeilToInt(amount / 100f) * changeMultiplier;
                    // Green tints a rising count and redColor a falling one.
                    tweens.Add(LeanTween.colorText(coinText.gameObject.GetComponent<RectTransform>(), incAmountCoin > 0 ? Color.green : redColor, .5f).id);
                }

                previousCoin += incAmountCoin;

                // The text grows or shrinks by 0.0018 per frame, kept between 0.5 and 1.5 scale,
                // and is eased back to 1 when the count ends.
                if (incAmountCoin < 0)
                {
                    if (coinText.gameObject.transform.localScale.x > .5f)
                        coinText.gameObject.transform.localScale -= new Vector3(animationCap, animationCap, 0);
                }
                else
                {
                    if (coinText.gameObject.transform.localScale.x < 1.5f)
                        coinText.gameObject.transform.localScale += new Vector3(animationCap, animationCap, 0);
                }

                // A falling counter can step below zero. The shown value is then held at 0 and
                // the completion check below snaps it to the real balance; the profile is left
                // alone.
                if (previousCoin < 0)
                {
                    previousCoin = 0;
                }

                // Done once the shown value reaches or passes the balance in the step's direction;
                // overshoot is removed by snapping to the exact balance.
                bool completedAmountChange = false;

                if (incAmountCoin > 0)
                {
                    if (previousCoin >= ProfileViewModel.Instance.MyProfile.Coin)
                        completedAmountChange = true;
                }
                else
                if (incAmountCoin < 0)
                {
                    if (previousCoin <= ProfileViewModel.Instance.MyProfile.Coin)
                        completedAmountChange = true;
                }

                if (completedAmountChange)
                {
                    previousCoin = ProfileViewModel.Instance.MyProfile.Coin;
                    incAmountCoin = 0;

                    tweens.Add(LeanTween.colorText(coinText.gameObject.GetComponent<RectTransform>(), defaultCoinTextColor, .5f).id);
                    tweens.Add(LeanTween.scale(coinText.gameObject, new Vector2(1f, 1f), .5f).setEase(LeanTweenType.easeOutBack).id);
                }
                // Written every frame of the count, so the on-screen number follows previousCoin.
                coinText.text = previousCoin.FormatTR();
            }
        }

        // Same stepping as the coin counter, applied to gems with their own step, colors and
        // scale.
        if (canAnimate)
        {
            if (previousGem != ProfileViewModel.Instance.MyProfile.Gem)
            {
                float animationCap = 0.0018f;
                if (incAmount == 0)
                {
                    int amount = 0;
                    int changeMultiplier = 1;

                    if (previousGem > ProfileViewModel.Instance.MyProfile.Gem)
                    {
                        amount = previousGem - ProfileViewModel.Instance.MyProfile.Gem;
                        changeMultiplier = -1;
                    }
                    else if (previousGem < ProfileViewModel.Instance.MyProfile.Gem)
                    {
                        amount = ProfileViewModel.Instance.MyProfile.Gem - previousGem;
                        changeMultiplier = 1;
                    }


                    // Example: shown 50, balance 20 gives amount 30, step -1; it falls one per
                    // frame for 30 frames.
                    incAmount = Mathf.CeilToInt(amount / 100f) * changeMultiplier;
                    tweens.Add(LeanTween.colorText(gemText.gameObject.GetComponent<RectTransform>(), incAmount > 0 ? Color.green : redColor, .5f).id);
                }

                previousGem += incAmount;

                if (incAmount < 0)
                {
                    if (gemText.gameObject.transform.localScale.x > .5f)
                        gemText.gameObject.transform.localScale -= new Vector3(animationCap, animationCap, 0);
                }
                else
                {
                    if (gemText.gameObject.transform.localScale.x < 1.5f)
                        gemText.gameObject.transform.localScale += new Vector3(animationCap, animationCap, 0);
                }

                // A negative shown gem count is held at 0, as for coins; the profile is left
                // alone.
                if (previousGem < 0)
                {
                    previousGem = 0;
                }

                bool completedAmountChange = false;

                if (incAmount > 0)
                {
                    if (previousGem >= ProfileViewModel.Instance.MyProfile.Gem)
                        completedAmountChange = true;
                }
                else
                if (incAmount < 0)
                {
                    if (previousGem <= ProfileViewModel.Instance.MyProfile.Gem)
                        completedAmountChange = true;
                }

                if (completedAmountChange)
                {
                    previousGem = ProfileViewModel.Instance.MyProfile.Gem;
                    incAmount = 0;

                    tweens.Add(LeanTween.colorText(gemText.gameObject.GetComponent<RectTransform>(), defaultTextColor, .5f).id);
                    tweens.Add(LeanTween.scale(gemText.gameObject, new Vector2(1f, 1f), .5f).setEase(LeanTweenType.easeOutBack).id);
                }
                gemText.text = previousGem.FormatTR();
            }
        }
    }

    /// <summary>
    /// Loads the VIPFeaturesAlert prefab from Resources and parents it under the first Canvas
    /// found, keeping its local layout.
    /// </summary>
    public void ShowVIPFeaturesAlert()
    {
        Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
        vipFeaturesAlert = Instantiate(Resources.Load<VIPFeaturesAlert>("VIPFeaturesAlert"));
        vipFeaturesAlert.transform.SetParent(canvas.transform, false);
    }

    /// <summary>
    /// The order here matters: Update is stopped and tweens and the setup poll are cancelled before
    /// the slide-out, so nothing writes to the panel after it is destroyed.
    /// </summary>
    public void closeShop()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeOut, 0);

        SceneManager.Instance.RemoveFromSceneList();
        IsDestroyed = true;
        for(int i = 0; i < tweens.Count; i++)
        {
            LeanTween.cancel(tweens[i]);
        }

        if(closeFunc != null)
        {
            closeFunc();
        }

        LeanTween.cancel(setupTweenId);

        SceneManager.Instance.IsSceneActive = true;

        // Frees the singleton slot at once, not at destroy time, so a new shop opened during the
        // slide-out is not destroyed as a duplicate.
        instance = null;
        
        LeanTween.moveX(this.gameObject, -Screen.width, .3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        { 
            // Unity's overloaded equality makes a destroyed panel compare equal to null, so the
            // callback skips destroying it twice.
            if (this == null || gameObject == null)
                return;

            Destroy(this.gameObject);
        });
    }

    /// <summary>
    /// Shows exactly one of the three scroll views for a known section value; any other value
    /// changes no view but is still stored and tracked.
    /// </summary>
    public void TabSelected(int value)
    {
        // Returns early for the current tab, so no click sound or analytics event fires again,
        // which also covers a toggle change handler calling back here.
        if (currentTab == value)
        {
            return;
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton, 0);

        if (value == (int)OKConstants.SectionType.Pot)
        {
            productsScrollRect.gameObject.SetActive(true);
            itemsScrollRect.gameObject.SetActive(false);
            vipScrollRect.gameObject.SetActive(false);
        }
        else if (value == (int)OKConstants.SectionType.Item)
        {
            productsScrollRect.gameObject.SetActive(false);
            itemsScrollRect.gameObject.SetActive(true);
            vipScrollRect.gameObject.SetActive(false);
        }
        else if (value == (int)OKConstants.SectionType.Vip)
        {
            productsScrollRect.gameObject.SetActive(false);
            itemsScrollRect.gameObject.SetActive(false);
            vipScrollRect.gameObject.SetActive(true);
        }

        currentTab = value;
        GameAnalyticsManager.Instance.TrackDesignEvent("ShopTabClick", currentTab);
    }

    /// <summary>
    /// Builds every tab once from ShopManager: it seeds both counters, then makes one section
    /// object for each shop and item section, and fills the VIP container. All of them call
    /// DidTapToBuyItemWithId on a tap.
    /// </summary>
    void SetupLayout()
    {
        coinText.text = ProfileViewModel.Instance.MyProfile.Coin.FormatTR();
        gemText.text = ProfileViewModel.Instance.MyProfile.Gem.FormatTR();
        // Seeding previousCoin and previousGem before setting the flags lets Update start with
        // nothing to count.
        previousCoin = ProfileViewModel.Instance.MyProfile.Coin;
        canAnimateCoin = true;

        previousGem = ProfileViewModel.Instance.MyProfile.Gem;
        canAnimate = true;

        List<ShopSection> sections = ShopManager.Instance.GetSections();
        for (int i = 0; i < sections.Count; i++)
        {
            GameObject instance = Instantiate(sectionPrefab, content.transform);
            var container = instance.GetComponent<ShopSectionContainer>();
            container.SetData(sections[i], DidTapToBuyItemWithId);
        }

        var itemSections = ShopManager.Instance.GetItemSections();
        for (int i = 0; i < itemSections.Count; i++)
        {
            GameObject instance = Instantiate(itemsSectionPrefab, itemsContent.transform);
            var container = instance.GetComponent<ItemSectionContainer>();
            container.SetData(itemSections[i], DidTapToBuyItemWithId);
        }

        var VIPproducts = ShopManager.Instance.GetVIPProducts();
        var VIPContainer = vipScrollRect.GetComponent<ShopVIPContainer>();
        VIPContainer.SetData(VIPproducts, DidTapToBuyItemWithId);
    }

    /// <summary>
    /// Dispatches on the runtime type of the product found for the id: pot products open a detail
    /// view, other products go to IAP or a confirmation alert, VIP and item products add their own
    /// checks, and Campaign products do nothing.
    /// </summary>
    public void DidTapToBuyItemWithId(string productId, bool hasEnoughMoney)
    {
        var product = ShopManager.Instance.findProductWithId(productId);

        if (product is Product)
        {
            if (((Product)product).SectionType == OKConstants.SectionType.Pot)
            {
                // The pot detail is made as a child of this panel and reports back through
                // DidTapToBuyPot, not through the branches below.
                potDetail = Instantiate(potDetailInstance, this.gameObject.transform);
                potDetail.SetData((Product)product, DidTapToBuyPot);
            }
            else
            {
                if (hasEnoughMoney)
                {
                    // IAP products go straight to the store with the busy indicator shown; non-IAP
                    // products first ask for confirmation, and BuyItem reads the stored id.
                    if (ShopManager.Instance.IsProductIAP(productId))
                    {
                        indicator.SetActive(true);
                        ShopManager.Instance.BuyItemWithId(productId);
                    }
                    else
                    {
                        lastTappedProductId = productId;
                        string title = ShopManager.Instance.GetAlertHeaderForProductId(lastTappedProductId);
                        string desc = ShopManager.Instance.GetAlertDescriptionForProductId(lastTappedProductId);

                        alertWindow.ShowAlertYesNo(title, desc, BuyItem, CancelBuy);
                    }
                }
                else
                {
                    // Choosing yes only scrolls the current tab to the top; CancelMoveToTop does
                    // nothing.
                    alertWindow.ShowAlertYesNo("YETERSİZ ELMAS", "Yeteri kadar elmasın yok, almak ister misin?", MoveToTop, CancelMoveToTop);
                }
            }
        }
        else if(product is VIPProduct)
        {
            if (hasEnoughMoney)
            {
                if (ShopManager.Instance.IsProductIAP(productId))
                {
                    // The id is stored before buying because the VIP result handlers look the
                    // product up by lastTappedProductId.
                    lastTappedProductId = productId;
                    indicator.SetActive(true);
                    ShopManager.Instance.BuyItemWithId(productId);
                }
                else
                {
                    lastTappedProductId = productId;

                    string title = ShopManager.Instance.GetAlertHeaderForProductId(lastTappedProductId);
                    string desc = ShopManager.Instance.GetAlertDescriptionForProductId(lastTappedProductId);

                    alertWindow.ShowAlertYesNo(title, desc, BuyItem, CancelBuy);
                }
            }
            else
            {
                // The alert names the currency: coin-priced VIP products get the coin wording, all
                // others the gem wording.
                string moneyType = "ELMAS";
                string readableType = "elmasın";
                if (((VIPProduct)product).Currency == OKConstants.Currency.Coin)
                {
                    moneyType = "ALTIN";
                    readableType = "altının";
                }
                // Yes switches to the pot tab and scrolls it to the top.
                alertWindow.ShowAlertYesNo("YETERSİZ " + moneyType, "Yeteri kadar " + readableType + " yok, almak ister misin?", MoveToTopAfterChangeTab, CancelMoveToTop);
            }
        }
        else if (product is ItemProduct)
        {
            ItemProduct prod = (ItemProduct)product;

            // Level is checked before VIP status and money, so a product failing several checks
            // shows only the level alert.
            if (prod.LevelLimit > ProfileViewModel.Instance.MyProfile.Level)
            {
                alertWindow.ShowAlertOk("YETERSİZ SEVİYE", "Bu ürünü alabilmek için " + prod.LevelLimit + " seviye olman gerekiyor.", null);
                return;
            }

            if (prod.IsVip && !ProfileViewModel.Instance.MyProfile.isVip)
            {
                // Yes switches to the VIP tab instead of the pot tab.
                alertWindow.ShowAlertYesNo("SADECE VIP", "Bu ürünü sadece VIP üyeler satın alabilir, sende VIP üye olup tüm ayrıcalıklardan yararlanmak ister misin?", MoveToVIPTop, CancelMoveToTop);
                return;
            }

            if (hasEnoughMoney)
            {
                lastTappedProductId = productId;

                string title = ShopManager.Instance.GetAlertHeaderForProductId(lastTappedProductId);
                string desc = ShopManager.Instance.GetAlertDescriptionForProductId(lastTappedProductId);

                alertWindow.ShowAlertYesNo(title, desc, BuyItem, CancelBuy);
            }
            else
            {
                alertWindow.ShowAlertYesNo("YETERSİZ ELMAS", "Yeteri kadar elmasın yok, almak ister misin?", MoveToTopAfterChangeTab, CancelMoveToTop);
            }
         
        }
        else if(product is Campaign)
        {

        }
    }

    /// <summary>
    /// Called from the pot detail view; with enough money it buys at once through BuyItem, with no
    /// yes/no alert.
    /// </summary>
    public void DidTapToBuyPot(Product product, bool hasEnoughMoney)
    {
        if (hasEnoughMoney)
        {
            lastTappedProductId = product.Id;
            BuyItem();
        }
        else
        {
            // The detail view is closed first, then the alert opens.
            potDetail.ClosePanel();
            alertWindow.ShowAlertYesNo("YETERSİZ ELMAS", "Yeteri kadar elmasın yok, almak ister misin?", MoveToTop, CancelMoveToTop);
        }
    }

    /// <summary>
    /// Scrolls the list of the current tab to its top; verticalNormalizedPosition 1 is the top edge
    /// of a ScrollRect.
    /// </summary>
    void MoveToTop()
    {
        if (currentTab == (int)OKConstants.SectionType.Pot)
        {
            productsScrollRect.verticalNormalizedPosition = 1f;
        }
        else
        if (currentTab == (int)OKConstants.SectionType.Item)
        {
            itemsScrollRect.verticalNormalizedPosition = 1f;
        }
        else
        if (currentTab == (int)OKConstants.SectionType.Vip)
        {
            vipScrollRect.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Switches to the pot tab, syncs its toggle and scrolls to the top; TabSelected runs first so
    /// MoveToTop sees the new tab.
    /// </summary>
    void MoveToTopAfterChangeTab()
    {
        TabSelected((int)OKConstants.SectionType.Pot);
        productsToggle.isOn = true;
        MoveToTop();
    }

    void MoveToVIPTop()
    {
        TabSelected((int)OKConstants.SectionType.Vip);
        vipToggle.isOn = true;
        MoveToTop();
    }

    void CancelMoveToTop()
    {

    }

    /// <summary>
    /// Shows the busy indicator until a success, failure or purchase notification calls
    /// CloseIndicator.
    /// </summary>
    void BuyItem()
    {
        indicator.SetActive(true);
        ShopManager.Instance.BuyItemWithId(lastTappedProductId);
    }

    void CancelBuy()
    {
        lastTappedProductId = null;
    }

    /// <summary>
    /// Repeats the VIP display logic from Start, so the girl image and end date follow VIP status
    /// changes while the shop is open.
    /// </summary>
    void ProfileChanged(Notification notification)
    {
        if (ProfileViewModel.Instance.MyProfile.isVip)
        {
            girlImage.gameObject.SetActive(false);
            girlVIPImage.gameObject.SetActive(true);

            VIPTimerPanel.gameObject.SetActive(true);
            double timestamp = ProfileViewModel.Instance.ProfileExtra.VIPEndsAt + SettingsManager.Instance.timestampDelta;
            System.DateTime date = new System.DateTime(1970, 1, 1).AddSeconds(timestamp);

            VIPEndsAt.text = date.ToString("dd MMMM yyyy", new System.Globalization.CultureInfo("tr-TR"));
        }
        else
        {
            girlImage.gameObject.SetActive(true);
            girlVIPImage.gameObject.SetActive(false);

            VIPTimerPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the indicator for any IAP result; only VIP purchases go on to load an icon and show
    /// the VIP animation, and other types clear the stored id here.
    /// </summary>
    void HandleIAPurchase(Notification n)
    {
        CloseIndicator(null);

        PurchaseData data = (PurchaseData)n.Data;
        if(data.Type == OKConstants.SectionType.Vip)
        {
            var prod = ShopManager.Instance.findProductWithId(lastTappedProductId) as VIPProduct;
            string urlPrefix = ShopManager.Instance.GetURLPrefixForVIPIcons();
            // The icon URL is the prefix from ShopManager followed by the product id and ".png".
            urlPrefix = urlPrefix + prod.Id + ".png";

            // The callback captures this local copy, so it still has the id after the field is
            // reset to null.
            string tappedProduct = (string)lastTappedProductId.Clone();

            HTTPAPI.Instance.LoadImage(urlPrefix, (sprite) => { ShowVIPEnabledAnimation(sprite, tappedProduct); }, (err) => { });
        }
        else
        {
            lastTappedProductId = null;
        }
    }

    /// <summary>
    /// Runs when the icon download finishes, possibly after the shop is closed, hence the
    /// destroyed-object check before any work.
    /// </summary>
    void ShowVIPEnabledAnimation(Sprite sprite, string productId)
    {
        if (this == null || gameObject == null)
            return;

        Debug.Log("ANIM PRODUCT: " + productId);

        var prod = ShopManager.Instance.findProductWithId(productId) as VIPProduct;
        long rewardCoin = 0;
        // Takes the first coin bonus of the product as the reward amount, or 0 if it has none.
        for (int i = 0; i < prod.Bonuses.Count; i++)
        {
            var bonus = prod.Bonuses[i];
            if (bonus.BonusRewardType == OKConstants.PotRewardType.Coin)
            {
                rewardCoin = bonus.Amount;
                break;
            }
        }

        VIPEnabledPanel instance = Instantiate(Resources.Load<VIPEnabledPanel>("VIPEnabledPanel"), FindObjectOfType<Canvas>().transform, false);
        instance.SetData(rewardCoin, prod.Title, sprite);
        lastTappedProductId = null;
    }

    void CloseIndicator(Notification notification)
    {
        indicator.SetActive(false);
    }

    /// <summary>
    /// Plays the success sound and shows the reward for the bought section type: a pot opening, the
    /// VIP animation after its icon loads, or an item reward. The stored id is cleared at the end.
    /// </summary>
    void StorePurchaseComplete(Notification notification)
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.IAPSuccess, 0);

        CloseIndicator(null);

        PurchaseData data = (PurchaseData)notification.Data;

        if (data.Type == OKConstants.SectionType.Pot)
        {
            var animate = Instantiate(Resources.Load<PotOpenPanel>("PotOpenPanel"));
            animate.SetData(data.PotType);
            animate.Show();
        }
        else
        if (data.Type == OKConstants.SectionType.Vip)
        {
            var prod = ShopManager.Instance.findProductWithId(lastTappedProductId) as VIPProduct;
            string urlPrefix = ShopManager.Instance.GetURLPrefixForVIPIcons();
            urlPrefix = urlPrefix + prod.Id + ".png";

            string tappedProduct = (string)lastTappedProductId.Clone();

            HTTPAPI.Instance.LoadImage(urlPrefix, (sprite) => { ShowVIPEnabledAnimation(sprite, tappedProduct);},(err) => {});
        }
        else
        if(data.Type == OKConstants.SectionType.Item)
        {
            var prod = ShopManager.Instance.findProductWithId(lastTappedProductId) as ItemProduct;
            
            // The category comes from the last character of the product id: "0" is a mask, "1" a
            // skin, anything else a set, and a set reward uses the first two content ids.
            OKConstants.ItemCategory cat = prod.Id.EndsWith("0") ? OKConstants.ItemCategory.TalisaMask : prod.Id.EndsWith("1") ? OKConstants.ItemCategory.TalisaSkin : OKConstants.ItemCategory.Set;
            GameObject instance = Instantiate(this.BoughtItemPanel.gameObject, new Vector2(0, 0), Quaternion.identity);
            if (cat != OKConstants.ItemCategory.Set)
            {
                instance.transform.GetComponent<UpgradedItemReward>().SetData(new Item() { Id = data.Contents[0], Category = cat, Title = prod.Title });
            }
            else
            {
                instance.transform.GetComponent<UpgradedItemReward>().SetData(data.Contents[0], data.Contents[1], prod.Title);
            }
            
            prod.IsOwned = true;

            // Ownership is marked locally on related ids: buying a set marks the ids ending in "0"
            // and "1" owned, and buying a part marks the id ending in "2" owned. Example: "abc1"
            // marks "abc2".
            if (cat == OKConstants.ItemCategory.Set)
            {
                string partId = prod.Id.Remove(prod.Id.Length - 1, 1) + "0";
                var part = ShopManager.Instance.findProductWithId(partId) as ItemProduct;
                part.IsOwned = true;

                partId = prod.Id.Remove(prod.Id.Length - 1, 1) + "1";
                part = ShopManager.Instance.findProductWithId(partId) as ItemProduct;
                part.IsOwned = true;
            }
            else
            {
                string setId = prod.Id.Remove(prod.Id.Length - 1, 1) + "2";
                var setProduct = ShopManager.Instance.findProductWithId(setId) as ItemProduct;
                setProduct.IsOwned = true;
            }
        }

        // Cleared here, before the VIP icon finishes loading, which is why the VIP branch captures
        // a copy of the id.
        lastTappedProductId = null;
    }
}

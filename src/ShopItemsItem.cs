/*
 * Shows one item for sale in the shop. SetData fills the title, gem price, and the lock, owned and
 * affordability state from an ItemProduct and the player's profile, and starts loading the item
 * picture from a URL. Afterwards, profile-change notifications recompute affordability and
 * store-purchase notifications can mark the item owned. BuyItem hands the product id and whether
 * the player can afford it to the callback given in SetData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;

using EvleTra;
using OKConstants;
using AudioType = OKConstants.AudioType;

public class ShopItemsItem : TELSAREXBaseMonoBehaviour
{

    public GameObject Background;
    public GameObject LevelLimitedBackground;
    public Text localizedTitle;
    public Text localizedPrize;
    public Image itemImage;
    public Image costImage;
    public GameObject activityIndicator;
    public GameObject ownedIcon;
    public GameObject lockedIcon;
    public Button BuyButton;
    private ItemProduct product;

    /// <summary>
    /// True unless the product costs gems and the profile has fewer gems than the cost.
    /// </summary>
    private bool canBuy;

    /// <summary>
    /// Called with the product id and canBuy, so the caller decides what to do when the player
    /// cannot pay.
    /// </summary>
    private Action<string,bool> Buy;
    // Use this for initialization
    new void Start()
    {
        base.Start();
        subscribeToNotificationWithSelector(NotificationType.ProfileChanged, ProfileChanged);
        subscribeToNotificationWithSelector(NotificationType.StorePurchase, CheckItemIsOwned);
      

    }

    void Update()
    {

    }

    public void SetData(ItemProduct product, string header, Action<string,bool> action)
    {
        this.product = product;
        this.Buy = action;

        localizedTitle.text = product.Title;
        localizedPrize.text = product.Cost.FormatTR();

        // The cost icon is the gem icon whatever the product's currency.
        costImage.sprite = Resources.Load<Sprite>("gem_icon");
        costImage.gameObject.SetActive(true);

        // A load failure hides the activity indicator and shows no image.
        HTTPAPI.Instance.LoadImage(GenerateURL(), SetSprite, s =>
        {
            if (this != null && activityIndicator != null)
                activityIndicator.SetActive(false);
        });

        if (product.Currency == Currency.Gem)
        {
            // Example: with 40 gems and a cost of 50, the price turns dark and canBuy is false;
            // with 50 gems it is white and true.
            if (ProfileViewModel.Instance.MyProfile.Gem < product.Cost)
            {
                this.localizedPrize.color = new Color(17.0f / 255.0f, 62.0f / 255.0f, 37.0f / 255.0f);
                canBuy = false;
            }
            else
            {
                this.localizedPrize.color = new Color(1f, 1f, 1f);
                canBuy = true;
            }
        }
        else
        {
            this.localizedPrize.color = new Color(1f, 1f, 1f);
            canBuy = true;
        }


        // Owned items hide the buy button and show the owned icon.
        if (product.IsOwned)
        {
            ownedIcon.gameObject.SetActive(true);
            BuyButton.gameObject.SetActive(false);
        }
        else
        {
            ownedIcon.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(true);
        }

        // A level equal to the limit already unlocks the item.
        if (ProfileViewModel.Instance.MyProfile.Level >= product.LevelLimit)
        {
            BuyButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("select_room_button");
            lockedIcon.gameObject.SetActive(false);
            LevelLimitedBackground.gameObject.SetActive(false);
        }
        else
        {
            BuyButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("locked_button");
            LevelLimitedBackground.gameObject.SetActive(true);
            lockedIcon.gameObject.SetActive(true);
            // Below the level limit the item image is dimmed to 0.6 alpha.
            var c = itemImage.color;
            c.a = 0.6f;
            itemImage.color = c;
        }
    }

    public void BuyItem()
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);

        // Both cases call Buy; only the flag differs.
        if (canBuy)
        {
            Buy(product.Id, true);
        }
        else
        {
            Buy(product.Id, false);
        }

    }

    public string GenerateURL()
    {
        string prefix = ShopManager.Instance.GetURLPrefix();
        // Example: prefix "P" and id "42" give "P42.png".
        prefix += product.Id + ".png";

        return prefix;
    }

    private void SetSprite(Sprite sprite)
    {
        // The image arrives later, so the item may have been destroyed by then; Unity's null check
        // covers that.
        if (this == null || gameObject == null || itemImage == null)
            return;

        activityIndicator.SetActive(false);
        itemImage.sprite = sprite;
    }

    void ProfileChanged(Notification notication)
    {
        // Same rule as in SetData, so the price color and canBuy follow the gem balance.
        if (product.Currency == Currency.Gem)
        {
            if (ProfileViewModel.Instance.MyProfile.Gem < product.Cost)
            {
                this.localizedPrize.color = new Color(17.0f / 255.0f, 62.0f / 255.0f, 37.0f / 255.0f);
                canBuy = false;
            }
            else
            {
                this.localizedPrize.color = new Color(1f, 1f, 1f);
                canBuy = true;
            }
        }
        else
        {
            this.localizedPrize.color = new Color(1f, 1f, 1f);
            canBuy = true;
        }
    }

    void CheckItemIsOwned(Notification notification)
    {
        PurchaseData purchaseData = (PurchaseData)notification.Data;

        // Only item purchases are checked, and items already shown as owned are skipped.
        if (purchaseData.Type == SectionType.Item && !ownedIcon.gameObject.activeInHierarchy )
        {
            var itemIds = purchaseData.Contents;
            var productIds = product.Contents;

            bool foundOwnedItem = false;
            // Any id shared by the purchase contents and the product contents marks the item
            // owned; e.g. purchase [5, 9] and product [9] match.
            for (int i = 0; i < itemIds.Count; i++)
            {
                int itemId = itemIds[i];

                for (int k = 0; k < productIds.Count; k++)
                {
                    int productId = productIds[k];
                    if (itemId == productId)
                    {
                        foundOwnedItem = true;
                    }
                }
            }

            if (foundOwnedItem)
            {
                ownedIcon.gameObject.SetActive(true);
                BuyButton.gameObject.SetActive(false);
            }
        }

    }
}

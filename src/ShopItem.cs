/*
 * Displays one shop product. SetData fills title, price, promotion and cost icon in one of three
 * ways (real-money product, pot section, or other currency), then loads the product image from a
 * URL built from its id. BuyItem hands the product id and an affordability flag to the callback
 * given to SetData. A ProfileChanged notification recomputes price display and affordability for
 * non-real-money products, so SetData has to run before a button press or a profile change.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : TELSAREXBaseMonoBehaviour
{
    public Text localizedTitle;
    public Text localizedPrize;
    public Text promoteText;
    public Image itemImage;
    public Image costImage;
    public Image promoteImage;
    public GameObject activityIndicator;
    Product product;
    /// <summary>
    /// Only a gem price above the profile's gem balance sets this to false.
    /// </summary>
    bool canBuy;
    string header;


    new void Start()
    {
        base.Start();
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Callback stored by SetData and invoked by BuyItem with the product id and canBuy.
    /// </summary>
    System.Action<string, bool> Buy;
    public void SetData(Product product, string header, System.Action<string, bool> action)
    {
        this.product = product;
        this.Buy = action;
        this.header = header;

        // Real-money products are always buyable and hide the cost icon; promotion image and text
        // are shown only when ShopManager reports the id as promoted.
        if (product.Currency == OKConstants.Currency.Real)
        {
            localizedTitle.text = product.LocalizedTitle.ToUpperTR();
            localizedPrize.text = product.LocalizedPrize;
            costImage.gameObject.SetActive(false);
            canBuy = true;

            if (ShopManager.Instance.AmIPromoted(this.product.Id))
            {
                promoteImage.gameObject.SetActive(true);
                promoteText.gameObject.SetActive(true);
                promoteImage.sprite = ShopManager.Instance.GetPromotionImage(product.Id);
                promoteText.text = ShopManager.Instance.GetPromotionText(product.Id);
            }
            else
            {
                promoteImage.gameObject.SetActive(false);
                promoteText.gameObject.SetActive(false);
            }

        }
        else if (product.SectionType == OKConstants.SectionType.Pot)
        {
            promoteImage.gameObject.SetActive(false);
            promoteText.gameObject.SetActive(false);
            localizedTitle.text = product.Title;
            localizedPrize.text = "İNCELE";
            // Pots keep a fixed caption and white color whatever the balance; only canBuy depends
            // on it.
            if (product.Currency == OKConstants.Currency.Gem && ProfileViewModel.Instance.MyProfile.Gem < product.Cost)
            {
                canBuy = false;
            }
            else
            {
                canBuy = true;
            }
            localizedPrize.color = new Color(1, 1, 1);
        }
        else
        {
            promoteImage.gameObject.SetActive(false);
            promoteText.gameObject.SetActive(false);

            localizedTitle.text = product.Amount.FormatTR() + " " + header;
            localizedPrize.text = product.Cost.FormatTR();
            // Only gem prices are checked, e.g. a balance of 40 against a cost of 50 gives false
            // and the darker price color; other currencies are always buyable.
            if (product.Currency == OKConstants.Currency.Gem && ProfileViewModel.Instance.MyProfile.Gem < product.Cost)
            {
                localizedPrize.color = new Color(17f / 255f, 62f / 255f, 37f / 255f);
                canBuy = false;
            }
            else
            {
                localizedPrize.color = new Color(1, 1, 1);
                canBuy = true;
            }
            // The gem_icon sprite from Resources is used for every product reaching this branch.
            costImage.sprite = Resources.Load<Sprite>("gem_icon");
            costImage.gameObject.SetActive(true);

        }
        
        // The image URL is built from the product id; on a load error the activity indicator is
        // hidden and no image is shown.
        HTTPAPI.Instance.LoadImage(GenerateURL(), (sprite) =>
        {
            SetSprite(sprite);
        },
        (error) => 
        {
            if (this != null && activityIndicator != null)
                activityIndicator.SetActive(false);
        });





    }

    public void BuyItem()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        // Buy is called either way with canBuy as the flag, leaving the unaffordable case to the
        // receiver.
        if (canBuy)
            Buy(product.Id, true);
        else
            Buy(product.Id, false);

    }

    public string GenerateURL()
    {
        string url = ShopManager.Instance.GetURLPrefix();
        // ShopManager's prefix plus the id plus ".png", e.g. id 12 gives the prefix followed by
        // "12.png".
        url = url + this.product.Id + ".png";
        return url;
    }

    void SetSprite(Sprite sprite)
    {
        // Unity's overloaded null check catches an item destroyed before the download finished.
        if (this == null || gameObject == null || itemImage == null)
            return;

        activityIndicator.SetActive(false);
        itemImage.sprite = sprite;
    }

    private void ProfileChanged(Notification notication)
    {

        // Real-money products are skipped; for pots the price text and color are reset afterwards,
        // so only canBuy follows the new balance.
        if (product.Currency != OKConstants.Currency.Real)
        {
            localizedPrize.text = product.Cost.FormatTR();
            if (product.Currency == OKConstants.Currency.Gem && ProfileViewModel.Instance.MyProfile.Gem < product.Cost)
            {

                localizedPrize.color = new Color(17f / 255f, 62f / 255f, 37f / 255f);
                canBuy = false;
            }
            else
            {

                localizedPrize.color = new Color(1, 1, 1);
                canBuy = true;
            }

            if (product.SectionType == OKConstants.SectionType.Pot)
            {
                localizedPrize.color = new Color(1, 1, 1);
                localizedPrize.text = "İNCELE";
            }
        }
    }

}

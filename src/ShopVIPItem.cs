/*
 * Shows one VIP offer and reports purchase taps. SetData stores the product and callback, fills
 * the title and price by currency, works out whether the player can afford the offer, and starts
 * loading the product image from a URL built from the shop's prefix and the product id. From Start
 * on, it listens for profile changes so that affordability and price color are checked again when
 * balances change. BuyItem passes the product id and the affordability flag to the callback and
 * leaves the decision to the caller.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using System;
using System.Linq;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;


public class ShopVIPItem : TELSAREXBaseMonoBehaviour
{
    public Image BackgroundImage;
    public Image ItemImage;
    public Image costImage;

    public Text localizedTitle;
    public Text localizedPrize;
    public GameObject activityIndicator;

    private VIPProduct vipProduct;
    /// <summary>
    /// True for real-money products; for coin or gem products, true only when the matching balance
    /// is at least the cost.
    /// </summary>
    private bool canBuy;
    private string header;

    private Action<string, bool> Buy;
    public Text BonusText;
    public GameObject BonusPanel;
    public Image BonusCostImage;
    // Use this for initialization
    protected new void Start()
    {
        base.Start();
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(VIPProduct product, Action<string, bool> action)
    {
        vipProduct = product;

        Buy = action;
        // Real-money products show a localized price string and no currency icon, and are always
        // marked buyable.
        if (vipProduct.Currency == OKConstants.Currency.RealMoney)
        {
            localizedTitle.text = vipProduct.LocalizedTitle.ToUpperTR();
            localizedPrize.text = vipProduct.LocalizedPrize;
            costImage.gameObject.SetActive(false);
            canBuy = true;
            // Only the first bonus is considered, and it is shown only when it pays coins; an
            // empty list gives null and no bonus panel.
            VIPBonus vipBonus = vipProduct.Bonuses.FirstOrDefault();

            if (vipBonus != null && vipBonus.BonusRewardType == OKConstants.PotRewardType.Coin)
            {
                BonusPanel.SetActive(true);
                BonusText.text = "+ " + vipBonus.Amount.FormatTR();
                BonusCostImage.gameObject.SetActive(true);
                BonusCostImage.sprite = Resources.Load<Sprite>("coin");
            }
        }
        else
        {
            localizedTitle.text = vipProduct.Title.ToUpperTR();

            if (vipProduct.Currency == OKConstants.Currency.Coin)
            {
                // Example: with 500 coins and a cost of 600, canBuy is false and the price takes
                // the non-affordable color.
                canBuy = Singleton<ProfileViewModel>.Instance.MyProfile.Coin >= vipProduct.Cost;
                costImage.sprite = Resources.Load<Sprite>("coin");
            }
            else if (vipProduct.Currency == OKConstants.Currency.Gem)
            {
                canBuy = Singleton<ProfileViewModel>.Instance.MyProfile.Gem >= vipProduct.Cost;
                costImage.sprite = Resources.Load<Sprite>("gem_icon");
            }

            if (canBuy)
                localizedPrize.color = new Color(1f, 1f, 1f);
            else
                localizedPrize.color = new Color(0.06666667f, 0.24313726f, 0.14509805f);

            localizedPrize.text = vipProduct.Cost.FormatTR();
            costImage.gameObject.SetActive(true);
        }

        // The image loads asynchronously; on a load error the activity indicator is hidden and
        // no image is shown.
        Singleton<HTTPAPI>.Instance.LoadImage(GenerateURL(), SetSprite, (string s) =>
        {
            if (this != null && activityIndicator != null)
                activityIndicator.SetActive(false);
        });
    }

    private void SetSprite(Sprite sprite)
    {
        // The image callback can arrive after this object has been destroyed; Unity's overloaded
        // null check catches that before any component is touched.
        if (this == null || this.gameObject == null || ItemImage == null)
        {
            return;
        }

        activityIndicator.SetActive(false);
        ItemImage.sprite = sprite;
        ItemImage.gameObject.SetActive(true);
    }

    public void BuyItem()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        // The id is always passed; the bool tells the caller whether the balance covered the cost.
        if (canBuy)
        {
            Buy(vipProduct.Id, true);
        }
        else
        {
            Buy(vipProduct.Id, false);
        }
    }

    public string GenerateURL()
    {
        string url = Singleton<ShopManager>.Instance.GetURLPrefix();
        // The URL is the shop prefix followed by the product id and ".png", so the prefix must
        // supply any separator.
        url = url + vipProduct.Id + ".png";
        Debug.Log("URL : " + url);
        return url;
    }



    private void ProfileChanged(Notification notication)
    {
        // Real-money products ignore profile changes because their affordability does not depend
        // on balances; unlike SetData, this path leaves the price text as it is.
        if (vipProduct.Currency != OKConstants.Currency.RealMoney)
        {

            if (vipProduct.Currency == OKConstants.Currency.Coin)
            {
                canBuy = Singleton<ProfileViewModel>.Instance.MyProfile.Coin >= vipProduct.Cost;
                costImage.sprite = Resources.Load<Sprite>("coin");
            }
            else if (vipProduct.Currency == OKConstants.Currency.Gem)
            {
                canBuy = Singleton<ProfileViewModel>.Instance.MyProfile.Gem >= vipProduct.Cost;
                costImage.sprite = Resources.Load<Sprite>("gem_icon");
            }

            if (canBuy)
                localizedPrize.color = new Color(1f, 1f, 1f);
            else
                localizedPrize.color = new Color(0.06666667f, 0.24313726f, 0.14509805f);

            costImage.gameObject.SetActive(true);
        }
    }
}

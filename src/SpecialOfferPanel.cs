/*
 * Runs a campaign popup. Awake hides the background and the image and parks the content above the
 * screen. Start fills the texts from the shop's current campaign, loads its image, fades the
 * background in and then slides the content to mid-screen. Update rewrites the remaining-time text
 * every frame until the campaign ends, Buy asks the shop to buy the campaign, and Close slides the
 * content out, fades the background and destroys the panel.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using System;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferPanel : TELSAREXBaseMonoBehaviour
{
    public Text DiscountText;
    public Text OfferHeaderText;
    public Text RemainingText;
    public Text DescriptionText;
    public Text PriceText;
    public Image CampaignImage;

    public CanvasGroup BgCG;
    public CanvasGroup CampaignImageCG;
    public GameObject Content;


    private Campaign Campaign;
    private DateTime EPOCH_DATE = new DateTime(1970, 1, 1);

    protected new void Awake()
    {
        base.Awake();
        BgCG.alpha = 0;
        // Screen.width >> 1 is half the width, and Screen.height * 2 places the content well above
        // the visible area so it can slide in.
        Content.transform.position = new Vector3(Screen.width >> 1, Screen.height * 2, 0);
        CampaignImageCG.alpha = 0;
    }

    // Use this for initialization
    protected new void Start()
    {
        base.Start();
        AudioManager.Instance.PlaySound(OKConstants.AudioType.DiscountPopup);
        // With no campaign, the texts keep their prefab values, but the popup still animates in.
        Campaign = Singleton<ShopManager>.Instance.GetCampaign();
        if (Campaign != null)
        {
            DiscountText.text = "%" + Campaign.Discount;
            OfferHeaderText.text = Campaign.Title;
            DescriptionText.text = Campaign.Description;
            // An empty description hides its text object.
            DescriptionText.gameObject.SetActive(Campaign.Description != string.Empty);
            PriceText.text = Campaign.LocalizedPrize;
            Singleton<HTTPAPI>.Instance.LoadImage(Campaign.ImageURL, SetSprite, (string s) => { });
        }

        // The content slide starts only after the 0.3 second background fade completes.
        LeanTween.alphaCanvas(BgCG, 1, 0.3f).setOnComplete(() =>
        {
            LeanTween.moveY(Content, Screen.height >> 1, 0.5f).setEaseOutBack();
        });
    }

    private void SetSprite(Sprite sprite)
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }
        CampaignImage.sprite = sprite;
        LeanTween.alphaCanvas(CampaignImageCG, 1, 0.3f);
    }

    public void Buy()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        Singleton<ShopManager>.Instance.BuyCampaign();
    }

    // Update is called once per frame
    protected new void Update()
    {
        base.Update();
        if (Campaign != null)
        {
            // EndsAt is in Unix seconds, so it is measured against the device clock in UTC.
            double remaining = Campaign.EndsAt - Math.Floor((DateTime.UtcNow - EPOCH_DATE).TotalSeconds);
            if (remaining > 0)
            {
                string result = string.Empty;
                // Example: 90061 seconds remaining gives 1 day, 1 hour, 1 minute and 1 second; any
                // unit that is zero is left out of the text.
                int days = (int)(remaining / 86400);
                if (days > 0)
                {
                    result += days + " gün ";
                }
                // Hours use the remainder after whole days, so they stay between 0 and 23.
                int hours = (int)(remaining % 86400 / 3600);
                if (hours > 0)
                {
                    result += hours + " saat ";
                }
                double minutes = Math.Floor(remaining % 3600 / 60);
                if (minutes > 0)
                {
                    result += minutes + " dakika ";
                }
                // The % 3600 is redundant because seconds are just remaining % 60.
                double seconds = Math.Floor(remaining % 3600 % 60);
                if (seconds > 0)
                {
                    result += seconds + " saniye";
                }

                RemainingText.text = result;
            }
            else
            {
                // Clearing the campaign stops further updates, and the text keeps its last value.
                Campaign = null;
            }
        }
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);
        // The panel is destroyed only after both the slide-out and the background fade finish; the
        // null check covers destruction in between.
        LeanTween.moveY(Content, Screen.height * 2, 0.3f).setEaseInBack().setOnComplete(() =>
        {
            LeanTween.alphaCanvas(BgCG, 0, 0.2f).setOnComplete(() =>
            {
                if (this == null || this.gameObject == null)
                {
                    return;
                }
                Destroy(this.gameObject);
            });
        });
    }
}

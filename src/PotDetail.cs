/*
 * Shows a purchase popup for one pot product and reports back whether the player can afford it.
 * SetData fills the header, the gift and coin min–max ranges from the pot's reward config, the gem
 * cost and the pot sprite, and records whether the player's gems cover the cost. Start slides the
 * container in from above and subscribes to profile changes, so the affordability flag and cost
 * colour are recomputed whenever the profile changes. BuyItem hands the product and that flag to
 * the callback given to SetData, and ClosePanel slides the container out, then deactivates the
 * object.
 */
using System;
using Assets.Scripts.BaseObjects;
using EvleTra;
using OKConstants;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pot detail.
/// </summary>
public class PotDetail : TELSAREXBaseMonoBehaviour
{
    /// <summary>
    /// Container is the child moved by the enter and exit tweens, while the root object's own Image
    /// is faded on its own as a backdrop.
    /// </summary>
    public GameObject Container;

    public Text Header;

    public Text GiftCount;
    public Text CoinCount;

  
    public Text PrizeText;
    public Image CostImage;

    public Image PotImage;


    private Product Product;

    /// <summary>
    /// Callback stored by SetData; BuyItem passes it the product together with CanBuy.
    /// </summary>
    private UnityEngine.Events.UnityAction<Product, bool> Buy;

    private PotRewardContent PotRewardContent;

    /// <summary>
    /// True when the profile's gem count is at least Product.Cost; set in SetData and refreshed by
    /// ProfileChanged.
    /// </summary>
    private bool CanBuy;

    /// <summary>
    /// Id of the latest container move tween, kept so the exit animation and cleanup can cancel it.
    /// </summary>
    private int tweenId;


    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        StartAnimation();
        // ProfileChanged reads Product, so SetData has to have run before a profile notification
        // arrives.
        subscribeToNotificationWithSelector(NotificationType.ProfileChanged, ProfileChanged);
    }


    private void Update()
    {

    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="p">P.</param>
    /// <param name="action">Action.</param>
    public void SetData(Product p, UnityEngine.Events.UnityAction<Product, bool> action)
    {
        this.Product = p;
        this.Buy = action;

        // The reward content is looked up by the product's ItemId; GetRewardDetailForType and the
        // sprite choice below both read it.
        this.PotRewardContent = ConfigManager.Instance.GetDataForPotId(p.ItemId);

        Header.text = this.Product.Title;

        // Çerezlik
        PotRewardContentDetail detail = null;
        detail = GetRewardDetailForType(PotRewardContentType.CueCard);

        // Hediye
        detail = GetRewardDetailForType(PotRewardContentType.Gift);
        if (detail != null)
        {
            // The range is shown as "min - max", so MinCount 2 and MaxCount 5 give "2 - 5";
            // without a Gift detail the label keeps its previous text.
            GiftCount.text = detail.MinCount + " - " + detail.MaxCount;
        }

        // ALTIN
        detail = GetRewardDetailForType(PotRewardContentType.Coin);
        if (detail != null)
        {
            CoinCount.text = detail.MinCount + " - " + detail.MaxCount;
        }

        // check for gem button state initially
        if (ProfileViewModel.Instance.MyProfile.Gem < Product.Cost)
        {
            // Only strictly fewer gems than the cost dim the text and clear CanBuy; an equal count
            // is affordable.
            PrizeText.color = new Color(17f / 255f, 62f / 255f, 37f / 255f);
            CanBuy = false;
          
        }
        else
        {
            PrizeText.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
            CanBuy = true;
        }
        this.PrizeText.text = this.Product.Cost.FormatTR();
        this.CostImage.sprite = Resources.Load<Sprite>("gem_icon");
        CostImage.gameObject.SetActive(true);

        // The sprite is chosen by the reward content's Id, not by the product's ItemId.
        string resourceName = GetSpriteNameForId(PotRewardContent.Id);
        if(resourceName != null)
        {
            this.PotImage.sprite = Resources.Load<Sprite>(resourceName);
        }

    }

    /// <summary>
    /// Rewards the type of the detail for.
    /// </summary>
    /// <returns>The detail for type.</returns>
    /// <param name="contentType">Content type.</param>
    public PotRewardContentDetail GetRewardDetailForType(OKConstants.PotRewardContentType contentType)
    {
        // Linear scan returning the first detail of the requested type, or null when none matches,
        // which is why callers check for null.
        for (int i = 0; i < this.PotRewardContent.PotRewardContentDetails.Count; ++i)
        {
            PotRewardContentDetail detail = this.PotRewardContent.PotRewardContentDetails[i];
            if (detail.RewardType == contentType)
            {
                return detail;
            }
        }
        return null;
    }

    /// <summary>
    /// Buies the item.
    /// </summary>
    public void BuyItem()
    {
        // The callback runs whether or not CanBuy is true; the receiver decides what to do with an
        // unaffordable product.
        this.Buy(this.Product, CanBuy);
    }

    public string GetSpriteNameForId(int id)
    {
        string iconName = null;
        // Ids 5, 6 and 7 map to pot_01, pot_02 and pot_03; every other id falls back to pot_01.
        switch (id)
        {
            case 5:
                iconName = "pot_01";
                break;
            case 6:
                iconName = "pot_02";
                break;
            case 7:
                iconName = "pot_03";
                break;
            default:
                iconName = "pot_01";
                break;
        }
        return iconName;
    }

    // NOTIFICATION CALLBACKS

    private void ProfileChanged(EvleTra.Notification notification)
    {

        // Same affordability rule as in SetData, applied to the updated profile.
        if (ProfileViewModel.Instance.MyProfile.Gem < Product.Cost)
        {
            PrizeText.color = new Color(17f / 255f, 62f / 255f, 37f / 255f);
            CanBuy = false;

        }
        else
        {
            PrizeText.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
            CanBuy = true;
        }
    }

    /// <summary>
    /// Starts the animation.
    /// </summary>
    private void StartAnimation()
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }

        // The first call drops the alpha to 0 instantly (duration 0), the second fades it up to
        // 0.7 over 0.2 seconds.
        this.gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0, false);
        this.gameObject.GetComponent<Image>().CrossFadeAlpha(0.7f, 0.2f, false);
        // The container starts half a screen above the top edge; on a 1080-pixel-high screen it
        // begins at y 1620 and eases to 540 over 0.5 seconds with an overshoot.
        Container.transform.position = new Vector2(Screen.width / 2, Screen.height * 1.5f);

        this.tweenId = LeanTween.moveY(Container.gameObject, Screen.height / 2, 0.5f).setEase(LeanTweenType.easeOutBack).id;

        this.gameObject.SetActive(true);
    }

    private void ExitAnimation()
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }
        this.gameObject.GetComponent<Image>().CrossFadeAlpha(0f, 0.2f, false);
        // Cancels a still-running intro so two tweens don't drive the container's Y at once.
        LeanTween.cancel(this.tweenId);
        // Slides back up to 1.5 screen heights over 0.3 seconds, and the cleanup runs when that
        // tween completes.
        this.tweenId = LeanTween.moveY(Container.gameObject, Screen.height * 1.5f, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(cleanUpAfterExitAnim).id;
    }

    private void cleanUpAfterExitAnim()
    {
        LeanTween.cancel(this.tweenId);

        // The callback can fire after the object has been destroyed, and Unity's overloaded null
        // check catches that.
        if (this != null && this.gameObject != null)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the panel.
    /// </summary>
    public void ClosePanel()
    {
        this.ExitAnimation();
    }


}

/*
 * One entry in the gift list. SetData fills in the title, the cost with a gem or coin icon, and
 * the VIP background, then loads the sprite named item_<id> and pops it in. Clicking Send plays
 * the button sound and passes the item's id and VIP flag to OnSendGiftButtonClicked, which the
 * owning section assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;

public class GiftListItem : MonoBehaviour
{
    public Text TitleText;
    public Button SendButton;
    public Image ItemImage;
    public Text SendButtonText;
    public GameObject GemIcon;
    public GameObject CoinIcon;
    public GameObject ActivityIndicator;
    Item data;
    public UnityEngine.Events.UnityAction<int, bool> OnSendGiftButtonClicked;
    public Image Background;
    public GameObject BackgroundVip;
     
	private void Start()
    {
        SendButton.onClick.AddListener(()=> {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
            if (OnSendGiftButtonClicked != null)
            {
                // The callback reads the data stored by SetData, so a click before SetData fails.
                OnSendGiftButtonClicked(data.Id, data.IsVip);
            }
        });
    }

    private void Update()
    {
	}

    public void SetData(Item item)
    {
        data = item;
        // VIP styling is only switched on here. A non-VIP item does not switch it back off.
        if (item.IsVip)
        {
            Background.enabled = false;
            BackgroundVip.SetActive(true);
        }
        TitleText.text = item.Title.ToUpperTR();
        SendButtonText.text = item.Cost.FormatTR();
        GemIcon.SetActive(item.CostType == OKConstants.Currency.Gem);
        CoinIcon.SetActive(item.CostType == OKConstants.Currency.Coin);

        SetSprite(AssetBundleManager.Instance.GetSprite("item_" + item.Id));
    }

    void SetSprite(Sprite sprite)
    {
        // The Unity null checks skip the update once the item or its image has been destroyed.
        if (this == null || gameObject == null || ItemImage == null)
            return;
        ActivityIndicator.SetActive(false);
        ItemImage.sprite = sprite;
        // The image grows from zero to full size over 0.4 s with a slight overshoot. SetNativeSize
        // then sizes its rectangle to the sprite.
        ItemImage.transform.localScale = new Vector3(0f, 0f, 1f);
        LeanTween.scale(ItemImage.gameObject, new Vector3(1f,  1f, 1f), 0.4f).setEase(LeanTweenType.easeOutBack);
        ItemImage.SetNativeSize();
    }
}

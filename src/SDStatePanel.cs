/*
 * Fills one day's slot of a seven-day reward panel. SetData picks the reward icon and amount label
 * from the reward type, then styles the day header as past, today or future by comparing the
 * reward's IndexNo with the profile's dlb_state. ActivateSlot passes a slot index and the popup on
 * to the optional PotSlotPanel.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

public class SDStatePanel : MonoBehaviour
{
    public Image DBImage;
    public Image DBHidden;
    public Sprite CoinSprite;
    public Sprite GemSprite;
    public Image ClaimedOverlay;
    public Text TitleText;
    public Image TitleImage;
    public Text AmountText;
    public Sprite PastDaysImage;
    public Sprite TodayImage;
    public Sprite FutureDayImage;
    private SevenDayReward sevenDayReward;
    public SevenDayPupop popup;
    public Sprite BonusSprite;
    public PotSlotPanel Slot;

    public void ActivateSlot(int index)
    {
        if(Slot != null)
        {
            Slot.ActivateSlot(index, popup);
        }
    }

    public void SetData(SevenDayReward sdd)
    {
        sevenDayReward = sdd;
        // Types are matched by exact string; any other type leaves the icon and amount text
        // unchanged.
        if(sevenDayReward.type == "coin")
        {
            DBImage.sprite = CoinSprite;
            AmountText.text = sdd.amount.ToString() + " ALTIN";
        }else if(sevenDayReward.type == "gem")
        {
            DBImage.sprite = GemSprite;
            AmountText.text = sdd.amount.ToString() + " ELMAS";
            // Gem icons sit lower, at y -102, keeping their x.
            DBImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(DBImage.GetComponent<RectTransform>().anchoredPosition.x, -102f);
        }else if(sevenDayReward.type == "item")
        {
            Item item = sevenDayReward.item as Item;
            // The item sprite is fetched by the key "item_" plus the item id, resized to 120 by
            // 120, and the amount text uses the reward count and the item's title.
            DBImage.sprite = AssetBundleManager.Instance.GetSprite("item_" + item.Id);
            DBImage.GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
            DBImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(DBImage.GetComponent<RectTransform>().anchoredPosition.x, -80f);
            AmountText.text = sdd.count.ToString() + " " + item.Title.ToUpperTR();
        }

        // Example: with dlb_state 3, day 2 is past (title at half alpha and claimed overlay
        // shown), day 3 is today and day 4 is future.
        if (sevenDayReward.IndexNo < ProfileViewModel.Instance.MyProfile.SevenDayData.dlb_state)
        {
            TitleImage.sprite = PastDaysImage;
            TitleText.color = new Color(1, 1, 1, 0.5f);
            ClaimedOverlay.gameObject.SetActive(true);
        }
        else if (sevenDayReward.IndexNo == ProfileViewModel.Instance.MyProfile.SevenDayData.dlb_state)
        {
            TitleImage.sprite = TodayImage;
            TitleText.color = new Color(1, 1, 1, 1);
        }
        else if (sevenDayReward.IndexNo > ProfileViewModel.Instance.MyProfile.SevenDayData.dlb_state)
        {
            TitleImage.sprite = FutureDayImage;
            TitleText.color = new Color(1, 1, 1, 1f);
        }
    }
}

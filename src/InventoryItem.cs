using System;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a profile's inventory strip. A slot never given an item stays an empty
/// placeholder. On the player's own profile a tap opens a pot, offers a wearable item to equip
/// through EquipPanel or puts a cue or card to use, and the upgrade button opens UpgradeItemPopup.
/// </summary>
public class InventoryItem : MonoBehaviour
{
    public Image ItemImage;
    public Text CountText;
    public GameObject EquippedSign;
    public GameObject NewSign;
    public Button ItemButton;
    public Button UpgradeButton;

    private Item item;
    private bool isMine;
    private Action<Item> openPotBreakPopup;

    private void Awake()
    {
        ItemImage.gameObject.SetActive(false);
        CountText.text = string.Empty;
        EquippedSign.SetActive(false);
        NewSign.SetActive(false);
        UpgradeButton.gameObject.SetActive(false);
    }

    private void Start()
    {
        ItemButton.onClick.AddListener(OnItemClicked);
        UpgradeButton.onClick.AddListener(OnUpgradeClicked);
    }

    /// <summary>
    /// An equipped item is also shown in the profile panel's header, in the cue, card or used item
    /// place.
    /// </summary>
    public void setData(Item item, Profile profile, Action<Item> openPotBreakPopup)
    {
        this.item = item;
        this.openPotBreakPopup = openPotBreakPopup;
        isMine = profile.Id == Singleton<ProfileViewModel>.Instance.MyProfile.Id;

        Sprite sprite = Singleton<AssetBundleManager>.Instance.GetSprite("item_" + item.Id);
        ItemImage.sprite = sprite;
        ItemImage.gameObject.SetActive(true);
        CountText.text = item.ItemCount > 0 ? item.ItemCount.FormatTR() + "x" : string.Empty;
        EquippedSign.SetActive(item.IsEquipped);
        NewSign.SetActive(item.IsNew);
        UpgradeButton.gameObject.SetActive(isMine && item.Upgradeable);

        ProfilPanel profilPanel = GetComponentInParent<ProfilPanel>();
        if (item.IsEquipped && profilPanel != null)
        {
            if (item.Category == OKConstants.ItemCategory.Card)
            {
                profilPanel.setCardImage(sprite);
            }
            else if (item.Category == OKConstants.ItemCategory.Cue)
            {
                profilPanel.setCueImage(sprite);
            }
            else
            {
                profilPanel.setSelectedItemImage(sprite);
            }
        }
    }

    public void OnItemClicked()
    {
        if (item == null || !isMine)
        {
            return;
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        if (item.Category == OKConstants.ItemCategory.Pot)
        {
            openPotBreakPopup(item);
        }
        else if (item.Wearable)
        {
            EquipPanel equipPanel = Instantiate(Resources.Load<EquipPanel>("EquipPanel"), GameObject.Find("Canvas").transform, false);
            int itemId = item.Id;
            equipPanel.setData(item, ItemImage.sprite, () => WSAPI.Instance.SelectItem(itemId));
        }
        else if (!item.IsEquipped && (item.Category == OKConstants.ItemCategory.Cue || item.Category == OKConstants.ItemCategory.Card))
        {
            WSAPI.Instance.SelectItem(item.Id);
        }
    }

    public void OnUpgradeClicked()
    {
        if (item == null || !isMine)
        {
            return;
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        UpgradeItemPopup popup = Instantiate(Resources.Load<UpgradeItemPopup>("UpgradeItemPopup"), GameObject.Find("Canvas").transform, false);
        int itemId = item.Id;
        popup.setData(item, ItemImage.sprite, () => WSAPI.Instance.UpgradeItem(itemId));
    }
}

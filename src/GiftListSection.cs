/*
 * Fills one titled section of the gift list with an item for each entry in the category. Each item
 * gets the section's send callback.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;

public class GiftListSection : MonoBehaviour
{
    public GameObject Content;
    public Text TitleText;
    public GameObject ItemInstance;
    public UnityEngine.Events.UnityAction<int, bool> OnSendGiftButtonClicked;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void SetData(ItemCategory itemCategory)
    {
        TitleText.text = itemCategory.Title.ToUpperTR();
        for (int i = 0; i < itemCategory.Items.Length; i++)
        {
            GameObject item = Instantiate(ItemInstance, Content.transform, false);
            GiftListItem giftListItem = item.GetComponent<GiftListItem>();
            // The callback is copied when the item is created, so it must be set before SetData.
            // Items already made don't see later changes.
            giftListItem.OnSendGiftButtonClicked = OnSendGiftButtonClicked;
            giftListItem.SetData(itemCategory.Items[i]);
        }
    }
}

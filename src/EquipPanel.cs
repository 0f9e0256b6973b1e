/*
 * Runs a popup for one item. On Start it slides in from above the screen. setData fills its texts
 * and timer, and shows either the equip button or the equipped marker. equipItem runs the callback
 * stored by setData, then closePopup slides the popup out and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using UnityEngine.Events;

public class EquipPanel : MonoBehaviour
{
    public Text infoText;
    public Text itemNameText;
    public Text itemCountText;
    public Text itemExpireText;

    public Image itemImage;
    public Button button;
    public Image equippedImage;
    public Image timer;
    public GameObject container;

    private Item item;
    private UnityAction useItem;

    // Use this for initialization
    void Start()
    {
        // Starts half a screen above the top, so the tween to mid-height slides it down into view.
        container.transform.position = new Vector2(Screen.width / 2, (Screen.height * 1.5f));
        LeanTween.moveY(container, Screen.height / 2, 0.5f).setEase(LeanTweenType.easeOutBack);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setData(Item data, Sprite itemSprite, UnityAction useItem)
    {
        // Both are hidden first so that exactly one of them ends up visible below.
        button.gameObject.SetActive(false);
        equippedImage.gameObject.SetActive(false);

        item = data;
        this.useItem = useItem;
        infoText.text = " sana hediye " + data.Title;

        itemNameText.text = data.Title.ToUpperTR();
        itemCountText.text = data.ItemCount.ToString("N0") + " ADET";
        itemExpireText.text = data.ExpireCount.ToString("N0") + " OYUN";
        // Fraction of uses left, for example 3 remaining of 10 gives a fill of 0.3.
        timer.fillAmount = ((float)data.RemainingCount / (float)data.ExpireCount);
        if (data.IsEquipped)
        {
            equippedImage.gameObject.SetActive(true);
        }
        else
        {
            button.gameObject.SetActive(true);
        }

        if (itemSprite != null)
        {
            itemImage.sprite = itemSprite;
        }
    }

    public void equipItem()
    {
        useItem.Invoke();
        closePopup();
    }

    public void closePopup()
    {
        LeanTween.moveY(container, Screen.height * 1.5f, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() => 
        {
            // The object may already be destroyed by the time the 0.3 second tween ends.
            if (this == null || gameObject == null)
            {
                return;
            }

            Destroy(gameObject);
        });
    }
}

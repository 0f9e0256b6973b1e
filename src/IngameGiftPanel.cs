using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
using EvleTra;
using Assets.Scripts.Helpers;


/// <summary>
/// Gift shown on the table top.
/// </summary>
public class IngameGiftPanel : MonoBehaviour
{
	public Button SendGiftButton;
	public Image GiftImage;               // Image of the present 

	private int tweenId;

	public string UserId;

	private Item currentItem;
	private int previousItemId = -1;

	// Use this for initialization
	void Start()
	{
		GiftImage.transform.localScale = new Vector3(0, 0, 1);           //Scale down
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void SetItem(Item item)
	{
		// The item is stored before the null check, so SetSprite compares against the item that
		// was passed in most recently.
		currentItem = item;
		if (item == null)
		{
			Reset();
			return;
		}

		if (!item.IsPresentable)
			return;

		SetSprite(AssetBundleManager.Instance.GetSprite("item_table_" + item.Id));
	}

	private void SetSprite(Sprite sprite)
	{
		// If the same item id is already shown, the sprite is not reloaded, so the pop-in
		// animation does not replay. Once Reset sets previousItemId back to -1, the same id
		// animates again.
		if (this == null || gameObject == null || GiftImage == null || (previousItemId != -1 && currentItem.Id == previousItemId))
			return;

		previousItemId = currentItem.Id;
		GiftImage.sprite = sprite;
		GiftImage.preserveAspect = true;
		GiftImage.SetNativeSize();

		// Hack: somehow custom native size doesn't work, just adjust y location
		RectTransform rt = GiftImage.GetComponent<RectTransform>();
		// A 195-wide native sprite gets a fixed y offset of 30. All other sizes keep their current
		// position.
		if(rt.sizeDelta.x == 195)
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 30);
		
		// Starts from zero scale so the bounce tween grows the gift from nothing to full size
		// after a 0.1 s delay.
		GiftImage.transform.localScale = new Vector3(0, 0, 1);           //Scale down
		LeanTween.scale(GiftImage.gameObject, new Vector3(1, 1, 1), 1f).setEase(LeanTweenType.easeOutBounce).
						setDelay(.1f);
		// Make the original image invisible
		SendGiftButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the gift by scaling it to zero and shows the send button again. It also clears the id
	/// guard, so the next SetItem always animates.
	/// </summary>
	public void Reset()
	{
		GiftImage.transform.localScale = new Vector3(0, 0, 1);
		SendGiftButton.gameObject.SetActive(true);           // Make the original image visible

		previousItemId = -1;
	}

	public void SetGiftNativeSize()
	{          
		GiftImage.SetNativeSize();
	}
}

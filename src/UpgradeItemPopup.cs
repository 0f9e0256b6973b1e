/*
 * A popup that slides down from above the screen and shows an item's upgrade progress and cost.
 * The upgrade button is enabled only when enough items are owned. setData fills the popup and must
 * run before upgrade, which checks the player's balance and either offers the shop or calls the
 * supplied upgrade callback. Both paths end by sliding the popup back up and destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.BaseObjects;

public class UpgradeItemPopup : EvleTra.TELSAREXBaseMonoBehaviour
{
	public Text infoText;
	public Text itemNameText;
	public Text itemCountText;
	public Image itemImage;
	public GameObject gemImage;
	public GameObject coinImage;
	public Text costText;
	public Button button;
	public Button disableButton;
	public UnityEngine.Events.UnityAction upgradeItem;
	public GameObject container;
	private Item item;
	private AlertWindow alertWindow;

	void Start()
	{
		// The popup starts half a screen above the top edge and then eases down to the vertical
		// centre.
		container.transform.position = new Vector2 (Screen.width/2,Screen.height*1.5f);
		LeanTween.moveY (container, Screen.height/2, 0.5f).setEase (LeanTweenType.easeOutBack);
		alertWindow = AlertWindow.Instance();
	}
    
	// Update is called once per frame
	void Update () {

    }

	public void setData(Item data, Sprite itemSprite, UnityEngine.Events.UnityAction upgradeItem)
	{
		// Every optional element is hidden first, so each branch below only turns on what it
		// needs.
		button.gameObject.SetActive(false);
		gemImage.SetActive (false);
		coinImage.SetActive (false);
		disableButton.gameObject.SetActive(false);
		itemCountText.gameObject.SetActive (true);

		item = data;
		this.upgradeItem = upgradeItem;
		string giveReq = string.Empty;
		// A RequiredCount of −1 marks the top level. Otherwise the text states how many are still
		// missing: with 3 owned and 10 required, it shows 7 and the count reads "3 / 10".
		if (data.ItemCount < data.RequiredCount && data.RequiredCount != -1) {
			giveReq = (data.RequiredCount - data.ItemCount) + " " + (data.Category == OKConstants.ItemCategory.Card ? "Taş" : "Istaka") + " sonra bir üst seviye " + (data.Category == OKConstants.ItemCategory.Card ? "taşlarını" : "ıstakanı") + " alabilirsin.";
			infoText.text = giveReq;
		} else if(data.ItemCount >= data.RequiredCount && data.RequiredCount != -1){
			giveReq = "Bir üst seviye "+ (data.Category == OKConstants.ItemCategory.Card ? "taşlarını" : "ıstakanı") +" alabilirsin";
		}else if(data.RequiredCount == -1){
			giveReq = "EN YÜKSEK SEVİYE";
		}
		infoText.text = giveReq;
		itemNameText.text = data.Title.ToUpperTR();
		itemCountText.text = data.RequiredCount == -1 ? data.ItemCount.ToString("N0") : data.ItemCount.ToString("N0")+" / "+data.RequiredCount.ToString ("N0");
		if(data.RequiredCount == -1){
			disableButton.gameObject.SetActive (true);
			// The same fixed colour marks the cost text whenever the upgrade is unavailable.
			costText.color = new Color (17.0f/255.0f, 62.0f/255.0f, 37.0f/255.0f);
			costText.text = "EN YÜKSEK SEVİYE";
		}
		else{
			if (data.ItemCount < data.RequiredCount) {
				costText.color = new Color (17.0f/255.0f, 62.0f/255.0f, 37.0f/255.0f);
				disableButton.gameObject.SetActive (true);
			} else {
				button.gameObject.SetActive (true);
			}
			if (data.UpgradeCostType == OKConstants.Currency.Gem) {
				gemImage.SetActive (true);
			} else {
				coinImage.SetActive (true);
			}
			costText.text = data.UpgradeCost.ToString ("N0");
		}
		if (itemSprite != null) {
			itemImage.sprite = itemSprite;
		}

	}

	public void upgrade(){
		// The cost is checked against the balance in the item's own currency, either coins or
		// gems.
		if (
			(item.UpgradeCostType == OKConstants.Currency.Coin &&
			Singleton<ProfileViewModel>.Instance.MyProfile.Coin < item.UpgradeCost) ||
			(item.UpgradeCostType == OKConstants.Currency.Gem &&
				Singleton<ProfileViewModel>.Instance.MyProfile.Gem < item.UpgradeCost)) {
			string desc = "Bu yükseltmeyi yapmak icin yeterli " + (item.UpgradeCostType == OKConstants.Currency.Coin ? "altınınız" : "elmasınız") + " yok.\nSatın almak ister misiniz?";
			alertWindow.ShowAlertYesNo ("YETERSiZ " + (item.UpgradeCostType == OKConstants.Currency.Coin ? "ALTIN" : "ELMAS"), desc, () => {
				// Accepting the alert opens a shop panel loaded from Resources under the object
				// named "Canvas".
				Instantiate (Resources.Load<ShopPanel> ("ShopPanel"), GameObject.Find ("Canvas").transform,false);
			}, null);
		}
		else {
			upgradeItem ();
		}
		// The popup closes whether the upgrade ran or the alert was shown.
		closePopup ();
	}

	public void closePopup(){
		LeanTween.moveY (container, Screen.height*1.5f, 0.3f).setEase (LeanTweenType.easeInBack).setOnComplete (() => {
			// The completion guard covers the popup being destroyed before the tween ends.
			if(this == null || gameObject == null){
				return;
			}
			Destroy (gameObject);
		});
	}


}//end of class

/*
 * Shows a reward popup for an upgraded or bought item, or for a cue and card set. Each SetData
 * overload stores its input and calls Show. Show hides and shrinks the popup, attaches it to the
 * first Canvas found, loads sprites from the asset bundle manager by id-based names, and plays a
 * staged reveal. Closing only works once the reveal has finished (canClose). The close animation
 * then destroys the object, while Update keeps the back light and shine spinning in opposite
 * directions.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.BaseObjects;

public class UpgradedItemReward : TELSAREXBaseMonoBehaviour {

    public Button CloseBtn;
    public Image BackLight;
    public RawImage ParticleImage;
    public GameObject RewardPanel;
    public Image RewardImage;
    public Text RewardHeader;
    private Item highLevelItem;
    private Item lowLevelItem;
	public GameObject Shine;
	public GameObject WhiteImage;

	public Image SetCueImage;
	public Image SetCard1;
	public Image SetCard2;
	public Image SetCard3;
	public Image SetCard4;
	public Image SetCard5;

	private OKConstants.ItemCategory itemType;
	BreakPotData data;
	CanvasGroup cg;
    RectTransform backLightRT;
    RectTransform potLightRT;
    RectTransform potRT;
    RectTransform openbtnRT;
    bool canClose;
    int currentReward = -1;


	void Awake () {
		EvleTra.WSMessage m = Newtonsoft.Json.JsonConvert.DeserializeObject<EvleTra.WSMessage>("{\"data\":[{\"amount\":9,\"type\":\"gem\"},{\"amount\":1163,\"type\":\"coin\"},{\"count\":1,\"item\":{\"category_type\":\"undefined\",\"cost\":100,\"cost_type\":\"gem\",\"expirable\":false,\"expire_count\":\"undefined\",\"id\":13,\"img_url\":\"https://assets.example/items/bricks_02.png\",\"item_count\":\"undefined\",\"item_level\":\"undefined\",\"remaining_count\":\"undefined\",\"required_count\":\"undefined\",\"senders\":[],\"title\":\"ahşap taş\",\"upgradeable\":true,\"wearable\":true},\"type\":\"item\"}],\"name\":\"pot_rewards\",\"reply\":\"break_pot\"}");
		
        RewardImage.gameObject.SetActive(false);
    }

	public void SetData(Item highLevelItem, Item lowLevelItem) {
		this.highLevelItem = highLevelItem;
		this.lowLevelItem = lowLevelItem;
		Show ();
	}

	public void SetData(Item boughtItem) {
		itemType = boughtItem.Category;
		highLevelItem = boughtItem;
		Show ();
	}

	/// <summary>
	/// The header is set from the given title here. The item overloads set it later, in ShowReward,
	/// from highLevelItem.
	/// </summary>
	public void SetData(int cueId, int cardId, string title) {
		itemType = OKConstants.ItemCategory.Set;
		RewardHeader.text = title.ToUpperTR();
		Show (cueId, cardId);
	}

	/** When the close button is clicked the close animation of the popup is played. **/
    public void OnCloseClick()
    {
        if (!canClose)
        {
            return;
        }
		// Disabling the button keeps repeat clicks from starting the close animation twice.
		CloseBtn.enabled = false;

		PlayCloseAnimation();
    }

	/** Show information about the reward  **/
    private void ShowReward()
    {
		RewardHeader.text = highLevelItem.Title.ToUpperTR();
    }

    private void ItemImageErr(string err)
    {
    }

	public void setCueImage(Sprite s){
		RewardImage.sprite = s;
		RewardImage.SetNativeSize ();
		RewardImage.preserveAspect = true;
		// After native sizing, the width is forced to 800 while the native height is kept.
		// preserveAspect makes the cue sprite fit inside that box without stretching.
		RewardImage.rectTransform.sizeDelta = new Vector2 (800,RewardImage.rectTransform.sizeDelta.y);
		RewardImage.gameObject.SetActive (true);
		SetCueImage.gameObject.SetActive (false);
		ShowReward ();

	}
	public void setImage(Sprite s){
		RewardImage.sprite = s;
		RewardImage.SetNativeSize ();
		RewardImage.gameObject.SetActive (true);
		SetCueImage.gameObject.SetActive (false);
		ShowReward ();
	}

	public void setSetImages(int cueId,int cardId){
		RewardImage.gameObject.SetActive (false);
		SetCueImage.gameObject.SetActive (true);
		// Sprite names are built from the ids. The cue uses the large item sprite, and each of the
		// five cards uses its own prefix plus the card id.
		SetCueImage.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("item_large_" + cueId);
		SetCard1.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("brick_1_1_" + cardId);
		SetCard2.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("brick_2_2_" + cardId);
		SetCard3.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("brick_3_3_" + cardId);
		SetCard4.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("brick_4_4_" + cardId);
		SetCard5.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("joker_" + cardId);
	}

	public void Show(int cueId = 0, int cardId = 0)
    {
        SetupForAnimation();
		Canvas mainCanvas = GameObject.FindObjectOfType(typeof(Canvas)) as Canvas;
		// The popup is re-parented under the first Canvas found, and passing false keeps its local
		// layout.
		this.transform.SetParent (mainCanvas.transform, false);
		CloseBtn.gameObject.SetActive (true);
		Sprite tempSprite = null; 
		if (itemType != OKConstants.ItemCategory.Set) {
			// Cues use the "item_large_" sprite and their own sizing. Every other category uses
			// "item_".
			if (highLevelItem.Category == OKConstants.ItemCategory.Cue) {
				tempSprite = Singleton<AssetBundleManager>.Instance.GetSprite ("item_large_" + highLevelItem.Id);
				setCueImage (tempSprite);
			} else {
				tempSprite = Singleton<AssetBundleManager>.Instance.GetSprite ("item_"+highLevelItem.Id);
				setImage (tempSprite);
			}
		} else {
			setSetImages (cueId, cardId);
		}
		PlayNextRewardAnimation();
    }

	/** Hides the popup and scales the back light and reward panel down before the animation starts. **/
    private void SetupForAnimation()
    {
         
        // The object must carry a CanvasGroup. new Vector3() is (0, 0, 0), so the back light and
        // panel start invisible and grow during the reveal.
        cg = this.gameObject.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        backLightRT = BackLight.GetComponent<RectTransform>();
        backLightRT.localScale = new Vector3();
        RectTransform panelRT = RewardPanel.GetComponent<RectTransform>();
        panelRT.localScale = new Vector3();
    }
    
   /** Fades the popup in and plays the reveal animations of the reward. **/
    private void PlayNextRewardAnimation()
    {
		// Timeline: fade in over 0–0.5 s, back light grows over 0.7–1.3 s, particles fade in over
		// 1.5–2.0 s, the shine pulses at 2.4 s and the white flash peaks at 0.7 alpha at 2.45 s.
		// The panel pops in over 2.6–3.0 s. ParticleImage and WhiteImage each need a CanvasGroup.
		LeanTween.alphaCanvas (cg, 1f, 0.5f);

        LeanTween.scale(BackLight.gameObject, new Vector3(1f, 1f, 1f), 0.6f).setEase(LeanTweenType.easeOutQuad).setDelay(0.7f);


		LeanTween.alphaCanvas(ParticleImage.GetComponent<CanvasGroup>(), 1f, 0.5f).setDelay(1.5f);
		LeanTween.alphaCanvas (WhiteImage.GetComponent<CanvasGroup> (), 0.7f, .1f).setLoopPingPong (1).setDelay (2.45f);
		LeanTween.scale(Shine.gameObject, new Vector3(0.8f,0.8f,0.8f), 0.15f).setLoopPingPong(1).setDelay(2.4f).setOnComplete(()=>{
			if(this == null || gameObject == null){
				return;
			}
        });

        LeanTween.scale(RewardPanel.gameObject, new Vector3(1f, 1f,1f), 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(2.6f).setOnComplete(()=>{
            // Closing is allowed only after the last reveal tween finishes, around 3.0 s after
            // Show.
            canClose = true;
        });
    }

    /// <summary>
    /// Close animation. The popup is destroyed when it finishes.
    /// </summary>
    private void PlayCloseAnimation()
    {
        // The steps run in sequence: the panel shrinks over 0–0.3 s, particles fade over 0.3–0.5
        // s, the back light shrinks over 0.5–0.9 s, and the whole popup fades over 0.9–1.1 s
        // before being destroyed.
        LeanTween.scale(RewardPanel.gameObject, new Vector3(0f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeInBack);
        LeanTween.alphaCanvas(ParticleImage.GetComponent<CanvasGroup>(), 0f, 0.2f).setDelay(0.3f);

        LeanTween.scale(BackLight.gameObject, new Vector3(0f, 0f, 0f), 0.4f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f);
        LeanTween.alphaCanvas(cg, 0f, 0.2f).setDelay(0.9f).setOnComplete(() => {
			if(this == null || gameObject == null){
				return;
			}
			Destroy (gameObject);
		});
    }
	
  	/// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {
        // The rotations are scaled by frame time, so the back light turns at 11 degrees per second
        // and the shine at 100 degrees per second the other way.
        BackLight.transform.Rotate(0, 0, -Time.deltaTime* 11);
		Shine.transform.Rotate (0, 0, Time.deltaTime * 100);
    }

    
}

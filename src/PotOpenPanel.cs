/*
 * Runs the pot-opening popup from intro to reward reveal to close. Show parents it under a Canvas
 * and plays a staged intro, after which the Open button sends a BreakPot request for the pot
 * level. The reply arrives as a BreakPotData notification handled by PotBroken, which stores the
 * rewards, shows the first one and plays the break animation. Next steps through the rewards and
 * swaps the Next button for Close on the last one, and Close or ClosePopup plays the close
 * animation, which destroys the object. Buttons are disabled while each tween runs and re-enabled
 * in its completion callback.
 */
using System;
using Assets.Scripts.BaseObjects;
using EvleTra;
using Newtonsoft.Json;
using OKConstants;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pot open panel.
/// </summary>
public class PotOpenPanel : TELSAREXBaseMonoBehaviour
{
    public Button OpenBtn;
    public Button NextBtn;
    public Button CloseBtn;
    public Button FullCloseBtn;
    public PotPanel Pot;
    public Image PotLight;
    public Image BackLight;
    public RawImage ParticleImage;

	public GameObject RewardPanel;
	public Image RewardImage;
	public Text RewardHeader;
	public Text RewardCount;

    /// <summary>
    /// Set by SetData; selects the break sound and is the level sent with the BreakPot request.
    /// </summary>
    private PotType type;
    private PotRewardData[] rewards;
	public Sprite Coin;
	public Sprite Gem;
    /// <summary>
    /// Index into rewards, shared by PotBroken, OnNextClick and ShowReward; stays -1 until
    /// PotBroken sets it to 0.
    /// </summary>
    private int currentReward = -1;

    private BreakPotData data;
    private CanvasGroup cg;
    private RectTransform backLightRT;
    private RectTransform potLightRT;
    private RectTransform potRT;
    private RectTransform openbtnRT;
    /// <summary>
    /// True only from the end of the intro until the close animation starts; ClosePopup checks it.
    /// </summary>
    private bool canClose;

    private void Awake()
    {
        // Subscribed in Awake so the break reply is caught as soon as the panel exists.
        subscribeToNotificationWithSelector(NotificationType.BreakPotData, PotBroken);
        string json = "{\"data\":[{\"amount\":9,\"type\":\"gem\"},{\"amount\":1163,\"type\":\"coin\"},{\"count\":1,\"item\":{\"category_type\":\"undefined\",\"cost\":100,\"cost_type\":\"gem\",\"expirable\":false,\"expire_count\":\"undefined\",\"id\":13,\"img_url\":\"https://assets.example/items/bricks_02.png\",\"item_count\":\"undefined\",\"item_level\":\"undefined\",\"remaining_count\":\"undefined\",\"required_count\":\"undefined\",\"senders\":[],\"title\":\"ahşap taş\",\"upgradeable\":true,\"wearable\":true},\"type\":\"item\"}],\"name\":\"pot_rewards\",\"reply\":\"break_pot\"}";
        WSMessage msg = JsonConvert.DeserializeObject<WSMessage>(json);
    }
	
    public void SetData(PotType potType)
    {
        this.type = potType;
        Pot.SetData(potType);
    }

    public void OnOpenClick()
    {
        // data is never assigned in this class, so a click plays the sound for the pot level,
        // disables the button and sends BreakPot. The panel then waits for a BreakPotData
        // notification.
        if(this.data == null)
        {
            // Disabling the button component blocks a second click from sending another request
            // while the reply is pending.
            OpenBtn.enabled = false;

            // kira kirma sesi
            if (this.type == PotType.L1)
            {
                AudioManager.Instance.PlaySound(OKConstants.AudioType.PotLevel1);
            }
            else if (this.type == PotType.L2)
            {
                AudioManager.Instance.PlaySound(OKConstants.AudioType.PotLevel2);
            }
            else if (this.type == PotType.L3)
            {
                AudioManager.Instance.PlaySound(OKConstants.AudioType.PotLevel3);
            }

            WSAPI.Instance.BreakPot(this.type);
            return;
        }

        NotificationCenter.Instance.PostNotification(this, NotificationType.BreakPotData, this.data);
    }

    public void OnNextClick()
    {
		// Next reads rewards[currentReward] without a bound check, so this must only be reachable
		// while NextBtn is visible; with 3 rewards, clicks move the index 0→1→2, and at 2 NextBtn
		// is hidden.
		this.currentReward++;
        Next();
		PlayNextRewardAnimation(); 
    }

    public void OnCloseClick()
    {
        // Hidden at once so the close can't be triggered twice.
        CloseBtn.gameObject.SetActive(false);
        PlayCloseAnimation();
    }

    private void PotBroken(Notification not)
    {
        BreakPotData data = ((BreakPotData)not.Data);
        OpenBtn.gameObject.SetActive(false);
        // NextBtn is shown before Next runs, so with a single reward Next can immediately swap it
        // for CloseBtn.
        NextBtn.gameObject.SetActive(true);
        rewards = data.Rewards;
        // Reset to 0 so the first reward is shown before any Next click.
        currentReward = 0;
        Next();
        PlayPotBrokenAnimation();
    }

    private void ShowReward()
    {
        PotRewardData rwd = rewards[currentReward];
        // Coin and gem use the assigned sprites and Amount; any other type is treated as an item,
        // shown as Count with an "x" suffix and a sprite named "item_" plus its Id, so Id 13 loads
        // "item_13".
        if(rwd.Type == PotRewardType.Coin)
        {
            RewardHeader.text = "ALTIN";
            RewardCount.text = "" + rwd.Amount.FormatTR();
            RewardImage.sprite = Coin;
            RewardImage.SetNativeSize();
        }
        else if(rwd.Type == PotRewardType.Gem)
        {
            RewardHeader.text = "ELMAS";
            RewardCount.text = "" + rwd.Amount.FormatTR();
            RewardImage.sprite = Gem;
            RewardImage.SetNativeSize();
        }
        else
        {
            RewardHeader.text = rwd.Item.Title;
            RewardCount.text = "" + rwd.Count.FormatTR() + "x";
            RewardImage.sprite = AssetBundleManager.Instance.GetSprite("item_" + rwd.Item.Id);
            RewardImage.SetNativeSize();
        }
    }

    private void Next()
    {
        ShowReward();

        // On the last index the Next button is replaced by Close, which ends the reveal.
        if(currentReward == rewards.Length - 1)
        {
            NextBtn.gameObject.SetActive(false);
            CloseBtn.gameObject.SetActive(true);
        }
    }

    public void Show()
    {
        SetupForAnimation();

        // Uses the first Canvas found; worldPositionStays false keeps the panel's local layout
        // under its new parent.
        Canvas cnv = UnityEngine.Object.FindObjectOfType(typeof(Canvas)) as Canvas;
        this.transform.SetParent(cnv.transform, false);

        PlayIntroAnimation();
    }

    private void SetupForAnimation()
    {
        // Zeroes alpha and scales so the intro tweens grow everything from nothing; it has to run
        // before PlayIntroAnimation.
        cg = this.gameObject.GetComponent<CanvasGroup>();
        cg.alpha = 0.0f; 


        backLightRT = BackLight.GetComponent<RectTransform>();
        backLightRT.localScale = new Vector3(0, 0, 0);

        potLightRT = PotLight.GetComponent<RectTransform>();
        potLightRT.localScale = new Vector3(0, 0, 0);

        potRT = Pot.GetComponent<RectTransform>();
        potRT.localScale = new Vector3(0, 0, 0);

        openbtnRT = OpenBtn.GetComponent<RectTransform>();
        openbtnRT.localScale = new Vector3(0, 0, 0);

        RewardPanel.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
    }               

    private void PlayIntroAnimation()
    {
        //animaitons        

        OpenBtn.enabled = false;

        // Timeline: panel fades in over 0–0.5 s, back light grows 0.7–1.3 s, pot 1.0–1.5 s,
        // particles and pot light start at 1.5 s, and the open button bounces in 1.6–2.0 s.
        LeanTween.alphaCanvas(cg, 1f, 0.5f);

        LeanTween.scale(BackLight.gameObject, new Vector3(1f, 1f, 1f), 0.6f).setEase(LeanTweenType.easeOutQuad).setDelay(0.7f);

        LeanTween.scale(Pot.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(1f);

        LeanTween.alphaCanvas(ParticleImage.GetComponent<CanvasGroup>(), 1f, 0.5f).setDelay(1.5f);

        LeanTween.scale(PotLight.gameObject, new Vector3(1f, 1f, 1f), 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(1.5f);
        // The pot light's alpha ping-pongs toward 0.5 with no loop count, so it pulses until the
        // object goes away.
        LeanTween.alphaCanvas(PotLight.gameObject.GetComponent<CanvasGroup>(), 0.5f, 0.6f).setDelay(1.5f).setLoopPingPong();
        LeanTween.scale(OpenBtn.gameObject, new Vector3(1f, 1f, 1f), 0.4f).setDelay(1.6f).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
        {

            if (this == null || this.gameObject == null || OpenBtn == null)
            {
				return;
            }
			// The open button and ClosePopup become usable only after the intro finishes.
			OpenBtn.enabled = true;
            this.canClose = true;
        });
    }

    private void PlayPotBrokenAnimation()
    {
        // Once the pot breaks, leaving is possible only through CloseBtn after the last reward.
        FullCloseBtn.gameObject.SetActive(false);
        NextBtn.enabled = false;

        LeanTween.scale(PotLight.gameObject, new Vector3(0f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeInBack);
        // The pot shakes 6 units sideways in 0.05-second ping-pong steps from 0.3 s, shrinks away
        // at 0.6 s, and the reward panel pops in at 1.05 s.
        LeanTween.moveX(Pot.gameObject, Pot.transform.position.x + 6, 0.05f).setDelay(0.3f).setLoopPingPong(5);
        LeanTween.scale(Pot.gameObject, new Vector3(0f, 0f, 0f), 0.3f).setDelay(0.6f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(RewardPanel.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setDelay(1.05f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            if (this == null || this.gameObject == null || NextBtn == null)
            {
				return;
            }
			NextBtn.enabled = true;
        });
    }

    private void PlayNextRewardAnimation()
    {
		NextBtn.enabled = false;
		// Scale is reset to 0 so each new reward pops in from nothing.
		RewardPanel.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
		LeanTween.scale(RewardPanel.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
		{
            if (this == null || this.gameObject == null || NextBtn == null)
            {
                return;
            }
            NextBtn.enabled = true;
		});
    }

    private void PlayCloseAnimation()
    {
        // Cleared so ClosePopup can't restart the close while it runs.
        this.canClose = false;
        LeanTween.scale(RewardPanel.gameObject, new Vector3(0f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeInBack);
        LeanTween.alphaCanvas(ParticleImage.GetComponent<CanvasGroup>(), 0f, 0.2f).setDelay(0.3f);

        LeanTween.scale(BackLight.gameObject, new Vector3(0f, 0f, 0f), 0.4f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f);
        // The final fade starts at 0.9 s, and the object is destroyed when it ends at about 1.1 s.
        LeanTween.alphaCanvas(cg, 0f, 0.2f).setDelay(0.9f).setOnComplete(()=>
        { 
            if (this == null || this.gameObject == null)
            {
                return;
            }
            Destroy(this.gameObject);    
        }); 
    }

    private void Update()
    {
        // Spins the back light clockwise at 11 degrees per second, scaled by frame time.
        BackLight.transform.Rotate(0f, 0f, -Time.deltaTime * 11);
    }

    public void ClosePopup()
    {
        // Ignored before the intro has finished and once closing has begun.
        if(!this.canClose)
        {
            return;
        }

        PlayCloseAnimation();
    }
}

/*
 * Draws one community list cell from a player profile: name, win rate, coins, level, online or
 * last-seen text, cue and card sprites, and VIP or normal styling. SetData with desiredVelocity
 * false clears the avatar and blocks taps. When the CanRenderNow notification subscribed in Start
 * arrives, RenderIfDidNot loads the avatar and turns taps back on. DidTap then reports the stored
 * column through DidTapCell.
 */
using UnityEngine;
using EvleTra;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
using UnityEngine.Events;

public class CommunitySingleCell : TELSAREXBaseMonoBehaviour {
	public CommunityAvatarLoader avatarLoader;
	public Image winRateFillImage;
	public Image onlineIcon;
	public Text lastSeenOrGameState;
	public Text playerName;
	public Text winRate;
	public Text gold;
	public Text level;
    /// <summary>
    /// Kept from SetData so that RenderIfDidNot knows whether the avatar is still to be loaded.
    /// </summary>
    private bool desiredVelocity = false;
    public bool isClickEnabled;

    public Image playerDeck;
    public Image playerCard1;
    public Image playerCard2;
    public Image playerCard3;
    public Image playerCard4;
    public Image playerCard5;

    public UnityAction<int> DidTapCell;
    Profile profile;
	/// <summary>
	/// Passed to DidTapCell on tap; it stays 0 until SetData sets it.
	/// </summary>
	int column=0;
	int tweenId;
    public Image Window;
    public Sprite BandNormal;
    public Sprite BandVip;
    public Sprite SuccessNormal;
    public Sprite SuccessVip;

    public GameObject VipBadge;
    public GameObject Frame;
    public Image NameBand;
    public Image BG;
    public Image SuccessBG;

    // Use this for initialization
    void Start ()
	{
		base.Start ();
        subscribeToNotificationWithSelector(OKConstants.NotificationType.CanRenderNow, RenderIfDidNot);
    }

    //Use to bind ui elements
    public void SetData (Profile playerData, int column, bool desiredVelocity)
	{
		// A null profile hides the cell and keeps the previous profile and column.
		if (playerData == null) {
			gameObject.SetActive (false);
			return;
		}
        this.desiredVelocity = desiredVelocity;
		gameObject.SetActive (true);
		profile = playerData;
		this.column = column;
		playerName.text = profile.Name.ToUpperTR().Truncate(12);
        SetDeck();

        if (desiredVelocity)
        {
            avatarLoader.SetAvatar(profile);
            isClickEnabled = true;
        }
        else
        {
            avatarLoader.ClearUI();
            isClickEnabled = false;
        }

        // Integer percentage: 3 won and 1 lost gives 300 / 4 = 75, shown as "%75" with a 0.75
        // fill, while 1 won and 2 lost truncates to 33. With zero wins the division is skipped, so
        // a player with no games shows 0.
        int winRateVal = profile.TotalWon > 0 ? profile.TotalWon * 100 / (profile.TotalWon + profile.TotalLost) : 0;
		winRateFillImage.fillAmount = winRateVal / 100.0f;
		winRate.text = "%" + winRateVal;
		gold.text = profile.Coin.FormatTR();
		level.text = profile.Level.FormatTR();

		if (profile.isOnline) {
            onlineIcon.gameObject.SetActive(true);
            if (profile.GameState != null && profile.GameState.IsPlaying)
            {
                lastSeenOrGameState.text = "Oyunda";
            }
            else
            {
                lastSeenOrGameState.text = string.Empty;
            }
        } else {
            onlineIcon.gameObject.SetActive(false);
            lastSeenOrGameState.text = profile.LastSeenAt.ElapsedTime();
		}
        // Applied last because SetVisual styles the cell from the profile stored above.
        SetVisual();
    }

    public void RenderIfDidNot(Notification notification)
    {
        // Only cells filled with desiredVelocity false get their avatar, name and taps here; other
        // cells were fully drawn in SetData.
        if (!desiredVelocity)
        {
            avatarLoader.SetAvatar(profile);
            playerName.text = profile.Name.ToUpperTR().Truncate(12);
            isClickEnabled = true;
        }
    }

    void SetVisual()
    {
        if (profile.isVip)
        {
            BG.color = Color.black;
            playerName.color = Color.black;
            VipBadge.SetActive(true);
            Frame.SetActive(true);
            NameBand.sprite = BandVip;
            NameBand.type = Image.Type.Simple;
            SuccessBG.sprite = SuccessVip;
        }
        else
        {
            BG.color = Color.white;
            playerName.color = Color.white;
            VipBadge.SetActive(false);
            Frame.SetActive(false);
            NameBand.sprite = BandNormal;
            NameBand.type = Image.Type.Sliced;
            SuccessBG.sprite = SuccessNormal;
        }
    }

    //Use this for ui event handling
    public void DidTap ()
	{
        if (isClickEnabled) {
            // Styling is reapplied from the stored profile before the column is passed to
            // DidTapCell.
            SetVisual();
            DidTapCell(column);
        }
	}

    public void SetDeck()
    {
        // Each sprite name is a prefix plus an id, so Cue.Id 7 gives "item_large_7". The five card
        // images share profile.Card.Id and differ only in prefix.
        playerDeck.sprite = AssetBundleManager.Instance.GetSprite("item_large_" + profile.Cue.Id);
        playerCard1.sprite = AssetBundleManager.Instance.GetSprite("brick_1_1_" + profile.Card.Id);
        playerCard2.sprite = AssetBundleManager.Instance.GetSprite("brick_2_2_" + profile.Card.Id);
        playerCard3.sprite = AssetBundleManager.Instance.GetSprite("brick_3_3_" + profile.Card.Id);
        playerCard4.sprite = AssetBundleManager.Instance.GetSprite("brick_4_4_" + profile.Card.Id);
        playerCard5.sprite = AssetBundleManager.Instance.GetSprite("joker_" + profile.Card.Id);
    }
}

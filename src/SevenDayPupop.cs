/*
 * Runs a seven-day bonus popup. Show slides the content in and fills each States panel from the
 * given SevenDayData; the claim button first sends the claim through the socket API, and a later
 * press closes the popup. The server reply arrives as a notification: on the seventh-day state it
 * is kept in data and passed to the last slot, otherwise it goes straight to the reward panel.
 * ShowRewardPanel writes the new day state into the profile and then shows a coin, gem, item or
 * pot reward. A socket disconnect hides the popup.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SevenDayPupop : TELSAREXBaseMonoBehaviour
{
    public GameObject ContentPanel;
    public GameObject RewardPanel;
    public GameObject RewardGemPanel;
    public GameObject RewardCoinPanel;
    public GameObject RewardItemPanel;

    public Text RewardGemText;
    public Text RewardCoinText;
    public Text RewardItemText;
    public Image RewardItemImage;

    public SDStatePanel[] States;

    public Button ClaimButton;
    public Text ButtonText;

    SevenDayData _sdData;

    /// <summary>
    /// False while a claim can still be sent; ClaimClicked sends the claim on false and hides the
    /// popup on true.
    /// </summary>
    bool _resultRecieved = false;

    new void Start()
    {
        base.Start();
        Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("PageView:" + this.GetType().Name);
        // These subscriptions are made in Start, so claim results and disconnects are handled only
        // after Start has run.
        subscribeToNotificationWithSelector(OKConstants.NotificationType.SevenDaysBonusClaimResult, ClaimResultRecieved);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.SocketDisconnected, OnDisconnect);
    }

    private void OnDisconnect(Notification notification)
    {
        Hide();
    }

    public void Show(SevenDayData data)
    {
        // The sound and the hint pause run before the active check, so calling Show on an open
        // popup repeats them but keeps the first data.
        AudioManager.Instance.PlaySound(OKConstants.AudioType.DailyBonusPopup);
        Singleton<HintsManager>.Instance.Pause();

        if (gameObject.activeInHierarchy)
            return;

        _sdData = data;

        // Content starts at y 1080 with the background alpha cut to 0 at once, then it tweens to y
        // 130 over 0.5 s while the background fades to 0.15 over 0.2 s.
        ContentPanel.transform.localPosition = new Vector2(0, 1080);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0, false);
        gameObject.SetActive(true);
        LeanTween.moveLocalY(ContentPanel.gameObject, 130, 0.5f).setEase(LeanTweenType.easeOutBack);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0.15f, (0.2f), false);

        SetData();

    }

    public void Hide()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);
        HideReward();

        // The scene is marked active as soon as hiding starts, not when the slide-out ends.
        SceneManager.Instance.IsSceneActive = true;
        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0.2f, false);
        LeanTween.moveLocalY(ContentPanel.gameObject, 1080, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete

        (
            () =>
            {
                // Hints resume before the destroyed-object check, so they resume even if the popup
                // is destroyed during the 0.3 s tween.
                Singleton<HintsManager>.Instance.Resume();
                if (this == null || gameObject == null)
                    return;

                gameObject.SetActive(false);
            }
        );

    }

    public void SetData()
    {
        // Panel i reads state_rewards[i], so state_rewards needs at least as many entries as
        // States; each panel also gets a back-reference to this popup.
        for (int i = 0; i < States.Length; i++)
        {
            States[i].popup = this;
            States[i].SetData(_sdData.states_data.state_rewards[i]);
        }

        ButtonText.text = _sdData.can_claim ? "ÖDÜLÜ AL" : "KAPAT";
        // When nothing can be claimed the flag starts true, so the first press goes straight to
        // Hide.
        _resultRecieved = !_sdData.can_claim;

    }

    public void ClaimClicked()
    {
        Debug.Log("CLAIM CLICKED");
        if (Singleton<ProfileViewModel>.Instance.MyProfile.SevenDayData == null)
            return;



        // The first press sends the claim, relabels the button and sets the received flag, so a
        // later press hides the popup even before the server replies.
        if (!_resultRecieved)
        {
            Singleton<WSAPI>.Instance.Claim7DayBonus();
            ButtonText.text = "KAPAT";
            _resultRecieved = true;
        }
        else
        {
            Hide();
        }
    }

    void ClaimResultRecieved(Notification not)
    {

        SevenDayRewardResult data = (SevenDayRewardResult)not.Data;

        if (!data.error)
        {

            // dlb_state is read from the profile before ShowRewardPanel overwrites it, so 6 is the
            // state before this claim. The result is then stored, States[6] (needing at least
            // seven panels) gets the mystic index, and the claim button stays hidden until the
            // stored result is shown through the parameterless ShowReward.
            if (Singleton<ProfileViewModel>.Instance.MyProfile.SevenDayData.dlb_state == 6)
            {
                this.data = data;
                States[6].ActivateSlot(data.reward.mystic_index);
                ClaimButton.gameObject.SetActive(false);
            }
            else
            {
                ShowReward(data);
            }

        }
        else
        {
            Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Ödül alınamadı !", OKConstants.InfoMessageType.ClaimErrorMessage);
        }

        // Set on success and on error alike, so the next button press hides the popup.
        _resultRecieved = true;
    }

    /// <summary>
    /// Last claim result; the parameterless ShowReward reuses it, so it must already hold a result.
    /// </summary>
    SevenDayRewardResult data;

    public void ShowReward(SevenDayRewardResult _data)
    {
        data = _data;
        ShowRewardPanel();
    }

    public void ShowReward()
    {
        ShowRewardPanel();
    }

    private void ShowRewardPanel()
    {
        // The profile's day state is updated before the reward type is checked, so it changes even
        // when the type matches no branch.
        Singleton<ProfileViewModel>.Instance.MyProfile.SevenDayData.states_data = data.states_data;
        Singleton<ProfileViewModel>.Instance.MyProfile.SevenDayData.dlb_state = data.dlb_state;
        // Each branch clears the other reward texts and turns their panels off, so one kind shows
        // at a time; an unknown type leaves the reward panel unchanged.
        if (data.reward.type == "coin")
        {

            RewardCoinText.text = data.reward.amount + " ALTIN";
            RewardGemText.text = string.Empty;
            RewardItemText.text = string.Empty;
            RewardGemPanel.SetActive(false);
            RewardItemPanel.SetActive(false);
            RewardCoinPanel.SetActive(true);
            OpenRewardPanel();
            AudioManager.Instance.PlaySound(OKConstants.AudioType.CoinIncrease);
        }
        else if (data.reward.type == "gem")
        {
            RewardCoinText.text = string.Empty;
            RewardItemText.text = string.Empty;
            RewardGemText.text = data.reward.amount + " ELMAS";
            RewardCoinPanel.SetActive(false);
            RewardItemPanel.SetActive(false);
            RewardGemPanel.SetActive(true);
            OpenRewardPanel();
            AudioManager.Instance.PlaySound(OKConstants.AudioType.GemIncrease);
        }
        else if (data.reward.type == "item")
        {

            Item rewardItem = data.reward.item as Item;

            if (rewardItem.Category == OKConstants.ItemCategory.Pot)
            {
                PotOpenPanel pop = Instantiate(Resources.Load<PotOpenPanel>("PotOpenPanel"));
                // Pot ids map 5 to Common, 6 to Rare, 7 to Epic and any other id to Common, and
                // any other id plays no sound; pots open their own panel instead of the reward
                // panel.
                pop.SetData(rewardItem.Id == 5 ? OKConstants.PotType.Common : rewardItem.Id == 6 ? OKConstants.PotType.Rare : rewardItem.Id == 7 ? OKConstants.PotType.Epic : OKConstants.PotType.Common);
                pop.Show();
                switch (rewardItem.Id)
                {
                    case 5:
                        AudioManager.Instance.PlaySound(OKConstants.AudioType.PotLevel1);
                        break;
                    case 6:
                        AudioManager.Instance.PlaySound(OKConstants.AudioType.PotLevel2);
                        break;
                    case 7:
                        AudioManager.Instance.PlaySound(OKConstants.AudioType.PotLevel3);
                        break;
                    default:
                        break;
                }
            }
            else
            {


                RewardCoinText.text = string.Empty;
                RewardGemText.text = string.Empty;
                // Count, a space, then the title, e.g. count 3 gives "3 " plus the title; the
                // sprite key is "item_" plus the id, e.g. item_12.
                RewardItemText.text = data.reward.count + " " + rewardItem.Title;
                RewardItemImage.sprite = Singleton<AssetBundleManager>.Instance.GetSprite("item_" + rewardItem.Id);
                RewardGemPanel.SetActive(false);
                RewardItemPanel.SetActive(true);
                RewardCoinPanel.SetActive(false);
                OpenRewardPanel();
                AudioManager.Instance.PlaySound(OKConstants.AudioType.PotBroken);
            }
        }


        // Turns the claim button back on after the seventh-day branch hid it.
        ClaimButton.gameObject.SetActive(true);
    }

    private void OpenRewardPanel()
    {
        RewardPanel.transform.localScale = new Vector2(0, 0);
        RewardPanel.gameObject.SetActive(true);
        LeanTween.scale(RewardPanel.gameObject, new Vector2(1, 1), 0.7f).setEase(LeanTweenType.easeOutBack);
    }

    private void HideReward()
    {
        // Only scales the reward panel down to 0; it stays active, and OpenRewardPanel resets the
        // scale before it is shown again.
        LeanTween.scale(RewardPanel.gameObject, new Vector2(0, 0), 0.7f).setEase(LeanTweenType.easeInBack).setOnComplete
        (
            () =>
            {

                if (this == null || gameObject == null)
                    return;
            }
        );
    }
}

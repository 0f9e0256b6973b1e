/*
 * Daily bonus popup. SetData fills the day panels and picks the button text, Show slides the popup
 * in, and the first claim click asks the server for the bonus. The DailyBonusClaimed notification
 * delivers the rewards, which are shown one per click, each marking the next day as claimed. After
 * the last reward a click hides the popup, and Hide resets the claim state.
 */
using EvleTra;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.BaseObjects;

public class DBPopup : TELSAREXBaseMonoBehaviour
{
    public GameObject ContentPanel;
    public GameObject RewardPanel;
    public GameObject RewardGemPanel;
    public GameObject RewardCoinPanel;
    public Text RewardGemText;
    public Text RewardCoinText;

    public DBStatePanel[] States;

    public Button ClaimButton;
    public Text ButtonText;

    private List<ClaimReward> rewards;
    /// <summary>
    /// Reward and day indices, advanced together on each click after a claim; -1 means none.
    /// </summary>
    private int currentRewardIndex = -1;
    private int currentStateIndex = -1;

    public bool IsClaimed = false;
    private DailyBonusData dailyBonusData;

    void Start()
    {
        subscribeToNotificationWithSelector(OKConstants.NotificationType.DailyBonusClaimed, Claimed);
    }

    public void Show()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.DailyBonusPopup);
        // Hints are paused even when the popup is already open; Hide's animation resumes them.
        HintsManager.Instance.Pause();

        if (gameObject.activeInHierarchy)
        {
            return;
        }

        // The content starts 1080 units up and the backdrop at zero alpha. The content then slides
        // to 75 in 0.5 s while the backdrop fades to 0.15 in 0.2 s.
        ContentPanel.transform.localPosition = new Vector2(0, 1080);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0, false);
        gameObject.SetActive(true);

        LeanTween.moveLocalY(ContentPanel.gameObject, 75, 0.5f).setEase(LeanTweenType.easeOutBack);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0.15f, 0.2f, false);
    }

    public void Hide()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);

        rewards = null;
        currentRewardIndex = -1;
        currentStateIndex = -1;
        IsClaimed = false;

        HideReward();

        SceneManager.Instance.IsSceneActive = true;
        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0.2f, false);

        LeanTween.moveLocalY(ContentPanel.gameObject, 1080, 0.3f)
                 .setEase(LeanTweenType.easeInBack)
                 .setOnComplete(() =>
                 {
                     // Resumes hints before the destroyed-object check, so this runs whenever the
                     // callback does.
                     HintsManager.Instance.Resume();

                     if (this == null || gameObject == null)
                     {
                         return;
                     }

                     gameObject.SetActive(false);
                 });
    }

    public void SetData(DailyBonusData dbd)
    {
        dailyBonusData = dbd;

        for (int i = 0; i < States.Length; i++)
        {
            // dbd.States needs at least as many entries as there are day panels.
            States[i].SetData(dbd.States[i]);
        }

        // Index of the first day not yet claimed (DailyBonusData marks the days before it as
        // claimed); the first reward marks it and each later one the day after.
        currentStateIndex = dailyBonusData.ClaimedUntil - 1;

        // A day is still open when ClaimedUntil is at most CurrentState, e.g. 2 and 4; the same
        // test in ClaimClicked decides whether a click only closes the popup.
        if (dailyBonusData.ClaimedUntil <= dailyBonusData.CurrentState)
        {
            ButtonText.text = "ÖDÜLÜ AL";
        }
        else
        {
            ButtonText.text = "KAPAT";
        }
    }

    #region Button Callbacks

    public void ClaimClicked()
    {
        if (dailyBonusData.ClaimedUntil > dailyBonusData.CurrentState)
        {
            Hide();
            return;
        }

        // Worked case with ClaimedUntil 2 and three rewards: the claim shows reward 0 on day index
        // 1. The next clicks show reward 1 on day 2 and reward 2 on day 3, with the last one
        // switching the text to close. The fourth click hides the popup.
        if (IsClaimed == true)
        {
            currentRewardIndex++;
            currentStateIndex++;

            if (currentRewardIndex == (rewards.Count - 1))
            {
                ButtonText.text = "KAPAT";
            }

            if (currentRewardIndex >= rewards.Count)
            {
                Hide();
            }
            else
            {
                HideReward(true);
            }
        }
        else
        {
            // Until the notification arrives, each click sends another claim request.
            AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
            WSAPI.Instance.ClaimDailyBonus();
        }

    }

    #endregion

    private void Claimed(Notification not)
    {
        var mdata = (ClaimData)not.Data;

        // An empty reward list leaves IsClaimed false, so the next click asks the server again.
        if (mdata.Rewards.Count > 0)
        {
            rewards = mdata.Rewards;
            if (rewards != null && rewards.Count == 1)
            {
                ButtonText.text = "KAPAT";
            }

            IsClaimed = true;
            currentRewardIndex = 0;
            ShowReward();
        }
    }

    private void ShowReward()
    {
        if (currentRewardIndex >= rewards.Count)
        {
            return;
        }

        var reward = rewards[currentRewardIndex];
        if (reward == null)
        {
            return;
        }

        // Any currency other than coin is shown as gems.
        if (reward.Currency == OKConstants.Currency.Coin)
        {
            RewardCoinText.text = reward.Reward.FormatTR() + " ALTIN";

            RewardGemText.text = string.Empty;
            RewardGemPanel.SetActive(false);

            RewardCoinPanel.SetActive(true);
        }
        else
        {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.CoinIncrease);
            RewardGemText.text = reward.Reward.FormatTR() + " ELMAS";

            RewardCoinText.text = string.Empty;
            RewardCoinPanel.SetActive(false);

            RewardGemPanel.SetActive(true);
            AudioManager.Instance.PlaySound(OKConstants.AudioType.GemIncrease);
        }


        RewardPanel.transform.localScale = new Vector2(0, 0);
        RewardPanel.gameObject.SetActive(true);
        LeanTween.scale(RewardPanel.gameObject, new Vector2(1, 1), 0.7f).setEase(LeanTweenType.easeOutBack);

        // The reward still shows when its index is past the known days; only the day marking is
        // skipped.
        if (dailyBonusData == null || currentStateIndex >= dailyBonusData.States.Count)
        {
            return;
        }

        var state = dailyBonusData.States[currentStateIndex];
        state.IsClaimed = true;
        States[currentStateIndex].Claim();
    }

    private void HideReward(bool showNext = false)
    {
        // Without showNext this only shrinks the panel, as Hide uses it. With showNext, the next
        // reward appears after the 0.7 s shrink.
        LeanTween.scale(RewardPanel.gameObject, new Vector2(0, 0), 0.7f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            if (this == null || gameObject == null)
            {
                return;
            }

            if (showNext)
            {
                RewardPanel.gameObject.SetActive(false);
                ShowReward();
            }
        });
    }
}

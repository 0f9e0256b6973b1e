/*
 * Runs a countdown to the next rewarded video and drives the ad flow around it. Start and
 * ProfileChanged compute the deadline from the profile's last banner time. Update redraws the
 * label each frame and requests a video in the last minute. A click shows a loaded video, and the
 * watched flag set by the ad callbacks becomes a reward claim when the video is dismissed or the
 * profile next changes. The claimed notification then plays a coin animation.
 */
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Helpers;
using EvleTra;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdPanel : TELSAREXBaseMonoBehaviour
{
    public Text StateLabel;
    public Button StateButton;
    public Image GoldImage;
    public OKGoldPanel GoldPanel;
    public Text RewardText;

    /// <summary>
    /// Deadline in seconds on GetRemainingTime's clock: the last banner time plus the configured
    /// timeout plus the settings' timestamp offset.
    /// </summary>
    private double endsAt;

    private bool isWatched = false;
    private int reward;
    /// <summary>
    /// Keeps Update from requesting a video more than once per countdown; Update clears it on every
    /// frame once the countdown has run out.
    /// </summary>
    private bool isVideoCalled = false;

    private DateTime EPOCH_DATE = new DateTime(1970, 1, 1);

    private void Start()
    {
        // Test group "A" never sets a deadline or subscribes, so the panel stays inert for that
        // group: its button is disabled and Update, which would enable it, does not run.
        if (SettingsManager.Instance.TestGroup == "A")
        {
            StateButton.interactable = false;
            enabled = false;
            return;
        }
        endsAt = ProfileViewModel.Instance.MyProfile.LastBannerSeenAt
        + ConfigManager.Instance.BannerTimeout
        + SettingsManager.Instance.timestampDelta;

        subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.BannerRewardClaimed, Claimed);
        // The three callbacks fire as the ad loads, is watched and is closed; the watched callback
        // only sets isWatched, and the claim is sent later.
        AdManager.Instance.SubscribeToAds(VideoLoaded, VideoWathced, VideoDismissed);

        // The banner is already due when the panel opens, so a video is requested at once instead
        // of waiting for Update.
        if (GetRemainingTime() <= 0)
        {
            Debug.Log("From start: " + GetRemainingTime());
            AdManager.Instance.LoadVideo(3);
            isVideoCalled = true;
        }
    }

    private void ProfileChanged(Notification not)
    {
        // A profile change after a watched video triggers the claim, once; otherwise it may carry
        // a new LastBannerSeenAt, so the deadline is recomputed.
        if (isWatched)
        {
            isWatched = false;
            WSAPI.Instance.ClaimBannerReward();
        }
        else
        {
            endsAt = ProfileViewModel.Instance.MyProfile.LastBannerSeenAt
            + ConfigManager.Instance.BannerTimeout + SettingsManager.Instance.timestampDelta;
            if (GetRemainingTime() <= 0)
            {
                Debug.Log("From profile: " + GetRemainingTime());
                AdManager.Instance.LoadVideo(3);
                isVideoCalled = true;
            }
        }
    }

    public void OnAdClick()
    {
        // There are three outcomes. A loaded video is shown with the button disabled, and a video
        // still loading only gets an info message. Otherwise a negative message is shown and a new
        // load is started.
        if (AdManager.Instance.IsVideoLoaded)
        {
            StateButton.interactable = false;
            AdManager.Instance.ShowVideo();
        }
        else if (AdManager.Instance.IsVideoLoading)
        {
            InfoMessageManager.Instance.DisplayInfoMessage("Video yükleniyor.", OKConstants.InfoMessageType.VideoNotLoaded);
        }
        else
        {
            InfoMessageManager.Instance.DisplayNegativeMessage("Video bulunamadı.", OKConstants.InfoMessageType.VideoNotLoaded);
            AdManager.Instance.LoadVideo(0);
        }
    }

    private void Claimed(Notification not)
    {
        // Already cleared when the claim was sent, so no profile change claims a second time.
        isWatched = false;
        BannerClaimData mdata = (BannerClaimData)not.Data;

        if (mdata.Reward != null)
        {
            RewardText.text = "+" + mdata.Reward.Reward.FormatTR();
            // Shakes the panel 5 units right and back, 0.05 s per leg, looping ping-pong.
            LeanTween.moveX(gameObject, transform.position.x + 5f, 0.05f).setLoopPingPong(7);
            // Twenty coins spread to a random x offset of 20 to 119 and a y offset stepping from
            // -80 to 110, each started 0.05 s after the previous one. Each coin then flies to the
            // gold panel 0.8 s after its own start and is destroyed on arrival.
            for (int i = 0; i < 20; i++)
            {
                Image coin = Instantiate(GoldImage);
                coin.transform.SetParent(this.transform, false);
                coin.gameObject.SetActive(true);

                Vector3 coinPos = coin.transform.position + new Vector3(UnityEngine.Random.Range(20, 120), -80 + (i * 10));
                float delay = i * 0.05f;
                LeanTween.move(coin.gameObject, coinPos, 1f).setDelay(delay).setEaseOutQuad();
                LeanTween.move(coin.gameObject, GoldPanel.transform, 1f).setEase(LeanTweenType.easeInExpo).setDelay(0.8f + delay).setDestroyOnComplete(true);
            }
            // The reward text fades in over 0.5 s and starts fading out 2 s later.
            LeanTween.alphaText(RewardText.GetComponent<RectTransform>(), 1f, 0.5f);
            LeanTween.alphaText(RewardText.GetComponent<RectTransform>(), 0, 0.5f).setDelay(2);
        }
    }

    private void Update()
    {
        var r = GetRemainingTime();
        if (r > 0)
        {
            // Requests the video once, during the final minute of the countdown.
            if (r < 60 && !isVideoCalled)
            {
                Debug.Log("From update");
                AdManager.Instance.LoadVideo(3);
                isVideoCalled = true;
            }

            // Whole minutes and the seconds within the hour, e.g. r = 125 shows "02:05"; hours
            // are dropped.
            var minutes = Math.Floor(r % 3600 / 60);
            var seconds = Math.Floor(r % 3600 % 60);
            StateLabel.text = minutes.ToString("00") + ":" + seconds.ToString("00");
            StateButton.interactable = false;
        }
        else
        {
            isVideoCalled = false;
            StateLabel.text = "VİDEO İZLE";
            StateButton.interactable = true;
        }
    }

    private void VideoLoaded()
    {
        InfoMessageManager.Instance.DisplayPositiveMessage("Video hazır.", OKConstants.InfoMessageType.VideoLoaded);
    }

    private void VideoWathced()
    {
        isWatched = true;
    }

    private void VideoDismissed()
    {
        // If the video was watched while offline or logged out, isWatched stays set and the next
        // ProfileChanged sends the claim instead.
        if (WSAPI.Instance.IsConnected && RegisterLoginManager.Instance.isLoggedIn)
        {
            if (isWatched)
            {
                isWatched = false;
                WSAPI.Instance.ClaimBannerReward();
            }
        }
    }

    private double GetRemainingTime()
    {
        // Current local clock as whole seconds since 1970-01-01; e.g. endsAt 1000 at a clock of
        // 940.7 gives 1000 - 940 = 60.
        return endsAt - System.Math.Floor((DateTime.Now - EPOCH_DATE).TotalSeconds);
    }
}

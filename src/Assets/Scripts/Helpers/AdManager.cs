/*
 * Wraps the AMR rewarded-video SDK in a singleton. Awake starts the SDK and registers four event
 * handlers, LoadVideo and ShowVideo drive the requests, and the handlers keep IsVideoLoaded and
 * IsVideoLoading in step with SDK events. Callers register loaded, shown and dismissed callbacks
 * through SubscribeToAds, and those callbacks run through UnityThreadHelper's dispatcher rather
 * than directly inside the SDK event.
 */
using UnityEngine;
using AMR;
using Assets.Scripts.BaseObjects;
using System;

namespace Assets.Scripts.Helpers
{
    public class AdManager : Singleton<AdManager>
    {

        AMRSDK amr;
        AMRRewardedVideoView video;

        public bool IsVideoLoaded;
        public bool IsVideoLoading;

        Action OnVideoLoaded;
        Action OnVideoShown;
        Action OnVideoDismissed;
        /// <summary>
        /// Automatic retries left. Each failed load spends one by calling LoadVideo with one less,
        /// so LoadVideo(2) allows up to three attempts in all.
        /// </summary>
        int retryCount;

        void Awake()
        {
            AMRSDK.startWithConfig(new AMRSdkConfig
            {
                ApplicationIdAndroid = "YOUR_AMR_ANDROID_APP_ID",
                ApplicationIdIOS = "YOUR_AMR_IOS_APP_ID",
                RewardedVideoIdAndroid = "YOUR_AMR_ANDROID_REWARDED_VIDEO_ID",
                RewardedVideoIdIOS = "YOUR_AMR_IOS_REWARDED_VIDEO_ID"
            });

            AMRSDK.setOnRewardedVideoReady(new AMRRewardedVideoView.EventDelegate(didReceiveRewardedVideo));
            AMRSDK.setOnRewardedVideoFail(new AMRRewardedVideoView.EventDelegate(didFailtoReceiveRewardedVideo));
            AMRSDK.setOnRewardedVideoDismiss(new AMRRewardedVideoView.EventDelegate(didDismissRewardedVideo));
            AMRSDK.setOnRewardedVideoComplete(new AMRRewardedVideoView.EventDelegate(didCompleteRewardedVideo));

        }

        public void LoadVideo(int retry)
        {
            // A request already in flight, or a video already loaded, makes this call do nothing,
            // so repeated calls never stack loads or overwrite retryCount.
            if (IsVideoLoading)
                return;
            if (IsVideoLoaded)
            {
                return;
            }
            IsVideoLoading = true;
            IsVideoLoaded = false;
            AMRSDK.loadRewardedVideo();
            retryCount = retry;
        }

        public void ShowVideo()
        {
            if (AMRSDK.isRewardedVideoReady())
            {
                AMRSDK.showRewardedVideo();
            }
            else
            {
                // Falls back to a load with no retries. The caller gets no video now and learns of
                // readiness only through the loaded callback.
                LoadVideo(0);
            }
        }

        public void didReceiveRewardedVideo(string networkName)
        {
            IsVideoLoaded = true;
            IsVideoLoading = false;
            if (OnVideoLoaded != null)
            {
                // The lambda reads the field when the dispatcher runs it, so a SubscribeToAds call
                // made in between changes which callback fires.
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    OnVideoLoaded.Invoke();
                });
            }
        }

        public void didFailtoReceiveRewardedVideo(string error)
        {
            IsVideoLoaded = false;
            IsVideoLoading = false;

            if (retryCount > 0)
            {
                LoadVideo(retryCount - 1);
            }
        }

        public void didCompleteRewardedVideo(string networkName)
        {
            IsVideoLoaded = false;

            if (OnVideoShown != null)
            {
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    OnVideoShown.Invoke();
                });
            }

        }

        public void didDismissRewardedVideo(string networkName)
        {
            IsVideoLoaded = false;
            if (OnVideoDismissed != null)
            {
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    OnVideoDismissed.Invoke();
                });
            }
        }


        /// <summary>
        /// Replaces all three callbacks at once. Passing null for one silences that notification,
        /// since each handler checks for null before dispatching.
        /// </summary>
        public void SubscribeToAds(System.Action onLoaded, System.Action onShown, System.Action onDismissed)
        {
            OnVideoLoaded = onLoaded;
            OnVideoShown = onShown;
            OnVideoDismissed = onDismissed;
        }
    }
}

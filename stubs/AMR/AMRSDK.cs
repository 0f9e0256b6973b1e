// Ad stand-in for the AMR (Admost) SDK: a rewarded video that loads at once and completes when shown.
namespace AMR
{
    /// <summary>
    /// The rewarded-video calls the game makes. No ad network is reached: a load succeeds inside
    /// the call, and showing a loaded video reports completion, then dismissal.
    /// </summary>
    public class AMRSDK
    {
        private const string Network = "StandIn";
        private static AMRRewardedVideoView.EventDelegate onReady;
        private static AMRRewardedVideoView.EventDelegate onDismiss;
        private static AMRRewardedVideoView.EventDelegate onComplete;
        private static bool ready;

        public static void startWithConfig(AMRSdkConfig config)
        {
        }

        public static void setOnRewardedVideoReady(AMRRewardedVideoView.EventDelegate onReady)
        {
            AMRSDK.onReady = onReady;
        }

        /// <summary>
        /// Loads never fail here, so this callback is never called.
        /// </summary>
        public static void setOnRewardedVideoFail(AMRRewardedVideoView.EventDelegate onFail)
        {
        }

        public static void setOnRewardedVideoDismiss(AMRRewardedVideoView.EventDelegate onDismiss)
        {
            AMRSDK.onDismiss = onDismiss;
        }

        public static void setOnRewardedVideoComplete(AMRRewardedVideoView.EventDelegate onComplete)
        {
            AMRSDK.onComplete = onComplete;
        }

        public static void loadRewardedVideo()
        {
            ready = true;
            onReady?.Invoke(Network);
        }

        public static bool isRewardedVideoReady()
        {
            return ready;
        }

        /// <summary>
        /// Does nothing unless a video is loaded.
        /// </summary>
        public static void showRewardedVideo()
        {
            if (!ready)
            {
                return;
            }
            ready = false;
            onComplete?.Invoke(Network);
            onDismiss?.Invoke(Network);
        }
    }

    /// <summary>
    /// The app and zone ids; the stand-in needs none of them.
    /// </summary>
    public class AMRSdkConfig
    {
        public string ApplicationIdAndroid;
        public string ApplicationIdIOS;
        public string RewardedVideoIdAndroid;
        public string RewardedVideoIdIOS;
    }

    public class AMRRewardedVideoView
    {
        public delegate void EventDelegate(string value);
    }

    /// <summary>
    /// The SDK's enums the game's banner interface names.
    /// </summary>
    public class Enums
    {
        public enum AMRSDKBannerPosition
        {
        }
    }
}

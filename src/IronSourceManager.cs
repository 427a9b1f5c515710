/*
 * Wraps the IronSource ads agent in one shared instance and turns its global close events into
 * per-call callbacks. Init must run before any ad is shown, because the close handlers exist only
 * after it; later Init calls return at once. Each show call keeps its callback in a field, so only
 * the latest caller hears about the close. The rewarded callback gets true only if the reward
 * event fired after that show began.
 */
using System;

namespace VelmeRix
{
    public class IronSourceManager
    {
        // The app's key for the ads network: the publisher's own, not kept in the project.
        public static string IRONSOURCE_ANDROID_KEY = "";
        public static IronSourceManager Instance = new IronSourceManager();
        private bool isInit;
        private bool isRewarded;
        private Action<bool> RewardedVideoClosed;
        private Action<bool> InterstitialClosed;

        public void Init()
        {
            if (isInit)
            {
                return;
            }

            isInit = true;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += () => isRewarded = true;
            IronSourceEvents.onRewardedVideoAdClosedEvent += () => RewardedVideoClosed?.Invoke(isRewarded);
            IronSourceEvents.onInterstitialAdClosedEvent += () => InterstitialClosed?.Invoke(true);
        }

        public void PreloadInterstitial()
        {
            IronSource.Agent.loadInterstitial();
        }

        public void ShowVideoForReward(Action<bool> closed, Action notShown)
        {
            if (IronSource.Agent.isRewardedVideoAvailable() == false)
            {
                // The closed callback is not called in this case.
                notShown();
                return;
            }

            // Reset here so that a reward from an earlier video is not reported for this one.
            isRewarded = false;
            RewardedVideoClosed = closed;
            IronSource.Agent.showRewardedVideo();
        }

        public void ShowInterstitial(Action<bool> closed)
        {
            InterstitialClosed = closed;
            IronSource.Agent.showInterstitial();
        }
    }
}

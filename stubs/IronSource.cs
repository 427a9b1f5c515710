// Stand-in for the IronSource ads SDK: ads are not rebuilt and there is no network. An ad that is shown closes at
// once; a rewarded video counts as watched to its end unless the host sets ClosedEarly.
using System;

public class IronSource
{
    public static IronSource Agent = new IronSource();
    public static bool ClosedEarly;
    bool interstitialLoaded;

    public void init(string appKey) { }

    public void loadInterstitial() => interstitialLoaded = true;
    public bool isInterstitialReady() => interstitialLoaded;
    public bool isRewardedVideoAvailable() => true;

    public void showInterstitial()
    {
        interstitialLoaded = false;
        Console.WriteLine("ad: interstitial shown");
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    public void showRewardedVideo()
    {
        Console.WriteLine(ClosedEarly ? "ad: rewarded video closed early" : "ad: rewarded video watched");
        if (!ClosedEarly) IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdClosedEvent, onRewardedVideoAdRewardedEvent, onRewardedVideoAdClosedEvent;
}

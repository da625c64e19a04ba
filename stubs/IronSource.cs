// Stand-in for the ironSource ads SDK (an ad service, not rebuilt): each call is logged, ads always
// fill and show at once, and events reach listeners only while an IronSourceEvents object exists.
using System;
using System.Linq;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedVideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode()
    {
        return code;
    }

    public int getErrorCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }
}

public class IronSourcePlacement
{
    public readonly string placementName;

    public IronSourcePlacement(string placementName)
    {
        this.placementName = placementName;
    }
}

public class IronSource
{
    /// <summary>
    /// Set only by tests: loads fail and no rewarded video is available.
    /// </summary>
    public static bool NoFill;

    /// <summary>
    /// Set only by tests: a show raises only opened, so the test raises the rest itself.
    /// </summary>
    public static bool HoldShow;

    bool interstitialReady;
    bool rewardedVideoAvailable;

    public static IronSource Agent { get; internal set; } = new IronSource();

    public void setConsent(bool consent)
    {
        StandInLog.Call("IronSource.setConsent", consent);
    }

    public void init(string appKey, params string[] adUnits)
    {
        StandInLog.Call("IronSource.init", appKey, adUnits);
        if (adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO))
        {
            rewardedVideoAvailable = !NoFill;
            Raise(e => e.RewardedVideoAvailabilityChanged(rewardedVideoAvailable));
        }
    }

    public void validateIntegration()
    {
        StandInLog.Call("IronSource.validateIntegration");
    }

    public void onApplicationPause(bool isPaused)
    {
        StandInLog.Call("IronSource.onApplicationPause", isPaused);
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void loadInterstitial()
    {
        StandInLog.Call("IronSource.loadInterstitial");
        interstitialReady = !NoFill;
        if (interstitialReady)
        {
            Raise(e => e.InterstitialAdReady());
        }
        else
        {
            Raise(e => e.InterstitialAdLoadFailed(new IronSourceError(509, "No fill")));
        }
    }

    public void showInterstitial()
    {
        StandInLog.Call("IronSource.showInterstitial");
        if (!interstitialReady)
        {
            Raise(e => e.InterstitialAdShowFailed(new IronSourceError(520, "No ad to show")));
            return;
        }
        interstitialReady = false;
        Raise(e => e.InterstitialAdOpened());
        if (!HoldShow)
        {
            Raise(e => e.InterstitialAdShowSucceeded());
            Raise(e => e.InterstitialAdClosed());
        }
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedVideoAvailable;
    }

    public void showRewardedVideo()
    {
        StandInLog.Call("IronSource.showRewardedVideo");
        // This stub shows a video even when none is available and never raises show-failed, and
        // availability stays true afterwards; the ironSource SDK reports a show failure instead.
        Raise(e => e.RewardedVideoAdOpened());
        if (!HoldShow)
        {
            Raise(e => e.RewardedVideoAdRewarded(new IronSourcePlacement("DefaultRewardedVideo")));
            Raise(e => e.RewardedVideoAdClosed());
        }
    }

    static void Raise(Action<IronSourceEvents> raise)
    {
        if (IronSourceEvents.Instance != null)
        {
            raise(IronSourceEvents.Instance);
        }
    }
}

/// <summary>
/// Receives the native SDK's calls, one public method an event, and raises the static events.
/// </summary>
public class IronSourceEvents : MonoBehaviour
{
    public static IronSourceEvents Instance { get; private set; }

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    void Awake()
    {
        Instance = this;
    }

    public void InterstitialAdReady() { onInterstitialAdReadyEvent?.Invoke(); }
    public void InterstitialAdLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }
    public void InterstitialAdShowSucceeded() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    public void InterstitialAdShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    public void InterstitialAdClicked() { onInterstitialAdClickedEvent?.Invoke(); }
    public void InterstitialAdOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    public void InterstitialAdClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    public void RewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    public void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    public void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    public void RewardedVideoAdRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    public void RewardedVideoAdShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
}

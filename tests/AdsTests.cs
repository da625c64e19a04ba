using System;
using JalvoVio;
using JalvoVio.Internal.Ads;
using UnityEngine;
using Xunit;

public class AdsTests : PlayerTest
{
    static AdsManager Ads()
    {
        AdsManager ads = new GameObject("Ads").AddComponent<AdsManager>();
        // One tenth-second frame passes before the manager is handed back, so every test starts
        // after that first frame has run.
        StandInPlayer.Step(0.1f);
        return ads;
    }

    [Fact]
    public void AnInterstitialIsFetchedShownAndItsCloseReachesTheCaller()
    {
        AdsManager ads = Ads();
        bool closed = false;

        ads.ShowFullscreenAd(() => closed = true);
        Run(0.2f);

        Assert.True(closed);
        // Metrics keeps log order, so this checks that fetch, show and close came in that
        // sequence, each with value 0.
        Assert.Equal(new[] { "Fetched 0", "ShowAd 0", "Closed 0" }, Metrics("IronSource_Interstitial"));
    }

    [Fact]
    public void WithNoFillFailuresAreCountedPerConnectivityAndRetried()
    {
        // With NoFill set before the manager exists, every fetch fails from the start.
        IronSource.NoFill = true;
        AdsManager ads = Ads();
        Run(20.2f);
        Application.internetReachability = NetworkReachability.NotReachable;
        Run(10.2f);
        Run(50f);
        // The value is a separate count per connectivity state. Online failures reach 3, then the
        // first offline failure starts again at 1 instead of going on to 4.
        Assert.Equal(new[] { "FetchFailed 1", "FetchFailed 2", "FetchFailed 3", "FetchFailedNoInternet 1" }, Metrics("IronSource_Interstitial"));
        Run(10.2f);
        Assert.Equal("FetchFailedNoInternet 2", Metrics("IronSource_Interstitial")[4]);

        bool closed = false;
        ads.ShowFullscreenAd(() => closed = true);
        Run(0.2f);

        Assert.True(closed);
        // Even with nothing loaded, the show is logged and the close still reaches the caller,
        // followed by ShowAdFailed. GetRange(5, 3) skips the five fetch failures logged before.
        Assert.Equal(new[] { "ShowAd 0", "Closed 0", "ShowAdFailed 0" }, Metrics("IronSource_Interstitial").GetRange(5, 3));
    }

    [Fact]
    public void ARewardedShowCallsBackTrue()
    {
        AdsManager ads = Ads();
        bool? rewarded = null;

        ads.ShowRewardAd("Coins", r => rewarded = r);
        Run(0.3f);

        Assert.True(rewarded);
        // Rewarded metrics carry value 1, where the interstitial ones above carry 0.
        Assert.Equal(new[] { "Loaded 1", "ShowVideo 1", "Closed 1" }, Metrics("IronSource_Rewarded"));
    }

    [Fact]
    public void ACloseWithoutRewardCallsBackFalseLaterUnlessTheRewardComesInTime()
    {
        // HoldShow keeps the show open so the test sends the close and reward events by hand.
        IronSource.HoldShow = true;
        AdsManager ads = Ads();
        bool? rewarded = null;
        ads.ShowRewardAd("Coins", r => rewarded = r);
        Run(0.1f);
        IronSourceEvents.Instance.RewardedVideoAdClosed();
        Run(0.5f);
        Assert.Null(rewarded);
        Run(0.5f);
        // A close with no reward yields false somewhere between 0.5 s and 1 s after the close, not
        // at once.
        Assert.False(rewarded);

        ads.ShowRewardAd("Coins", r => rewarded = r);
        Run(0.1f);
        IronSourceEvents.Instance.RewardedVideoAdClosed();
        Run(0.2f);
        // The reward arrives 0.2 s after the close, inside that wait, so the callback gets true
        // instead of false.
        IronSourceEvents.Instance.RewardedVideoAdRewarded(new IronSourcePlacement("Coins"));
        Run(1f);
        Assert.True(rewarded);
    }

    [Fact]
    public void AResumeWithNoCloseForcesOne()
    {
        IronSource.HoldShow = true;
        AdsManager ads = Ads();
        bool? rewarded = null;
        ads.ShowRewardAd("Coins", r => rewarded = r);
        Run(0.1f);

        // A pause and resume with no close event at all still ends in false: nothing after 1.2 s,
        // false by 3.2 s.
        StandInPlayer.Pause(true);
        StandInPlayer.Pause(false);
        Run(1.2f);
        Assert.Null(rewarded);
        Run(2f);

        Assert.False(rewarded);
    }

    [Fact]
    public void NothingHappensWhenNoVideoIsReady()
    {
        IronSource.NoFill = true;
        AdsManager ads = Ads();
        bool called = false;

        ads.ShowRewardAd("Coins", r => called = true);
        Run(3f);

        Assert.False(ads.IsRewardAdReady);
        Assert.False(called);
        // No ready video means the show call returns without reaching the SDK and the callback is
        // never invoked.
        Assert.DoesNotContain("Log: IronSource.showRewardedVideo()", logs);
    }

    [Fact]
    public void TheEditorDummyClosesAfterHalfASecondAndIsReadyAgainAfterAMinute()
    {
        Application.isEditor = true;
        AdsManager ads = Ads();
        bool closed = false;
        bool? rewarded = null;

        ads.ShowFullscreenAd(() => closed = true);
        Run(0.4f);
        Assert.False(closed);
        Run(0.2f);
        Assert.True(closed);

        ads.ShowRewardAd("Coins", r => rewarded = r);
        // The rewarded callback has already run when ShowRewardAd returns.
        Assert.NotNull(rewarded);
        AdDummyImplementation dummy = ads.GetComponent<AdDummyImplementation>();
        StandInPlayer.SetField(dummy, "rewardAdReady", false);
        StandInPlayer.SetField(dummy, "lastTimeRewardAdReadySet", DateTime.Now);
        Run(1.1f);
        Assert.False(ads.IsRewardAdReady);
        // A fresh timestamp keeps the dummy unready, while one two minutes old makes it ready
        // again within about a second.
        StandInPlayer.SetField(dummy, "lastTimeRewardAdReadySet", DateTime.Now.AddMinutes(-2));
        Run(1.1f);
        Assert.True(ads.IsRewardAdReady);
        Assert.DoesNotContain(logs, l => l.Contains("IronSource"));
    }
}

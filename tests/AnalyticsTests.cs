using System.Collections.Generic;
using System.IO;
using System.Linq;
using CA.CA;
using SelbeDor.MediationTest;
using UnityEngine;
using Xunit;

public class AnalyticsTests : PlayerTest
{
    /// <summary>
    /// An event dictionary holding only a category key, the smallest input each adapter is given.
    /// </summary>
    static Dictionary<string, object> Event(string category)
    {
        return new Dictionary<string, object> { { "category", category } };
    }

    [Fact]
    public void AMetricReachesEveryAdapter()
    {
        AnalyticsManager manager = AnalyticsManager.Instance;
        StandInPlayer.Step(0.1f);

        // Firebase and Unity Analytics receive the metric as a standardEvent with category,
        // action, empty label and value 3. Facebook takes the category as the event name and the
        // remaining keys as parameters. AppsFlyer gets nothing for it.
        IronSource_Interstitial.Fetched.LogEvent(3);
        // The pause flushes the pending event, so the file read below already holds it.
        StandInPlayer.Pause(true);

        Assert.Contains("Log: Firebase.LogEvent(standardEvent, {category=IronSource_Interstitial, action=Fetched, label=, value=3})", logs);
        Assert.Contains("Log: FB.LogAppEvent(IronSource_Interstitial, null, {action=Fetched, label=, value=3})", logs);
        Assert.Contains("Log: UnityAnalytics.CustomEvent(standardEvent, {category=IronSource_Interstitial, action=Fetched, label=, value=3})", logs);
        Assert.DoesNotContain(logs, l => l.Contains("AppsFlyer.track"));
        Assert.Contains("action=Fetched", File.ReadAllText(Path.Combine(Application.persistentDataPath, "micro_analytics.log")));
    }

    [Fact]
    public void MicroAnalyticsWritesFlushedEventsAndNoneAfterOptOut()
    {
        AnalyticsManager manager = AnalyticsManager.Instance;
        manager.SetUserProperty("level", 3);
        manager.LogEvent(Event("Kept"));
        StandInPlayer.Pause(true);
        // This event is still pending when opt-out is set, so it is dropped together with the one
        // logged after opt-out.
        manager.LogEvent(Event("Dropped"));
        manager.SetOptOut(true);
        manager.LogEvent(Event("Later"));
        StandInPlayer.Quit();

        string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "micro_analytics.log"));
        // Only one line is written: the user ID, then the property set before the event, then the
        // event, all tab-separated. EndsWith skips the leading fields, which this test does not
        // pin down.
        Assert.EndsWith("\t" + CommonMethods.GetUserID() + "\tlevel=3\tcategory=Kept", Assert.Single(lines));
    }

    [Fact]
    public void FacebookNamesEventsByCategoryAndSendsTheLastEventOnlyAfterInit()
    {
        IAnalyticsAdapter facebook = new GameObject().AddComponent<AnalyticsAdapter_Facebook>();
        Dictionary<string, object> last = Event("Last");
        last["action"] = "Tap";
        // Before Init nothing is sent; the second event replaces the first as the one held back.
        facebook.LogEvent(Event("Overwritten"));
        facebook.LogEvent(last);
        Assert.Empty(logs);

        facebook.Init();
        // An event without a category ends in a caught error that the adapter logs, asserted on
        // the last log line.
        facebook.LogEvent(new Dictionary<string, object> { { "action", "NoCategory" } });

        Assert.Equal(new[] { "Log: FB.LogAppEvent(Last, null, {action=Tap})" }, logs.Where(l => l.Contains("LogAppEvent")));
        // The category goes out as the event name, but the caller's dictionary still holds its
        // category key.
        Assert.Equal("Last", last["category"]);
        Assert.StartsWith("Error: Facebook catched error", logs.Last());
    }

    [Fact]
    public void FacebookNamesTransactionsAndLogsAdsRevenueAndOptOut()
    {
        IAnalyticsAdapter facebook = new GameObject().AddComponent<AnalyticsAdapter_Facebook>();
        facebook.Init();
        // Expected Facebook event names per transaction type, each sent with value 2 and
        // Currency=USD. The cast 9 lies outside the four named types and is expected to log a Bad
        // State error.
        var names = new Dictionary<LogTransactionType, string>
        {
            { LogTransactionType.EstimatedRevenueSum, "fb_mobile_purchase" },
            { LogTransactionType.FreeTrialStarted, "fb_mobile_add_to_cart" },
            { LogTransactionType.InapBought, "fb_mobile_spent_credits" },
            { LogTransactionType.PaidSubscriptionActived, "fb_mobile_initiated_checkout" },
            { (LogTransactionType)9, "BAD" }
        };
        foreach (var name in names)
        {
            facebook.LogTransaction(2f, null, name.Key);
            Assert.Equal("Log: FB.LogAppEvent(" + name.Value + ", 2, {Currency=USD})", logs.Last());
        }
        Assert.Contains("Error: Error: Bad State", logs);

        facebook.LogAdsTransaction(0.25f, Event("Ads"));
        facebook.SetOptOut(true);

        // An ads transaction produces three lines in order: the reported income, the event with
        // its category removed as an empty parameter set, and ViewedContent carrying the revenue.
        // Opt-out then limits app event usage.
        Assert.Equal(new[] { "Log: ReportedIncomeDoFacebook 0.25", "Log: FB.LogAppEvent(Ads, null, {})", "Log: FB.LogAppEvent(ViewedContent, 0.25, {Currency=USD})", "Log: FB.LimitAppEventUsage(True)" }, logs.TakeLast(4));
    }

    [Fact]
    public void FirebaseForwardsOnlyOnAndroid()
    {
        IAnalyticsAdapter firebase = new GameObject().AddComponent<AnalitycsAdapter_Firebase>();
        // The same three calls run once on Android and once on iPhone; only Android's three log
        // lines appear.
        foreach (RuntimePlatform platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer })
        {
            Application.platform = platform;
            firebase.SetUserProperty("level", 2);
            firebase.LogEvent(Event("Game"));
            firebase.SetOptOut(true);
        }

        Assert.Equal(new[] { "Log: Firebase.SetUserProperty(level, 2)", "Log: Firebase.LogEvent(standardEvent, {category=Game})", "Log: Firebase.SetEnabled(False)" }, logs);
    }

    [Fact]
    public void AppsFlyerSendsRichEventsOnAndroidAndPlainOnesOnIOSAfterStart()
    {
        IAnalyticsAdapter appsFlyer = new GameObject().AddComponent<AnalyticsAdapter_Appsflyer>();
        // A transaction sent before the first frame is not tracked.
        appsFlyer.LogTransaction(2f, null, LogTransactionType.InapBought);
        StandInPlayer.Step(0.1f);

        appsFlyer.LogEvent(Event("Game"));
        appsFlyer.LogTransaction(2f, null, LogTransactionType.InapBought);
        Application.platform = RuntimePlatform.IPhonePlayer;
        appsFlyer.LogAdsTransaction(0.5f, null);

        // After the first frame a plain event is not tracked at all. The Android purchase becomes
        // a rich event with USD, revenue and quantity 1, while the iPhone ads revenue becomes a
        // plain event with its value.
        Assert.Equal(new[] { "Log: AppsFlyer.trackRichEvent(InapBought, {af_currency=USD, af_revenue=2, af_quantity=1})", "Log: AppsFlyer.trackEvent(Ads, 0.5)" }, logs.Where(l => l.Contains(".track")));
    }

    [Fact]
    public void UnityAnalyticsSendsUserPropertiesAsEvents()
    {
        IAnalyticsAdapter unityAnalytics = new GameObject().AddComponent<AnalitycsAdapter_UnityAnalytics>();
        unityAnalytics.SetUserProperty("level", 4);
        unityAnalytics.LogEvent(Event("Game"));
        unityAnalytics.SetOptOut(true);

        // User properties go out as a userProperty custom event, and opt-out limits user tracking.
        Assert.Equal(new[] { "Log: UnityAnalytics.CustomEvent(userProperty, {level=4})", "Log: UnityAnalytics.CustomEvent(standardEvent, {category=Game})", "Log: UnityAnalytics.limitUserTracking(True)" }, logs);
    }
}

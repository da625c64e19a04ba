using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using CA.CA;

public class AnalyticsAdapter_Appsflyer : MonoBehaviour, IAnalyticsAdapter
{
    bool isInitialized;

    void IAnalyticsAdapter.Init() { }

    void Start()
    {
#if UNITY_IOS || UNITY_ANDROID
        AppsFlyer.setCustomerUserID(CommonMethods.GetUserID());
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

        isInitialized = true;
#endif
    }

    void IAnalyticsAdapter.SetUserID(string userID) { }

    void IAnalyticsAdapter.SetUserProperty(string name, object value) { }

    void IAnalyticsAdapter.LogEvent(Dictionary<string, object> parameters) { }

    void IAnalyticsAdapter.FlushEvents() { }

    void IAnalyticsAdapter.BeforeQuit() { }

    void IAnalyticsAdapter.SetOptOut(bool optOut) { }

    void IAnalyticsAdapter.LogAdsTransaction(float incomeToReport, Dictionary<string, object> customParams)
    {
        if (isInitialized)
        {
#if UNITY_IOS || UNITY_ANDROID


            if (PlatformRecognition.IsAndroidDevice)
            {
                string eventName = "Ads";
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_currency", "USD");
                eventValues.Add("af_revenue", incomeToReport.ToString(CultureInfo.InvariantCulture));
                eventValues.Add("af_quantity", "1");

                AppsFlyer.trackRichEvent(eventName, eventValues);
            }
            else
            {
                AppsFlyer.trackEvent("Ads", incomeToReport.ToString(CultureInfo.InvariantCulture));
            }
#endif
        }
    }

    void IAnalyticsAdapter.LogTransaction(float income, Dictionary<string, object> customParams, LogTransactionType transactionType)
    {
        if (isInitialized)
        {
#if UNITY_IOS || UNITY_ANDROID
            if (PlatformRecognition.IsAndroidDevice)
            {
                string eventName = transactionType.ToString();

                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_currency", "USD");
                eventValues.Add("af_revenue", income.ToString(CultureInfo.InvariantCulture));
                eventValues.Add("af_quantity", "1");

                AppsFlyer.trackRichEvent(eventName, eventValues);
            }
            else
            {
                AppsFlyer.trackEvent(transactionType.ToString(), income.ToString(CultureInfo.InvariantCulture));
            }
#endif
        }
    }
}

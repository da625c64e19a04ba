using System.Collections.Generic;
using UnityEngine;

#if UNITY_ADS || UNITY_ANALYTICS
using UnityEngine.Analytics;
using CA.CA;

public class AnalitycsAdapter_UnityAnalytics : MonoBehaviour, IAnalyticsAdapter
{
    const string standardEventName = "standardEvent";

    void IAnalyticsAdapter.Init()
    {

    }

    void IAnalyticsAdapter.SetUserID(string userID)
    {
        Analytics.SetUserId(userID);
    }


    void IAnalyticsAdapter.SetUserProperty(string name, object value)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(name, value);
        Analytics.CustomEvent("userProperty", parameters);
    }

    void IAnalyticsAdapter.LogEvent(Dictionary<string, object> parameters)
    {
        var result = Analytics.CustomEvent(standardEventName, parameters);

        if (result != UnityEngine.Analytics.AnalyticsResult.Ok)
        {
            Debug.LogWarning("UnityAnalyticsError. AnalyticsResult: " + result);
        }
    }

    void IAnalyticsAdapter.LogAdsTransaction(float estimatedIncome, Dictionary<string, object> customParams)
    {

    }

    void IAnalyticsAdapter.FlushEvents()
    {
        Analytics.FlushEvents();
    }

    void IAnalyticsAdapter.BeforeQuit()
    {
    }

    void IAnalyticsAdapter.SetOptOut(bool optOut)
    {
        Analytics.limitUserTracking = optOut;
    }

    void IAnalyticsAdapter.LogTransaction(float income, Dictionary<string, object> customParams, LogTransactionType transactionType)
    {

    }
}
#endif

/*
 * Forwards every IAnalyticsAdapter call to a MicroAnalytics component that Init adds to the same
 * GameObject. Init must run before any other call, because until then the field is null and each
 * forwarding call would throw.
 */
using CA.MicroAnalytics;
using System.Collections.Generic;
using CA.CA;
using UnityEngine;

public class AnalitycsAdapter_MicroAnalytics : MonoBehaviour, IAnalyticsAdapter
{
    MicroAnalytics MicroAnalytics;

    void IAnalyticsAdapter.Init()
    {
        MicroAnalytics = gameObject.AddComponent<MicroAnalytics>();

        MicroAnalytics.Init();
    }

    void IAnalyticsAdapter.SetUserID(string userID)
    {
        MicroAnalytics.SetUserID(userID);
    }

    void IAnalyticsAdapter.SetUserProperty(string name, object value)
    {
        MicroAnalytics.SetUserProperty(name, value);
    }

    void IAnalyticsAdapter.LogEvent(Dictionary<string, object> parameters)
    {
        MicroAnalytics.LogEvent(parameters);
    }

    void IAnalyticsAdapter.FlushEvents()
    {
        MicroAnalytics.FlushEvents();
    }

    /// <summary>
    /// Only customParams reach MicroAnalytics, logged as an ordinary event, and the income figure
    /// is not passed on. LogTransaction below does the same and also drops transactionType.
    /// </summary>
    void IAnalyticsAdapter.LogAdsTransaction(float estimatedIncome, Dictionary<string, object> customParams)
    {
        MicroAnalytics.LogEvent(customParams);
    }


    void IAnalyticsAdapter.LogTransaction(float income, Dictionary<string, object> customParams, LogTransactionType transactionType)
    {
        MicroAnalytics.LogEvent(customParams);
    }

    void IAnalyticsAdapter.BeforeQuit()
    {
        MicroAnalytics.BeforeQuit();
    }

    void IAnalyticsAdapter.SetOptOut(bool optOut)
    {
        MicroAnalytics.SetOptOut(optOut);
    }
}

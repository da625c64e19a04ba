/*
 * Sends analytics to the Facebook SDK, initialising it on Init and re-activating the app each time
 * it resumes from pause. General events need a "category" entry, which becomes the Facebook event
 * name. Events logged before initialisation finishes are held and replayed from the init callback.
 * Transactions are mapped to fixed Facebook event names with a USD currency parameter.
 */
using System.Collections.Generic;
using CA.CA;
using Facebook.Unity;
using UnityEngine;

public class AnalyticsAdapter_Facebook : MonoBehaviour, IAnalyticsAdapter
{
    /// <summary>
    /// Holds only the most recent event logged before FB finished initialising; each earlier one is
    /// overwritten, and it is cleared after replay.
    /// </summary>
    Dictionary<string, object> cachedParameters;
    void IAnalyticsAdapter.Init()
    {
        FacebookAnalyticsActivate();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            FacebookAnalyticsActivate();
        }
    }

    void FacebookAnalyticsActivate()
    {
        if (!FB.IsInitialized)
        {
            // The callback runs once initialisation completes, so the cached event is sent only
            // then; LogEvent is reached through the interface cast because it is implemented
            // explicitly.
            FB.Init(() =>
            {
                FB.ActivateApp();

                if (cachedParameters != null)
                {
                    ((IAnalyticsAdapter)this).LogEvent(cachedParameters);
                    cachedParameters = null;
                }
            });
        }
        else
        {
            FB.ActivateApp();
        }
    }

    void IAnalyticsAdapter.SetUserID(string userID)
    {

    }

    void IAnalyticsAdapter.SetUserProperty(string name, object value)
    {

    }

    void IAnalyticsAdapter.LogEvent(Dictionary<string, object> parameters)
    {
        if (FB.IsInitialized)
        {
            try
            {
                // A missing "category" key or null parameters throws here and is only logged by
                // the catch below. Example: {category: "level", score: 3} logs event "level" with
                // {score: 3}. The category is removed from a copy, so the caller's dictionary
                // keeps it.
                var eventName = parameters["category"].ToString();
                Dictionary<string, object> modified = new Dictionary<string, object>(parameters);
                modified.Remove("category");

                FB.LogAppEvent(eventName, null, modified);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Facebook catched error:::" + e.Message);
            }
        }
        else
        {
            cachedParameters = parameters;
        }
    }

    void IAnalyticsAdapter.LogAdsTransaction(float incomeToReport, Dictionary<string, object> customParams)
    {
        // For an income of 0 this yields the smallest positive float; for ordinary amounts the sum
        // rounds back to the same value.
        incomeToReport += float.Epsilon;

        Debug.Log("ReportedIncomeDoFacebook " + incomeToReport);
     
        ((IAnalyticsAdapter)this).LogEvent(customParams);
        
        if (FB.IsInitialized)
        {
            FB.LogAppEvent(
                AppEventName.ViewedContent,
                incomeToReport,
                new Dictionary<string, object> { { AppEventParameterName.Currency, "USD" } }
            );
        }
    }

    void IAnalyticsAdapter.LogTransaction(float income, Dictionary<string, object> customParams, LogTransactionType transactionType)
    {
        string eventName;
        Dictionary<string, object> eventParams = new Dictionary<string, object>() { { AppEventParameterName.Currency, "USD" } };

        switch (transactionType)
        {
            case LogTransactionType.EstimatedRevenueSum:
                eventName = "fb_mobile_purchase";
                break;
            case LogTransactionType.FreeTrialStarted:
                eventName = "fb_mobile_add_to_cart";
                break;
            case LogTransactionType.InapBought:
                eventName = "fb_mobile_spent_credits";
                break;
            case LogTransactionType.PaidSubscriptionActived:
                eventName = "fb_mobile_initiated_checkout";
                break;
            default:
                eventName = "BAD";
                Debug.LogError("Error: Bad State");
                break;
        }

        if (FB.IsInitialized)
        {
            FB.LogAppEvent(eventName, income, eventParams);
        }
    }

    void IAnalyticsAdapter.FlushEvents()
    {
    }

    void IAnalyticsAdapter.BeforeQuit()
    {
    }

    void IAnalyticsAdapter.SetOptOut(bool optOut)
    {
        FB.LimitAppEventUsage = optOut;
    }
}

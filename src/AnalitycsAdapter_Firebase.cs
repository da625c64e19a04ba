using System.Collections.Generic;
using UnityEngine;

#if UNITY_IOS || UNITY_ANDROID
using SA.AndroidNative.Firebase;
#endif

public class AnalitycsAdapter_Firebase : MonoBehaviour, IAnalyticsAdapter
{
    const string standardEventName = "standardEvent";

    void IAnalyticsAdapter.Init()
    {
        if (PlatformRecognition.IsAndroidDevice)
        {
#if UNITY_IOS || UNITY_ANDROID
            Analytics.Init();
#endif
        }
        else
        {
            
        }
    }


    void IAnalyticsAdapter.SetUserID(string userID)
    {
        if (PlatformRecognition.IsAndroidDevice)
        {
#if UNITY_IOS || UNITY_ANDROID
            Analytics.SetUserId(userID);
#endif
        }
        else if (PlatformRecognition.IsIOSMobile)
        {
            
        }
    }

    void IAnalyticsAdapter.SetUserProperty(string name, object value)
    {
        if (PlatformRecognition.IsAndroidDevice)
        {
#if UNITY_IOS || UNITY_ANDROID
            Analytics.SetUserProperty(name, value.ToString());
#endif
        }
        else if (PlatformRecognition.IsIOSMobile)
        {
            
        }
    }

    void IAnalyticsAdapter.LogEvent(Dictionary<string, object> parameters)
    {
        if (PlatformRecognition.IsAndroidDevice)
        {
#if UNITY_IOS || UNITY_ANDROID
            Analytics.LogEvent(standardEventName, parameters);
#endif
        }
        else if (PlatformRecognition.IsIOSMobile)
        {
  
        }
    }

    void IAnalyticsAdapter.LogTransaction(float income, Dictionary<string, object> customParams, CA.CA.LogTransactionType transactionType)
    {
        
    }

    void IAnalyticsAdapter.LogAdsTransaction(float incomeToReport, Dictionary<string, object> customParams)
    {
        incomeToReport += 0.0001f;
    }

    void IAnalyticsAdapter.FlushEvents()
    {

    }

    void IAnalyticsAdapter.BeforeQuit()
    {
    }

    void IAnalyticsAdapter.SetOptOut(bool optOut)
    {
        if (PlatformRecognition.IsAndroidDevice)
        {
#if UNITY_IOS || UNITY_ANDROID
            Analytics.SetEnabled(!optOut);
#endif
        }
        else if (PlatformRecognition.IsIOSMobile)
        {
        }
    }
}

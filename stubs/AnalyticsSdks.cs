// Stand-ins for the analytics SDKs (Facebook, AppsFlyer, Firebase through SA's Android plug-in):
// each call is logged with its arguments through Debug.Log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class AppEventName
    {
        public const string ViewedContent = "ViewedContent";
    }

    public static class AppEventParameterName
    {
        public const string Currency = "Currency";
    }

    public static class FB
    {
        static bool limitAppEventUsage;

        public static bool IsInitialized { get; internal set; }

        public static bool LimitAppEventUsage
        {
            get { return limitAppEventUsage; }
            set { limitAppEventUsage = value; StandInLog.Call("FB.LimitAppEventUsage", value); }
        }

        /// <summary>
        /// In this stub, onInitComplete runs at once, inside Init, and IsInitialized is already
        /// true. The Facebook SDK instead invokes the callback later, once initialization has
        /// completed.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            StandInLog.Call("FB.Init");
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            StandInLog.Call("FB.ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            StandInLog.Call("FB.LogAppEvent", logEvent, valueToSum, parameters);
        }
    }
}

public static class AppsFlyer
{
    public static void setCustomerUserID(string id)
    {
        StandInLog.Call("AppsFlyer.setCustomerUserID", id);
    }

    public static void setAppsFlyerKey(string key)
    {
        StandInLog.Call("AppsFlyer.setAppsFlyerKey", key);
    }

    public static void setAppID(string appID)
    {
        StandInLog.Call("AppsFlyer.setAppID", appID);
    }

    public static void init(string devKey, string callbackObject)
    {
        StandInLog.Call("AppsFlyer.init", devKey, callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        StandInLog.Call("AppsFlyer.trackRichEvent", eventName, eventValues);
    }

    public static void trackEvent(string eventName, string eventValue)
    {
        StandInLog.Call("AppsFlyer.trackEvent", eventName, eventValue);
    }
}

namespace SA.AndroidNative.Firebase
{
    public static class Analytics
    {
        public static void Init()
        {
            StandInLog.Call("Firebase.Init");
        }

        public static void SetUserId(string id)
        {
            StandInLog.Call("Firebase.SetUserId", id);
        }

        public static void SetUserProperty(string name, string value)
        {
            StandInLog.Call("Firebase.SetUserProperty", name, value);
        }

        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            StandInLog.Call("Firebase.LogEvent", name, parameters);
        }

        public static void SetEnabled(bool enabled)
        {
            StandInLog.Call("Firebase.SetEnabled", enabled);
        }
    }
}

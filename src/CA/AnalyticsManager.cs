using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

namespace CA.CA
{
    public enum LogTransactionType
    {
        EstimatedRevenueSum,
        FreeTrialStarted,
        InapBought,
        PaidSubscriptionActived
    }

    /// <summary>
    /// Adds every analytics adapter to its own object and hands each call to all of them.
    /// </summary>
    public class AnalyticsManager : Singleton<AnalyticsManager>
    {
        private readonly List<IAnalyticsAdapter> adapters = new List<IAnalyticsAdapter>();

        private void Awake()
        {
            base.Awake();
            this.adapters.Add(base.gameObject.AddComponent<AnalitycsAdapter_MicroAnalytics>());
            this.adapters.Add(base.gameObject.AddComponent<AnalitycsAdapter_Firebase>());
            this.adapters.Add(base.gameObject.AddComponent<AnalyticsAdapter_Facebook>());
            this.adapters.Add(base.gameObject.AddComponent<AnalyticsAdapter_Appsflyer>());
#if UNITY_ADS || UNITY_ANALYTICS
            this.adapters.Add(base.gameObject.AddComponent<AnalitycsAdapter_UnityAnalytics>());
#endif
            string userID = CommonMethods.GetUserID();
            foreach (IAnalyticsAdapter adapter in this.adapters)
            {
                adapter.Init();
                adapter.SetUserID(userID);
            }
        }

        public void LogEvent(Dictionary<string, object> parameters)
        {
            this.adapters.ForEach(a => a.LogEvent(parameters));
        }

        public void LogTransaction(float income, Dictionary<string, object> customParams, LogTransactionType transactionType)
        {
            this.adapters.ForEach(a => a.LogTransaction(income, customParams, transactionType));
        }

        public void LogAdsTransaction(float estimatedIncome, Dictionary<string, object> customParams)
        {
            this.adapters.ForEach(a => a.LogAdsTransaction(estimatedIncome, customParams));
        }

        public void SetUserProperty(string name, object value)
        {
            this.adapters.ForEach(a => a.SetUserProperty(name, value));
        }

        public void SetOptOut(bool optOut)
        {
            this.adapters.ForEach(a => a.SetOptOut(optOut));
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                this.adapters.ForEach(a => a.FlushEvents());
            }
        }

        private void OnApplicationQuit()
        {
            this.adapters.ForEach(a => a.BeforeQuit());
        }
    }
}

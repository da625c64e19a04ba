/*
 * Defines analytics events as objects that build a four-entry parameter dictionary and pass it
 * through AnalyticsManager.Instance to every adapter. MetricEvent sends plain events with an empty
 * label. TransactionMetric also passes an amount and its LogTransactionType, taking the price and
 * product ID from the in-app catalog or using a given sum. The static classes hold one shared
 * instance per event, grouped by category.
 */
using System.Collections.Generic;
using CA.CA;

namespace SelbeDor
{
    /// <summary>
    /// One analytics event, sent as {category, action, label, value} to every adapter.
    /// </summary>
    public class MetricEvent
    {
        private readonly string category;

        private readonly string action;

        public MetricEvent(string category, string action)
        {
            this.category = category;
            this.action = action;
        }

        public void LogEvent(int value = 0)
        {
            // Here value is boxed as an int, while the transaction methods put a float under the
            // same key, so adapters can receive either type under "value".
            AnalyticsManager.Instance.LogEvent(this.Parameters(string.Empty, value));
        }

        protected Dictionary<string, object> Parameters(string label, object value)
        {
            // A new dictionary is built for each call, so an adapter that keeps or changes it
            // can't affect later events.
            return new Dictionary<string, object>
            {
                { "category", this.category },
                { "action", this.action },
                { "label", label },
                { "value", value }
            };
        }
    }
}

namespace SelbeDor.MediationTest
{
    public static class IronSource_Interstitial
    {
        private const string CATEGORY = "IronSource_Interstitial";

        /// <summary>
        /// Each field is one shared event. For example, ShowAd.LogEvent() sends category
        /// IronSource_Interstitial, action ShowAd, an empty label and value 0.
        /// </summary>
        public static readonly MetricEvent ShowAd = new MetricEvent(CATEGORY, "ShowAd");
        public static readonly MetricEvent ShowAdFailed = new MetricEvent(CATEGORY, "ShowAdFailed");
        public static readonly MetricEvent Clicked = new MetricEvent(CATEGORY, "Clicked");
        public static readonly MetricEvent Closed = new MetricEvent(CATEGORY, "Closed");
        public static readonly MetricEvent Fetched = new MetricEvent(CATEGORY, "Fetched");
        public static readonly MetricEvent FetchFailed = new MetricEvent(CATEGORY, "FetchFailed");
        public static readonly MetricEvent FetchFailedNoInternet = new MetricEvent(CATEGORY, "FetchFailedNoInternet");
    }

    public static class IronSource_Rewarded
    {
        private const string CATEGORY = "IronSource_Rewarded";

        public static readonly MetricEvent ShowVideo = new MetricEvent(CATEGORY, "ShowVideo");
        public static readonly MetricEvent ShowFailed = new MetricEvent(CATEGORY, "ShowFailed");
        public static readonly MetricEvent Closed = new MetricEvent(CATEGORY, "Closed");
        public static readonly MetricEvent Loaded = new MetricEvent(CATEGORY, "Loaded");
        public static readonly MetricEvent FetchFailed = new MetricEvent(CATEGORY, "FetchFailed");
        public static readonly MetricEvent FetchFailedNoInternet = new MetricEvent(CATEGORY, "FetchFailedNoInternet");
    }
}

namespace SelbeDor.Transaction
{
    /// <summary>
    /// A transaction: its amount is handed to the adapters beside the event parameters.
    /// </summary>
    public class TransactionMetric : MetricEvent
    {
        private readonly LogTransactionType transactionType;

        /// <summary>
        /// The action is the enum member's name: InapBought gives category "Transaction" and action
        /// "InapBought".
        /// </summary>
        public TransactionMetric(LogTransactionType transactionType) : base("Transaction", transactionType.ToString())
        {
            this.transactionType = transactionType;
        }

        public void LogTransaction(InAppProduct product)
        {
            InAppInfo info = DBs.InAppDB.GetInAppInfo(product);
            // For StarterPack this sends income 2.99, label "starter_pack" and value 2.99. A
            // product with no catalog entry throws NullReferenceException at info.Price.
            AnalyticsManager.Instance.LogTransaction(info.Price, this.Parameters(info.ProductID, info.Price), this.transactionType);
        }

        public void LogTransaction(float sum)
        {
            // The label stays empty, and the same sum is used as both the income and the "value"
            // parameter.
            AnalyticsManager.Instance.LogTransaction(sum, this.Parameters(string.Empty, sum), this.transactionType);
        }
    }

    public static class Metric
    {
        public static readonly TransactionMetric InapBought = new TransactionMetric(LogTransactionType.InapBought);
        public static readonly TransactionMetric EstimatedRevenueSum = new TransactionMetric(LogTransactionType.EstimatedRevenueSum);
    }
}

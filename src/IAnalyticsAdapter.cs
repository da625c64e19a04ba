using System.Collections.Generic;
using CA.CA;

/// <summary>
/// One analytics service. AnalyticsManager calls Init first, then hands every call to each adapter.
/// </summary>
public interface IAnalyticsAdapter
{
    void Init();

    void SetUserID(string userID);

    void SetUserProperty(string name, object value);

    void LogEvent(Dictionary<string, object> parameters);

    void LogTransaction(float income, Dictionary<string, object> customParams, LogTransactionType transactionType);

    void LogAdsTransaction(float estimatedIncome, Dictionary<string, object> customParams);

    void FlushEvents();

    void BeforeQuit();

    void SetOptOut(bool optOut);
}

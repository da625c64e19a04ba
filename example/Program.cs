// The host's part: what the Unity player does with the game's scene. It creates the scene's
// objects, fills their serialized fields, runs frames, then pauses, resumes and quits.
// Usage: dotnet run --project example -- [notification-assets-url]
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CA.CA;
using JalvoVio;
using TMPro;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        GTMParameters.NotificationAssetsURL = args.Length > 0 ? args[0] : string.Empty;

        new GameObject("Analytics").AddComponent<AnalyticsManager>();
        new GameObject("Ads").AddComponent<AdsManager>();

        GameObject loading = new GameObject("Loading");
        loading.SetActive(false);
        InAppResultPopupUI popup = new GameObject("InAppResultPopup").AddComponent<InAppResultPopupUI>();
        StandInPlayer.SetField(popup, "infoText", new GameObject("InfoText").AddComponent<TextMeshProUGUI>());
        StandInPlayer.SetField(popup, "successObjects", new List<GameObject> { new GameObject("SuccessIcon") });
        StandInPlayer.SetField(popup, "failureObjects", new List<GameObject> { new GameObject("FailureIcon") });
        GameObject shop = new GameObject("Shop");
        InAppUI ui = shop.AddComponent<InAppUI>();
        StandInPlayer.SetField(ui, "loadingObject", loading);
        StandInPlayer.SetField(ui, "popupPrefab", popup);
        StandInPlayer.SetField(shop.AddComponent<InAppManager_UnityIAP>(), "ui", ui);

        GameObject notifications = new GameObject("Notifications");
        StandInPlayer.SetField(notifications.AddComponent<NotificationAssetsDownloader>(), "gameS3Prefix", "bubblegum");
        NotificationData notificationData = notifications.AddComponent<NotificationData>();
        StandInPlayer.SetField(notifications.AddComponent<LocalNotificationAdapter>(), "notificationData", notificationData);

        new GameObject("NewContentIndicator").AddComponent<AvailalbleNewContentObserver>();

        Run(3f);
        StandInPlayer.Pause(true);
        StandInPlayer.Pause(false);
        Run(0.5f);
        StandInPlayer.Quit();
    }

    /// <summary>
    /// Runs frames for the given real time, each as long as it took.
    /// </summary>
    static void Run(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(16);
            double now = clock.Elapsed.TotalSeconds;
            StandInPlayer.Step((float)(now - last));
            last = now;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalvoVio;
using SA.Android;
using SA.Android.App;
using UnityEngine;
using Xunit;

public class NotificationTests : PlayerTest
{
    const string Json = "{\"notifications\":[{\"title_Android\":\"Free gift\",\"subtitle_Ios\":\"Gift\",\"message\":\"Come back\"}]}";
    /// <summary>
    /// Day offsets of the seven notifications the new adapter schedules. The old adapter uses
    /// entries 1 to 6, each minus one: 0, 1, 2, 4, 6 and 13.
    /// </summary>
    static readonly int[] Days = { 0, 1, 2, 3, 5, 7, 14 };

    /// <summary>
    /// Serves the files put in it from a loopback port and notes each path asked for.
    /// </summary>
    sealed class AssetServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
        public readonly List<string> Requests = new List<string>();

        public AssetServer()
        {
            // Binding port 0 lets the system choose a free port. The probe is stopped again so
            // that HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            GTMParameters.NotificationAssetsURL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(GTMParameters.NotificationAssetsURL);
            listener.Start();
            // Serving runs on a thread-pool task until Dispose closes the listener.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string path = context.Request.Url.AbsolutePath;
                // Paths are added from the serving task, so the list is locked while it grows.
                lock (Requests)
                {
                    Requests.Add(path);
                }
                if (Files.TryGetValue(path, out string body))
                {
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    await context.Response.OutputStream.WriteAsync(data);
                }
                else
                {
                    // An unknown path gets a 404 with an empty body, which the iOS test expects
                    // the downloader to report as a warning.
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    static string Saved(string file)
    {
        string path = Path.Combine(Application.persistentDataPath, file);
        // Null means the file was never written or has been deleted.
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    static void RunUntil(Func<bool> done)
    {
        // At most 500 frames of 0.1 s, each with a 10 ms real sleep so the server task and
        // downloads make progress. Hitting the limit just returns, leaving the following
        // assertions to fail.
        for (int i = 0; i < 500 && !done(); i++)
        {
            StandInPlayer.Step(0.1f);
            Thread.Sleep(10);
        }
    }

    static NotificationAssetsDownloader Downloader(GameObject gameObject)
    {
        NotificationAssetsDownloader downloader = gameObject.AddComponent<NotificationAssetsDownloader>();
        StandInPlayer.SetField(downloader, "gameS3Prefix", "game");
        StandInPlayer.Step(0.1f);
        return downloader;
    }

    static LocalNotificationAdapter Adapter()
    {
        GameObject gameObject = new GameObject();
        Downloader(gameObject);
        LocalNotificationAdapter adapter = gameObject.AddComponent<LocalNotificationAdapter>();
        // The adapter gets a NotificationData component from the same GameObject.
        StandInPlayer.SetField(adapter, "notificationData", gameObject.AddComponent<NotificationData>());
        StandInPlayer.Step(0.1f);
        return adapter;
    }

    [Fact]
    public void TheDownloaderKeepsTheFolderAssetsOnceAndDisablingClearsThem()
    {
        using AssetServer server = new AssetServer();
        server.Files["/game/FreeGift/notification.json"] = Json;
        server.Files["/game/FreeGift/big_picture.png"] = "big";
        server.Files["/game/FreeGift/background_picture.png"] = "background";
        NotificationAssetsDownloader downloader = Downloader(new GameObject());

        downloader.DownloadAssetsIfNeeded("FreeGift");
        RunUntil(() => Saved("big_picture.png") != null && Saved("background_picture.png") != null && downloader.JsonString != string.Empty);
        // A second call for the same folder requests nothing more. That keeps the total at three
        // requests, json plus two pictures, and logs one "Downloading json".
        downloader.DownloadAssetsIfNeeded("FreeGift");

        Assert.Equal(Json, DeviceData.NotificationJsonString);
        Assert.Equal("big", Saved("big_picture.png"));
        Assert.Equal("background", Saved("background_picture.png"));
        Assert.Equal(3, server.Requests.Count);
        Assert.Single(logs, l => l.Contains("Downloading json"));

        downloader.DisableAllNotifications();
        Assert.Equal(string.Empty, DeviceData.NotificationJsonString);
        // Disabling clears the stored json and deletes both pictures.
        Assert.Null(Saved("big_picture.png") ?? Saved("background_picture.png"));
    }

    [Fact]
    public void OnIOSOnlyTheThumbnailIsFetchedAndAMissingFileKeepsNothing()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        using AssetServer server = new AssetServer();
        server.Files["/game/Quests/thumbnail_ios.png"] = "thumbnail";
        NotificationAssetsDownloader downloader = Downloader(new GameObject());

        downloader.DownloadAssetsIfNeeded("Quests");
        RunUntil(() => logs.Any(l => l.StartsWith("Warning")) && Saved("thumbnail_ios.png") != null);

        // On iPhone only the json and the thumbnail are requested, with no big or background
        // picture.
        Assert.Equal(new[] { "/game/Quests/notification.json", "/game/Quests/thumbnail_ios.png" }, server.Requests.OrderBy(r => r));
        Assert.Contains(logs, l => l.StartsWith("Warning: NotificationAssets: Cannot download json 404"));
        // The json 404 keeps neither the json string nor the last downloaded folder, though the
        // thumbnail is still saved.
        Assert.Equal(string.Empty, DeviceData.NotificationJsonString + DeviceData.NotifLastDownloadedFolder);
        Assert.Equal("thumbnail", Saved("thumbnail_ios.png"));
    }

    [Fact]
    public void SchedulingDownloadsAssetsAndPausingSchedulesTheDayListUntilResume()
    {
        using AssetServer server = new AssetServer();
        server.Files["/game/FreeGift/notification.json"] = Json;
        LocalNotificationAdapter adapter = Adapter();

        adapter.ScheduleFreeGiftNotification(3600);
        RunUntil(() => DeviceData.NotificationJsonString != string.Empty);
        StandInPlayer.Pause(true);

        List<AndroidNotificationBuilder> scheduled = AndroidNotificationManager.Instance.Scheduled;
        Assert.Equal(Days.Length, scheduled.Count);
        for (int i = 0; i < Days.Length; i++)
        {
            // Each time should be 3600 s plus its day in seconds, allowing up to 5 s already
            // elapsed. For day 2 that is 176400 s, accepted down to 176395.
            Assert.InRange(scheduled[i].Time - Days[i] * 86400, 3595, 3600);
            // Title and message come from the downloaded json's title_Android and message fields,
            // on the "Bubble Gum" channel.
            Assert.Equal(new[] { "Free gift", "Come back", "Bubble Gum" }, new[] { scheduled[i].Title, scheduled[i].Message, scheduled[i].ChannelId });
        }

        StandInPlayer.Pause(false);
        Assert.Empty(scheduled);
        Assert.Equal(0, AndroidNotificationManager.Instance.Badge);

        adapter.ScheduleNewQuestsNotification(7200);
        RunUntil(() => server.Requests.Contains("/game/Quests/notification.json"));
        Assert.Contains("/game/Quests/notification.json", server.Requests);
    }

    [Fact]
    public void ADebugBuildSchedulesTwoNotificationsAMinuteApart()
    {
        Debug.isDebugBuild = true;
        Adapter();
        DeviceData.NotificationJsonString = Json;

        StandInPlayer.Pause(true);

        // In a debug build the pause schedules just two notifications, at 60 s and 120 s.
        Assert.Equal(new[] { 60, 120 }, AndroidNotificationManager.Instance.Scheduled.Select(n => n.Time));
    }

    [Fact]
    public void TheOldAdapterSchedulesGiftAndQuestTextsOnTheDayList()
    {
        LocalNotificationAdapterOld adapter = new GameObject().AddComponent<LocalNotificationAdapterOld>();
        StandInPlayer.SetField(adapter, "notificationTitle", "Bubble Gum");
        StandInPlayer.SetField(adapter, "freeGiftNotifivationText", "Gift");
        StandInPlayer.SetField(adapter, "newQuestsNotificationText", "Quests");
        adapter.ScheduleFreeGiftNotification(3600);
        adapter.ScheduleNewQuestsNotification(7200);

        StandInPlayer.Pause(true);

        List<AndroidNotificationBuilder> scheduled = AndroidNotificationManager.Instance.Scheduled;
        // Twelve notifications with IDs 1 to 12: six gift ones first, then six quest ones.
        Assert.Equal(Enumerable.Range(1, 12), scheduled.Select(n => n.Id));
        for (int i = 0; i < 12; i++)
        {
            Assert.Equal(i < 6 ? "Gift" : "Quests", scheduled[i].Message);
            // For i = 3, Days[4] is 5, so the gift is expected 4 days plus 3600 s out, 349200 s
            // with 5 s of slack. Quest entries use 7200 s instead.
            Assert.InRange(scheduled[i].Time - (Days[i % 6 + 1] - 1) * 86400, i < 6 ? 3595 : 7195, i < 6 ? 3600 : 7200);
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// The notification texts, read from the json that the NotificationAssetsDownloader on this object
/// keeps: {"notifications":[{"title_Android":…,"subtitle_Ios":…,"message":…}]}.
/// </summary>
public class NotificationData : MonoBehaviour
{
    [Serializable]
    public struct Data
    {
        public string title_Android;

        public string subtitle_Ios;

        public string message;
    }

    [Serializable]
    private class DataList
    {
        public Data[] notifications;
    }

    private NotificationAssetsDownloader Downloader
    {
        get { return base.GetComponent<NotificationAssetsDownloader>(); }
    }

    public void DownloadAssets(string folder)
    {
        this.Downloader.DownloadAssetsIfNeeded(folder);
    }

    public void DisableAllNotifications()
    {
        this.Downloader.DisableAllNotifications();
    }

    public bool IsDownloaded()
    {
        return !string.IsNullOrEmpty(this.Downloader.JsonString);
    }

    /// <summary>
    /// One of the notifications, or null when there is none.
    /// </summary>
    public Data? GetRandomData()
    {
        if (!this.IsDownloaded())
        {
            return null;
        }
        Data[] notifications = JsonUtility.FromJson<DataList>(this.Downloader.JsonString).notifications;
        if (notifications == null || notifications.Length == 0)
        {
            return null;
        }
        return notifications[UnityEngine.Random.Range(0, notifications.Length)];
    }
}

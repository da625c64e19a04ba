/*
 * Keeps device-local values in PlayerPrefs, each under a key with the same name as its property:
 * six plain strings and three dates. Dates pass through GetDate and SetDate, which store them as
 * round-trip ("o") text in the invariant culture. A date read back therefore keeps its ticks and
 * Kind whatever the device's locale.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Values kept on the device in PlayerPrefs. Strings default to "", dates to DateTime.MinValue.
/// </summary>
public static class DeviceData
{
    public static string AvailableGumsSeen
    {
        get { return PlayerPrefs.GetString("AvailableGumsSeen"); }
        set { PlayerPrefs.SetString("AvailableGumsSeen", value); }
    }

    public static string AvailableCharactersSeen
    {
        get { return PlayerPrefs.GetString("AvailableCharactersSeen"); }
        set { PlayerPrefs.SetString("AvailableCharactersSeen", value); }
    }

    public static string WorldsSeenInIndicator
    {
        get { return PlayerPrefs.GetString("WorldsSeenInIndicator"); }
        set { PlayerPrefs.SetString("WorldsSeenInIndicator", value); }
    }

    public static string NotificationJsonString
    {
        get { return PlayerPrefs.GetString("NotificationJsonString"); }
        set { PlayerPrefs.SetString("NotificationJsonString", value); }
    }

    public static string NotifFolderToDownload
    {
        get { return PlayerPrefs.GetString("NotifFolderToDownload"); }
        set { PlayerPrefs.SetString("NotifFolderToDownload", value); }
    }

    public static string NotifLastDownloadedFolder
    {
        get { return PlayerPrefs.GetString("NotifLastDownloadedFolder"); }
        set { PlayerPrefs.SetString("NotifLastDownloadedFolder", value); }
    }

    public static DateTime FreeGiftNotificationTime
    {
        get { return GetDate("FreeGiftNotificationTime"); }
        set { SetDate("FreeGiftNotificationTime", value); }
    }

    public static DateTime NewQuestsNotificationTime
    {
        get { return GetDate("NewQuestsNotificationTime"); }
        set { SetDate("NewQuestsNotificationTime", value); }
    }

    public static DateTime NotificationDate
    {
        get { return GetDate("NotificationDate"); }
        set { SetDate("NotificationDate", value); }
    }

    /// <summary>
    /// A key that was never written reads back from PlayerPrefs.GetString with length 0, and that
    /// gives DateTime.MinValue here instead of a parse error. Any other text that DateTime.Parse
    /// can't read throws FormatException.
    /// </summary>
    private static DateTime GetDate(string key)
    {
        string value = PlayerPrefs.GetString(key);
        return value.Length == 0 ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    private static void SetDate(string key, DateTime value)
    {
        // The "o" format writes the date down to ten-millionths of a second, with Z or an offset
        // for the Kind. RoundtripKind in GetDate turns that text back into the same ticks and
        // Kind.
        PlayerPrefs.SetString(key, value.ToString("o", CultureInfo.InvariantCulture));
    }
}

/*
 * Platform checks based on Application.platform. IsAppleDevice is true on iOS devices and in the
 * macOS player, but not in the macOS editor.
 */
using UnityEngine;

public static class PlatformRecognition
{
    public static bool IsAndroidDevice
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }

    public static bool IsIOSMobile
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    public static bool IsAppleDevice
    {
        get { return IsIOSMobile || Application.platform == RuntimePlatform.OSXPlayer; }
    }
}

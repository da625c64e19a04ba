/// <summary>
/// Remote settings. The host sets them at start; the notification assets URL is empty until then.
/// </summary>
public static class GTMParameters
{
    public static string NotificationAssetsURL = string.Empty;
}

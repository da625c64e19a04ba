// Stand-in for SA's Android plug-in: its Singleton pattern and the device's local notifications,
// kept in a list instead of being handed to Android.
using System.Collections.Generic;
using SA.Android.App;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        /// <summary>
        /// The registered component, else a new GameObject with one.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        protected void Awake()
        {
            instance = this as T;
        }
    }
}

namespace SA.Android
{
    public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
    {
        public readonly List<AndroidNotificationBuilder> Scheduled = new List<AndroidNotificationBuilder>();

        public int Badge { get; private set; }

        public void LocadAppLaunchNotificationId()
        {
            StandInLog.Call("AndroidNotificationManager.LocadAppLaunchNotificationId");
        }

        public void CancelAllLocalNotifications()
        {
            StandInLog.Call("AndroidNotificationManager.CancelAllLocalNotifications");
            Scheduled.Clear();
        }

        public void SetNotificationBadge(int value)
        {
            StandInLog.Call("AndroidNotificationManager.SetNotificationBadge", value);
            Badge = value;
        }

        /// <summary>
        /// In this stub the builder is only logged and added to Scheduled, and nothing is ever
        /// delivered at Time. The plug-in schedules it with Android, which shows it later.
        /// </summary>
        public void ScheduleLocalNotification(AndroidNotificationBuilder builder)
        {
            StandInLog.Call("AndroidNotificationManager.ScheduleLocalNotification", builder.Id, builder.Title, builder.Message, builder.Time, builder.ChannelId);
            Scheduled.Add(builder);
        }
    }
}

namespace SA.Android.App
{
    public class AndroidNotificationBuilder
    {
        public readonly int Id;
        public readonly string Title;
        public readonly string Message;
        public readonly int Time;
        public bool ShowIfForeground;
        public string IconName;
        public string LargeIcon;
        public string ChannelId;
        public string ChannelName;
        public NotificationColor Tint;

        public AndroidNotificationBuilder(int id, string title, string message, int time)
        {
            Id = id;
            Title = title;
            Message = message;
            Time = time;
        }

        public void ShowIfAppIsForeground(bool value) { ShowIfForeground = value; }
        public void SetIconName(string name) { IconName = name; }
        public void SetLargeIcon(string name) { LargeIcon = name; }
        public void SetChannelId(string id) { ChannelId = id; }
        public void SetChannelName(string name) { ChannelName = name; }
        public void SetColor(NotificationColor color) { Tint = color; }

        public class NotificationColor
        {
            public readonly Color Value;

            public NotificationColor(Color value)
            {
                Value = value;
            }
        }
    }
}

/*
 * Schedules Android reminders for a free gift and for new quests, each as a run of notifications
 * at fixed day offsets. The schedule calls only store UTC target times in DeviceData. Nothing is
 * sent to Android until a pause or BeforeQuit, when UpdateNotification clears everything and
 * rebuilds both runs. The quest run gets the indices that follow the gift run. Resuming clears all
 * pending notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SA.Android;
using SA.Android.App;
using SA.Common.Pattern;
using UnityEngine;

namespace JalvoVio
{
	public class LocalNotificationAdapterOld : Singleton<LocalNotificationAdapterOld>
	{
		private void Awake()
		{
			base.Awake();
			this.notificationManager = SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance;
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();
			// Pending notifications are cleared when the component wakes, so none fire while the
			// game runs.
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
		}

		private void Start()
		{
			this.InitizeNotification();
		}

		public void InitizeNotification()
		{
		}

		public void ScheduleFreeGiftNotification(int inSeconds)
		{
			DeviceData.FreeGiftNotificationTime = DateTime.UtcNow.AddSeconds(inSeconds);
		}

		public void ScheduleNewQuestsNotification(int inSeconds)
		{
			DeviceData.NewQuestsNotificationTime = DateTime.UtcNow.AddSeconds(inSeconds);
		}

		public void CancelNewQuestsNotification()
		{
			DeviceData.NewQuestsNotificationTime = DateTime.Now - new TimeSpan(1, 0, 0, 0);
		}

		public void BeforeQuit()
		{
			this.UpdateNotification();
		}

		public void OnApplicationPause(bool pausing)
		{
			if (pausing)
			{
				this.UpdateNotification();
				return;
			}
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
		}

		private void UpdateNotification()
		{
			this.notificationManager.CancelAllLocalNotifications();
			// The gift run starts at index 1, and its returned last index decides where the quest
			// run begins.
			int startNotificationIndex = this.RefreshNotification(1, DeviceData.FreeGiftNotificationTime, this.freeGiftNotifivationText);
			this.RefreshNotification(startNotificationIndex + 1, DeviceData.NewQuestsNotificationTime, this.newQuestsNotificationText);
		}

		/// <summary>
		/// Returns the last index used, or the start index when the time has already passed and
		/// nothing is scheduled. Example: a gift 3600 s away schedules indices 1 to 6 at 3600,
		/// 90000, 176400, 349200, 522000 and 1126800 s, and it returns 6.
		/// </summary>
		private int RefreshNotification(int startNotificationIndex, DateTime notificationTime, string text)
		{
			if (notificationTime < DateTime.UtcNow)
			{
				Debug.Log("not initialized");
				return startNotificationIndex;
			}
			int notificationIndex = startNotificationIndex;
			int seconds = (int)(notificationTime - DateTime.UtcNow).TotalSeconds;
			List<int> notifTimes = new List<int>();
			List<int> days = new List<int>(this.notificationInDays);
			// A target less than ten seconds ahead uses plain day offsets from now instead: 86400,
			// 172800 and so on.
			if (seconds > 10)
			{
				days.ForEach(delegate(int v)
				{
					notifTimes.Add(seconds + (v - 1) * DAY);
				});
			}
			else
			{
				days.ForEach(delegate(int v)
				{
					notifTimes.Add(v * DAY);
				});
			}
			foreach (int time in notifTimes)
			{
				this.ScheduleNotification(notificationIndex, this.notificationTitle, text, time, true);
				notificationIndex++;
			}
			notificationIndex--;
			return notificationIndex;
		}

		private void ScheduleNotification(int index, string title, string message, int time, bool useSound)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("ScheduledNotification " + index + " : " + message + " : " + time + " : " + useSound);
				// In debug builds each notification fires one minute per index after scheduling,
				// so a whole run fires within minutes.
				time = MIN * index;
			}
			AndroidNotificationBuilder androidNotificationBuilder = new AndroidNotificationBuilder(index, title, message, time);
			androidNotificationBuilder.ShowIfAppIsForeground(true);
			androidNotificationBuilder.SetIconName("notif_small");
			androidNotificationBuilder.SetLargeIcon("notif_large");
			this.notificationManager.ScheduleLocalNotification(androidNotificationBuilder);
		}

		private const int SEC = 1;

		private const int MIN = 60;

		private const int HOUR = 3600;

		private const int DAY = 86400;

		/// <summary>
		/// Entry 1 means the target time itself, because RefreshNotification subtracts one day from
		/// each offset when a target is ahead.
		/// </summary>
		private readonly List<int> notificationInDays = new List<int>
		{
			1,
			2,
			3,
			5,
			7,
			14
		};

		[SerializeField]
		private string notificationTitle;

		[SerializeField]
		private string freeGiftNotifivationText;

		[SerializeField]
		private string newQuestsNotificationText;

		private AndroidNotificationManager notificationManager;
	}
}

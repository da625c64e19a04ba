/*
 * Keeps one upcoming notification date for Android, chosen between a free-gift time and a
 * new-quests time. Both times are stored in DeviceData as UTC. Each schedule or cancel call
 * updates its time and runs BubbleGumLogicResolver, which recalculates the date and asks
 * NotificationData to download the asset folder for the chosen kind. Real Android notifications
 * are created only on pause or before quit, where UpdateNotification replaces them with a series
 * counted from that date. Resuming clears them and the badge.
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
	public class LocalNotificationAdapter : Singleton<LocalNotificationAdapter>
	{
		private void Awake()
		{
			// The manager reference is taken in Awake, but UpdateNotification does nothing until
			// Start sets initialized.
			base.Awake();
			this.notificationManager = SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance;
		}

		private void Start()
		{
			// Follow-up delays of 1, 2, 3, 5, 7 and 14 days, in seconds.
			this.notificationEverySeconds = new List<int>
			{
				DAY,
				2 * DAY,
				3 * DAY,
				5 * DAY,
				7 * DAY,
				14 * DAY
			};
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();
			// Notifications left from the last session are cleared at launch, because the app is
			// now open.
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.SetNotificationBadge(0);
			this.initialized = true;
			this.BubbleGumLogicResolver();
		}

		public void ScheduleFreeGiftNotification(int inSeconds)
		{
			DeviceData.FreeGiftNotificationTime = DateTime.UtcNow.AddSeconds(inSeconds);
			this.BubbleGumLogicResolver();
		}

		public void ScheduleNewQuestsNotification(int inSeconds)
		{
			DeviceData.NewQuestsNotificationTime = DateTime.UtcNow.AddSeconds(inSeconds);
			this.BubbleGumLogicResolver();
		}

		public void CancelNewQuestsNotification()
		{
			// Moves the quest time one day into the past. It then loses to the gift time unless
			// the gift time is even older.
			DeviceData.NewQuestsNotificationTime = DateTime.UtcNow - new TimeSpan(1, 0, 0, 0);
			this.BubbleGumLogicResolver();
		}

		/// <summary>
		/// The quest time is chosen whenever it is strictly after the gift time, even if it has
		/// already passed. The gift is chosen only when it is more than ten seconds ahead.
		/// Otherwise NotificationDate keeps its old value. Example: quests in 3600 s and the gift
		/// in 600 s give a date about an hour ahead and the Quests folder.
		/// </summary>
		private void BubbleGumLogicResolver()
		{
			if (DateTime.Compare(DeviceData.NewQuestsNotificationTime, DeviceData.FreeGiftNotificationTime) > 0)
			{
				int questSeconds = Convert.ToInt32((DeviceData.NewQuestsNotificationTime - DateTime.UtcNow).TotalSeconds);
				this.ScheduleNotification(questSeconds, "Quests");
				return;
			}
			if ((DeviceData.FreeGiftNotificationTime - DateTime.UtcNow).TotalSeconds > 10.0)
			{
				int giftSeconds = Convert.ToInt32((DeviceData.FreeGiftNotificationTime - DateTime.UtcNow).TotalSeconds);
				this.ScheduleNotification(giftSeconds, "FreeGift");
			}
		}

		private void ScheduleNotification(float inSeconds, string folderName = null)
		{
			DeviceData.NotificationDate = DateTime.UtcNow.AddSeconds(inSeconds);
			// A null folder leaves the downloaded assets unchanged.
			if (folderName != null)
			{
				this.notificationData.DownloadAssets(folderName);
			}
		}

		public void DisableAllNotifications()
		{
			this.notificationData.DisableAllNotifications();
		}

		public void BeforeQuit()
		{
			this.UpdateNotification();
		}

		public void OnApplicationPause(bool pausing)
		{
			// Pausing schedules the series. Resuming removes pending notifications and resets the
			// badge so that none fire while the game is open.
			if (pausing)
			{
				this.UpdateNotification();
				return;
			}
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.SetNotificationBadge(0);
		}

		private void UpdateNotification()
		{
			if (!this.initialized)
			{
				return;
			}
			// Nothing is scheduled until the assets are downloaded, because the titles and
			// messages come from NotificationData.
			if (!this.notificationData.IsDownloaded())
			{
				return;
			}
			this.notificationManager.CancelAllLocalNotifications();
			SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.SetNotificationBadge(0);
			List<int> delays = new List<int>(this.notificationEverySeconds);
			// Example: a date 7200 s away gives delays of 7200, then 93600, 180000 and so on. A
			// date 10 s away or less, or in the past, leaves only the six day offsets.
			double totalSeconds = (DeviceData.NotificationDate - DateTime.UtcNow).TotalSeconds;
			if (totalSeconds > 10.0)
			{
				int secondsInt = Convert.ToInt32(totalSeconds);
				delays = (from v in delays
				select v + secondsInt).ToList<int>();
				delays.Insert(0, secondsInt);
			}
			// Indices start at 1 and rise only for entries that are scheduled. An entry is skipped
			// when no random text is available or its delay is 10 s or less.
			int notificationIndex = 1;
			foreach (int time in delays)
			{
				NotificationData.Data? randomData = this.notificationData.GetRandomData();
				if (randomData != null && time > 10)
				{
					this.ScheduleNotification(notificationIndex++, randomData.Value.title_Android, randomData.Value.subtitle_Ios, randomData.Value.message, time, true);
				}
			}
		}

		private void ScheduleNotification(int index, string title_Android, string subtitle_Ios, string message, int time, bool useSound)
		{
			// Debug builds replace the delay with one minute per index and schedule only indices 1
			// and 2.
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("ScheduleNotification " + index + " : " + message + " : " + time + " : ");
				time = MIN * index;
				if (index > 2)
				{
					return;
				}
			}
			AndroidNotificationBuilder androidNotificationBuilder = new AndroidNotificationBuilder(index, title_Android, message, time);
			androidNotificationBuilder.ShowIfAppIsForeground(true);
			androidNotificationBuilder.SetIconName("notif_small");
			androidNotificationBuilder.SetLargeIcon("notif_large");
			androidNotificationBuilder.SetChannelId(ANDROID_CHANNEL_ID);
			androidNotificationBuilder.SetChannelName(ANDROID_CHANNEL_NAME);
			androidNotificationBuilder.SetColor(new AndroidNotificationBuilder.NotificationColor(Color.red));
			this.notificationManager.ScheduleLocalNotification(androidNotificationBuilder);
		}

		private const int SEC = 1;

		private const int MIN = 60;

		private const int HOUR = 3600;

		private const int DAY = 86400;

		private const string ANDROID_CHANNEL_ID = "Bubble Gum";

		private const string ANDROID_CHANNEL_NAME = "Bubble Gum";

		[SerializeField]
		private NotificationData notificationData;

		private List<int> notificationEverySeconds;

		private bool initialized;

		private AndroidNotificationManager notificationManager;
	}
}

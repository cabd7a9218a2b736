// Stand-in for Simple Android Notifications: keeps the scheduled notifications in a list and
// prints a line for each call; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		Coin
	}

	public enum NotificationExecuteMode
	{
		Exact
	}

	public class NotificationParams
	{
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public string Ticker;
		public bool Sound;
		public bool Vibrate;
		public bool Light;
		public NotificationIcon SmallIcon;
		public Color SmallIconColor;
		public string LargeIcon;
		public NotificationExecuteMode Mode;
	}

	public static class NotificationIdHandler
	{
		private static int lastId;

		public static int GetNotificationId()
		{
			return ++lastId;
		}
	}

	public static class NotificationManager
	{
		/// The notifications scheduled and not cancelled, one per id.
		public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

		public static void SendCustom(NotificationParams notificationParams)
		{
			Scheduled.RemoveAll(n => n.Id == notificationParams.Id);
			Scheduled.Add(notificationParams);
			Debug.Log("[Notifications] " + notificationParams.Id + " in " + notificationParams.Delay + ": " + notificationParams.Title + " - " + notificationParams.Message);
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
			Debug.Log("[Notifications] all cancelled");
		}
	}
}

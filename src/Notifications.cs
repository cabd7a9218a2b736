/*
 * Schedules local Android notifications through SimpleAndroidNotifications and skips them entirely
 * when the settings_notifications preference is off (it defaults to on). SetBonusNotifications
 * queues a series of free-bonus reminders with fixed ids, each through SetNotification.
 * CancalAllNotifications clears every pending notification.
 */
using SolvoTix;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using System;

namespace TELRELOR
{
    public static class Notifications
    {
        public static void SetNotification(string title, string text, int minutes, int wid = 0)
        {
            if (!Utils.GetBoolPref("settings_notifications", true))
                return;

            // A wid of 0 asks NotificationIdHandler for an id; any nonzero wid is used as given.
            int id = (wid == 0) ? NotificationIdHandler.GetNotificationId() : wid;

            // The title is the product name, with " - " and title appended only when title is
            // non-empty.
            string sTitle = Application.productName;
            if (!string.IsNullOrEmpty(title))
            {
                sTitle += " - " + title;
            }

            NotificationParams npar = new NotificationParams
            {
                Id = id,
                Delay = TimeSpan.FromMinutes(minutes),
                Title = sTitle,
                Message = text,
                Ticker = text,
                Sound = true,
                Vibrate = false,
                Light = true,
                SmallIcon = NotificationIcon.Coin,
                SmallIconColor = Color.black,
                LargeIcon = "app_icon",
                Mode = NotificationExecuteMode.Exact
            };

            NotificationManager.SendCustom(npar);
        }


        public static void SetBonusNotifications()
        {
            if(ConfigDebug.Instance.debugMode)
            {
                bool pushes = Utils.GetBoolPref("settings_notifications", true);
                Debug.Log("#### SET NOTIFICATIONS: " + pushes + "  actTime: " + System.DateTime.Now);
            }

            int[] notifs = { 5, 7, 15 }; // дни обычной игры
            if (ConfigDebug.Instance.debugMode)
            {
                notifs = new int[] { 1, 2, 3, 4, 5 }; //минуты в игре
            }

            for (int i = 0; i<notifs.Length; i++)
            {
                int days = notifs[i];
                // Converts days to minutes: 5 days gives 5 * 24 * 60 = 7200 minutes.
                int min = days * 24 * 60;

                if (ConfigDebug.Instance.debugMode)
                {
                    // In debug mode the values are used directly as minutes.
                    min = notifs[i];
                }

                // Uses fixed ids 6667, 6668 and so on, one per slot, so each reminder gets the
                // same id on every call.
                Notifications.SetNotification(null, CTranslation.Instance.GetText("Notifications.FreeBonusDays"), min, 6666 + (i+1));
            }

            
        }

        public static void CancalAllNotifications()
        {
            NotificationManager.CancelAll();
        }
    }

}

/*
 * Schedules and cancels Android local notifications by calling static methods of a Java class
 * through AndroidJavaClass. Each call creates a new class handle. Delays are multiplied by 1000,
 * the flags become 0 or 1 and the color is packed into one integer. Everything is passed by
 * position, so the argument order must match the Java signatures. Method names come from
 * EJavaStaticFunctions through ToString, except SetNotification, which is called by a literal
 * string.
 */
using UnityEngine;
using System;

namespace CricketManager.Game
{
    public static class NotificationController
    {
        const string cNotificationBigIconName = "notify_icon_big";

        const string cFullClassName = "net.agasper.unitynotification.UnityNotificationManager";
        const string cMainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";
        const string cNotificationIconName = "notify_icon_small";
        const long cDelayModifier = 1000;

        #region ENUM

        /// <summary>
        /// Member names are sent as Java method names, so renaming one changes which method is
        /// called.
        /// </summary>
        public enum EJavaStaticFunctions
        {
            SetNotification,
            SetRepeatingNotification,
            CancelNotification,
            CancelAll
        }

        /// <summary>
        /// Sent as its integer value: Inexact is 0, Exact is 1 and ExactAndAllowWhileIdle is 2.
        /// Reordering the members changes the value the Java side receives.
        /// </summary>
        public enum NotificationExecuteMode
        {
            Inexact,
            Exact,
            ExactAndAllowWhileIdle
        }
        #endregion

        /// <summary>
        /// Only whole seconds are kept. For example, 90.7 seconds is truncated to 90 and becomes
        /// 90000 in the overload. Uses a black background, with sound, vibration and lights all on.
        /// </summary>
        public static void SendNotification(int id, TimeSpan delay, string title, string message)
        {
            Color32 color = new Color32(0, 0, 0, 1);
            SendNotification(id, (long)(int)delay.TotalSeconds, title, message, color, true, true, true, cNotificationBigIconName, NotificationExecuteMode.Inexact);
        }

        public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool enableSound = true, bool enableVibration = true, bool enableLights = true, string bigIcon = cNotificationBigIconName, NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(cFullClassName);
            string eventName = EJavaStaticFunctions.SetNotification.ToString();

            delay *= cDelayModifier;
            int s = enableSound ? 1 : 0;
            int v = enableVibration ? 1 : 0;
            int l = enableLights ? 1 : 0;

            // Packs RGB as 0xRRGGBB and drops alpha. For example, (255, 128, 0) gives 16744448.
            int c = ((int)bgColor.r) * 65536 + ((int)bgColor.g) * 256 + ((int)bgColor.b);

            notificationManager.CallStatic("SetNotification", id, delay, title, message, message, s, v, l, bigIcon, cNotificationIconName, c, (int)executeMode, cMainActivityClassName);
        }

        public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool enableSound = true, bool enableVibration = true, bool enableLights = true, string bigIcon = cNotificationBigIconName)
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(cFullClassName);
            string eventName = EJavaStaticFunctions.SetRepeatingNotification.ToString();

            delay *= cDelayModifier;
            // The repeat timeout is scaled by 1000 in the same way as the delay.
            timeout *= cDelayModifier;
            int s = enableSound ? 1 : 0;
            int v = enableVibration ? 1 : 0;
            int l = enableLights ? 1 : 0;

            int c = ((int)bgColor.r) * 65536 + ((int)bgColor.g) * 256 + ((int)bgColor.b);

            notificationManager.CallStatic(eventName, id, delay, title, message, message, timeout, s, v, l, bigIcon, cNotificationIconName, c, cMainActivityClassName);
        }

        public static void CancelNotification(int id)
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(cFullClassName);
            notificationManager.CallStatic(EJavaStaticFunctions.CancelNotification.ToString(), id);
        }

        public static void CancelAllNotifications()
        {
            AndroidJavaClass notificationManager = new AndroidJavaClass(cFullClassName);
            notificationManager.CallStatic(EJavaStaticFunctions.CancelAll.ToString());
        }
    }
}

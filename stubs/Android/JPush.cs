// Stand-in for JPush (CN.Jpush.Android.Api): Init gives the device a registration id (kept in $NORVITIX_DATA) and
// broadcasts it; and (stand-in only) CN.Jpush.Android.Service.PushService, the push service's part that the device
// example and the tests call: deliver a notification (tray + broadcast) and open it (broadcast with its extras).
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;

namespace CN.Jpush.Android.Api
{
    public class BasicPushNotificationBuilder : Java.Lang.Object
    {
        public BasicPushNotificationBuilder(Context context) { }

        public int StatusBarDrawable { get; set; }
    }

    public class JPushInterface : Java.Lang.Object
    {
        public const string ActionRegistrationId = "cn.jpush.android.intent.REGISTRATION";
        public const string ActionMessageReceived = "cn.jpush.android.intent.MESSAGE_RECEIVED";
        public const string ActionNotificationReceived = "cn.jpush.android.intent.NOTIFICATION_RECEIVED";
        public const string ActionNotificationOpened = "cn.jpush.android.intent.NOTIFICATION_OPENED";
        public const string ActionRichpushCallback = "cn.jpush.android.intent.ACTION_RICHPUSH_CALLBACK";
        public const string ActionConnectionChange = "cn.jpush.android.intent.CONNECTION";
        public const string ExtraRegistrationId = "cn.jpush.android.REGISTRATION_ID";
        public const string ExtraExtra = "cn.jpush.android.EXTRA";
        public const string ExtraNotificationId = "cn.jpush.android.NOTIFICATION_ID";
        public const string ExtraNotificationTitle = "cn.jpush.android.NOTIFICATION_CONTENT_TITLE";
        public const string ExtraAlert = "cn.jpush.android.ALERT";
        public const string ExtraConnectionChange = "cn.jpush.android.CONNECTION_CHANGE";

        static string registrationId;
        internal static BasicPushNotificationBuilder Builder;

        public static void Init(Context context)
        {
            var prefs = context.GetSharedPreferences("cn.jpush.android", FileCreationMode.Private);
            registrationId = prefs.GetString("registration_id", null);
            if (registrationId == null)
            {
                // The id is made locally and broadcast at once inside Init; JPush gets it from its
                // server after registering, so there the broadcast arrives later.
                registrationId = Guid.NewGuid().ToString("N").Substring(0, 19);
                prefs.Edit().PutString("registration_id", registrationId).Commit();
            }
            context.SendBroadcast(new Intent(ActionRegistrationId).PutExtra(ExtraRegistrationId, registrationId));
        }

        public static string GetRegistrationID(Context context) => registrationId ?? "";
        /// <summary>
        /// These three do nothing here; in JPush they turn on debug logging and report the
        /// activity's resume and pause for statistics.
        /// </summary>
        public static void SetDebugMode(bool debug) { }
        public static void OnResume(Context context) { }
        public static void OnPause(Context context) { }
        public static void SetDefaultPushNotificationBuilder(BasicPushNotificationBuilder builder) => Builder = builder;
        public static void ClearAllNotifications(Context context) => NotificationManager.Tray.RemoveAll(n => n.Tag == "jpush");
    }
}

namespace CN.Jpush.Android.Service
{
    using CN.Jpush.Android.Api;
    using Application = global::Android.App.Application;

    public static class PushService
    {
        static int next = 1;

        // A notification pushed to this device: shown in the tray, ActionNotificationReceived broadcast. Returns its id.
        public static int Deliver(string title, string alert, string extras = "{}") => Screen.Run(() =>
        {
            var context = Application.Context;
            var n = new Notification.Builder(context).SetContentTitle(title).SetContentText(alert)
                .SetSmallIcon(JPushInterface.Builder?.StatusBarDrawable ?? 0).SetAutoCancel(true).Build();
            var id = next++;
            n.Extras.PutInt(JPushInterface.ExtraNotificationId, id);
            n.Extras.PutString(JPushInterface.ExtraNotificationTitle, title);
            n.Extras.PutString(JPushInterface.ExtraAlert, alert);
            n.Extras.PutString(JPushInterface.ExtraExtra, extras);
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify("jpush", id, n);
            context.SendBroadcast(new Intent(JPushInterface.ActionNotificationReceived).PutExtras(n.Extras));
            return id;
        });

        // The user taps the notification in the tray: it leaves the tray, ActionNotificationOpened is broadcast.
        public static void Open(int id) => Screen.Run(() =>
        {
            var n = NotificationManager.Tray.First(x => x.Tag == "jpush" && x.Id == id);
            NotificationManager.Tray.Remove(n);
            Application.Context.SendBroadcast(new Intent(JPushInterface.ActionNotificationOpened).PutExtras(n.Extras));
        });
    }
}

/*
 * Handles JPush broadcasts for the app. On every broadcast it first makes sure the registration id
 * is cached in a static field and saved under the "regid" key of the private "AppData"
 * preferences. It then branches on the intent action. A registration broadcast rewrites the saved
 * id from the intent extras, and an opened notification relaunches the app through LoadingActivity
 * with the notification's extras. The other recognized actions only read their extras.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


namespace NorviTix.Droid
{
    /// <summary>
    /// Jpush reciver.
    /// </summary>
    [BroadcastReceiver]
    public class JpushReciver : BroadcastReceiver
    {
        /// <summary>
        /// Process-wide cache of the registration id, shared by every receiver instance; it starts
        /// null and is cleared only when the process restarts.
        /// </summary>
        static string _regid;

        /// <summary>
        /// Initializes a new instance of the <see cref="NorviTix.Droid.JpushReciver"/> class.
        /// </summary>
        public JpushReciver()
        {
           

        }

        /// <summary>
        /// Ons the receive.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            Bundle bundle = intent.Extras;

            // Runs only while the cache is null or empty; if JPush still returns an empty id, the
            // cache stays empty and this lookup repeats on the next broadcast.
            if (string.IsNullOrEmpty(_regid))
            {
                var regId = CN.Jpush.Android.Api.JPushInterface.GetRegistrationID(context);
                _regid = regId;
                var prefs = context.GetSharedPreferences("AppData", FileCreationMode.Private);
                var editor = prefs.Edit();
                editor.PutString("regid", regId);
                editor.Apply();
            }

            // Stores the id carried by the broadcast itself under the same preference key,
            // overwriting whatever the block above saved.
            if (CN.Jpush.Android.Api.JPushInterface.ActionRegistrationId.Equals(intent.Action))
            {
                string regId = bundle.GetString(CN.Jpush.Android.Api.JPushInterface.ExtraRegistrationId);
                
                var prefs = context.GetSharedPreferences("AppData", FileCreationMode.Private);
                var editor = prefs.Edit();
                editor.PutString("regid", regId);
                editor.Apply();
            }
            else if (CN.Jpush.Android.Api.JPushInterface.ActionMessageReceived.Equals(intent.Action))
            {
                string extras = bundle.GetString(CN.Jpush.Android.Api.JPushInterface.ExtraExtra);
            }
            else if (CN.Jpush.Android.Api.JPushInterface.ActionNotificationReceived.Equals(intent.Action))
            {
                int notificationId = bundle.GetInt(CN.Jpush.Android.Api.JPushInterface.ExtraNotificationId);


            }
            else if (CN.Jpush.Android.Api.JPushInterface.ActionNotificationOpened.Equals(intent.Action))
            {
                Intent i = new Intent(context, typeof(LoadingActivity));
                i.PutExtras(bundle);
                // NewTask is required to start an activity from a receiver's non-activity context;
                // SingleTop reuses the loading screen if it is already on top.
                i.SetFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop);
                context.StartActivity(i);
            }
            else if (CN.Jpush.Android.Api.JPushInterface.ActionRichpushCallback.Equals(intent.Action))
            {
            }
            else if (CN.Jpush.Android.Api.JPushInterface.ActionConnectionChange.Equals(intent.Action))
            {
                bool connected = intent.GetBooleanExtra(CN.Jpush.Android.Api.JPushInterface.ExtraConnectionChange, false);
            }



        }
    }
}

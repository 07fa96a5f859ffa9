/*
 * Android implementation of IXFNotifications, registered with the Forms DependencyService. It
 * posts local notifications through the system NotificationManager and hands registration-id
 * lookup and notification clearing to JPush, always using the application context.
 */
using Android.App;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(NorviTix.Droid.XFNotificationsAndroid))]

namespace NorviTix.Droid
{
    /// <summary>
    /// Xfnotfications App.
    /// </summary>
    public class XFNotificationsAndroid:IXFNotifications
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XFNotificationsAndroid"/> class.
        /// </summary>
        public XFNotificationsAndroid()
        {
        }

        /// <summary>
        /// Interface IXF notify.
        /// </summary>
        public void SendXFNotification(string title, string description, int iconID)
        {
            // An iconID of 0 falls back to the iconyun drawable, and the notification dismisses
            // itself when tapped.
            var builder = new Notification
                                   .Builder(Application.Context)                                   
                                   .SetContentTitle(title)
                                   .SetContentText(description)
                                   .SetSmallIcon(iconID != 0 ? iconID : Resource.Drawable.iconyun)
                                   .SetAutoCancel(true);

            var notification = builder.Build();
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Every call uses id 0, so each new notification replaces the one posted before
            // instead of stacking.
            const int notificationId = 0;
            notificationManager.Notify(notificationId, notification);

        }

        /// <summary>
        /// Gets the registrationID.
        /// </summary>
        /// <returns>The registration identifier.</returns>
        public string GetRegistrationID()
        {
            // Asks JPush directly instead of reading the "regid" preference saved by JpushReciver.
            return CN.Jpush.Android.Api.JPushInterface.GetRegistrationID(Application.Context);
        }

        /// <summary>
        /// Cleans the notification.
        /// </summary>
        public void CleanNotification()
        {
            CN.Jpush.Android.Api.JPushInterface.ClearAllNotifications(Application.Context);

        }
    }
}

// Stand-in for Android.App: Activity (started on the Forms UI thread: created, then OnCreate), Application.Context,
// [Activity], Notification.Builder, NotificationManager (a tray kept in memory, shown in Screen.Overlays);
// and the launcher (stand-in only: Launcher.Start starts the MainLauncher activity as the phone's launcher does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Android.Content.Context
    {
        static Application app;

        public static Android.Content.Context Context => app ??= new Application();
    }

    public class Activity : Android.Content.Context
    {
        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        internal static void Launch(Intent intent)
        {
            Host.Start();
            Screen.Run(() =>
            {
                // Every launch makes a fresh instance and ignores the intent's flags, unlike
                // Android, where SingleTop or ClearTop can bring back an activity that is already
                // running.
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                // Only OnCreate runs, always with a null bundle; Android goes on to OnStart and
                // OnResume, which this stub never calls.
                activity.OnCreate(null);
            });
        }
    }

    public static class Launcher
    {
        public static void Start()
        {
            var main = Host.AppAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Application.Context.StartActivity(new Intent(Application.Context, main) { Action = "android.intent.action.MAIN" }
                .SetFlags(ActivityFlags.NewTask));
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title, Text, Tag;
        public int Id, Icon;
        public bool AutoCancel;
        public Bundle Extras = new Bundle();

        public override string ToString() => $"[{Id}] {Title}: {Text}";

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Android.Content.Context context) { }

            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { n.Icon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Notification Build() => n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        // Stand-in only: the notifications shown in the tray, oldest first.
        public static readonly List<Notification> Tray = new List<Notification>();

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification)
        {
            Cancel(tag, id);
            notification.Tag = tag;
            notification.Id = id;
            Tray.Add(notification);
        }

        public void Cancel(string tag, int id) => Tray.RemoveAll(n => n.Tag == tag && n.Id == id);
        public void CancelAll() => Tray.Clear();

        internal static string Describe() => "Notifications: " + (Tray.Count == 0 ? "none" : string.Join("; ", Tray));
    }
}

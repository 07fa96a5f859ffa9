// Stand-in for Android.OS.Bundle and Android.Content (Context, Intent, BroadcastReceiver, shared preferences kept as
// files in $NORVITIX_DATA/shared_prefs), Android.Content.PM (PackageManager reading the manifest), Android.Content.Res.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutAll(Bundle bundle) { foreach (var kv in bundle.values) values[kv.Key] = kv.Value; }
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public bool GetBoolean(string key, bool defaultValue) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public ICollection<string> KeySet() => values.Keys;
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public Context ApplicationContext => Application.Context;
        public string PackageName => (string)Host.Manifest.Attribute("package");
        public PackageManager PackageManager => new PackageManager();

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new SharedPreferences(Path.Combine(Host.DataDir, "shared_prefs", name + ".xml"));

        /// <summary>
        /// Only the notification service is known here, and any other name gives null, unlike
        /// Android, which returns the matching system service for each valid name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == NotificationService ? NotificationManager.Instance : null;

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivity(Intent intent) => Activity.Launch(intent);
        public void SendBroadcast(Intent intent) => Host.Broadcast(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtras(Bundle extras) { (Extras ??= new Bundle()).PutAll(extras); return this; }
        public Intent PutExtra(string name, string value) { (Extras ??= new Bundle()).PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { (Extras ??= new Bundle()).PutInt(name, value); return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string file;
        readonly Dictionary<string, string> pending = new Dictionary<string, string>();

        public SharedPreferences(string file) { this.file = file; }

        Dictionary<string, string> Load() => File.Exists(file)
            ? XElement.Load(file).Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
            : new Dictionary<string, string>();

        /// <summary>
        /// Each read loads the whole file again, whereas Android keeps one in-memory copy per
        /// preferences name.
        /// </summary>
        public string GetString(string key, string defValue) => Load().TryGetValue(key, out var v) ? v : defValue;
        public ISharedPreferencesEditor Edit() => new SharedPreferences(file);
        public ISharedPreferencesEditor PutString(string key, string value) { pending[key] = value; return this; }

        public bool Commit()
        {
            var all = Load();
            foreach (var kv in pending) all[kv.Key] = kv.Value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XElement("map", all.Select(kv => new XElement("string", new XAttribute("name", kv.Key), kv.Value))).Save(file);
            // This always returns true here, and a failed write throws; Android's Commit returns
            // false when the write fails.
            return true;
        }

        /// <summary>
        /// This writes to disk at once, like Commit; Android's Apply changes memory at once and
        /// writes the file in the background.
        /// </summary>
        public void Apply() => Commit();
    }
}

namespace Android.Content.PM
{
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Host.Manifest;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = (string)m.Attribute(Host.A + "versionName"),
                VersionCode = (int?)m.Attribute(Host.A + "versionCode") ?? 0
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object { }
}

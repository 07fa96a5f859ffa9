// Stand-in for the Android parts of XLabs (XFormsApplicationDroid, XFormsAppDroid, AndroidDevice, Geolocator,
// KeyVaultStorage, SQLiteSimpleCache) and for SQLite.Net (the types MainActivity names).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using SQLite.Net;
using SQLite.Net.Interop;
using XLabs.Forms;
using XLabs.Serialization;

[assembly: Xamarin.Forms.Dependency(typeof(XLabs.Platform.Services.Geolocation.Geolocator))]

namespace XLabs.Forms
{
    public class XFormsApplicationDroid : Xamarin.Forms.Platform.Android.FormsApplicationActivity { }
}

namespace XLabs.Platform.Mvvm
{
    public class XFormsAppDroid : IXFormsApp<XFormsApplicationDroid>
    {
        public XFormsApplicationDroid AppContext { get; set; }
        public string AppDataDirectory => Host.DataDir;

        public void Init(XFormsApplicationDroid context, bool initServices = true) => AppContext = context;
    }
}

namespace XLabs.Platform.Device
{
    public class AndroidDevice : IDevice
    {
        static AndroidDevice current;

        public static IDevice CurrentDevice => current ??= new AndroidDevice();

        // The Android ID: 16 hex digits, stable for this machine.
        public string Id { get; } = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).Substring(0, 16).ToLowerInvariant();
        public IDisplay Display { get; } = new Display();
    }

    public class Display : IDisplay
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 here; XLabs reads the device's real screen metrics.
        /// </summary>
        public int Height => 1920;
        public int Width => 1080;
    }
}

namespace XLabs.Platform.Services
{
    public class KeyVaultStorage : ISecureStorage
    {
        public KeyVaultStorage(char[] password) { }
    }
}

namespace XLabs.Platform.Services.Geolocation
{
    // The phone's GPS: it stands in Shenzhen.
    public class Geolocator : IGeolocator
    {
        /// <summary>
        /// The timeout and token are ignored and the task is already complete, unlike XLabs, which
        /// waits for a GPS fix and can time out or be cancelled.
        /// </summary>
        public Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken, bool includeHeading = false) =>
            Task.FromResult(new Position { Latitude = 22.5431, Longitude = 114.0579 });
    }
}

namespace XLabs.Caching.SQLite
{
    public class SQLiteSimpleCache : XLabs.Caching.ISimpleCache
    {
        public SQLiteSimpleCache(ISQLitePlatform platform, SQLiteConnectionString connectionString, IJsonSerializer serializer) { }
    }
}

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform { }
}

namespace SQLite.Net
{
    public class SQLiteConnectionString
    {
        public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks)
        {
            DatabasePath = databasePath;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
        }

        public string DatabasePath { get; }
        public bool StoreDateTimeAsTicks { get; }
    }
}

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform { }
}

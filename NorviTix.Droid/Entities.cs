/*
 * Holds a GPS record with longitude and latitude stored as strings plus an integer event type, and
 * an Android service that reports the installed app's version name through Xamarin.Forms
 * dependency resolution.
 */
using SQLite.Net.Attributes;
using SQLite.Net.Interop;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using System.Xml.Serialization;
using XLabs.Serialization;
using XLabs.Caching;
using XLabs.Enums;

using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;
using XLabs.Caching.SQLite;

[assembly: Dependency(typeof(NorviTix.Droid.DependServiceAndroid))]
namespace NorviTix.Droid
{
    //GPS数据格式
    public class TboxGps
    {
        //经度
        public string locationx
        {
            set;
            get;
        }
        //纬度
        public string locationy
        {
            set;
            get;
        }
        //事件类型
        public int eventtype
        {
            set;
            get;
        }

    }
    /// <summary>
    /// The assembly-level Dependency attribute registers this class, so DependencyService resolves
    /// IDependService to it on Android.
    /// </summary>
    public class DependServiceAndroid : IDependService
    {
        public string GetBuildNumber()
        {
            var context = Xamarin.Forms.Forms.Context;
            var pm = context.PackageManager;
            // Flags 0 asks for no extra package details; VersionName is the display string, not
            // the numeric version code.
            var info = pm.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }
    }
}

/*
 * Shared helpers for the app's pages. A pair of extension methods throttles repeated taps on any
 * ITapLock object: AcquireTapLock is called before the guarded work and ReleaseTapLock after it.
 * CommonClass holds app-wide static flags and lists that any page can read or change, and offers a
 * stored-property check, MD5 hex hashing, formatting of seconds as clock text, and an update
 * check. AutoUpdateCheck sets isforceupdate as a side effect and returns either a download address
 * or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using NorviTix.Models;
using NorviTix.ViewModels;

namespace NorviTix
{
    public static class TapLockExtensions
    {
        /// <summary>
        /// A single timestamp shared by every ITapLock object, not one per object.
        /// </summary>
        static DateTime _lastTappedTime = DateTime.Now;

        /// <summary>
        /// On iOS this always succeeds. Elsewhere it succeeds if the object's lock was free, and
        /// takes the lock. If the lock is already held, it succeeds only when more than one second
        /// has passed since the previous call on any object. For example, with the lock held, calls
        /// at 0.0 s and 0.5 s give false, and a call at 1.6 s gives true because 0.5 + 1 &lt; 1.6.
        /// </summary>
        public static bool AcquireTapLock(this ITapLock obj)
        {
            try
            {
                if (Device.OS == TargetPlatform.iOS)
                    return true;

                var tapLockVar = obj.TapLockVars;
                // Each link in the chain is true when reached. The lock is set on the local copy,
                // and that copy is then assigned back to obj.TapLockVars, so the stored value
                // really becomes locked.
                if (!tapLockVar.Locked && (tapLockVar.Locked = true) && (obj.TapLockVars = tapLockVar).Locked)
                    return true;

                return _lastTappedTime.AddSeconds(1) < DateTime.Now;
            }
            finally
            {
                // This runs on every return path, the iOS one included, so each call resets the
                // one-second window.
                _lastTappedTime = DateTime.Now;
            }
        }

        public static void ReleaseTapLock(this ITapLock obj)
        {
            // Like the acquire path, this edits a copy and writes it back, so the cleared flag is
            // actually stored.
            var tapLockVar = obj.TapLockVars;
            tapLockVar.Locked = false;
            obj.TapLockVars = tapLockVar;
        }
    }

    public static class CommonClass
    {
        /// <summary>
        /// Sent as the key query parameter on each API request in this document.
        /// </summary>
        public static string openApikey = "norvitix-openapi";

        public static bool isSecondReg = false;

        public static bool needScantobind = false;

        public static bool isforceupdate = false;

        public static int superuserid = 0;

        public static TboxXingchengsum tboxXingchengsum;

        public static List<XingChengViewModel> ListXingCheng = new List<XingChengViewModel>();

        /// <summary>
        /// Holds 31 single-character prefixes, in this fixed order.
        /// </summary>
        public static List<string> ListVehiclePre = new List<string>
        {
            "京", "沪", "粤", "津", "渝", "冀", "豫", "云", "辽", "黑", "湘", "皖", "鲁", "新", "苏", "浙",
            "赣", "鄂", "桂", "甘", "晋", "蒙", "陕", "吉", "闽", "贵", "青", "藏", "川", "宁", "琼"
        };

        public static bool CheckProperties(string key)
        {
            object value;
            // True only when the key exists, its value is non-null, and the value's text is not
            // empty.
            return Application.Current.Properties.TryGetValue(key, out value) && value != null && value.ToString() != string.Empty;
        }

        public static string GetMD5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Null input is hashed as an empty string. The result is 32 lowercase hex
                // characters.
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        //秒 转 hh:mm
        public static string FormatesecTime(int sec)
        {
            // Example: 3725 seconds gives 3725/3600 = 1 and 125/60 = 2, so "01:02". Hours do not
            // wrap, so 360000 gives "100:00".
            return (sec / 3600).ToString("00") + ":" + (sec % 3600 / 60).ToString("00");
        }

        //秒 转 hh:mm:ss
        public static string FormatestandardsecTime(int sec)
        {
            // Example: 3725 seconds gives "01:02:05", where the seconds part is 3725 % 60 = 5.
            return (sec / 3600).ToString("00") + ":" + (sec % 3600 / 60).ToString("00") + ":" + (sec % 60).ToString("00");
        }

        //检测新版本，有则返回下载地址
        public static async Task<string> AutoUpdateCheck()
        {
            // Any exception from the request, the JSON parsing, or a null first entry is
            // swallowed, and the method returns the empty string.
            try
            {
                using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                client.BaseAddress = new Uri("http://api.example/");
                var response = await client.GetAsync("v1.ashx?key=" + openApikey + "&method=getautoupdate&appid=norvitix.droid");
                var content = await response.Content.ReadAsStringAsync();
                var info = JsonConvert.DeserializeObject<List<autoupdate>>(content).FirstOrDefault();
                // This is set before the versions are compared, so the flag updates even when no
                // newer version exists.
                isforceupdate = info.isforce == "1";
                Version server, local;
                // Both strings must parse as System.Version, and the parts are compared as
                // numbers. So "1.2.10" is newer than "1.2.9", and only a strictly newer server
                // version returns the address.
                if (Version.TryParse(info.anroidversion, out server)
                    && Version.TryParse(DependencyService.Get<IDependService>().GetBuildNumber(), out local)
                    && server > local)
                {
                    return info.androidupdateurl;
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}

using System;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace NorviTix
{
    public static class TapLockExtensions
    {
        static DateTime _lastTappedTime = DateTime.Now;

        public static bool AcquireTapLock(this ITapLock obj)
        {
            try
            {
                if (Device.OS == TargetPlatform.iOS)
                    return true;

                var tapLockVar = obj.TapLockVars;
                if (!tapLockVar.Locked && (tapLockVar.Locked = true) && (obj.TapLockVars = tapLockVar).Locked)
                    return true;

                return _lastTappedTime.AddSeconds(1) < DateTime.Now;
            }
            finally
            {
                _lastTappedTime = DateTime.Now;
            }
        }

        public static void ReleaseTapLock(this ITapLock obj)
        {
            var tapLockVar = obj.TapLockVars;
            tapLockVar.Locked = false;
            obj.TapLockVars = tapLockVar;
        }
    }
}

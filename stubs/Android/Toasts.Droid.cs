// Stand-in for Toasts.Forms.Plugin.Droid: Init registers the toast notificator; a toast shown is added to
// Xamarin.Forms.Screen.Toasts as "type: title: text".
using System;
using System.Threading.Tasks;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace Toasts.Forms.Plugin.Droid
{
    public class ToastNotificatorImplementation : IToastNotificator
    {
        public static void Init() => DependencyService.Register<IToastNotificator, ToastNotificatorImplementation>();

        /// <summary>
        /// This stub ignores duration and context, whereas the plugin shows the toast for the given
        /// duration.
        /// </summary>
        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null)
        {
            Screen.Run(() => Screen.Toasts.Add($"{type}: {title}: {description}"));
            return Task.FromResult(true);
        }
    }
}

/*
 * Main Forms activity that wires up platform services and push notifications before showing the
 * shared App. OnCreate registers the barcode scanner, builds or reuses the XLabs IoC container,
 * initializes Forms and toasts, and loads the App. It then starts JPush with debug logging and a
 * default status-bar icon. SetIoc creates the container once per process; later creations only
 * point the registered app object at the new activity.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;


using Acr.BarCodes;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services;
using XLabs.Platform.Services.Geolocation;
using XLabs.Forms;
using XLabs.Platform.Mvvm;
using Toasts.Forms.Plugin.Droid;
using SQLite.Net.Platform.XamarinAndroid;
using SQLite.Net;
using XLabs.Caching;
using XLabs.Caching.SQLite;

namespace NorviTix.Droid
{
    /// <summary>
    /// Main activity.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
                ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : XFormsApplicationDroid
    {

        /// <summary>
        /// Called when create.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Passes a factory rather than an activity, so the Forms context is read each time the
            // factory is called instead of being fixed to this instance.
            BarCodes.Init(() => (Activity)Xamarin.Forms.Forms.Context);
            if (!Resolver.IsSet)
            {
                this.SetIoc();
            }
            else
            {
                // The resolver outlives activity recreation, so the app object registered in
                // SetIoc is rebound to this new activity instance.
                var app = Resolver.Resolve<IXFormsApp>() as IXFormsApp<XFormsApplicationDroid>;
                app.AppContext = this;
            }

            Xamarin.Forms.Forms.Init(this, bundle);
            ToastNotificatorImplementation.Init();
            LoadApplication(new App());

            //极光推送
            CN.Jpush.Android.Api.JPushInterface.Init(this.ApplicationContext);
            //设置开启日志
            CN.Jpush.Android.Api.JPushInterface.SetDebugMode(true);
           
            CN.Jpush.Android.Api.JPushInterface.OnResume(this.ApplicationContext);
            CN.Jpush.Android.Api.JPushInterface.OnPause(this.ApplicationContext);


            //可选。默认通知栏样式
            CN.Jpush.Android.Api.BasicPushNotificationBuilder builder = new CN.Jpush.Android.Api.BasicPushNotificationBuilder(this.ApplicationContext);
            builder.StatusBarDrawable = Resource.Drawable.icon40x40;
            CN.Jpush.Android.Api.JPushInterface.SetDefaultPushNotificationBuilder(builder);


        }

        /// <summary>
        /// Lambda registrations run when their type is resolved, not here, while the app object and
        /// the container itself are registered as ready instances.
        /// </summary>
        private void SetIoc()
        {
            var container = new SimpleContainer();

            var app = new XFormsAppDroid();
            app.Init(this);

            // The SQLite cache file lives in the app data directory reported by the XLabs app
            // object, which needs the Init(this) call above first.
            var documents = app.AppDataDirectory;
            var pathToDatabase = Path.Combine(documents, "norvitix.db");

            // Secure storage is keyed with the characters of the device id, and the display is
            // taken from the registered device.
            container.Register<IDevice>(t => AndroidDevice.CurrentDevice)
                        .Register<IDisplay>(t => t.Resolve<IDevice>().Display)
                        .Register<IDependencyContainer>(container)
                        .Register<IGeolocator, Geolocator>()
                        .Register<IXFormsApp>(app) // register the appication singleton for global access
                        .Register<ISecureStorage>(t => new KeyVaultStorage(t.Resolve<IDevice>().Id.ToCharArray()))
                                         .Register<ISimpleCache>(t => new SQLiteSimpleCache(new SQLitePlatformAndroid(), new SQLiteConnectionString(pathToDatabase, true), t.Resolve<XLabs.Serialization.IJsonSerializer>()));
            // Publishes the container globally, which makes Resolver.IsSet true for later OnCreate
            // calls.
            Resolver.SetResolver(container.GetResolver());
        }
    }
}

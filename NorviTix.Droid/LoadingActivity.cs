/*
 * Launcher splash screen. It initializes the Baidu map SDK with the application context, waits
 * about one second, then opens MainActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Com.Baidu.Mapapi;
using Com.Baidu.Mapapi.Base;

namespace NorviTix.Droid
{
    /// <summary>
    /// Loading activity.
    /// </summary>
    [Activity (Theme ="@style/Theme.Loading",MainLauncher = true,NoHistory = true)]			
	public class LoadingActivity : Activity
	{
        /// <summary>
        /// Ons the create.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnCreate (Bundle savedInstanceState)
		{
			//全局初始化百度Map
			SDKInitializer.Initialize (ApplicationContext);

            base.OnCreate (savedInstanceState);

           // The wait runs inside OnCreate on the main thread; because of NoHistory, this screen
           // leaves the back stack once MainActivity has started.
           System.Threading.Thread.Sleep (1000); 

			//自动跳转
			StartActivity (typeof(MainActivity));
		}
	}


}

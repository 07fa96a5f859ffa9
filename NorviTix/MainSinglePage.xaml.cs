/*
 * Drives the app's home screen: a web view shows the car's position or its latest trip, and a
 * slide-out menu (Countlayout) is toggled by the user icon. Tiles and menu rows push other pages
 * with the navigation bar hidden, then close the menu and reset the icon. The constructor
 * subscribes to MessagingCenter messages that refresh the position, prompt for updates or open the
 * trace list, and logout removes those subscriptions. Most handlers run only when AcquireTapLock
 * returns true. btnGet's text records whether the web view is in position or trace mode, and
 * assertPage tells the Trace subscription which assessment page to answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Newtonsoft.Json;
using System.Net.Http;
using ModernHttpClient;
using XLabs.Forms.Mvvm;

namespace NorviTix
{
    public partial class MainSinglePage : ContentPage,ITapLock
    {

        /// <summary>
        /// Fetched from DependencyService on the first PushGeoLocation call and reused on later
        /// calls.
        /// </summary>
        XLabs.Platform.Services.Geolocation.IGeolocator _geolocator;

        
		/// <summary>
		/// Replaced with a new source on each PushGeoLocation call, and its token goes to
		/// GetPositionAsync. Nothing on this page cancels it.
		/// </summary>
		private System.Threading.CancellationTokenSource _cancelSource;



        public NorviTix.TapLockVars TapLockVars { get; set;}

        public MainSinglePage()
        {

            InitializeComponent();
            

            // The MainViewModel set here is the kind of sender the CarPosition and AutoUpdate
            // subscriptions listen to.
            this.BindingContext = new ViewModels.MainViewModel();


            // With a stored qicheid the position loads at once; otherwise loading waits until a
            // MainViewModel sends CarPosition.
            if (CommonClass.CheckProperties("qicheid"))
            {
                PushGeoLocation();
            }
            else
            {
                MessagingCenter.Subscribe<ViewModels.MainViewModel>(this, "CarPosition", nothing =>
                   {
                       PushGeoLocation();

                   });
            }

            // A SuperuserViewModel can force a position reload through the "updatemain" message.
            MessagingCenter.Subscribe<NorviTix.ViewModels.SuperuserViewModel>(this, "updatemain", nothing =>
            {
                PushGeoLocation();

            });
            // The message's string is the download URL; null or empty means no newer version,
            // which Updateornot reports as already up to date.
            MessagingCenter.Subscribe<ViewModels.MainViewModel, string>(this, "AutoUpdate", (sender, arg) =>
            {

                Updateornot(arg);
            });

            //驾驶评估页的"轨迹"
            MessagingCenter.Subscribe<DriverAssert>(this, "Trace", async (sender) =>
            {
                // Only the DriverAssert that TaptoAssert pushed last is answered, so Trace
                // messages from any other instance are ignored.
                if (sender != assertPage)
                    return;
                // When secretflag is "1", the assessment page is popped and the password popup is
                // shown instead, and ClicktoCheck takes over from there.
                if (CommonClass.CheckProperties("secretflag") && Application.Current.Properties["secretflag"].ToString() == "1")
                {
                    await this.Navigation.PopAsync();
                    popupLayout.IsVisible = true;
                    return;
                }
                // The trace list is bound to the stored tboxid; as string yields null if the
                // stored value is not a string.
                var TraceListPage = new TraceDetail() { BindingContext = new ViewModels.XingChengListViewModel(Application.Current.Properties["tboxid"] as string) };
                NavigationPage.SetHasNavigationBar(TraceListPage, false);
                await this.Navigation.PushAsync(TraceListPage);
            });

            // NeedScantobind is async void, so the constructor does not wait for its delay or its
            // push.
            NeedScantobind();

        }

        /// <summary>
        /// Set by TaptoAssert and read by the Trace subscription to filter senders.
        /// </summary>
        DriverAssert assertPage;

        protected override void OnSizeAllocated(double width, double height)
        { 
            base.OnSizeAllocated(width, height);
            // Keeps the web view as wide as the page every time the page is resized.
            webView.WidthRequest = width;
        }


          async void NeedScantobind()
        {
            // The flag is cleared only after the push has been awaited, so the scan page opens
            // once per setting. The 500 ms delay gives the page time to appear before another page
            // is pushed on top.
            if (CommonClass.needScantobind)
            {
                await Task.Delay(500);//延时500
                ScanPage scanPage = new ScanPage();
                NavigationPage.SetHasNavigationBar(scanPage, false);
                await this.Navigation.PushAsync(scanPage);
                CommonClass.needScantobind = false;
            }
        }


        //强制地理位置推送
        async void PushGeoLocation()
        {
            // Both values stay 0 if the lookup throws or times out, so the URL is still loaded
            // with coordinates 0 and 0.
            double lat = 0;
            double lon = 0;
            try
            {
                _cancelSource = new System.Threading.CancellationTokenSource();
                if (_geolocator == null)
                    _geolocator = DependencyService.Get<XLabs.Platform.Services.Geolocation.IGeolocator>();
                // Waits at most 1000 ms for a fix and asks for heading as well.
                XLabs.Platform.Services.Geolocation.Position position = await _geolocator.GetPositionAsync(timeout: 1000, cancelToken: _cancelSource.Token, includeHeading: true);
                lat = position.Latitude;
                lon = position.Longitude;
            }
            catch (Exception)
            {
            }
            // For example, qicheid 42 with a fix at 31.2, 121.5 produces
            // "...?qicheid=42&Latitude=31.2&Longitude=121.5".
            webView.Source = "http://cloud.fleet-service.example/vehicle/MobileCarPosition?qicheid="
                  + Application.Current.Properties["qicheid"] + "&Latitude=" + lat + "&Longitude=" + lon;




        }




        /// <summary>
        /// Toggles the menu and swaps the icon between the plain and tapped images; the other
        /// handlers always return to hidden and plain.
        /// </summary>
        void TaptoShow(object sender, EventArgs e)
        {
            if (Countlayout.IsVisible)
            {
                Countlayout.IsVisible = false;
                imgUser.Source = "home_mycarkwhite.png";
            }
            else
            {
                Countlayout.IsVisible = true;
                imgUser.Source = "home_mycarkwhitetap.png";
            }

        }


        /// <summary>
        /// Starts a timer that ticks about every 33 ms (1/30 s) and stops itself on the first tick
        /// after more than one second, so about 30 ticks. The callback does nothing else.
        /// </summary>
        void CountlayoutShow()
        {
            DateTime beginTime = DateTime.Now;
            Device.StartTimer(TimeSpan.FromSeconds(1.0 / 30),
                () =>
                {
                    var seconds = (DateTime.Now - beginTime).TotalSeconds;

                    if (seconds > 1.0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                });
        }



        async void TaptoAssert(object sender, EventArgs e)
        {

            if (this.AcquireTapLock()) { 
            

            StackLayout Assertlayout = (StackLayout)sender;
            // The tile is highlighted and disabled while the push is awaited, then restored below.
            Assertlayout.BackgroundColor = Color.FromHex("#02163f");
            Assertlayout.IsEnabled = false;

            // CheckRegInfo is not awaited: its bind prompt appears while this method goes on, and
            // without a tboxid no assessment page is pushed.
            CheckRegInfo();


            if (CommonClass.CheckProperties("tboxid"))
            {
                DriverAssert driverAssert = new DriverAssert();
                // Stored so the Trace subscription can tell this instance's messages apart.
                assertPage = driverAssert;
                NavigationPage.SetHasNavigationBar(driverAssert, false);
                await this.Navigation.PushAsync(driverAssert);
            }

            // PushAsync finishes once the page is shown, so the tile is reset and the menu closed
            // right after navigation and not when the user comes back.
            Assertlayout.BackgroundColor = Color.Transparent;
            Assertlayout.IsEnabled = true;
            Countlayout.IsVisible = false;
            imgUser.Source = "home_mycarkwhite.png";
            }
        }




        async void TaptoScan(object sender, EventArgs e)
        {

            // Same pattern as TaptoAssert, but the tile is not disabled and no binding check is
            // made.
            if (this.AcquireTapLock()) { 

            StackLayout Scanlayout = (StackLayout)sender;
            Scanlayout.BackgroundColor = Color.FromHex("#02163f");

            ScanPage scanPage = new ScanPage();
            NavigationPage.SetHasNavigationBar(scanPage, false);
              
            await this.Navigation.PushAsync(scanPage);

            Scanlayout.BackgroundColor = Color.Transparent;

            Countlayout.IsVisible = false;
            imgUser.Source = "home_mycarkwhite.png";
            }

        }


        async void TaptoTrace(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {

                CheckRegInfo();

                StackLayout Tracelayout = (StackLayout)sender;
            Tracelayout.BackgroundColor = Color.FromHex("#02163f");

            if (CommonClass.CheckProperties("tboxid"))
            {
                // With secretflag "1" the popup is shown and the method returns early, leaving the
                // tile highlight and the menu as they are until ClicktoCheck runs.
                if (CommonClass.CheckProperties("secretflag") && Application.Current.Properties["secretflag"].ToString() == "1")
                {
                    popupLayout.IsVisible = true;
                    return;
                }
                else
                {
                    // Without a tboxid nothing is pushed; CheckRegInfo above has already offered
                    // to bind.
                    var TraceListPage = new TraceDetail() { BindingContext = new ViewModels.XingChengListViewModel(Application.Current.Properties["tboxid"] as string) };
                    NavigationPage.SetHasNavigationBar(TraceListPage, false);
                    await this.Navigation.PushAsync(TraceListPage);
                }
            }

            Tracelayout.BackgroundColor = Color.Transparent;
            Countlayout.IsVisible = false;
            imgUser.Source = "home_mycarkwhite.png";

            }

        }

        async void TaptoAlert(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {

                StackLayout AlertListlayout = (StackLayout)sender;
                AlertListlayout.BackgroundColor = Color.FromHex("#02163f");
                // ViewFactory builds the page from its view model type, so the page and its
                // BindingContext come from one call.
                Page alertListPage = ViewFactory.CreatePage<ViewModels.AlertPushListViewModel, Page>();
                NavigationPage.SetHasNavigationBar(alertListPage, false);

                await this.Navigation.PushAsync(alertListPage);
                AlertListlayout.BackgroundColor = Color.Transparent;
            

            Countlayout.IsVisible = false;
            imgUser.Source = "home_mycarkwhite.png";
            }
        }

        async void ClicktoAccount(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {


                Mycountlayout.BackgroundColor = Color.FromHex("#EAEAEA");
                Mycountlayout.BackgroundColor = Color.White;

                // The account page comes from ViewFactory in the same way as the other view-model
                // pages.
                Page accountPage = ViewFactory.CreatePage<ViewModels.MyCountViewModel, Page>();
                NavigationPage.SetHasNavigationBar(accountPage, false);
                await this.Navigation.PushAsync(accountPage);

                Countlayout.IsVisible = false;
                imgUser.Source = "home_mycarkwhite.png";
            }
        }

        async void ClicktoMiBao(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                MiBaolayout.BackgroundColor = Color.FromHex("#EAEAEA");
                MiBaolayout.BackgroundColor = Color.White;


                // Unlike the ViewFactory pages, this page is created directly without a view
                // model.
                MiBaoSociety miBaoSociety = new MiBaoSociety();
                NavigationPage.SetHasNavigationBar(miBaoSociety, false);
                await this.Navigation.PushAsync(miBaoSociety);
                Countlayout.IsVisible = false;

                imgUser.Source = "home_mycarkwhite.png";
            }
        }

        async void ClicktoAlert(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                Alertlayout.BackgroundColor = Color.FromHex("#EAEAEA");
                Alertlayout.BackgroundColor = Color.White;

                // A different view model from TaptoAlert's AlertPushListViewModel.
                Page alertPage = ViewFactory.CreatePage<ViewModels.AlertPageViewModel, Page>();
                NavigationPage.SetHasNavigationBar(alertPage, false);
                await this.Navigation.PushAsync(alertPage);

                Countlayout.IsVisible = false;
                imgUser.Source = "home_mycarkwhite.png";
            }
        }

        async void ClicktoLogout(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {


                Logoutlayout.BackgroundColor = Color.FromHex("#EAEAEA");
                Logoutlayout.BackgroundColor = Color.White;
                //删除本地缓存用户Id属性

                Application.Current.Properties["USER_ID"] = 0;

                // USER_ID is set to 0 rather than removed, and it is saved before the page switch
                // so the logout persists.
                await Application.Current.SavePropertiesAsync();

                
                // Removes the constructor's subscriptions so this page, once it is no longer
                // shown, stops reacting to messages.
                MessagingCenter.Unsubscribe<ViewModels.MainViewModel, string>(this, "AutoUpdate");
                MessagingCenter.Unsubscribe<ViewModels.MainViewModel>(this, "superuser");
                MessagingCenter.Unsubscribe<ViewModels.MainViewModel>(this, "CarPosition");
                MessagingCenter.Unsubscribe<NorviTix.ViewModels.SuperuserViewModel>(this, "updatemain");
                MessagingCenter.Unsubscribe<DriverAssert>(this, "Trace");

                var loginPage = ViewFactory.CreatePage<ViewModels.LoginViewModel, Page>();
                NavigationPage.SetHasNavigationBar(loginPage, false);
                // Replacing MainPage with a new NavigationPage drops this page's whole navigation
                // stack.
                Application.Current.MainPage = new NavigationPage(loginPage);
            }

        }


        async void ClicktoUpdate(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {

                Updatelayout.BackgroundColor = Color.FromHex("#EAEAEA");
                Updatelayout.BackgroundColor = Color.White;

                // AutoUpdateCheck yields a download URL, or an empty value when there is no
                // update, and Updateornot turns that into dialogs.
                var url = await CommonClass.AutoUpdateCheck();

                Countlayout.IsVisible = false;
                imgUser.Source = "home_mycarkwhite.png";

                Updateornot(url);
            }

        }


        async void Updateornot(string url)
        {
            // Null or empty means the app is already the latest version, and the user is told so.
            if (string.IsNullOrEmpty(url))
            {
                await DisplayAlert("消息", "当前App已经是最新版本，您无需升级", "OK");
            }
            else {
                bool answer = await DisplayAlert("消息", "当前有新的版本可以提供下载，是否现在下载", "是", "否");
                if (answer)
                {
                    // Accepting hands the URL to the platform to open.
                    Device.OpenUri(new Uri(url));

                }
                else
                {
                    // Declining a forced update stores null for noupdatetime; declining an
                    // optional one stores the current time.
                    if (CommonClass.isforceupdate)  //强制升级
                    {
                        App.SetProperties("noupdatetime", null);
                    }
                    else
                    {
                        App.SetProperties("noupdatetime", DateTime.Now);
                    }
                }
            }
        }



        async void ClicktoCarInfo(object sender, EventArgs e)
        {

            if (this.AcquireTapLock())
            {
                //车辆信息
                if (CommonClass.CheckProperties("qicheid"))
                {
                    CarInfolayout.BackgroundColor = Color.FromHex("#EAEAEA");
                    CarInfolayout.BackgroundColor = Color.White;

                    Page vehiclePage = ViewFactory.CreatePage<ViewModels.VehicleViewModel, Page>();
                    NavigationPage.SetHasNavigationBar(vehiclePage, false);
                    await this.Navigation.PushAsync(vehiclePage);

                }
                else
                {
                    CheckRegInfo();
                }

                Countlayout.IsVisible = false;
                imgUser.Source = "home_mycarkwhite.png";
            }

        }




        //检测是否绑定设备
        async void CheckRegInfo()
        {
            // isSecondReg is reset on every call and set to true only when the user agrees to
            // bind, just before the registration page becomes the main page.
            CommonClass.isSecondReg = false;
            if (!CommonClass.CheckProperties("tboxid"))
            {
                // Callers don't await this method, so their code resumes as soon as this dialog is
                // awaited.
                bool answer = await DisplayAlert("消息", "您还没有绑定IMEI码或者盒子还没插在车上，不能使用此功能，是否现在绑定", "是", "否");
                if (answer)
                {
                    CommonClass.isSecondReg = true;
                    Page RegCarinfoPage = ViewFactory.CreatePage<ViewModels.RegCarinfoViewModel, Page>();
                    NavigationPage.SetHasNavigationBar(RegCarinfoPage, false);
                    App.SetMainPage(new NavigationPage(RegCarinfoPage));


                }
            }

        }



        async void GetTrace(object sender, EventArgs e)
        {
            if (this.AcquireTapLock()) { 

            // btnGet's text is the mode: in trace mode the latest trip is fetched; in any other
            // mode the view goes back to the car position.
            if (btnGet.Text == "轨迹")
            {


                try
                {

                    using var client = new HttpClient(new NativeMessageHandler())
                    {
                        BaseAddress = new Uri("http://cloud.fleet-service.example/vehicle/")
                    };

                    // Asks for the car's trip list by tboxid with isspec=1 and lastupdate=1.
                    HttpResponseMessage response = await client.GetAsync("GetMobileCarTraceData?isspec=1" + "&tboxid=" + (string)Application.Current.Properties["tboxid"] + "&lastupdate=1");


                    var content = response.Content.ReadAsStringAsync().Result;

                    // The reply is wrapped in FormatRows; its rows are turned back into text and
                    // parsed again as a list of XingCheng trips.
                    NorviTix.Models.FormatRows result = JsonConvert.DeserializeObject<NorviTix.Models.FormatRows>(content);

                    var resultobject = new List<NorviTix.Models.XingCheng>();

                    if (result != null)
                    {

                        resultobject = JsonConvert.DeserializeObject<List<NorviTix.Models.XingCheng>>(result.rows.ToString());

                        // Only when there is at least one trip does the view switch, showing the
                        // first trip's xingchengid and flipping the button to position mode. An
                        // empty or null result leaves the mode unchanged with no message.
                        if (resultobject != null && resultobject.Any())
                        {
                                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Info, "消息提醒", "正在为您描绘最近一次的轨迹行程，请稍候！");

                                webView.Source = "http://cloud.fleet-service.example/vehicle/MobileCarTrace?xingchengid=" + resultobject.FirstOrDefault().xingchengid;

                                btnGet.Text = "位置";
                        }

                    }
                }
                catch (Exception)
                {
                    // Any failure, including network errors, bad JSON or a missing tboxid, ends in
                    // the same connection error toast.
                    App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
                }


            }
            else
            {
                // Going back to the position view sends no coordinates, unlike PushGeoLocation.
                webView.Source = "http://cloud.fleet-service.example/vehicle/MobileCarPosition?qicheid=" + Application.Current.Properties["qicheid"];
                btnGet.Text = "轨迹";
            }
            }


        }

        void ClicktoTransform(object sender, EventArgs e)
        {
            if (this.AcquireTapLock()) { 

            // Only the button text and a toast change here; no request is sent. "开" switches to
            // "关" with the "security off" toast, and any other text switches to "开".
            if (btnMap.Text == "开")
            {
                    App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "安防消息", "汽车的安防已经关闭，请知悉");

                    btnMap.Text = "关";
            }
            else
            {


                    App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Info, "安防消息", "汽车的安防已经开启，您的汽车已经处于安全保护");

                    btnMap.Text = "开";
            }
            }
        }


        void ClicktoLight(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            // The check button is enabled and blue only while the password entry has text; empty
            // or null text greys it out and disables it.
            if (!string.IsNullOrEmpty(entry.Text))
            {
                BtnCheck.BackgroundColor = Color.FromHex("#0060ad");
                BtnCheck.IsEnabled = true;
            }
            else
            {
                BtnCheck.BackgroundColor = Color.FromHex("#EAEAEA");
                BtnCheck.IsEnabled = false;
            }

        }

        async void ClicktoCheck(object sender, EventArgs e)
        {

            if (this.AcquireTapLock())
            {
                try
                {

                    using var client = new HttpClient(new NativeMessageHandler())
                    {
                        BaseAddress = new Uri("http://open.fleet-service.example/")
                    };


                    // Calls the open API's login method with the stored mobil and the MD5 of the
                    // entered password.
                    HttpResponseMessage response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=login&mobil="
                        + Application.Current.Properties["mobil"] + "&password=" + CommonClass.GetMD5(Entrypwd.Text) + "&Source=G");
                    var result = response.Content.ReadAsStringAsync().Result;

                    int code;
                    // A reply that parses as an integer is treated as a failure code, for example
                    // "0" or "-1". Any other body, such as JSON, counts as a correct password.
                    if (int.TryParse(result, out code))
                    {
                        await DisplayAlert("消息", "密码有误，没有权限进入", "OK");


                        imgTraceLayout.BackgroundColor = Color.Transparent;
                        Countlayout.IsVisible = false;
                        imgUser.Source = "home_mycarkwhite.png";
                    }
                    else
                    {
                        imgTraceLayout.BackgroundColor = Color.Transparent;
                        Countlayout.IsVisible = false;
                        imgUser.Source = "home_mycarkwhite.png";

                        // The password is cleared only on success, before the trace list is
                        // opened.
                        Entrypwd.Text = string.Empty;

                        var TraceListPage = new TraceDetail() { BindingContext = new ViewModels.XingChengListViewModel(Application.Current.Properties["tboxid"] as string) };

                        NavigationPage.SetHasNavigationBar(TraceListPage, false);
                        await this.Navigation.PushAsync(TraceListPage);
                    }
                    // The popup is hidden after either outcome and also in the catch block.
                    popupLayout.IsVisible = false;



                }
                catch (Exception)
                {
                    popupLayout.IsVisible = false;
                    await DisplayAlert("消息", "无法连接服务器，请稍候再试", "OK");
                }

            }

        }


        void TaptoLoadsuper(object sender, EventArgs e)
        {
            // Sends "superuser" with this page as the sender.
            MessagingCenter.Send<MainSinglePage>(this, "superuser");
        }
    }



}

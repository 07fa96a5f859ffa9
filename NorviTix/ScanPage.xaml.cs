/*
 * Runs a remote OBD fault scan for the user's vehicle and shows the fault codes on a DetectResult
 * page. ClicktoScan sends the scan command and stores the returned control id in the shared result
 * field. It then starts ScanAnimation, whose timer waits about nine seconds and passes that id to
 * GetScanData. Tapping a history row calls GetScanData directly instead. GetScanData fetches the
 * result, overwrites result with its own parsed reply, and pushes DetectResult. ResetStatus
 * restores the scan button and hides the light after the failure paths that call it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Forms;
using NorviTix.Models;


namespace NorviTix
{
    public partial class ScanPage : ContentPage, ITapLock
    {
        #region 变量和属性
        public TapLockVars TapLockVars { get; set; }

        /// <summary>
        /// Shared state: after a successful command it holds the control id that the animation
        /// timer later passes to GetScanData. Each TryParse call overwrites it.
        /// </summary>
        private int result;
        /// <summary>
        /// Stays 0 until the history tab is first chosen, so Firstload is sent at most once per
        /// page instance.
        /// </summary>
        private int firstcount;
        #endregion

        #region 初始化
        public ScanPage()
        {
            InitializeComponent();

            // Makes the light's X and Y proportions from 0 to 1 of the layout, which ScanAnimation
            // relies on when it sets its position to (s, s).
            AbsoluteLayout.SetLayoutFlags(light, AbsoluteLayoutFlags.PositionProportional);
        BindingContext = new NorviTix.ViewModels.ScanListViewModel();
        }
        #endregion

        #region 页面事件 OnAppearing TaptoBack ClicktoSwitch ClicktoScan
        protected override void OnAppearing()
        {
            base.OnAppearing();

            //修正尺寸和对齐
            AbsoluteLayout.SetLayoutBounds(btnScan, new Rectangle(Width / 2 - 100, Height - 60, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            // The button is shown only after its bounds are recomputed from the page size known at
            // appearance: 100 left of centre and 60 above the bottom.
            btnScan.IsVisible = true;

            // lcar and ncar are stretched to the full page size each time the page appears.
            lcar.HeightRequest = Height;
            lcar.WidthRequest = Width;

            ncar.HeightRequest = Height;
            ncar.WidthRequest = Width;
        }


        async void TaptoBack(object sender, EventArgs e)
        {
            // The pop runs only when AcquireTapLock returns true for this page.
            if (this.AcquireTapLock())
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Resets both tab buttons to white, then highlights the tapped one. The history branch
        /// depends on the button text matching the literal exactly.
        /// </summary>
        void ClicktoSwitch (object sender,EventArgs e)
        {
            btnOne.TextColor = Color.FromHex("0060ad");
            btnOne.BackgroundColor = Color.White;
            btnTwo.TextColor = Color.FromHex("0060ad");
            btnTwo.BackgroundColor = Color.White;
            var button = (Button)sender;
            button.BackgroundColor = Color.FromHex("0060ad");
            button.TextColor = Color.White;
            if (button.Text=="历史扫描")
            {
                hisLayout.IsVisible = true;
                if (firstcount==0)
                {
                    firstcount++;
                    // Only the first switch to history sends this message; later switches just
                    // toggle visibility.
                    MessagingCenter.Send<ScanPage>(this, "Firstload");
                }
            }
            else
            {
                hisLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// The tapped layout's first child must be a Label holding a numeric control id. Any cast
        /// or parse failure is swallowed with no message. Passing false keeps this page on the
        /// stack.
        /// </summary>
        void TaptoResult(object sender,EventArgs e)
        {
            try
            {
                var stackLayout = (StackLayout)sender;
                Label id = (Label)stackLayout.Children[0];
                GetScanData(int.Parse(id.Text),false);
            }
            catch(Exception)
            {
            }
        }


        async void ClicktoScan(object sender, EventArgs e)
        {
            try
            {
                // Disabled before the request, so further taps cannot send another command while
                // one is pending. Failure paths enable it again.
                btnScan.IsEnabled = false;
                // With a stored tboxid, commandtype 50 is sent for that tbox. Otherwise
                // commandtype 100 is sent with tboxid=0 and the stored user id.
                if (CommonClass.CheckProperties("tboxid"))
                {
                    using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    httpClient.BaseAddress = new Uri("https://open.carapi.example/");
                    HttpResponseMessage response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=sendcommand&tboxid=" + Application.Current.Properties["tboxid"] + "&commandtype=50&subtype=0");
                    String responseString = response.Content.ReadAsStringAsync().Result;
                    // The reply must be an integer. For example, "123" stores 123 as the control
                    // id and starts the animation. "0" or a negative value shows the offline
                    // alert. Non-numeric text shows the failure alert and resets.
                    if (int.TryParse(responseString, out result))
                    {
                        if (result > 0)
                        {
                            //开始动画
                            ScanAnimation();
                        }
                        else
                        {
                            // The animation never started, so re-enabling the button is the only
                            // restore needed.
                            btnScan.IsEnabled = true;
                            await DisplayAlert("消息", "OBD当前不在线，无法检测", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("消息", "扫描失败，请稍候再试", "OK");
                        ResetStatus();
                    }

                }
                else
                {
                    using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    httpClient.BaseAddress = new Uri("https://open.carapi.example/");
                    HttpResponseMessage response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=sendcommand&tboxid=0&commandtype=100&subtype=0&Userid=" + Application.Current.Properties["USER_ID"]);
                    String responseString =  response.Content.ReadAsStringAsync().Result;
                    if (int.TryParse(responseString, out result))
                    {
                        if (result > 0)
                        {
                            //开始动画
                            ScanAnimation();
                        }
                        else
                        {
                            btnScan.IsEnabled = true;
                            await DisplayAlert("消息", "OBD当前不在线，无法检测", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("消息", "扫描失败，请稍候再试", "OK");
                        ResetStatus();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the request, the response, or the property lookups lands
                // here.
                await DisplayAlert("消息", "无法连接服务器，请稍候再试", "OK");
                ResetStatus();
            }

        }
        #endregion

        #region 加载数据 GetTboxid
        /// <summary>
        /// Refreshes the stored user id, tboxid, qicheid and IMEI from the server's user info. A
        /// "0" value is stored as null, not as the string.
        /// </summary>
        private async void GetTboxid()
        {
            try
            {
                if (CommonClass.CheckProperties("USER_ID"))
                {
                    using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    httpClient.BaseAddress = new Uri("https://open.carapi.example/");
                    // The unboxing cast throws unless USER_ID is stored as an int, and the catch
                    // below then drops the whole refresh.
                    var _userid = (int)Application.Current.Properties["USER_ID"];
                    HttpResponseMessage response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=getguserinfo&userid=" + Application.Current.Properties["USER_ID"]);
                    String responseString =  response.Content.ReadAsStringAsync().Result;
                    // "0" means no user data. Otherwise the body is a JSON array and only its
                    // first entry is used. An empty array gives null, and the property access
                    // below throws into the silent catch.
                    if (responseString != "0")
                    {

                        var objs = JsonConvert.DeserializeObject<List<user_info>>(responseString);
                        var userInfo = objs.FirstOrDefault();

                        App.SetProperties("USER_ID", userInfo.userid);

                        if (userInfo.tboxid == "0")
                        {
                            App.SetProperties("tboxid", null);
                        }
                        else
                        {
                            App.SetProperties("tboxid", userInfo.tboxid);
                        }
                        if (userInfo.qicheid == "0")
                        {
                            App.SetProperties("qicheid", null);
                        }
                        else
                        {
                            App.SetProperties("qicheid", userInfo.qicheid);
                        }
                    



                        // For IMEI, an empty or null value is treated the same as "0".
                        if (userInfo.imei == "0" || string.IsNullOrEmpty(userInfo.imei))
                        {
                            App.SetProperties("IMEI", null);
                        }
                        else
                        {
                            App.SetProperties("IMEI", userInfo.imei);
                        }
                    

                        // Persists the updated properties so they are kept for later sessions.
                        await Application.Current.SavePropertiesAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 获取扫描数据 GetScanData
        //获取扫描的数据
        async void GetScanData(int controlid,bool isremove)
        {
            // controlid selects which command's result is fetched. When isremove is true, this
            // page is removed after DetectResult is pushed, so going back skips it.
            try
            {
                //先获取TBoxid
                if (!CommonClass.CheckProperties("tboxid")){
                    // GetTboxid is async void and not awaited, so its refresh runs alongside the
                    // request below and may not have finished by then.
                    GetTboxid();
                }

                using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new Uri("https://open.carapi.example/");
                HttpResponseMessage response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=getcommandresult&controlid=" + controlid);
                String responseString = response.Content.ReadAsStringAsync().Result;
                // An integer reply means no code list. A positive value pushes DetectResult with
                // an empty list, while zero or a negative value is a failure. Any other body is
                // read as a JSON array of Scanresult.
                if (int.TryParse(responseString, out result))
                {
                    if (result > 0)
                    {
                        //显示结果
                        List<Scanresult> scanresults = new List<Scanresult>();
                        var detect = new DetectResult(scanresults);
                        NavigationPage.SetHasNavigationBar(detect, false);
                        await Navigation.PushAsync(detect);
                        if (isremove)
                        {
                            // Removal happens only after the push completes, so the navigation
                            // stack is never left without a page.
                            Navigation.RemovePage(this);
                        }
                    }
                    else
                    {
                        await DisplayAlert("消息", "扫描失败，请稍候再试", "OK");
                        ResetStatus();
                    }
                }
                else
                {
                    // A body that is neither an integer nor valid JSON throws here, and the catch
                    // shows the failure alert.
                    var objs = JsonConvert.DeserializeObject<List<Scanresult>>(responseString);
                    var detect = new DetectResult(objs);
                    NavigationPage.SetHasNavigationBar(detect, false);
                    await Navigation.PushAsync(detect);
                    if (isremove)
                    {
                        Navigation.RemovePage(this);
                    }
                }
            }
            catch(Exception)
            {
                await DisplayAlert("消息", "扫描失败，请稍候再试", "OK");
                ResetStatus();
            }
        }
        #endregion

        #region 一系列设置和扫描动画 ResetStatus ScanAnimation
        /// <summary>
        /// Returns the idle look: the button is enabled in its blue style, the scan strip collapses
        /// to zero height and the light is hidden.
        /// </summary>
        void ResetStatus()
        {
            btnScan.IsEnabled = true;
            btnScan.BackgroundColor = Color.FromHex("#0060ad");
            btnScan.TextColor = Color.White;
            lcarLayout.HeightRequest = 0;
            light.IsVisible = false;
        }
        void ScanAnimation()
        {
            btnScan.BackgroundColor = Color.FromHex("#EAEAEA");
            btnScan.Text = "正在扫描";
            btnScan.TextColor = Color.FromHex("#9AFF9A");
            light.IsVisible = true;
            DateTime beginTime = DateTime.Now;
            // Ticks about 30 times a second. Returning true keeps the timer running and returning
            // false stops it.
            Device.StartTimer(TimeSpan.FromSeconds(1.0 / 30), () => {
                var angle = (DateTime.Now - beginTime).TotalSeconds;
                // angle is the elapsed time in seconds. At 0 s, s = 1 - |(0 - 9) / 9| = 0. At 4.5
                // s, s = 0.5. At 9 s, s = 1. The light therefore sweeps diagonally from the top
                // left to the bottom right. The timer stops past 9 s, before the modulo ever
                // wraps.
                var s = 1 - Math.Abs(((angle % 10) - 9) / 9);
                AbsoluteLayout.SetLayoutBounds(light, new Rectangle(s, s, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                // The strip's height follows the light's bottom edge, so it grows with the sweep.
                lcarLayout.HeightRequest = light.Bounds.Bottom;
                
                // Once past 9 s, the stored control id is fetched once and the timer stops whether
                // or not the lock was acquired.
                if (angle > 9)
                {
                    // GetScanData runs only if AcquireTapLock returns true. It is passed true so
                    // that the scan page leaves the stack.
                    if (this.AcquireTapLock())
                    {
                         this.GetScanData(result,true);
                    }
                    return false;
                }

                return true;

            });
        }
        #endregion
    }
}

/*
 * Drives the main screen of a vehicle app. On construction it records the screen size, then runs a
 * refresh that pulls the user's record from the open API and caches its fields in
 * Application.Current.Properties. That refresh then starts trip and detail queries against the
 * vehicle service. Later methods check those cached keys (USER_ID, tboxid, qicheid) before
 * querying, so they only do work once Firstload has stored them. Results reach the view through
 * SetProperty-backed properties, and other pages learn of changes through MessagingCenter
 * messages. For the account with USER_ID 3, a toggled list of superuser entries can be fetched and
 * filtered by search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using XLabs.Ioc;
using XLabs.Forms.Mvvm;
using NorviTix.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms.Xaml;
using XLabs.Platform.Device;
using XLabs.Forms.Controls;
using XLabs.Forms;

namespace NorviTix.ViewModels
{
	public class MainViewModel : ViewModel
    {
        /// <summary>
        /// Resolved once in the constructor and read only for the display size.
        /// </summary>
        private readonly IDevice _device;


        /// <summary>
        /// Firstload is async void, so the constructor returns before any user data arrives, and
        /// the subscriptions below are registered while that request is still running.
        /// </summary>
        public MainViewModel()
        { 
            //高度 宽度
            _device = Resolver.Resolve<IDevice>();
            App.SetProperties("Height", _device.Display.Height);
            App.SetProperties("Width", _device.Display.Width);
            Firstload();

            // A "superuser" message from MainSinglePage toggles the superuser panel; the sender
            // argument is ignored.
            MessagingCenter.Subscribe<MainSinglePage>(this, "superuser", (nothing) =>
            {
                Switchtestcar();
            });

            // SuperuserViewModel sends "updatemain" to make this screen reload the detail figures.
            MessagingCenter.Subscribe<SuperuserViewModel>(this, "updatemain", (nothing) =>
            {
                GetQicheDetail();
            });


            // The command ignores its parameter and reapplies the filter using the current
            // keyValues.
            SearchBarCommand=new Command((x)=>
            {
                SetSuperList();
            });
        }

        /// <summary>
        /// Full list from the last fetch; SuperuserList holds the subset that is shown.
        /// </summary>
        List<SuperuserViewModel> SuperList = new List<SuperuserViewModel>();
                public ICommand SearchBarCommand { private set; get; }


        /// <summary>
        /// Rebuilds SuperuserList from SuperList. Null or empty search text shows everything.
        /// Otherwise an entry stays when the text appears in USER_NAME or userdetail, ignoring
        /// case. For example, keyValues "ab" keeps an entry whose USER_NAME is "xAbc", because
        /// "XABC" contains "AB" at index 1.
        /// </summary>
        void SetSuperList()
        {
         if(string.IsNullOrEmpty(keyValues))
             SuperuserList=SuperList;
             else
             {
             var result=new List<SuperuserViewModel>();
              foreach(SuperuserViewModel info in SuperList)
              {
             if(info.USER_NAME.ToUpper().IndexOf(keyValues.ToUpper())>-1||info.userdetail.ToUpper().IndexOf(keyValues.ToUpper())>-1)
                result.Add(info);
             }
             SuperuserList=result;
             }
        }

        /// <summary>
        /// Acts only when the stored USER_ID is 3. Each call flips isShowsuper: turning it on
        /// fetches a fresh list, while turning it off just hides the panel and keeps the old list.
        /// </summary>
        private async void Switchtestcar()
        {
           try
            {
            if(CommonClass.CheckProperties("USER_ID")&&(int)Application.Current.Properties["USER_ID"]==3)
            {
                 isShowsuper=!isShowsuper;
                        if(isShowsuper)
                        {
                            using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                            client.BaseAddress = new Uri("http://cloud.carservice.example/vehicle/");
                            var response = await client.GetAsync("switchtestcar");
                            var content = response.Content.ReadAsStringAsync().Result;
                            var info = JsonConvert.DeserializeObject<List<superuser>>(content);
                            SuperList=info.Select(n => new SuperuserViewModel(n)).ToList();
                            // The full list is assigned first, then SetSuperList narrows it if a
                            // search text is already present.
                            SuperuserList=SuperList;
                            SetSuperList();

                        }
            }
            }
            catch (Exception ex)
            {
                // Any failure hides the panel again, so the next toggle turns it on and fetches
                // once more.
                isShowsuper = false;
                App.ShowToast(ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
        }


        /// <summary>
        /// Refreshes the cached state of the stored user, and does nothing if no USER_ID is stored.
        /// A response body of exactly "0" counts as an unknown user: the main page is replaced with
        /// a login page inside a navigation page whose bar is hidden. Otherwise the fields of the
        /// first record are stored.
        /// </summary>
        private async void Firstload()
        {
            try
            { 
               
            if (CommonClass.CheckProperties("USER_ID"))
                { 
            using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.BaseAddress = new Uri("http://open.carservice.example/");
            var userid = (int)Application.Current.Properties["USER_ID"];
            var response = await client.GetAsync(String.Format("v1.ashx?key={0}&method=getguserinfo&userid={1}", CommonClass.openApikey, Application.Current.Properties["USER_ID"]));
            var content = response.Content.ReadAsStringAsync().Result;
            if (content == "0")
            {
                var loginpage = ViewFactory.CreatePage<LoginViewModel, Xamarin.Forms.Page>();
                            var nav = new Xamarin.Forms.NavigationPage(loginpage);
                            NavigationPage.SetHasNavigationBar(loginpage, false);
                            Xamarin.Forms.Application.Current.MainPage = nav;
                        }
                        else
                        {
                           
                           
                        var list = JsonConvert.DeserializeObject<List<user_info>>(content);
                        var info = list.FirstOrDefault();
                         App.SetProperties("USER_ID", info.userid);
                    // A server value of "0" is stored as null rather than as the text. For imei,
                    // secretflag and mobil an empty value also becomes null, while tboxid and
                    // qicheid keep an empty string as it is.
                    if (info.tboxid == "0")
                                App.SetProperties("tboxid", null);
                            else
                                App.SetProperties("tboxid", info.tboxid);
                            if (info.qicheid == "0")
                                App.SetProperties("qicheid",null);
                            else
                                App.SetProperties("qicheid", info.qicheid);
                            if (info.imei == "0"||string.IsNullOrEmpty(info.imei))
                                App.SetProperties("IMEI", null);
                            else
                                App.SetProperties("IMEI", info.imei);
                            if (info.secretflag == "0"||string.IsNullOrEmpty(info.secretflag))
                                App.SetProperties("secretflag", null);
                            else
                                App.SetProperties("secretflag", info.secretflag);
                            if (info.mobil == "0" || string.IsNullOrEmpty(info.mobil))
                                App.SetProperties("mobil", null);
                            else
                                App.SetProperties("mobil", info.mobil);
                            App.SetProperties("chepaino", info.chepaino);
                            
                            // Writes the updated properties to storage so they survive a restart.
                            await Application.Current.SavePropertiesAsync();
                            
                            // CarPosition is sent whenever the server returned any non-empty
                            // qicheid.
                            if (!string.IsNullOrEmpty(info.qicheid))
                                {
                                Xamarin.Forms.MessagingCenter.Send(this, "CarPosition");
                                }
                                // The daily sum is awaited before GetQicheDetail starts, so when
                                // both succeed the detail request writes todaylicheng and
                                // todayxstime last.
                                await GetTboxSum();
                                GetQicheDetail();
                                //发送推送id
                                var registrationid=DependencyService.Get<IXFNotifications>().GetRegistrationID();
                                // The id is sent only when the device has one and it differs from
                                // the one in the server record.
                                if(!string.IsNullOrEmpty(registrationid)&&registrationid!=info.registrationid)
                                SaveRegid(registrationid);
                                //检测是否是最新，并提示更新
                                
                                var updateurl=string.Empty;
                        // The update check runs on first launch, when no noupdatetime is stored,
                        // or when at least two whole days have passed since that stored time. For
                        // example, 47 hours gives time.Days 1 and skips the check, while 49 hours
                        // gives 2 and runs it.
                        if (!CommonClass.CheckProperties("noupdatetime"))
                            //首次检测
                            updateurl=await CommonClass.AutoUpdateCheck() ;
                            else
                            {
                                var lasttime=(DateTime)Application.Current.Properties["noupdatetime"];
                                var time=DateTime.Now-lasttime;
                               if(time.Days>=2)
                                {
                                  updateurl=await CommonClass.AutoUpdateCheck() ;
                                }
                                    
                            }

                            // A non-empty result is the update link, passed on to subscribers of
                            // AutoUpdate.
                            if(!string.IsNullOrEmpty(updateurl))
                                MessagingCenter.Send<MainViewModel,string>(this,"AutoUpdate",updateurl);

                        }

                }
            }
            catch (Exception ex)
            {
                App.ShowToast(ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
        }
        /// <summary>
        /// Reads the summary for the stored tboxid. The payload sits in FormatRows.Data, which is
        /// turned back into text and parsed again as Tboxinfo. A non-numeric totalxingshitime
        /// leaves todayxstime unchanged, and errors leave both values as they were.
        /// </summary>
        private async void GetQicheDetail()
        {
            try
            {
                if(CommonClass.CheckProperties("tboxid"))
                { 
            using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.BaseAddress = new Uri("http://cloud.carservice.example/vehicle/");
            var tboxid=(string)Application.Current.Properties["tboxid"];
            var response = await client.GetAsync("Gettboxinfo?isspec=1&id="+tboxid);
            var content = response.Content.ReadAsStringAsync().Result;
            var formatrows=JsonConvert.DeserializeObject<FormatRows>(content);
            var info = JsonConvert.DeserializeObject<Tboxinfo>(formatrows.Data.ToString());
            todaylicheng=info.totalxingshilicheng;
              if(int.TryParse(info.totalxingshitime,out int sectime))
                        todayxstime=CommonClass.FormatesecTime(sectime);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sends the push registration id for the stored USER_ID. The response body is read but not
        /// used, and errors are ignored.
        /// </summary>
        private async void SaveRegid(string regid)
        {
            try
            {
                if(CommonClass.CheckProperties("USER_ID"))
                { 
            using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.BaseAddress = new Uri("http://open.carservice.example/");
            var response = await client.GetAsync(String.Format("v1.ashx?key={0}&method=updategpushid&userid={1}&registrationid={2}", CommonClass.openApikey, (int)Application.Current.Properties["USER_ID"],regid));
            var content = response.Content.ReadAsStringAsync().Result;
            
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns Task, unlike the other loaders, so Firstload can await it. Queries trip sums for
        /// the stored qicheid, shares the first row through CommonClass.tboxXingchengsum and
        /// announces it with a QicheDetail message.
        /// </summary>
        private async Task GetTboxSum()
        {
            try
            {
                if(CommonClass.CheckProperties("qicheid"))
                { 
                    // lastdate is one day back and nexttodaydate adds that day again, so the range
                    // ends on the current date. Day 10 gives a starttime on day 9 and an endtime
                    // on day 10, with month and day written unpadded, for example 5 rather than
                    // 05.
                    var todaydate=DateTime.Now;
                    var lastdate=todaydate.AddDays(-1);
                    var nexttodaydate=lastdate.AddDays(1);
            using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.BaseAddress = new Uri("http://cloud.carservice.example/vehicle/");
            var qicheid=(string)Application.Current.Properties["qicheid"];
            var response = await client.GetAsync("GetTboxXingchengsumData?isspec=1&qicheid="+qicheid+"&starttime="+lastdate.Year+"-"+lastdate.Month+"-"+lastdate.Day+"&endtime="+nexttodaydate.Year+"-"+nexttodaydate.Month+"-"+nexttodaydate.Day);
            var content = response.Content.ReadAsStringAsync().Result;
            var formatrows=JsonConvert.DeserializeObject<FormatRows>(content);
            // Here the payload sits in FormatRows.rows rather than in Data.
            var tboxlist = JsonConvert.DeserializeObject<List<TboxXingchengsum>>(formatrows.rows.ToString());
            // An empty row list leaves info null, so the next line throws into the catch and the
            // displayed values stay unchanged.
            var info=tboxlist.FirstOrDefault();
            todaylicheng=info.totallicheng;
            CommonClass.tboxXingchengsum=info;
            MessagingCenter.Send(this, "QicheDetail");
            if(int.TryParse(info.totalxingshitime,out int sectime))
            todayxstime=CommonClass.FormatesecTime(sectime);
                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Sets Badges to three entries, the middle one null.
        /// </summary>
        private void ClearBadges(WelcomePage page)
        {
            var info = new List<string>();
            info.Add("1");
            info.Add(null);
            info.Add("2");
            Badges = info;
        }


        /// <summary>
        /// Every setter below goes through SetProperty, which stores the value and raises change
        /// notification for bindings.
        /// </summary>
        public List<string> Badges
        {
            get
            {
                return this._badges;
            }

            set
            {
                this.SetProperty(ref this._badges, value);
            }
        }

        public string todaylicheng
        {
            get
            {
                return _todaylicheng;
            }

            set
            {
                this.SetProperty(ref this._todaylicheng, value);
            }
        }

        public string todayxstime
        {
            get
            {
                return _todayxstime;
            }

            set
            {
                this.SetProperty(ref this._todayxstime, value);
            }
        }

        public bool isShowsuper
        {
            get
            {
                return _isShowsuper;
            }

            set
            {
                this.SetProperty(ref this._isShowsuper, value);
            }
        }

        public List<SuperuserViewModel> SuperuserList
        {
            get
            {
                return this._superuserList;
            }

            set
            {
                this.SetProperty(ref this._superuserList, value);
            }
        }

        public string keyValues
        {
            get
            {
                return this._keyValues;
            }

            set
            {
                // Clearing the search text restores the full list at once; non-empty text is
                // applied only when SearchBarCommand runs.
                this.SetProperty(ref this._keyValues, value);
                   if(string.IsNullOrEmpty(value))
                    SetSuperList();
            }
        }
        
        private  List<string> _badges;
             /// <summary>
             /// Placeholders shown until a query fills them.
             /// </summary>
             string _todaylicheng="00";
             string _todayxstime="00:00";
        bool _isShowsuper;
        private  List<SuperuserViewModel> _superuserList;
         private  string _keyValues;




        /// <summary>
        /// Shows an info toast after 10 seconds and an error toast 15 seconds after that, 25
        /// seconds after the call in all.
        /// </summary>
        static async void SetNotificationP()
        {
             
        await Task.Delay(10000);
         App.ShowToast(ToastNotificationType.Info,"消息提醒","您的汽车收到一张违章罚单");
        await Task.Delay(15000);
         App.ShowToast(ToastNotificationType.Error,"车辆报警","汽车故障：P1024燃油压力调节器阀-N276开路");
        }
	}
}

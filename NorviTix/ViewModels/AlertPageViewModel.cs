/*
 * View model for four notification switches. The constructor starts Firstload, which fetches the
 * user's saved settings and turns on each switch stored as "1". Every property setter sends its
 * new value to the server through SwitchChange, using type codes "1" to "4", so the values loaded
 * at start are sent back too. isfamilycanadd becomes true only after loading finishes. After that,
 * turning pinganflag on also opens the family list page; while settings are still loading, it does
 * not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorviTix.Models;
using XLabs.Forms.Mvvm;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Windows.Input;
using System.Net.Http;
using System.Threading.Tasks;

namespace NorviTix.ViewModels
{
    public class AlertPageViewModel : ViewModel
    {
        public AlertPageViewModel()
        {
            isfamilycanadd = false;
            // The task is kept so that Setfamilycanadd can await this same load.
            loading = Firstload();
            Setfamilycanadd();
        }

        public ICommand ChangeSetting { get; private set; }
 
        private bool isfamilycanadd;
        private Task loading;
        private async void Setfamilycanadd()
        {
            //带来家人和宠物：设置加载完后，打开平安才跳转
            await loading;
            // This is reached only after Firstload has applied every loaded value. Without the
            // wait, restoring pinganflag would trigger navigation.
            this.isfamilycanadd = true;

        }
        private bool _isLoading = false;
        private bool _bufangflag = false;
        private bool _habitflag = false;
        private bool _chekuangflag = false;
        private bool _pinganflag = false;

        /// <summary>
        /// The setters fire this and do not wait for it. A missing USER_ID property, or a value
        /// that is not a boxed int, throws inside the try, just as a network failure does.
        /// </summary>
        private async void SwitchChange(string switchValue,bool value)
        {
                     
            try
            {
                
                using var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new System.Uri("https://open.api.example/");
              
                // The on/off value is sent as 1 or 0, together with the switch's type code.
                var response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=pushsetting&userid=" + (int)App.Current.Properties["USER_ID"] + "&type=" + switchValue + "&value=" + (value == true ? 1 : 0) + "");
                var msg = response.Content.ReadAsStringAsync().Result;
                if (msg == "1")
                {                 
                     
                }
            }
            catch (Exception ex)
            {
                // On failure only a toast is shown. The property keeps its new local value, so the
                // switch and the server can disagree.
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
        }
        public bool isLoading
        {
            get { return _isLoading; }

            set { SetProperty(ref _isLoading, value); }
        }

        public bool bufangflag
        {
            get { return _bufangflag; }

            set {                
                SetProperty(ref _bufangflag, value);
                // The server call runs even if the value did not change, because the result of
                // SetProperty is not checked.
                SwitchChange("1", value);
             }
        }
        public bool habitflag
        {
            get { return _habitflag; }

            set {              
                SetProperty(ref _habitflag, value);                
                SwitchChange("2", value);
             }
        }

        public bool chekuangflag
        {
            get { return _chekuangflag; }

            set {                
                SetProperty(ref _chekuangflag, value);
                SwitchChange("3", value);
             }
        }

        public bool pinganflag
        {
            get { return _pinganflag; }

            set {               
                SetProperty(ref _pinganflag, value);
                SwitchChange("4", value);
                // Navigation needs both the finished initial load and a switch-on. Turning the
                // switch off never navigates.
                if (isfamilycanadd && value == true)//带来家人和宠物    
                {
                    NavigateNew();
                }
             }
        }
        /// <summary>
        /// 页面加载
        /// </summary>
        private async Task Firstload()
        {
            // isLoading is true only while GetData is awaited.
            this.isLoading = true;

            var setting = await GetData();
            this.isLoading = false;
            // A null result leaves every switch false. Any stored value other than "1" also leaves
            // its switch false.
            if (setting != null)
            {

                if (setting.bufangflag == "1")
                {
                    this.bufangflag = true;
                }
                if (setting.habitflag == "1")
                {
                    this.habitflag = true;
                }
                if (setting.chekuangflag == "1")
                {
                    this.chekuangflag = true;
                }
                if (setting.pinganflag == "1")
                {
                    // Here isfamilycanadd is still false, so this assignment syncs with the server
                    // but does not navigate.
                    this.pinganflag = true;
                }

            }



        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        private async Task<pushsetting> GetData()
        {
            
            try
            {

                // Without a stored USER_ID, no request is made and the result is null.
                if (CommonClass.CheckProperties("USER_ID"))
                {                 
                    
                    using var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    httpClient.BaseAddress = new System.Uri("https://open.api.example/");
                
                    var response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=getpushsetting&userid=" + (int)App.Current.Properties["USER_ID"] + "");
                    var msg = response.Content.ReadAsStringAsync().Result;
                    // The replies "0" and "-1" mean no settings. Any other reply is parsed as a
                    // JSON list and its first item is used. An empty list gives null, and a parse
                    // error is caught, which also gives null.
                    if (msg != "0" && msg != "-1")                    
                    {
                        
                        List<pushsetting> result = JsonConvert.DeserializeObject<List<pushsetting>>(msg);
                        return result.FirstOrDefault();

                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
           
        }
        /// <summary>
        /// 跳转新页面
        /// </summary>
        private async void NavigateNew()
        {
          
            // Each navigation builds a fresh FamilyList with a new view model, and its navigation
            // bar is hidden before the push.
            var Newpage = new FamilyList(){
                BindingContext = new FamilyListViewModel(),
               
            };
            NavigationPage.SetHasNavigationBar(Newpage,false);

            await this.Navigation.PushAsync(Newpage);
            
        }
    }
}

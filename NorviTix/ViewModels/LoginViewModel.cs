/*
 * Backs a login form. LoginCommand sends USER_NAME and a hashed USER_PWD to a web API, stores the
 * returned user ids in application properties, saves them and replaces the main page. A reply that
 * parses as an integer, or any exception, sends an "Alert" message through MessagingCenter
 * instead. The constructor also fills USER_NAME from a saved "username" property left by an
 * earlier successful login.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using NorviTix.Models;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    public class LoginViewModel : ViewModel
    {
        public LoginViewModel()
        {
            LoginCommand = new Command(async nothing =>
            {
                // isLoading is false while the request is running and is set back to true on every
                // path that finishes, the catch included.
                isLoading = false;
                try
                {
                    using var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    httpClient.BaseAddress = new Uri("http://open.vehicleservice.example/");
                    // The password goes through CommonClass.GetMD5 before it enters the query
                    // string, alongside CommonClass.openApikey, method=login and Source=G.
                    var response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=login&mobil=" + USER_NAME + "&password=" + CommonClass.GetMD5(USER_PWD) + "&Source=G");
                    string jsonstr = response.Content.ReadAsStringAsync().Result;
                    int result;
                    // A body that parses as an integer is treated as a wrong user name or
                    // password; any other body is read as a JSON array of user_info.
                    if (int.TryParse(jsonstr, out result))
                    {
                        MessagingCenter.Send(this, "Alert", "输入的用户名或者密码错误");
                    }
                    else
                    {

                        List<user_info> userinfos = JsonConvert.DeserializeObject<List<user_info>>(jsonstr);
                        user_info userinfo = userinfos.FirstOrDefault();
                        // Only a positive userid goes on. Zero or less ends the command with no
                        // message, and isLoading is still reset.
                        if (userinfo.userid > 0)
                        {
                            App.SetProperties("USER_ID", userinfo.userid);//保存用户信息到属性
                            App.SetProperties("tboxid", userinfo.tboxid);
                            App.SetProperties("qicheid", userinfo.qicheid);
                            App.SetProperties("username", USER_NAME);
                            // SavePropertiesAsync persists the values set above so they survive an
                            // app restart, and it runs before navigation replaces this page.
                            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                            MainSinglePage mainPage = new MainSinglePage();

                            Xamarin.Forms.NavigationPage.SetHasNavigationBar(mainPage, false);
                            App.SetMainPage(new NavigationPage(mainPage));
                        }
                    }
                    isLoading = true;
                }
                catch (Exception ex)
                {
                    MessagingCenter.Send(this, "Alert", "登录失败，请稍候再试");
                    isLoading = true;
                }
            });

            // This reads the same "username" key that the command saves after a successful login.
            if (CommonClass.CheckProperties("username"))
            {
                this.USER_NAME = Xamarin.Forms.Application.Current.Properties["username"].ToString();
            }
            
        }

        private bool _isLoading;
        public bool isLoading
        {
            get { return this._isLoading; }
            set { this.SetProperty(ref this._isLoading, value); }
        }
        

        /// <summary>
        /// 用户ID
        /// </summary>
        public int USER_ID { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string USER_NAME { get; set; }
        /// <summary>
        /// 用户名称拼音
        /// </summary>
        public string USER_NAME_EN { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string USER_PWD { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DEPT_ID { get; set; }

        public string DEPT_NAME { get; set; }

        public int? ROLE_ID { get; set; }

        public string ROLE_NAME { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CREATE_DATE { get; set; }


        public string USER_EMAIL { get; set; }



        public int? companyid { get; set; }

        public string companyname { get; set; }

        public string registrationid { get; set; }

        public string qicheid { get; set; }

        public string tboxid { get; set; }

        public string tboxtype { get; set; }

        public string chepaino { get; set; }

        public string vin { get; set; }

        public string mcuid { get; set; }

        public string imei { get; set; }

        public string carbrandid { get; set; }

        public string carseriesid { get; set; }


        public string carstyleid { get; set; }

        public int userid { get; set; }

        public ICommand LoginCommand { get; private set; }





    }
}

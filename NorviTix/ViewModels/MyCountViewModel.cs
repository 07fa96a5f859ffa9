/*
 * Loads the signed-in user's profile into bindable properties and changes the user's privacy flag
 * on the server after checking their password. Construction starts Firstload, which fetches the
 * profile through GetData and sets secretflag from stored application properties. While
 * isneedDisplay is true, a change to secretflag is only recorded in privatevalue and raises
 * isDisplay. The CheckPwd command then logs in with USER_NAME and USER_PWD, commits or reverts the
 * requested value, and sends it with the Secretset method. isneedDisplay and privatevalue are
 * shared between the secretflag setter, Firstload and CheckPwd, so code that assigns secretflag
 * must set isneedDisplay first.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NorviTix.Models;
using XLabs.Forms.Mvvm;
using Xamarin.Forms;
using System.Net.Http;
using ModernHttpClient;
using Toasts.Forms.Plugin.Abstractions;
using NorviTix.ViewModels;

namespace NorviTix.ViewModels
{
    public class MyCountViewModel : ViewModel
    {
        /// <summary>
        /// Holds the value most recently assigned to secretflag, including one that was held back
        /// because the password had not been checked.
        /// </summary>
        bool privatevalue;
        bool _isLoading;
        bool _isDisplay;
        string _username;
        bool _secretflag;
        string _rolename;
        string _imei;
        /// <summary>
        /// While true, secretflag assignments are held back and raise isDisplay instead. Code that
        /// must store the value sets this to false first.
        /// </summary>
        bool isneedDisplay = true;

        public MyCountViewModel()
        {
            Firstload();
            CheckPwd = new Command(async (nothing) => 
            {
                // An empty password ends the command before any request is made, so isDisplay
                // stays as it was.
                if (string.IsNullOrEmpty(this.USER_PWD)) return;
                try
                {
                    isLoading = true;
                    using HttpClient httpClient1 = new HttpClient(new NativeMessageHandler());
                    httpClient1.BaseAddress = new Uri("http://open.example/");
                    string result1 = (await httpClient1.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=login&mobil=" + this.USER_NAME + "&password=" + CommonClass.GetMD5(this.USER_PWD) + "&Source=G")).Content.ReadAsStringAsync().Result;
                    // Turns off the hold-back so the secretflag assignments below are stored and
                    // raise change notifications.
                    this.isneedDisplay = false;
                    if (int.TryParse(result1, out int count))
                    {
                        MessagingCenter.Send<MyCountViewModel, string>(this, "Alert", "输入的密码有误无法修改");
                        // A login response that parses as an integer is handled as a failure, so
                        // the flag reverts to the opposite of the requested value. For example, a
                        // request of true is stored as false, and privatevalue then becomes false
                        // too.
                        this.secretflag = !privatevalue;
                    }
                    else
                    {
                        // Any non-integer login response commits the value held in privatevalue.
                        this.secretflag = privatevalue;
                    }
                    using HttpClient httpClient2 = new HttpClient(new NativeMessageHandler());
                    httpClient2.BaseAddress = new Uri("http://open.example/");
                    string flag = string.Empty;
                    if (secretflag)
                    {
                        flag = "1";
                    }
                    else
                    {
                        flag = "0";
                    }
                    // This runs after either login outcome, so the server always receives the
                    // current flag, whether it was committed or reverted. The user id is read from
                    // application properties.
                    string result2 = (await httpClient2.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=Secretset&Userid=" + Xamarin.Forms.Application.Current.Properties["USER_ID"] + "&Secretflag=" + flag)).Content.ReadAsStringAsync().Result;
                    if (int.TryParse(result2, out int count2))
                    {
                        // The Secretset response must parse as an integer above zero to count as
                        // success.
                        if (count2 <= 0)
                        {
                            MessagingCenter.Send<MyCountViewModel, string>(this, "Alert", "隐私设置修改失败");
                        }
                        else
                        {
                            // Only on success is the "1" or "0" cached, which is where Firstload
                            // reads it back on the next load.
                            Xamarin.Forms.Application.Current.Properties["secretflag"] = flag;
                        }
                    }
                    else
                    {
                        MessagingCenter.Send<MyCountViewModel, string>(this, "Alert", "隐私设置修改失败");
                    }
                    // Restores the hold-back, clears the loading indicator and hides the password
                    // panel.
                    this.isneedDisplay = true;
                    isLoading = false;
                    this.isDisplay = false;
                }
                catch (Exception ex)
                {
                    // Debug
                    System.Diagnostics.Debug.WriteLine("GetAsync Ex= " + ex.Message);
                    // Any exception in either request gets the same cleanup as the normal path, so
                    // isneedDisplay is never left false.
                    MessagingCenter.Send<MyCountViewModel, string>(this, "Alert", "隐私设置修改失败");
                    this.isneedDisplay = true;
                    isLoading = false;
                    this.isDisplay = false;
                    return;
                }
            });
        }
        public ICommand CheckPwd { get; private set; }
        /// <summary>
        /// Async void, so its exceptions are not seen by the constructor. A null result from
        /// GetData is reported to the user as an alert.
        /// </summary>
        private async void Firstload()
        {
            isLoading = true;
            user_info item = await GetData();
            isLoading = false;
            if (item != null)
            {
                USER_NAME = item.USER_NAME;
                USER_NAME_EN = item.USER_NAME_EN;
                ROLE_ID = item.ROLE_ID;
                ROLE_NAME = item.ROLE_NAME;
                CREATE_DATE = item.CREATE_DATE;
                USER_EMAIL = item.USER_EMAIL;
                companyid = item.companyid;
                companyname = item.companyname;
                qicheid = item.qicheid;
                tboxid = item.tboxid;
                tboxtype = item.tboxtype;
                chepaino= item.chepaino;
                vin = item.vin;
                mcuid = item.mcuid;
                // Whether this shows as bound depends on a stored "tboxid" application property,
                // not on the tboxid field of the fetched item.
                if (CommonClass.CheckProperties("tboxid"))
                {
                    imei = "已绑定";
                }
                else
                {
                    imei = "未绑定";
                }
                
                carbrandid = item.carbrandid;
                carseriesid = item.carseriesid;
                carstyleid = item.carstyleid;
                // Stops the load-time secretflag assignment from being held back and opening the
                // password panel. The hold-back comes back after a 100 ms pause.
                this.isneedDisplay = false; 
                if (CommonClass.CheckProperties("secretflag"))
                {       
                    secretflag = Xamarin.Forms.Application.Current.Properties["secretflag"].ToString() == "1";
                }             
                else
                {
                    secretflag = false;
                }
                await Task.Delay(100);
                this.isneedDisplay = true;
            }
            else
            {
                MessagingCenter.Send<MyCountViewModel, string>(this, "Alert", "无法连接服务器，请稍候再试");
            }
        }
        /// <summary>
        /// Returns null when no USER_ID property is stored or when any step throws. Both cases end
        /// in the same alert in Firstload.
        /// </summary>
        private async Task<user_info> GetData()
        {
            try
            {
                if (CommonClass.CheckProperties("USER_ID"))
                {
                    using HttpClient httpClient = new HttpClient(new NativeMessageHandler());
                    httpClient.BaseAddress = new Uri("http://cloud.example/manage/");
                    // Throws if the stored property is not a boxed int, and the catch below turns
                    // that into null.
                    int userid = (int)Xamarin.Forms.Application.Current.Properties["USER_ID"];
                    HttpResponseMessage result = await httpClient.GetAsync(string.IsNullOrEmpty(userid.ToString()) ? "getuserinfo?isspec=1" : "getuserinfo?isspec=1&id=" + userid);
                    var jsonr = result.Content.ReadAsStringAsync().Result;
                    // Deserialize the object  
                    FormatRows formatrows = JsonConvert.DeserializeObject<FormatRows>(jsonr);
                    // The response is an envelope whose Data member is serialized again and then
                    // deserialized into user_info.
                    return JsonConvert.DeserializeObject<user_info>(formatrows.Data.ToString());
                }
                else { return null; }
            }
            catch (Exception ex)
            {
                // Debug
                System.Diagnostics.Debug.WriteLine("GetAsync Ex= " + ex.Message);
                return null;
            }
        }
        #region // Field  
        public bool isLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value, "isLoading"); }
        }
        public bool isDisplay
        {
            get { return _isDisplay; }
            set { SetProperty(ref _isDisplay, value, "isDisplay"); }
        }
        public int USER_ID { get; set; }

        public string USER_NAME
        {
            get { return _username; }
            set { SetProperty(ref _username, value, "USER_NAME"); }
        }

        public bool secretflag
        {
            get { return _secretflag; }
            set
            {
                // Records the value before the gate check, so CheckPwd can apply a value that was
                // held back earlier.
                privatevalue = value;
                // When holding back, the backing field and the notification are skipped, so the
                // view keeps its old value until CheckPwd stores it.
                if (isneedDisplay == true)
                {
                    isDisplay = true;
                    return;
                }
                else
                {
                    SetProperty(ref _secretflag, value, "secretflag");
                }
            }
        }

        public string USER_NAME_EN { get; set; }

        public string USER_PWD { get; set; }

        public int? DEPT_ID { get; set; }

        public string DEPT_NAME { get; set; }

        public int? ROLE_ID { get; set; }

        public string ROLE_NAME
        {
            get { return _rolename; }
            set { SetProperty(ref _rolename, value, "ROLE_NAME"); }
        }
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

        public string imei
        {
            get { return _imei; }
            set { SetProperty(ref _imei, value, "imei"); }
        }

        public string carbrandid { get; set; }

        public string carseriesid { get; set; }

        public string carstyleid { get; set; }
        #endregion
    }
}

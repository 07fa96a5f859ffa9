/*
 * Lets the user edit one vehicle's plate number, device IMEI and brand/series/style, then saves
 * them with an HTTP GET. The constructor subscribes to MessagingCenter messages from the edit and
 * selection pages, and those handlers fill the labels and the three id fields. FinishLoading seeds
 * the ids, later picks overwrite them, and ClicktoSave reads them when building the request.
 * Choosing a style or changing the plate enables btnSave, and a successful save disables it again.
 * TaptoBack unsubscribes all six subscriptions before leaving.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net.Http;
using XLabs.Forms.Mvvm;
using XLabs.Ioc;
using NorviTix.Models;
using NorviTix.ViewModels;

namespace NorviTix
{
    public partial class VehiclePage : ContentPage, ITapLock
    {

        /// <summary>
        /// These ids go into the save request. They stay null until FinishLoading or a pick
        /// arrives, and a null concatenates as an empty query value.
        /// </summary>
        private string brandid;
        private string seriesid;
        private string styleid;
        public VehiclePage()
        {
            InitializeComponent();

            // Brand and Series only store the pick. Style ends the selection chain: it enables
            // saving and pops the selection page that FocusetoDirect pushed.
            MessagingCenter.Subscribe<RegVehicleViewModel, RegVehicleModel>(this, "Brand", (sender, arg) =>
            {
                lblBrand.Text = arg.brandname;
                brandid = arg.brandid;
            });
            MessagingCenter.Subscribe<RegVehicleViewModel, RegVehicleModel>(this, "Series", (sender, arg) =>
            {
                txtSeries.Detail = arg.seriesname;
                seriesid = arg.seriesid;
            });
            MessagingCenter.Subscribe<RegVehicleViewModel, RegVehicleModel>(this, "Style", async (sender, arg) =>
            {
                txtStyle.Detail = arg.stylename;
                styleid = arg.styleid;
                btnSave.BackgroundColor = Color.FromHex("0060ad");
                btnSave.IsEnabled = true;
                await Navigation.PopAsync();
            });
            // Seeds the ids from the loaded vehicle, so saving after only a plate change resends
            // the current brand, series and style.
            MessagingCenter.Subscribe<VehicleViewModel, Qiche>(this, "FinishLoading", (sender, args) =>
            {
                this.brandid = args.brandid;
                this.seriesid = args.seriesid;
                this.styleid = args.styleid;
            });
            MessagingCenter.Subscribe<ChangeChepai, string>(this, "ChepaiChange", (sender, args) =>
            {
                Chepai.Text = args;
                btnSave.BackgroundColor = Color.FromHex("0060ad");
                btnSave.IsEnabled = true;
            });
           
            // After the IMEI changes, the handler waits one second before asking. On yes it pushes
            // ScanPage and then removes this page from the stack, so back navigation skips it.
            MessagingCenter.Subscribe<ChangeIMEI,string>(this, "IMEIChange", async (sender, args) => {
                IMEI.Text = args;
                await Task.Delay(1000);
                if (await this.DisplayAlert("消息", "请确保盒子插在车上并启动汽车，是否执行汽车检测以完成绑定", "是", "否"))
                {
                    ScanPage scanPage = new ScanPage();
                    NavigationPage.SetHasNavigationBar(scanPage, false);  
                    await Navigation.PushAsync(scanPage);
                    Navigation.RemovePage(this);
                    
                }
            });
        }
        public TapLockVars TapLockVars { get; set; }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }
	

        async void TaptoChangeChepai(object sender, EventArgs e)
        {
            
            // The current plate is sent only after the modal push completes, so a receiver on the
            // modal page must already be subscribed by then.
            await Navigation.PushModalAsync(new ChangeChepai());
            MessagingCenter.Send<VehiclePage,string>(this,"Chepai",Chepai.Text);
        }
       
        async void TaptoChangeIMEI(object sender, EventArgs e)
        {
            // A stored USER_ID of 3 returns here, so the IMEI editor never opens.
            if (CommonClass.CheckProperties("USER_ID")) {
                int userid = (int)Application.Current.Properties["USER_ID"];
                if (userid == 3)
                    return;
            }
            await Navigation.PushModalAsync(new ChangeIMEI());
            MessagingCenter.Send<VehiclePage, string>(this, "IMEI", IMEI.Text);
        }
        async void TaptoBack(object sender, EventArgs e)
        {
            // The tap lock keeps a double tap from unsubscribing and popping twice.
            if (this.AcquireTapLock())
            {
                MessagingCenter.Unsubscribe<RegVehicleViewModel, RegVehicleModel>(this, "Brand");
                MessagingCenter.Unsubscribe<RegVehicleViewModel, RegVehicleModel>(this, "Series");
                MessagingCenter.Unsubscribe<RegVehicleViewModel, RegVehicleModel>(this, "Style");
                MessagingCenter.Unsubscribe<VehicleViewModel, Qiche>(this, "FinishLoading");
                MessagingCenter.Unsubscribe<ChangeChepai, string>(this, "ChepaiChange");
                MessagingCenter.Unsubscribe<ChangeIMEI, string>(this, "IMEIChange");
                await Navigation.PopAsync();
            }
        }
        void FocusetoDirect(object sender, EventArgs e)
        {
            if (this.AcquireTapLock()) 
            {
                // Opens the brand selection flow, whose messages come back through the Brand,
                // Series and Style handlers above.
                Navigation.PushAsync(ViewFactory.CreatePage<SelectRegVehicleViewModel, Page>());
            }
        }
        async void ClicktoSave(object sender, EventArgs e)
        {
            try {
                using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    client.BaseAddress = new Uri("http://open.api.example/");
                    // Falls back to "0" when no qicheid property is stored.
                    string qicheid;
                    if (CommonClass.CheckProperties("qicheid"))
                    {
                        qicheid = Application.Current.Properties["qicheid"].ToString();
                    }
                    else
                    {
                        qicheid = "0";
                    }
                    // Every value is concatenated unencoded into the query string, and USER_ID and
                    // tboxid are read without an existence check.
                    var response = await client.GetAsync("v1.ashx?key="+CommonClass.openApikey+"&method=updateqicheinfo&Userid=" + Application.Current.Properties["USER_ID"] + "&Tboxid=" + Application.Current.Properties["tboxid"] + "&Qicheid=" + qicheid + "&Chepaino=" + Chepai.Text + "&brandid="
                        + brandid + "&seriesid=" + seriesid + "&styleid=" + styleid);

                    string result = response.Content.ReadAsStringAsync().Result;
                    Int32 code;
                    // The body must parse as an integer. For example, "5" counts as success, while
                    // "0", "-1", "ok" or any thrown exception all show the same failure alert.
                    if (Int32.TryParse(result, out code))
                    {
                        if (code > 0)
                        {
                            await DisplayAlert("消息", "更新成功", "OK");
                            // Greying out and disabling the button keeps the same data from being
                            // resent until another change re-enables it.
                            btnSave.BackgroundColor = Color.FromHex("EAEAEA");
                            btnSave.IsEnabled = false;
                        }
                        else
                        {
                            await DisplayAlert("消息", "更新失败", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("消息", "更新失败", "OK");
                    }


                }
            }catch(Exception)
            {
                await DisplayAlert("消息", "更新失败", "OK");
                }
        }
    }
    
}

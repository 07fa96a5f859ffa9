/*
 * Runs the vehicle registration page. The user enters or scans a 15-character IMEI, which is
 * looked up on an open API to prefill brand, series, style and plate number. Brand, series and
 * style can also come back from a selection page through MessagingCenter messages. The submit
 * button is enabled only when plate, brand, series and style are all non-empty, and that rule is
 * applied in both ChangetoLight and SetItemEnable. On a second registration with a stored
 * "qicheid", the existing vehicle is loaded and its fields are locked. Registration results arrive
 * as string codes from RegCarinfoViewModel.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using ModernHttpClient;
using NorviTix;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Mvvm;
using Acr.BarCodes;
using NorviTix.ViewModels;
using NorviTix.Models;
using Xamarin;

namespace NorviTix
{
    public partial class RegCarinfo : ContentPage, ITapLock
    {
        public RegCarinfo()
        {
            InitializeComponent();
      
            // The plate-prefix picker is filled from CommonClass.ListVehiclePre; SelecttoFill and
            // InputtoEnable later copy an entry from it into the plate field.
            foreach (var pre in CommonClass.ListVehiclePre)
            {
                PrePicker.Items.Add(pre);
            }

            // A message is delivered only when its name, sender type (RegVehicleViewModel) and
            // payload type (RegVehicleModel) all match this subscription.
            MessagingCenter.Subscribe<RegVehicleViewModel, RegVehicleModel>(this, "Brand", (sender, arg) => {

                Brand.Text = arg.brandname;

            });

            MessagingCenter.Subscribe<RegVehicleViewModel, RegVehicleModel>(this, "Series", (sender, arg) =>
            {

                Series.Text = arg.seriesname;

            });


            // Style is the last message of the selection flow, so after filling it the handler
            // pops the top page off the navigation stack.
            MessagingCenter.Subscribe<RegVehicleViewModel, RegVehicleModel>(this, "Style", async (sender, arg) =>
            {

                Style.Text = arg.stylename;

                await Navigation.PopAsync();

            });

            // This message carries no payload; any exception thrown while showing the alert is
            // swallowed.
            MessagingCenter.Subscribe<SubscribeClass>(this, "CheckIMEI", async (nothing) =>
            {
                try
                {
                    await DisplayAlert("消息", "IMEI码错误或者不存在于服务器，请确认OBD有插在车上", "OK");
                }
                catch (Exception)
                {
                }
            });

           //判断注册何种方式
            if(CommonClass.isSecondReg && CommonClass.CheckProperties("qicheid"))
            {
                // GetQiche is async void, so it returns at its first await and
                // SetItemEnable(false) below runs before the vehicle fields are filled and locked.
                GetQiche();
            }
 

            //注册成功后的回调
            MessagingCenter.Subscribe<RegCarinfoViewModel, string>(this, "RegCarinfo", async (sender, arg) => 
            {

                // Results are compared as strings: "0", "-1" and "-2" map to specific messages,
                // "1" means success, and any other value gets the same message as "-2".
                if (arg == "0")
                    await DisplayAlert("消息提醒", "无效用户", "OK");
                else if (arg == "-1")
                     await DisplayAlert("消息提醒", "参数类型或者网络异常", "OK");
                else if (arg == "-2")
                     await DisplayAlert("消息提醒", "更新失败", "OK");
                else if (arg=="1")
                {
                    // DisplayAlert with accept and cancel buttons returns true only when the first
                    // button is chosen.
                    bool isScan=await DisplayAlert("消息", "注册成功，请确保盒子插在车上并启动汽车，是否执行汽车检测以完成绑定", "是", "否");

                    CommonClass.needScantobind = isScan;

                    var main = new MainSinglePage();
                    NavigationPage.SetHasNavigationBar(main, false);
                    // Replacing the main page with a new NavigationPage discards this page and its
                    // back stack.
                    App.SetMainPage(new NavigationPage(main));

                }
                else
                    await DisplayAlert("消息提醒", "更新失败", "OK");          


            });
            // The fields start disabled and grey until InputtoEnable accepts an IMEI.
            SetItemEnable(false);
        }

        /// <summary>
        /// State backing ITapLock; TaptoBack uses it through AcquireTapLock.
        /// </summary>
        public TapLockVars TapLockVars { get; set; }

        /// <summary>
        /// Requests "getqiche?isspec=1", appending "&amp;id=" plus the stored id when that id is
        /// non-empty, so an id of "42" gives "getqiche?isspec=1&amp;id=42". The response is a
        /// FormatRows envelope whose Data is turned to text and parsed a second time as a Qiche.
        /// Any failure, whether network, parse or null Data, ends in the error toast.
        /// </summary>
        private async void GetQiche()
        {
            try
            {

                if(CommonClass.CheckProperties("qicheid"))
                {

                               using HttpClient client = new HttpClient(new NativeMessageHandler());
                               client.BaseAddress = new Uri("https://cloud.carservice.example/vehicle/");

                               var id = (string)Application.Current.Properties["qicheid"];

                               var response = await client.GetAsync(string.IsNullOrEmpty(id) ? "getqiche?isspec=1" : "getqiche?isspec=1&id="+ id);

                               // The response is awaited, but its body is read synchronously
                               // through Result.
                               string content = response.Content.ReadAsStringAsync().Result;

                               var data = JsonConvert.DeserializeObject<FormatRows>(content);

                               var qiche = JsonConvert.DeserializeObject<Qiche>(data.Data.ToString());

                               Brand.Text = qiche.brandname;

                               Series.Text = qiche.seriesname;

                               Style.Text = qiche.stylename;

                               Chepai.Text = qiche.chepaino;

                               // Brand, series, plate and prefix picker are locked so the existing
                               // vehicle's identity cannot be edited here.
                               Brand.IsEnabled = false;

                               Series.IsEnabled = false;

                               Chepai.IsEnabled = false;

                               PrePicker.IsEnabled = false;
                }

            }
            catch (Exception)
            {
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
        }

        /// <summary>
        /// This handler does nothing, so the tap it receives has no effect.
        /// </summary>
        private void ClicktoDisable(object sender, EventArgs e)
        {
            return;
        }
     

        void TaptoBack(object sender, EventArgs e)
        {
         
            // On a second registration, back resets the root to MainSinglePage instead of popping.
            if(CommonClass.isSecondReg)
            {
                var main = new MainSinglePage();
                NavigationPage.SetHasNavigationBar(main, false);
                App.SetMainPage(new NavigationPage(main));
                return;
              }
          
             // When the tap lock cannot be acquired, the handler returns without popping.
             if (!this.AcquireTapLock())
                return;

            Navigation.PopAsync();
        }
 

        /// <summary>
        /// The scan icon and label are highlighted while the reader is open, and are restored on
        /// success, on failure and in the catch.
        /// </summary>
        async void TaptoScan(object sender, EventArgs e)
        {
            try
            {

                imagesaomiao.Source = "home_gree26x26.png";
                lblsaomiao.TextColor = Color.FromHex("#0ab37b");

                IBarCodes barcodes = BarCodes.Instance;
                BarCodeResult result = await barcodes.Read();
             
                if(!result.Success)
                {
                    await DisplayAlert("消息", "没办法获取二维码的值，请手动输入IMEI码", "OK");
                }
                else
                {
                    // Only a successful read overwrites the IMEI entry; a failed read leaves it
                    // unchanged.
                    Imei.Text = result.Code;
                }

                imagesaomiao.Source = "home_suomao26x26.png";
                lblsaomiao.TextColor = Color.Black;

            }
            catch (Exception)
            {
                imagesaomiao.Source = "home_suomao26x26.png";
                lblsaomiao.TextColor = Color.Black;
                await DisplayAlert("消息", "没办法获取二维码的值，请手动输入IMEI码", "OK");
            }
       
        }

        void FocusetoDirect(object sender, EventArgs e)
        {

            // Pushes the selection page built by ViewFactory; its choices come back through the
            // Brand, Series and Style messages.
            Navigation.PushAsync(ViewFactory.CreatePage<SelectRegVehicleViewModel, Page>());
        }

        void ChangetoLight(object sender, EventArgs e)
        {

            // Uppercases the plate before the check, so "abc" becomes "ABC"; a null plate becomes
            // empty.
            Chepai.Text = string.IsNullOrEmpty(Chepai.Text) ? string.Empty : Chepai.Text.ToUpper();

            if (string.IsNullOrEmpty(Chepai.Text) || string.IsNullOrEmpty(Brand.Text) || string.IsNullOrEmpty(Series.Text) || string.IsNullOrEmpty(Style.Text))
            {

                btnPost.BackgroundColor = Color.FromHex("#EAEAEA");
                btnPost.IsEnabled = false;
            }
            else
            {
                btnPost.BackgroundColor = Color.FromHex("#0060ad");
                btnPost.IsEnabled = true;
            }
        }

        void SelecttoFill(object sender, EventArgs e)
        {

            // Replaces the whole plate text with the chosen prefix rather than prepending it.
            Chepai.Text = PrePicker.Items[PrePicker.SelectedIndex];
        }

        void TaptoMainPage(object sender, EventArgs e)
        {

            // The page is replaced only when a USER_ID property is stored; otherwise the tap has
            // no effect.
            if (CommonClass.CheckProperties("USER_ID"))
            {

                var main = new MainSinglePage();

                NavigationPage.SetHasNavigationBar(main, false);

                App.SetMainPage(new NavigationPage(main));

            }
            else
            {
                return;
            }
        }

     
        /// <summary>
        /// The sender must be an Entry. Only text of exactly 15 characters triggers the lookup; any
        /// other length disables the fields again.
        /// </summary>
        async void InputtoEnable(object sender, EventArgs e)
        {
            try
            {

                var imei = (Entry)sender;

                if (imei.Text.Length == 15)
                {

                    using HttpClient client = new HttpClient(new NativeMessageHandler());
                    client.BaseAddress = new Uri("https://open.carservice.example/");
               
                    var response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=Gettboxbyimei&imei=" + imei.Text);

                    string content = response.Content.ReadAsStringAsync().Result;
                    int code;

                    // A bare integer body, for example "0", means no device record was found. In
                    // that case the fields are still enabled, an empty RegVehicleModel is stored
                    // and a warning toast is shown.
                    if (int.TryParse(content, out code))
                    {

                          SetItemEnable(true);
                        Application.Current.Properties["RegVehicleModel"]=new RegVehicleModel();

                        App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Warning, "警告消息", "无法确认这个IMEI码是否正确，不过你可以进行下一步!");
                    }
                    else
                    {

                        // Otherwise the body is a JSON list and its first element is both stored
                        // and used for prefill. An empty list makes item null, so reading
                        // brandname throws and the catch shows the connection-error toast.
                        var list = JsonConvert.DeserializeObject<List<RegVehicleModel>>(content);

                        Application.Current.Properties["RegVehicleModel"]= list.FirstOrDefault();

                        var item = list.FirstOrDefault();
                        Brand.Text = item.brandname;

                        Series.Text = item.seriesname;

                        Style.Text = item.stylename;

                        Chepai.Text = item.chepaino;

                        SetItemEnable(true);

                        App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Success, "消息提醒", "IMEI码检验成功,可以继续下一步!");

                    }
                    // A still-empty plate defaults to the first prefix, with the picker selection
                    // kept in step.
                    if (string.IsNullOrEmpty(Chepai.Text))
                    {

                        PrePicker.SelectedIndex = 0;
                        Chepai.Text = PrePicker.Items[0];
                    }

                }
                else {

                    SetItemEnable(false);
                }


            }
            catch (Exception)
            {
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }


        }

        /// <summary>
        /// Computes the submit-button state from the four required fields first, then enables or
        /// greys brand, series, style, picker and plate together.
        /// </summary>
        void SetItemEnable(bool isEnable)
        {

            if (string.IsNullOrEmpty(Chepai.Text) || string.IsNullOrEmpty(Brand.Text) || string.IsNullOrEmpty(Series.Text) || string.IsNullOrEmpty(Style.Text))
            {

                btnPost.BackgroundColor = Color.FromHex("#EAEAEA");
                btnPost.IsEnabled = false;
            }
            else
            {
                btnPost.BackgroundColor = Color.FromHex("#0060ad");
                btnPost.IsEnabled = true;
            }

            Brand.IsEnabled = isEnable;

            Series.IsEnabled = isEnable;

            Style.IsEnabled = isEnable;

            PrePicker.IsEnabled = isEnable;

            Chepai.IsEnabled = isEnable;

            if (isEnable)
            {

                Brand.BackgroundColor = Color.Transparent;

                Series.BackgroundColor = Color.Transparent;

                Style.BackgroundColor = Color.Transparent;

                PrePicker.BackgroundColor = Color.Transparent;

                Chepai.BackgroundColor = Color.Transparent;

                // The button is forced on here only so that the ChangetoLight call below can turn
                // it off again.
                btnPost.BackgroundColor = Color.FromHex("#0060ad");

                btnPost.IsEnabled = true;

                ChangetoLight(Chepai, EventArgs.Empty);//必填项有空的仍不能提交
            }

            else
            {

                // When disabled, every field and the submit button are greyed, whatever their
                // contents.
                Brand.BackgroundColor = Color.FromHex("#EAEAEA");

                Series.BackgroundColor = Color.FromHex("#EAEAEA");

                Style.BackgroundColor = Color.FromHex("#EAEAEA");

                PrePicker.BackgroundColor = Color.FromHex("#EAEAEA");

                Chepai.BackgroundColor = Color.FromHex("#EAEAEA");

                btnPost.BackgroundColor = Color.FromHex("#EAEAEA");

                btnPost.IsEnabled = false;
            }
        }

    }
}

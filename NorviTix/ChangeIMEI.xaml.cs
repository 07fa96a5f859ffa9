/*
 * A modal page that rebinds a device identifier to the signed-in user through the remote Rebind
 * API. The constructor subscribes to an "IMEI" message from VehiclePage that prefills the entry.
 * The bind handler checks the entry, asks for confirmation and sends the request. On a positive
 * integer reply it stores the new value, resets tboxid, broadcasts "IMEIChange" and closes the
 * modal. The back tap removes the subscription and closes the modal, guarded by the tap lock.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;

namespace NorviTix
{
    public partial class ChangeIMEI : ContentPage, ITapLock
    {
        public ChangeIMEI()
        {
            InitializeComponent();
            // Lets VehiclePage push the current value into the entry after this page is built;
            // TaptoBack removes this subscription.
            MessagingCenter.Subscribe<VehiclePage, string>(this, "IMEI", (sender, args) =>
            {
                IMEI.Text = args;
            });
        }
        public TapLockVars TapLockVars { get; set; }
        async void ClicktoBind(object sender, EventArgs e)
        {
            // Disabling the button for the whole operation stops repeated taps from starting
            // overlapping requests; it is re-enabled at the end of the method.
            btnBind.IsEnabled = false;
            if (!string.IsNullOrEmpty(IMEI.Text))
            {
                // Only the length is checked here, so any 15-character text reaches the server as
                // typed.
                if (IMEI.Text.Length == 15)
                {
                    try
                    {
                        bool isConfirm = await DisplayAlert("警告", "重新绑定可能导致你之前的行车数据无法看到，是否继续？", "是", "否");
                        if (isConfirm)
                        {
                            using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                            httpClient.BaseAddress = new Uri("http://open.dalnetia.cn/");
                            string qicheid = "";
                            // When no qicheid is stored, "0" is sent in its place.
                            if(CommonClass.CheckProperties("qicheid"))
                            {
                                qicheid = Application.Current.Properties["qicheid"].ToString();
                            }
                            else
                            {
                                qicheid = "0";
                            }
                            // USER_ID must already be in Application.Current.Properties; if it is
                            // missing, the dictionary indexer throws, the catch below ends the
                            // attempt, and the page stays open.
                            var response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=Rebind&Userid=" + Application.Current.Properties["USER_ID"] + "&Qicheid=" + qicheid + "&IMEI=" + IMEI.Text);
                            var status = response.Content.ReadAsStringAsync().Result;
                            int result = 0;
                            // The reply body is expected to be an integer: a value above zero
                            // means success, while zero, a negative number or non-numeric text all
                            // show the same failure alert.
                            if (int.TryParse(status, out result))
                            {
                                if (result > 0)
                                {
                                    await DisplayAlert("消息", "绑定成功", "OK");
                                    Application.Current.Properties["IMEI"] = IMEI.Text;
                                    // The stored tboxid is reset to null once the identifier
                                    // changes.
                                    App.SetProperties("tboxid", null);
                                    // Subscribers receive the new value before the modal is
                                    // closed.
                                    MessagingCenter.Send(this, "IMEIChange", IMEI.Text);
                                    await Navigation.PopModalAsync();
                                }
                                else
                                {
                                    await DisplayAlert("消息", "绑定失败", "OK");
                                }
                            }
                            else
                            {
                                await DisplayAlert("消息", "绑定失败", "OK");
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                    }
                }
                else
                {
                    await DisplayAlert("消息", "IMEI格式不正确，请重新检查是否是15位纯数字", "OK");
                    IMEI.Focus();
                }
            }
            else
            {
                await DisplayAlert("消息", "IMEI不能为空", "OK");
            }
            btnBind.IsEnabled = true;
        }
        async void TaptoBack(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // Removing the subscription before popping means this page receives no more IMEI
                // messages after leaving this way.
                MessagingCenter.Unsubscribe<VehiclePage, string>(this, "IMEI");
                await Navigation.PopModalAsync();
            }
        }
    }
}

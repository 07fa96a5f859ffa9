/*
 * Shows driving data for the vehicle whose qicheid is stored in application properties. A web view
 * shows either its position or a selected trip's trace, and labels show the day's mileage, driving
 * time, fuel value and a figure derived from it. The day shown is kept as a month-day label plus
 * the separate year field. Every day change (previous, next or picker) updates both, reloads the
 * totals through GetTboxSum and broadcasts SwitchDate. While the page is visible, it listens on
 * the WebView message for trip view models, which load that trip's trace and replace the labels
 * and the item opened by the detail tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorviTix.Views;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using NorviTix.Models;

namespace NorviTix
{
    public partial class TraceDetail : ContentPage,ITapLock
    {
        /// <summary>
        /// Either 0 or 1, toggled by the map button; it is read only when the next trip trace URL
        /// is built, so toggling does not reload the current view.
        /// </summary>
        int isAddMaker = 0;
        int year = DateTime.Now.Year;//lblDate 只显示月日，年份记在这里
        /// <summary>
        /// Each GetTboxSum call increments this, so a response for a day the user has already left
        /// can be recognised and dropped.
        /// </summary>
        int sumcount = 0;
        /// <summary>
        /// The trip opened by TaptoDetail; it is set by the WebView message and cleared whenever a
        /// day's totals start loading.
        /// </summary>
        public ViewModels.XingChengViewModel xitem;

        public TraceDetail()
        {
            InitializeComponent();
            if (CommonClass.CheckProperties("qicheid"))
            {
                webView.Source = "http://telematics.example/vehicle/MobileCarPosition?qicheid=" + App.Current.Properties["qicheid"];
            }
            lblDate.Text = DateTime.Now.Month + "月" + DateTime.Now.Day + "日";
            // Loads today's totals; without a stored qicheid, the web view keeps its XAML source
            // and no totals load.
            GetTboxSum(lblDate.Text);
        }

        //只在显示时订阅，离开后不再响应
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unlike GetTboxSum, a failed parse here leaves the previous time and average text in
            // place instead of showing "/". A message arriving after GetTboxSum cleared xitem sets
            // a trip again.
            MessagingCenter.Subscribe<ViewModels.XingChengViewModel>(this, "WebView", (sender) => {
                webView.Source = "http://telematics.example/vehicle/MobileCarTrace?xingchengid=" + sender.xingchengid + "&isaddmaker=" + isAddMaker;
                lblkm.Text = sender.licheng;
                int time;
                if (int.TryParse(sender.xingshitime, out time))
                {
                    lbltime.Text = CommonClass.FormatesecTime(time);
                }
                lbltotal.Text = sender.penyou;
                double penyou;
                if (double.TryParse(sender.penyou, out penyou))
                {
                    lblaverage.Text = (7 * penyou).ToString();
                }
                xitem = sender;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so the page stops reacting to trip
            // messages while hidden.
            MessagingCenter.Unsubscribe<ViewModels.XingChengViewModel>(this, "WebView");
        }

        public TapLockVars TapLockVars { get; set; }

        private void Init(string id)
        {
            webView.Source = "http://telematics.example/vehicle/MobileCarPosition";
        }

        private void TaptoPre(object sender, EventArgs e)
        {
            // Stepping back from the first day of a year gives the previous year, which is why
            // year is reassigned from the result.
            var currentTime = GetCurrentDate().AddDays(-1);
            year = currentTime.Year;
            lblDate.Text = currentTime.Month + "月" + currentTime.Day + "日";
            GetTboxSum(lblDate.Text);
            // Subscribers to SwitchDate receive the new month-day label text.
            MessagingCenter.Send<TraceDetail, string>(this, "SwitchDate", lblDate.Text);
        }

        private void TaptoFor(object sender, EventArgs e)
        {
            var currentTime = GetCurrentDate().AddDays(1);
            year = currentTime.Year;
            lblDate.Text = currentTime.Month + "月" + currentTime.Day + "日";
            GetTboxSum(lblDate.Text);
            MessagingCenter.Send<TraceDetail, string>(this, "SwitchDate", lblDate.Text);
        }

        private void TaptoDate(object sender, EventArgs e)
        {
            // Seeds the picker with the day shown, then focuses it to open the picker.
            datePicker.Date = GetCurrentDate();
            datePicker.Focus();
        }

        private void SelecttoHide(object sender, EventArgs e)
        {
            dateLayout.IsVisible = false;
            // The picker's year replaces the stored one, so choosing a day in another year keeps
            // GetCurrentDate consistent.
            year = datePicker.Date.Year;
            lblDate.Text = datePicker.Date.Month + "月" + datePicker.Date.Day + "日";
            GetTboxSum(lblDate.Text);
            MessagingCenter.Send<TraceDetail, string>(this, "SwitchDate", lblDate.Text);
        }

        /// <summary>
        /// Rebuilds the full date from the label and year: "M月d日" becomes "M-d", then "yyyy-M-d",
        /// which DateTime.Parse reads; a label in any other shape makes Parse throw.
        /// </summary>
        internal DateTime GetCurrentDate()
        {
            string currentDate = lblDate.Text.Replace("月", "-").Replace("日", string.Empty);
            currentDate = year +"-"+ currentDate;
            return DateTime.Parse(currentDate);
        }

        private async void TaptoBack(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                await this.Navigation.PopAsync();
            }
        }

        private void ClicktoTransform(object sender, EventArgs e)
        {
            if (btnMap.Text == "开")
            {
                btnMap.Text = "关";
                btnMap.BackgroundColor = Color.Silver;
                isAddMaker = 0;
                return;
            }
            btnMap.Text = "开";
            btnMap.BackgroundColor = Color.Green;
            isAddMaker = 1;
        }

        private async void GetTboxSum(string date)
        {
            // Captures this call's number; if another call starts during the await, the two values
            // differ afterwards.
            var count = ++sumcount;
            try
            {
                // Cleared first, so the detail tap does nothing until a new trip message arrives
                // for this day.
                xitem = null;
                if (CommonClass.CheckProperties("qicheid"))
                {
                    date = date.Replace("月", "-").Replace("日", string.Empty);
                    var begin = DateTime.Parse(year + "-" + date);
                    // The query covers the chosen day up to the start of the next one, and the
                    // dates are sent without zero padding.
                    var end = begin.AddDays(1);
                    using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    client.BaseAddress = new Uri("http://telematics.example/vehicle/");
                    //接口调用
                    var qicheid = App.Current.Properties["qicheid"];
                    var response = await client.GetAsync("GetTboxXingchengsumData?isspec=1&qicheid=" + qicheid + "&starttime=" + begin.Year + "-" + begin.Month + "-" + begin.Day + "&endtime=" + end.Year + "-" + end.Month + "-" + end.Day);
                    if (count != sumcount)//已切换到别的日期
                        return;
                    // The body is parsed as a FormatRows wrapper, whose rows are turned back into
                    // text and parsed again into a list; only the first entry is shown.
                    var response_body = response.Content.ReadAsStringAsync().Result;
                    var deserialized = JsonConvert.DeserializeObject<FormatRows>(response_body);
                    //转化
                    var result = JsonConvert.DeserializeObject<List<TboxXingchengsum>>(deserialized.rows.ToString());
                    TboxXingchengsum infor = result.FirstOrDefault();
                    lblkm.Text = infor.totallicheng;
                    int time;
                    if (int.TryParse(infor.totalxingshitime, out time))
                    {
                        lbltime.Text = CommonClass.FormatesecTime(time);
                    }
                    else
                    {
                        // Shows "/" in place of a driving time that is not an integer number of
                        // seconds.
                        lbltime.Text = "/";
                    }
                    lbltotal.Text = infor.totalpenyou;
                    double penyou;
                    if (double.TryParse(infor.totalpenyou, out penyou))
                    {
                        lblaverage.Text = (7 * penyou).ToString();
                    }
                    else
                    {
                        lblaverage.Text = "/";
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in the request or parsing blanks all four labels with "/", but only
                // if no newer day has been requested since.
                if (count == sumcount)
                    lblkm.Text = lbltime.Text = lbltotal.Text = lblaverage.Text = "/";
            }
            
        }

        private void TaptoDetail(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // The detail page is pushed modally only when a trip has arrived since the last
                // reload; the push is not awaited.
                if(xitem != null)
                {
                    Navigation.PushModalAsync(new ActionsDetail(xitem));
                }
            }
        }

    }
}

/*
 * Loads one day's trips for one box and exposes them as XingChengList; each trip view model then
 * fetches its own GPS points. The list loads for today at construction, and again for any date a
 * TraceDetail page bound to this instance sends with "SwitchDate". Each load is numbered so only
 * the latest reply is kept. A failure shows an error toast and yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NorviTix.Models;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    //一天的行程列表
    public class XingChengListViewModel : ViewModel
    {
        private List<XingChengViewModel> _xingChengList;
        private bool _isLoading;
        private string tboxid;
        /// <summary>
        /// Number of the most recent Firstload call; replies from older calls are dropped.
        /// </summary>
        private int loadcount = 0;

        public XingChengListViewModel(string tboxid)
        {
            this.tboxid = tboxid;
            Firstload(DateTime.Now);
            //切换日期（"M月d日"）
            MessagingCenter.Subscribe<TraceDetail, string>(this, "SwitchDate", (sender, arg) =>
            {
                // Only the detail page bound to this instance can switch its date, and the date is
                // read from the page, not from the message argument.
                if (sender.BindingContext == this)
                {
                    Firstload(sender.GetCurrentDate());
                }
            });
        }

        async void Firstload(DateTime day)
        {
            // E.g. day A starts as call 1 and day B as call 2. If A's reply arrives last, 1 != 2
            // and it is dropped, so the list shows B.
            var count = ++loadcount;
            var list = await GetData(day);
            if (count != loadcount)
                return;
            XingChengList = list;
            // Also stores the list in a shared static on CommonClass, so each accepted load
            // overwrites it for other readers.
            CommonClass.ListXingCheng = list;
        }

        async Task<List<XingChengViewModel>> GetData(DateTime day)
        {
            try
            {
                // Set per call and cleared in finally; overlapping calls share this one flag.
                isLoading = true;
                // Dates go out as year-month-day without zero padding, and the end is the next
                // calendar day, so AddDays handles month and year roll-over.
                var end = day.AddDays(1);
                using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                client.BaseAddress = new Uri("http://cloud.fleet-service.example/vehicle/");
                var response = await client.GetAsync("GetMobileCarTraceData?isspec=1&tboxid=" + tboxid
                    + "&starttime=" + day.Year + "-" + day.Month + "-" + day.Day + "&endtime=" + end.Year + "-" + end.Month + "-" + end.Day);
                var content = await response.Content.ReadAsStringAsync();
                var rows = JsonConvert.DeserializeObject<FormatRows>(content);
                // rows.rows holds the trip array; it is turned back into text and parsed as
                // XingCheng items. A null rows throws and lands in the catch.
                var result = JsonConvert.DeserializeObject<List<XingCheng>>(rows.rows.ToString());
                return result.Select(n => new XingChengViewModel(n)).ToList();
            }
            catch (Exception)
            {
                // Any failure shows a toast and returns an empty list, which Firstload still
                // applies if this was the latest call.
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
                return new List<XingChengViewModel>();
            }
            finally
            {
                isLoading = false;
            }
        }

        public List<XingChengViewModel> XingChengList
        {
            get { return _xingChengList; }
            set { SetProperty(ref _xingChengList, value); }
        }

        public bool isLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
    }

    //一个行程
    public class XingChengViewModel : ViewModel
    {
        /// <summary>
        /// Copies one trip's fields for display and starts loading the trip's GPS points straight
        /// away.
        /// </summary>
        public XingChengViewModel(XingCheng item)
        {
            xingchengid = item.xingchengid;
            licheng = item.licheng;
            xingshitime = item.xingshitime;
            penyou = item.penyou;
            starttime = item.starttime;
            endtime = item.endtime;
            totaltime = item.totaltime;
            average = item.average;

            // A tap sends "WebView" with this trip as the sender; the subscriber does any
            // navigation.
            NavigateToDetail = new Command(() => { MessagingCenter.Send(this, "WebView"); });
            // Not awaited, so the constructor returns before listGps is set, and listGps raises no
            // change notification when it arrives.
            GetGps();
        }

        //行程的Gps点
        async void GetGps()
        {
            try
            {
                using var client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                client.BaseAddress = new Uri("http://api.example/Vehicle/");
                var response = await client.GetAsync("GetMobileGpsXingcheng?isspec=1&xingchengid=" + xingchengid);
                var content = await response.Content.ReadAsStringAsync();
                var rows = JsonConvert.DeserializeObject<FormatRows>(content);
                // listGps stays null if the request or parsing fails, because the catch swallows
                // every exception.
                listGps = JsonConvert.DeserializeObject<List<TboxGps>>(rows.Data.ToString());
            }
            catch (Exception)
            {
            }
        }

        public System.Windows.Input.ICommand NavigateToDetail { get; private set; }
        public string xingchengid { get; set; }
        public string licheng { get; set; }
        public string xingshitime { get; set; }
        public string penyou { get; set; }
        public string starttime { get; set; }
        public string endtime { get; set; }
        public string totaltime { get; set; }
        public string average { get; set; }
        public List<TboxGps> listGps { get; set; }
    }
}

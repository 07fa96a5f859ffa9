/*
 * Pages through the device's command history from the remote API, ten rows per request, and
 * exposes the accumulated rows as ScanList for binding. The first page loads once, when ScanPage
 * sends "Firstload". After that, the NavigateLoadmore command fetches the next page and appends
 * it. isLoadmore turns false when a page is empty or shorter than ten rows, or when the first load
 * fails. A failed later page rolls globalpage back so that page is requested again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorviTix.Models;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    public class ScanListViewModel : ViewModel
    {
        private List<ScanViewModel> _scanList;
        private IList<ScanViewModel> tmpList;
        /// <summary>
        /// Number of the last page requested; it starts at 1 because Firstload always fetches page
        /// 1.
        /// </summary>
        private int globalpage = 1;
        private CancellationTokenSource cts;
        private bool _isLoading;
        private bool _isLoadmore = true;
        public ScanListViewModel() : base()
        {
            MessagingCenter.Subscribe<ScanPage>(this, "Firstload", (nothing) =>
            {
                Firstload();
                // Unsubscribing inside the handler makes Firstload run at most once per view model
                // instance.
                MessagingCenter.Unsubscribe<ScanPage>(this, "Firstload");
            });

            NavigateLoadmore = new Command((nothing) => navigateLoadmore());
        }
        public System.Windows.Input.ICommand NavigateLoadmore { get; private set; }
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
        }
        async void Firstload()
        {
            ScanList = await GetData(1);
            if (ScanList != null)
            {
                // Ten is the Pagesize sent in GetData, so a shorter first page means no further
                // pages; for example, 7 rows leaves load-more off.
                if (ScanList.Any() == false || ScanList.Count() < 10)
                {
                    isLoadmore = false;
                }
            }
            else
            {
                // A null result means the request failed, so load-more is switched off instead of
                // retried.
                isLoadmore = false;
            }
        }
        async void navigateLoadmore()
        {
            isLoading = true;
            if (cts != null)
                cts.Cancel();
            globalpage++;
            tmpList = await GetData(globalpage);
            if (tmpList != null && tmpList.Any() == true)
            {
                // ScanList is replaced with a new list instead of being mutated, so SetProperty
                // sees a different reference and raises the change notification.
                ScanList = ScanList.Concat(tmpList).ToList();
                if (tmpList.Count() < 10)
                {
                    isLoadmore = false;
                }
            }
            else if (tmpList == null)//加载失败，下次再加载这一页
            {
                globalpage--;
            }
            else
            {
                // An empty page means the end of the history, either because the server sent no
                // rows or because it replied "0" or "-1".
                isLoadmore = false;
            }
        }

        async Task<List<ScanViewModel>> GetData(int page)
        {
            try
            {
                isLoading = true;
                cts = new CancellationTokenSource();
                using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://open.dalnetia.cn/");
                var response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=GetCommandHistory&tboxid=" + Application.Current.Properties["tboxid"] + "&Pagesize=10&Page=" + page);
                // isLoading is cleared as soon as the response arrives, before the body is parsed.
                isLoading = false;
                var status = response.Content.ReadAsStringAsync().Result;
                // A body of "0" or "-1" becomes an empty list, which callers treat as the end of
                // the data. Any other body is parsed as an object whose rows member is
                // re-serialized to text and parsed again as a list of Scan.
                if (status != "0" && status != "-1")
                {
                    var rows = JsonConvert.DeserializeObject<FormatRows>(status);
                    List<Scan> result = JsonConvert.DeserializeObject<List<Scan>>(rows.rows.ToString());
                    return result.Select(n => new ScanViewModel(n)).ToList();
                }
                else
                {
                    return new List<ScanViewModel>();
                }
            }
            catch (Exception e)
            {
                isLoading = false;
                // Any exception, whether from the network, the JSON parsing or a missing tboxid
                // key, lands here and returns null. That is how callers tell a failure apart from
                // an empty page.
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
                return null;
            }
        }

        public List<ScanViewModel> ScanList
        {
            get
            {
                return _scanList;
            }
            set
            {
                this.SetProperty(ref _scanList, value);
            }
        }
        public bool isLoading
        {
            get { return _isLoading; }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }
        public bool isLoadmore
        {
            get { return _isLoadmore; }
            set
            {
                SetProperty(ref _isLoadmore, value);
            }
        }

    }
}

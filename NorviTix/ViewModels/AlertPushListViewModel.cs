/*
 * The view model behind the push-message list, with four tabs indexed 0 to 3. Each tab keeps its
 * own cached list, next-page number and "more to load" flag in parallel arrays. globalmessagetype
 * holds the selected tab and is also sent as the messagetype query value, so it must be set before
 * GetData is called. Construction starts the first page load for tab 0 and wires the two commands.
 * It also subscribes to the page's "DeletePushByid" message and clears pending notifications.
 * GetData returns null on failure and an empty list when there is no data, and callers branch on
 * that difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using NorviTix.Models;
using Xamarin.Forms;
using Newtonsoft.Json;
using XLabs.Forms.Mvvm;
using System.Threading;
using ModernHttpClient;
namespace NorviTix.ViewModels
{
    public class AlertPushListViewModel : ViewModel
    {
        public AlertPushListViewModel()
        {
            Firstload();

            NavigatetoList = new Command<string>(async (value) =>
                                       {
                                           // The tab is recorded before awaiting so the request
                                           // carries this tab's type. A later tap changing it
                                           // marks this result as stale.
                                           globalmessagetype = value;
                                           isLoadmore = true;
                                           int index;
                                           if (int.TryParse(value, out index))
                                           {
                                               // A null cache entry covers both a tab never opened
                                               // and one whose earlier load failed, so a failed tab
                                               // retries on the next visit.
                                               if (Jpusharray[index] == null) //不存在
                                               {
                                                   Jpusharray[index] = await GetData(1);
                                                   // A full page of 10 items, matching Pagesize=10,
                                                   // suggests another page may exist; fewer means the
                                                   // tab is exhausted.
                                                   boolmorearray[index] = Jpusharray[index] != null && Jpusharray[index].Count >= 10;
                                               }
                                               // If the user switched tabs during the await, the
                                               // result stays cached but is not shown.
                                               if (globalmessagetype != value) return;//已切换到别的标签
                                               JpushList = Jpusharray[index];
                                               isLoadmore = boolmorearray[index];
                                           }
                                       });
            NavigateLoadmore = new Command(async (object nothing) =>
                                               {
                                                   isLoading = true;
                                                   if (cts != null)
                                                   {
                                                       cts.Cancel();
                                                   }
                                                   int index;
                                                   if (int.TryParse(globalmessagetype, out index))
                                                   {
                                                       // The page number is advanced before fetching. For
                                                       // example, tab 2 at page 1 requests page 2; a
                                                       // failure decrements it back to 1 so the same page
                                                       // is requested next time.
                                                       pagearray[index]++;
                                                       tmpList = await GetData(pagearray[index]);
                                                       if (tmpList != null && tmpList.Any())
                                                       {
                                                           //动态加载并组合到一起
                                                           Jpusharray[index] = Jpusharray[index].Concat(tmpList).ToList();
                                                           // The loaded page is still cached when the user has
                                                           // moved to another tab, but it only replaces the
                                                           // visible list if its tab is current.
                                                           if (globalmessagetype == index.ToString())
                                                               JpushList = Jpusharray[index];
                                                       }
                                                       else if (tmpList == null)//加载失败，下次再加载这一页
                                                       {
                                                           pagearray[index]--;
                                                       }
                                                       else//无数据说明已经加载完。
                                                       {
                                                           boolmorearray[index] = false;
                                                           if (globalmessagetype == index.ToString())
                                                               isLoadmore = false;
                                                       }
                                                   }
                                               });
            MessagingCenter.Subscribe<AlertPushList, string>(this, "DeletePushByid", (sender, arg) =>
           {
               DeletePushByid(arg);
           });
            DependencyService.Get<IXFNotifications>().CleanNotification();

        }

        //公共变量
        private IList<jpushmessage> _jpushList;
        /// <summary>
        /// Holds the last load-more page between the fetch and the merge.
        /// </summary>
        private IList<jpushmessage> tmpList;
        private bool _isLoading;
        CancellationTokenSource cts;
        private bool _isLoadmore = true;
        private string globalmessagetype = "0";//全局
        /// <summary>
        /// Per-tab state, indexed by the numeric tab value; tab values outside 0 to 3 would index
        /// past these arrays.
        /// </summary>
        private bool[] boolmorearray = new bool[4] { true, true, true, true };
        private int[] pagearray = new int[4] { 1, 1, 1, 1 };
        private IList<jpushmessage>[] Jpusharray = new IList<jpushmessage>[4];

        #region 命令构造器
        //一级切换标签
        public ICommand NavigatetoList { get; private set; }
        //二级加载
        public ICommand NavigateLoadmore { get; private set; }
        #endregion

        #region 方法
        //首次加载第一个标签的首页
        private async void Firstload()
        {
            // Runs from the constructor without being awaited, so the list fills in after
            // construction finishes.
            Jpusharray[0] = await GetData(1);
            if (Jpusharray[0] != null && Jpusharray[0].Any())
            {
                JpushList = Jpusharray[0];
                // Fewer than 10 items on page 1 means nothing more to page through; an empty or
                // failed result also disables loading more.
                if (Jpusharray[0].Count() < 10)
                {
                    boolmorearray[0] = isLoadmore = false;
                }
            }
            else
            {
                boolmorearray[0] = isLoadmore = false;
            }
        }
        //加载数据方法
        private async Task<List<jpushmessage>> GetData(int page)
        {
            List<jpushmessage> tmplist;
            try
            {
                cts = new CancellationTokenSource();
                isLoading = true;
                using HttpClient httpClient = new HttpClient(new NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://pushapi.example/");
                // The user id comes from CommonClass.superuserid when nonzero, otherwise from the
                // "USER_ID" application property.
                string superuserid = "0";
                if (CommonClass.superuserid != 0)
                {
                    superuserid = CommonClass.superuserid.ToString();
                }
                else
                {
                    superuserid = Application.Current.Properties["USER_ID"].ToString();
                }
                // Only unread messages are requested (Readstatus=0), 10 per page, filtered by the
                // current tab's messagetype.
                HttpResponseMessage httpResponse = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=userpushmessageget&userid=" + superuserid + "&Readstatus=0&Pagesize=10&Page=" + page + "&messagetype=" + globalmessagetype);
                isLoading = false;
                string results = httpResponse.Content.ReadAsStringAsync().Result;
                // The server answers "0" or "-1" when there are no rows. These are turned into an
                // empty list, which callers read as "no more data".
                if (results != "0" && results != "-1")
                {
                    FormatRows tmpdata = JsonConvert.DeserializeObject<FormatRows>(results);
                    // The response is an envelope whose rows member is serialized again and then
                    // parsed as the message list.
                    List<jpushmessage> dataList = JsonConvert.DeserializeObject<List<jpushmessage>>(tmpdata.rows.ToString());
                    tmplist = dataList;
                }
                else
                {
                    tmplist = new List<jpushmessage>();
                }
            }
            catch (Exception)
            {
                isLoading = false;
                // Null tells callers the request failed, so they retry later instead of treating
                // the tab as exhausted.
                tmplist = null;
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
            return tmplist;
        }

        /// <summary>
        /// Deletes on the server first and changes local lists only when the reply is exactly "1".
        /// Any exception is swallowed, so a failed delete leaves everything unchanged and shows no
        /// message.
        /// </summary>
        private async void DeletePushByid(string id)
        {
            List<jpushmessage> mhelpList = new List<jpushmessage>();
            try
            {
                using HttpClient httpClient = new HttpClient(new NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://pushapi.example/");
                HttpResponseMessage httpResponse = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=DeleteUserPushMessage&pushid=" + id);
                string results = httpResponse.Content.ReadAsStringAsync().Result;
                if (results != "1")
                    return;
                // A new list is built rather than removing in place, so assigning JpushList raises
                // a change notification.
                foreach (var tmp in JpushList)
                {
                    if (tmp.pushid != id)
                    {
                        mhelpList.Add(tmp);
                    }
                }
                JpushList = mhelpList;
                //各标签缓存的列表也删去这一条
                for (int i = 0; i < Jpusharray.Length; i++)
                {
                    // Tabs never loaded stay null and are skipped. Every cached tab drops the id,
                    // so returning to a tab does not show the deleted message again.
                    if (Jpusharray[i] != null)
                        Jpusharray[i] = Jpusharray[i].Where(n => n.pushid != id).ToList();
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
        #region 数据绑定
        /// <summary>
        /// SetProperty from the XLabs ViewModel base stores the value and raises the change
        /// notification the bound view listens for.
        /// </summary>
        public IList<jpushmessage> JpushList
        {
            get { return _jpushList; }
            set { SetProperty(ref _jpushList, value); }
        }

        public bool isLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        /// <summary>
        /// Starts true and is set per tab from boolmorearray, so the view only offers loading more
        /// while the current tab has pages left.
        /// </summary>
        public bool isLoadmore
        {
            get { return _isLoadmore; }
            set { SetProperty(ref _isLoadmore, value); }
        }
        #endregion
    }
}

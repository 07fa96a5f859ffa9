/*
 * Drives a three-step brand, series and style picker. Construction loads brands into BrandList and
 * the grouped GroupItemList. A Brand message from a tapped row fetches that brand's series and
 * regroups. A Series message fetches styles into StyleList. A Style message stores the accumulated
 * model in Application.Current.Properties under RegVehicleModel, where RegCarinfoViewModel reads
 * it. The level field tracks the current step, which picks both the request in GetData and the
 * filter the search command uses. isBrand, isSeries and isStyle mark the active step for binding.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using XLabs.Platform.Services;

namespace NorviTix.ViewModels
{
   public class SelectRegVehicleViewModel : ViewModel
    {
        #region 字段
        /// <summary>
        /// Only the brand step starts active.
        /// </summary>
        bool _isBrand = true;
        bool _isSeries;
        bool _isStyle;
        /// <summary>
        /// This model collects brandid, seriesid and styleid across the steps.
        /// </summary>
        NorviTix.Models.RegVehicleModel model = new Models.RegVehicleModel();
        ObservableCollection<GroupListRegVehicle> _allListItemGroups = new ObservableCollection<GroupListRegVehicle>();
        /// <summary>
        /// 1 is brand, 2 is series and 3 is style. Level changes only after a step's data arrives,
        /// so a search during loading still queries the previous step.
        /// </summary>
        int level = 1;
        string _keyValues;
        List<RegVehicleViewModel> _seriesList;
        List<RegVehicleViewModel> _styleList;
        /// <summary>
        /// This holds the last tapped row. GetData reads its brandid at level 2 and its seriesid at
        /// level 3, so it must be set before those calls.
        /// </summary>
        Models.RegVehicleModel param;
        #endregion 字段

        #region 构造函数
        public SelectRegVehicleViewModel()
        {
            // Firstload is async void, so the constructor registers its subscriptions before the
            // brands arrive.
            Firstload();

            if (CommonClass.CheckProperties("RegVehicleModel"))
            {
                // The saved instance is reused by reference, so later steps overwrite its ids in
                // place.
                model = (Models.RegVehicleModel)Application.Current.Properties["RegVehicleModel"];
            }

           //品牌
            MessagingCenter.Subscribe<RegVehicleViewModel, Models.RegVehicleModel>(this, "Brand", async (sender, arg) =>
             {
                 isBrand = false;
                 isSeries = true;

                 param = arg;
                 model.brandid = arg.brandid;
                 SeriesList = await GetData(2);

                 // Level is set before GroupList because GroupList reads it to key the groups by
                 // seriesnav.
                 level = 2;
                 GroupList(SeriesList);
             }, null);

            //车系
            MessagingCenter.Subscribe<RegVehicleViewModel, Models.RegVehicleModel>(this, "Series", async (sender, arg) =>
             {    
                 // Styles go only into StyleList, and GroupItemList keeps the series groups.
                 model.seriesid = arg.seriesid;

                 isSeries = false;
                 isStyle = true;

                 param = arg;
                 StyleList = await GetData(3);

                 level = 3;
             }, null);

            //款式
            MessagingCenter.Subscribe<RegVehicleViewModel, Models.RegVehicleModel>(this, "Style", (sender, arg) =>
                {
                    // Only styleid is set here; brandid and seriesid come from the earlier steps.
                    model.styleid = arg.styleid;

                    //存储汽车品牌、车系、款式
                    Application.Current.Properties["RegVehicleModel"] = model;
                }, null);

            // Each search fetches the current level's full list again and filters it, so a search
            // never narrows the previous result.
            SearchBarCommand = new Command(async (nothing) =>
            {
                if (keyValues == null) keyValues = string.Empty;//未输入时搜索全部
                List<RegVehicleViewModel> data = await GetData(level);
                List<RegVehicleViewModel> items = new List<RegVehicleViewModel>();

                if (level == 1)
                {
                    foreach (var item in data)
                    {
                        // A brand matches when its name contains the text, ignoring case, or when
                        // its brandnav equals the text. For example, "b" matches brandnav "B" and
                        // any name containing b or B. Empty text matches every row, because
                        // IndexOf("") is 0.
                        if (item.brandname.ToUpper().IndexOf(keyValues.ToUpper()) > -1 ||
                            item.brandnav.ToUpper() == keyValues.ToUpper()
                            )
                        {
                            items.Add(item);
                        }
                    }
                    BrandList = items;
                    GroupList(BrandList);
                }
                else if (level == 2)
                {
                    foreach (var item in data)
                    {
                        // Series use the same rule with seriesname and seriesnav.
                        if (item.seriesname.ToUpper().IndexOf(keyValues.ToUpper()) > -1 ||
                            item.seriesnav.ToUpper() == keyValues.ToUpper()
                            )
                        {
                            items.Add(item);
                        }
                    }
                    SeriesList = items;
                    GroupList(SeriesList);
                }
                else if (level == 3)
                {
                    foreach (var item in data)
                    {
                        // Styles match by name only and are not regrouped.
                        if (item.stylename.ToUpper().IndexOf(keyValues.ToUpper()) > -1
                            )
                        {
                            items.Add(item);
                        }
                    }
                    StyleList = items;
                }
            });
        }
        #endregion 构造函数

        #region 方法
        public async void Firstload()
        {
            BrandList = await GetData(1);

            GroupList(BrandList);
        }

        /// <summary>
        /// GroupItemList is rebuilt from scratch. Groups are titled by brandnav at level 1 and
        /// seriesnav otherwise, in first-seen order; for example, brandnavs A, B, A give group A
        /// with two rows and group B with one.
        /// </summary>
        void GroupList(List<RegVehicleViewModel> list)
        {
            GroupItemList = new ObservableCollection<GroupListRegVehicle>();

            foreach (var item in list)
            {
                GroupListRegVehicle listGroup = GroupItemList.FirstOrDefault(x => x.Title == (level == 1 ? item.brandnav : item.seriesnav));

                if (listGroup == null)
                {
                    listGroup = new GroupListRegVehicle((level == 1 ? item.brandnav : item.seriesnav))
                    {
                        item
                    };

                    GroupItemList.Add(listGroup);
                }
                else
                {
                    listGroup.Add(item);
                }
            }
        }

        /// <summary>
        /// The level parameter hides the field, so the caller picks the request. Any value other
        /// than 2 or 3 fetches brands.
        /// </summary>
        async Task<List<RegVehicleViewModel>> GetData(int level)
        {
            try
            {
                using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                client.BaseAddress = new Uri("http://vehicle-api.example/");

                string route = String.Empty;

                if (level == 2)
                {
                    route = "v1.ashx?key=" + CommonClass.openApikey + "&method=getcarseries&brandid=" + param.brandid;
                }
                else if (level == 3)
                {
                    route = "v1.ashx?key=" + CommonClass.openApikey + "&method=getcarstyle&seriesid=" + param.seriesid;
                }
                else
                {
                    route = "v1.ashx?key=" + CommonClass.openApikey + "&method=getcarbrand";
                }

                HttpResponseMessage response = await client.GetAsync(route);
                string responseText = response.Content.ReadAsStringAsync().Result;

                List<Models.RegVehicleModel> dataList = JsonConvert.DeserializeObject<List<Models.RegVehicleModel>>(responseText);
                // Each row becomes a RegVehicleViewModel whose commands publish the messages
                // handled in the constructor.
                return dataList.Select(n => new RegVehicleViewModel(n)).ToList();
            }
            catch (Exception)
            {
                // Any failure, including a reply that deserializes to null, shows a toast and
                // returns an empty list, so callers never receive null.
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
                return new List<RegVehicleViewModel>();
            }
        }
        #endregion 方法

        #region 属性
        public ObservableCollection<GroupListRegVehicle> GroupItemList
        {
            get { return _allListItemGroups; }
            set { SetProperty(ref _allListItemGroups, value);}
        }

        public bool isBrand
        {
            get { return _isBrand; }
            set { SetProperty(ref _isBrand, value); }
        }

        public bool isSeries
        {
            get { return _isSeries; }
            set { SetProperty(ref _isSeries, value); }
        }

        public bool isStyle
        {
            get { return _isStyle; }
            set { SetProperty(ref _isStyle, value); }
        }

        /// <summary>
        /// Unlike the series and style lists, this property raises no change notification.
        /// </summary>
        public List<RegVehicleViewModel> BrandList { get; set; }

        public List<RegVehicleViewModel> SeriesList
        {
            get { return _seriesList; }
            set { SetProperty(ref _seriesList, value); }
        }

        public List<RegVehicleViewModel> StyleList
        {
            get { return _styleList; }
            set { SetProperty(ref _styleList, value); }
        }

        public string keyValues
        {
            get { return _keyValues; }
            set { SetProperty(ref _keyValues, value); }
        }

        public ICommand SearchBarCommand { private set; get; }
        #endregion 属性
    }

    /// <summary>
    /// One titled group for a grouped list. Title is fixed at construction, and rows are added
    /// through the initializer or Add.
    /// </summary>
    public class GroupListRegVehicle : ObservableCollection<RegVehicleViewModel>
    {
        public string Title { get; private set; }

        public GroupListRegVehicle(string title)
        {
            this.Title = title;
        }
    }
}

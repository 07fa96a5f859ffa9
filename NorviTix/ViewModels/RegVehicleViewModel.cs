/*
 * View models for vehicle registration. RegVehicleViewModel wraps one brand, series or style row
 * and has three commands. Each command publishes the wrapped model through MessagingCenter under
 * Brand, Series or Style, and SelectRegVehicleViewModel listens for those keys.
 * RegCarinfoViewModel sends the stored selection, the user id, the plate and the IMEI as a GET
 * query. It then publishes the raw reply, or "-1" when the request fails, under RegCarinfo.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using XLabs.Platform.Services;

namespace NorviTix.ViewModels
{
    public class RegVehicleViewModel : ViewModel
    {
        #region 构造函数
        /// <summary>
        /// The display fields are copied, but the commands capture item itself. Subscribers
        /// therefore receive the original model, including qicheid, tboxid and chepaino, which are
        /// not copied here.
        /// </summary>
        public RegVehicleViewModel(Models.RegVehicleModel item)
        {
            brandid = item.brandid;
            brandname = item.brandname;
            brandnav = item.brandnav;
            seriesid = item.seriesid;
            seriesname = item.seriesname;
            seriesnav = item.seriesnav;
            styleid = item.styleid;
            stylename = item.stylename;

            //选择车品牌
            SelectBrand = new Command(() =>
            {
                // The Brand subscriber reads brandid from item and fetches that brand's series.
                MessagingCenter.Send<RegVehicleViewModel, Models.RegVehicleModel>(this, "Brand", item);
            });

            //选择车系
            SelectSeries = new Command(() =>
            {
                MessagingCenter.Send<RegVehicleViewModel, Models.RegVehicleModel>(this, "Series", item);
            });

            //选择款式
            SelectStyle = new Command(() =>
            {
                MessagingCenter.Send<RegVehicleViewModel, Models.RegVehicleModel>(this, "Style", item);
            });
        }
        #endregion 构造函数

        #region 属性
        public string brandid { get; set; }
        public string brandname { get; set; }
        public string brandnav { get; set; }
        public string seriesid { get; set; }
        public string seriesname { get; set; }
        public string seriesnav { get; set; }
        public string styleid { get; set; }
        public string stylename { get; set; }

        public Command SelectBrand { private set; get; }
        public Command SelectSeries { private set; get; }
        public Command SelectStyle { private set; get; }
        #endregion 属性
    }

    /// <summary>
    /// 登记车辆信息
    /// </summary>
    public class RegCarinfoViewModel : ViewModel
    {
        #region 构造函数
        public RegCarinfoViewModel()
        {
            // Registration proceeds only when CheckProperties("USER_ID") returns true; otherwise
            // nothing is sent and no message is published.
            PostCommand = new Command(() =>
            {
                if (CommonClass.CheckProperties("USER_ID"))
                {
                    PostRegInformation();
                }
            });
        }
        #endregion 构造函数

        #region 内部方法
        /// <summary>
        /// This method is async void, so PostCommand returns before the request ends; its outcome
        /// reaches listeners only through the RegCarinfo message.
        /// </summary>
        async void PostRegInformation()
        {
            try
            {
                // The selection is the one stored by the Style handler. If the key is missing or
                // holds another type, the outer catch swallows the exception and no message is
                // sent.
                Models.RegVehicleModel carinfo = (Models.RegVehicleModel)Application.Current.Properties["RegVehicleModel"];
                //登记汽车信息
                try
                {
                    using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                    client.BaseAddress = new Uri("http://vehicle-api.example/");
                    // A null qicheid or tboxid is replaced with "0", so a null qicheid gives
                    // &qicheid=0.
                    HttpResponseMessage response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey +
                        "&method=Gbind&v=3" +
                        "&Userid=" + Application.Current.Properties["USER_ID"] +
                        "&IMEI=" + IMEI +
                        "&Chepaino=" + Chepai +
                        "&brandid=" + carinfo.brandid +
                        "&seriesid=" + carinfo.seriesid +
                        "&styleid=" + carinfo.styleid +
                        "&qicheid=" + (carinfo.qicheid == null ? "0" : carinfo.qicheid) +
                        "&tboxid=" + (carinfo.tboxid == null ? "0" : carinfo.tboxid)
                        );
                    string responseText = response.Content.ReadAsStringAsync().Result;
                    MessagingCenter.Send<RegCarinfoViewModel, string>(this, "RegCarinfo", responseText);
                }
                catch (Exception)
                {
                    // Failures while sending or reading are reported as "-1". A non-success status
                    // code does not throw from GetAsync, so that reply body is published like any
                    // other.
                    MessagingCenter.Send<RegCarinfoViewModel, string>(this, "RegCarinfo", "-1");//参数类型或者网络异常
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion 内部方法

        #region 属性
        public Command PostCommand { private set; get; }

        /// <summary>
        /// Chepai is sent as Chepaino and IMEI is sent as IMEI.
        /// </summary>
        public string Chepai { get; set; }

        public string IMEI { get; set; }
        #endregion 属性
    }
}

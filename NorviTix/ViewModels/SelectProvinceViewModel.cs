/*
 * Loads provinces with their nested cities from a web API and exposes them as ProvinceList, with
 * one SelectCitiesViewModel per province. The constructor starts Firstload without awaiting it, so
 * ProvinceList stays null until the request finishes and SetProperty raises the change. Each
 * SelectCitiesViewModel parses its own citys JSON into CityViewModel items, so one response builds
 * the whole province-to-city tree. Failures are handled as in SelectCarnotypeViewModel: an
 * unsuccessful reason is broadcast as "error", an exception shows a toast, and either way the list
 * is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using NorviTix.Models;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    public class SelectProvinceViewModel:  ViewModel
    {
        string _keyValues;
        public SelectProvinceViewModel() {
            Firstload();
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
        }
        async void Firstload() {
            ProvinceList = await GetData();
           
        }
        public List<SelectCitiesViewModel> ProvinceList
        {
            get { return _provinceList; }
            set { SetProperty(ref _provinceList, value); }
        }
        private List<SelectCitiesViewModel> _provinceList;

        /// <summary>
        /// Get data from API
        /// </summary>
        async Task<List<SelectCitiesViewModel>> GetData() {
            try
            {
                using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://apis.haoservice.com/weizhang/citys");
                String result = (await httpClient.GetAsync("?key=YOUR_API_KEY")).Content.ReadAsStringAsync().Result;

                var rows = Newtonsoft.Json.JsonConvert.DeserializeObject<FormatRows>(result);
                if (rows.reason.ToLower() == "成功") {
                    var provinces = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Province>>(rows.result.ToString());
                    // Convert to view model
                    return provinces.Select(n => new SelectCitiesViewModel(n)).ToList();
                }
                else
                {
                    MessagingCenter.Send(this, "error", rows);
                    return null;
                }
            }
            catch (Exception ex)
            {
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
                return null;
            }
            
        }

        public string keyValues
        {
            get { return _keyValues; }
            set { SetProperty(ref _keyValues, value); }
        }

        public override void OnViewDisappearing() {
            base.OnViewDisappearing();
        }
    }

    //Citys LIST
    public class SelectCitiesViewModel : ViewModel {
        private List<CityViewModel> _cityList;
        static int i = 0;
        /// <summary>
        /// Parses item.citys by writing the untyped value back out as JSON text. A null citys
        /// throws at ToString.
        /// </summary>
        public SelectCitiesViewModel(Province item) {
            province_code = item.province_code;
            province = item.province;
            citys = item.citys;

            var cityList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<City>>(item.citys.ToString());
            // Convert to view model
            CityList = cityList.Select(n => new CityViewModel(n)).ToList();


            // Sends the province name string, not the Province object, as "Province", then sends
            // "Dismiss" with this type as the sender. SelectCities only handles "Dismiss" from
            // CityViewModel, so it does not close on this.
            SelectCitys = new Command(() => { 
                // Back to Reference Property page
                MessagingCenter.Send(this, "Province", province);
                // Dismiss select citys page
                MessagingCenter.Send(this, "Dismiss");
            });
        }

        public Command SelectCitys { get; private set; }
        public List<CityViewModel> CityList
        {
            get { return _cityList; }
            set { SetProperty(ref _cityList, value); }
        }

        public string province_code { get; set; }
        public string province { get; set; }
        public object citys { get; set; }
    }
}

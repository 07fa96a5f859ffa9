/*
 * Loads the list of car number types from a web API as soon as the view model is built. The
 * constructor starts Firstload without awaiting it, and when GetData returns, CarnotypeList is set
 * through SetProperty so bindings are notified. If the reason is not the expected success text,
 * the parsed response is broadcast as "error". An exception shows a toast instead, and in both
 * cases the list is set to null.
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
    public class SelectCarnotypeViewModel: ViewModel
    {
        public SelectCarnotypeViewModel() {
            Firstload();
        }
       async void Firstload() {
            CarnotypeList = await GetData();
        }
        public List<CarnotypeViewModel> CarnotypeList
        {
            get { return _carnotypeList; }
            set { SetProperty(ref _carnotypeList, value); }
        }
        private List<CarnotypeViewModel> _carnotypeList;
     async Task<List<CarnotypeViewModel>> GetData() {
            try
            {
                using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://apis.haoservice.com/weizhang/hpzl");
                // After the await, .Result blocks the caller until the body text has been read.
                String result = (await httpClient.GetAsync("?key=YOUR_API_KEY")).Content.ReadAsStringAsync().Result;
                var rows = Newtonsoft.Json.JsonConvert.DeserializeObject<FormatRows>(result);
                // If reason is missing, ToLower throws inside the try and the toast branch runs.
                if (rows.reason.ToLower() == "成功")
                {
                    // result holds the nested payload as an untyped value, so it is turned back
                    // into JSON text and parsed again.
                    var carnotypes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NorviTix.Models.Carnotype>>(rows.result.ToString());
                    return carnotypes.Select(n => new CarnotypeViewModel(n)).ToList();
                }
                else {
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

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using NorviTix.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Http;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    public class DangerDriveListViewModel:ViewModel
    {
        private List<DangerDriveViewModel> _dangerDriveList;
        public List<DangerDriveViewModel> DangerDriveList { get { return this._dangerDriveList; } set { SetProperty(ref this._dangerDriveList, value); } }
        private string _keyValues;
        public string keyValues { get { return this._keyValues; } set { this.SetProperty(ref this._keyValues, value); } }
        private async void Firstload()
        {
              DangerDriveList=await GetData();
        }
        public ICommand SearchBarCommand {get;private set;}

        public DangerDriveListViewModel() { 
            Firstload();
            SearchBarCommand = new Command(async obj =>
            {
              DangerDriveList= await GetData();
            });
        
        }
        private async Task< List<DangerDriveViewModel>> GetData()
        {
            List<DangerDriveViewModel> newsList = null;
            try
            {
                using var _http = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                _http.BaseAddress = new Uri("http://cloud.vehicleservice.example/vehicle/");
                var strJson = await _http.GetAsync("GetTboxalarmintimeData?isspec=1" + (string.IsNullOrEmpty(keyValues) ? "" : "&chepaino=" + keyValues));
                string jsonstr = strJson.Content.ReadAsStringAsync().Result;
                FormatRows fromatRow = JsonConvert.DeserializeObject<FormatRows>(jsonstr);
                var newsStr = JsonConvert.DeserializeObject<List<Models.DangerDrive>>(fromatRow.rows.ToString());
                newsList = newsStr.Select(n => new DangerDriveViewModel(n)).ToList();
            }
            catch (Exception)
            {
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
            return newsList;
        }
        
       
    }
}

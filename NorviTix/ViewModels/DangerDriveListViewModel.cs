/*
 * Loads a list of alarm records from a web endpoint, wraps each one in a DangerDriveViewModel and
 * publishes the list through the DangerDriveList property. The constructor starts a first load
 * without waiting for it. The search command repeats the same request, using keyValues as an
 * optional chepaino filter.
 */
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
        /// <summary>
        /// Because this is async void, the constructor returns before the list arrives, and
        /// DangerDriveList is filled later when GetData completes.
        /// </summary>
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
            List<DangerDriveViewModel> list = null;
            try
            {
                using var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://cloud.vehicleservice.example/vehicle/");
                // With keyValues empty the path is GetTboxalarmintimeData?isspec=1; with "ABC" it
                // becomes GetTboxalarmintimeData?isspec=1&chepaino=ABC.
                var response = await httpClient.GetAsync("GetTboxalarmintimeData?isspec=1" + (string.IsNullOrEmpty(keyValues) ? "" : "&chepaino=" + keyValues));
                string jsonstr = response.Content.ReadAsStringAsync().Result;
                FormatRows formatRow = JsonConvert.DeserializeObject<FormatRows>(jsonstr);
                // rows is declared as Object, so Json.NET leaves it as a JSON token, and ToString
                // turns it back into JSON text for this typed second pass.
                var dangerDrives = JsonConvert.DeserializeObject<List<Models.DangerDrive>>(formatRow.rows.ToString());
                list = dangerDrives.Select(n => new DangerDriveViewModel(n)).ToList();
            }
            catch (Exception)
            {
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
            // On any failure a toast is shown and null is returned, and both callers assign that
            // null to DangerDriveList.
            return list;
        }
        
       
    }
}

/*
 * Loads the current user's family contacts from the open service and exposes them as FamilyList
 * for binding, with isLoading set around each fetch. The constructor starts a load and subscribes
 * to "Reload" from FamilyPage, so each save or delete there triggers a new fetch. GetData maps the
 * JSON list to FamilyViewModel items. A body of "0" means no records and yields null, and so does
 * any exception, which also shows a connection error toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XLabs.Forms.Mvvm;
using System.Net.Http;
using NorviTix.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using ModernHttpClient;

namespace NorviTix.ViewModels
{
	public class FamilyListViewModel: ViewModel    
    {
        bool _isLoading;
        public bool isLoading
		{
			get { return _isLoading; }
			set { SetProperty (ref _isLoading, value); }
		}

        private IList<FamilyViewModel> _familyList;
        public IList<FamilyViewModel> FamilyList
        {
          get { return _familyList; }
          set { SetProperty(ref _familyList, value); }
        }

        public FamilyListViewModel()
		{
            // Firstload is async void, so the constructor returns before the data arrives, and
            // FamilyList stays null until then.
            Firstload();

            MessagingCenter.Subscribe<FamilyPage>(this, "Reload", (nothing) =>
            {
                Firstload();
            });
		}
			
        async void Firstload()
		{
            isLoading = true;
            FamilyList = await GetData();
            isLoading = false;
		}
		
        async Task<List<FamilyViewModel>> GetData()
        {
            try
            {
                using var client = new HttpClient(new NativeMessageHandler());
                client.BaseAddress = new Uri("http://open.service.example/");

                var response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=getpinganfamily&userid=" + Application.Current.Properties["USER_ID"]);

                string jsonStr = response.Content.ReadAsStringAsync().Result;

                if (jsonStr == "0")//返回0时，料表数为0
                {
                    // Returning null rather than an empty list leaves FamilyList null when the
                    // user has no records.
                    return null;
                }
                else
                {
                    var families = JsonConvert.DeserializeObject<List<Family>>(jsonStr);
                    return families.Select(n => new FamilyViewModel(n)).ToList();
                }
            }
            catch (Exception ex)
            {
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
            return null;
        }
    }
}

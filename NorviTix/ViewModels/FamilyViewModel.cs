/*
 * Wraps one Family record as a view model by copying its six fields and adding a NavigateToDetail
 * command.
 */
using XLabs.Forms.Mvvm;
using System.Net.Http;
using System.Windows.Input;
using NorviTix.Models;

using Xamarin.Forms;
namespace NorviTix.ViewModels
{
	public class FamilyViewModel: ViewModel    
    {

        public FamilyViewModel(Family item)
        {

            kinid = item.kinid;
            userid = item.userid;
            nickname = item.nickname;
            mobil1 = item.mobil1;
            mobil2 = item.mobil2;
            createtime = item.createtime;

            // Running the command sends a "Detail" message with this view model as the sender, and
            // whatever subscribes to that message handles the navigation.
            NavigateToDetail = new Command(() => {

                MessagingCenter.Send(this, "Detail");
            });
        }
        public ICommand NavigateToDetail { get; private set; }
        public string kinid { get; set; }
        public string userid { get; set; }
        public string nickname { get; set; }
        public string mobil1 { get; set; }
        public string mobil2 { get; set; }
        public string createtime { get; set; }
	}
}

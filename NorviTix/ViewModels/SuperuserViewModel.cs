/*
 * Wraps one superuser record for a list row and offers a command that makes it the current car.
 * The constructor copies the record's fields and builds userdetail from imei, chepaino and a bound
 * or unbound marker. Running SwitchCar stores tboxid, qicheid and chepaino as app properties and
 * sets CommonClass.superuserid. It then sends "updatemain" so subscribers can refresh.
 */
using System.Windows.Input;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using NorviTix.Models;

namespace NorviTix.ViewModels
{
    public class SuperuserViewModel : ViewModel
    {
        public SuperuserViewModel(superuser item)
        {
            USER_NAME = item.USER_NAME;
            USER_ID = item.USER_ID;
            imei = item.imei;
            chepaino = item.chepaino;
            qicheid = item.qicheid;
            tboxid = item.tboxid;
            string isbind = string.Empty;
            // Only the exact string "0" counts as unbound; a null or empty tboxid gets the bound
            // marker.
            if (tboxid == "0")
            {
                isbind = " 未绑定";
            }
            else
            {
                isbind = " 已绑定";
            }
            userdetail = "IMEI:" + imei + " 车牌:" + chepaino + "" + isbind;
            //发起网络请求，切换车辆，更换车辆后的tboxid
            SwitchCar = new Command(nothing =>
            {
                // The command reads the captured item, not this view model's properties, so later
                // edits to those properties don't change what it stores. A "0" id is stored as
                // null.
                if (item.tboxid == "0")
                {
                    App.SetProperties("tboxid", null);
                }
                else
                {
                    App.SetProperties("tboxid", item.tboxid);
                }
                if (item.qicheid == "0")
                {
                    App.SetProperties("qicheid", null);
                }
                else
                {
                    App.SetProperties("qicheid", item.qicheid);
                }
                App.SetProperties("chepaino", item.chepaino);
                CommonClass.superuserid = item.USER_ID;
                MessagingCenter.Send<SuperuserViewModel>(this, "updatemain");
            });
        }

        public ICommand SwitchCar { private set; get; }
        public string USER_NAME { get; set; }

        public int USER_ID { get; set; }
        public string imei { get; set; }
        public string chepaino { get; set; }
        public string userdetail { get; set; }
        public string qicheid { get; set; }
        public string tboxid { get; set; }

    }

}

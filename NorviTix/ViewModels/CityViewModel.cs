/*
 * Wraps one City for list binding by copying its nine string fields. It exposes SelectCity, which
 * sends the captured City as "City" and then sends "Dismiss"; SelectCities listens for "Dismiss"
 * to close.
 */
using NorviTix.Models;
using Xamarin.Forms;

namespace NorviTix.ViewModels
{
    public class CityViewModel : XLabs.Forms.Mvvm.ViewModel 
    {
        static int i = 0;
        public CityViewModel(City item) 
        {
            city_name = item.city_name;
            city_code = item.city_code;
            abbr = item.abbr;
            engine = item.engine;
            engineno = item.engineno;
            classa = item.classa;
            classno = item.classno;
            regist = item.regist;
            registno = item.registno;


            // The command parameter is ignored and the captured City is sent, so edits to this
            // view model's properties are not sent. Because "City" is sent first, its subscribers
            // run before the "Dismiss" handler starts the pop.
            SelectCity = new Command((nothing) =>
            {
                MessagingCenter.Send(this, "City", item);
                // Dismiss select citys page
                MessagingCenter.Send(this, "Dismiss");
            });
        }
        public System.Windows.Input.ICommand SelectCity { get; private set; }

        public string city_name { get;  set; }
        public string city_code { get; set; }
        public string abbr { get; set; }
        public string engine { get; set; }
        public string engineno { get; set; }
        public string classa { get; set; }
        public string classno { get; set; }
        public string regist { get; set; }
        public string registno { get; set; }
    }
}

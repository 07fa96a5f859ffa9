/*
 * Wraps one Carnotype for list binding. Its SelectCarnotype command broadcasts the chosen item
 * under "Carnotype" and then sends "Dismiss", which the SelectCarnotype page handles by closing
 * itself.
 */
using NorviTix.Models;
using Xamarin.Forms;

namespace NorviTix
{
    public class CarnotypeViewModel
    {
        public CarnotypeViewModel(Carnotype item) {
            car = item.car;
            id = item.id;
            // The command ignores its parameter and sends the captured item, so changes to car or
            // id here never reach listeners.
            SelectCarnotype = new Command((nothing) =>
            {
                MessagingCenter.Send(this, "Carnotype", item);
                // Dismiss select car number type page
                MessagingCenter.Send(this, "Dismiss");
            });
        }
        public System.Windows.Input.ICommand SelectCarnotype { get; set; }
        public string car { get; set; }
        public string id { get; set; }
    }
}

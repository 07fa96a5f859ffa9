/*
 * Wraps one Violation for display by copying its eleven string fields, and exposes a
 * NavigateToDetail command that sends a message.
 */
using System.Net.Http;
using NorviTix.Models;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
  public  class ViolationViewModel: ViewModel
    {
        /// <summary>
        /// The fields are copied, so later assignments to this view model leave the Violation
        /// passed in unchanged.
        /// </summary>
        public ViolationViewModel(Violation item) {
            date = item.date;
            area = item.area;
            act = item.act;
            code = item.code;
            fen = item.fen;
            money = item.money;
            handled = item.handled;
            longitude = item.longitude;
            latitude = item.latitude;

            PayNo = item.PayNo;
            CollectOrgan = item.CollectOrgan;

            // Only the sender is passed, with no argument, so a subscriber has to read the
            // violation fields from this view model.
            NavigateToDetail = new Command(() => { MessagingCenter.Send(this, string.Empty); });
        }
        public System.Windows.Input.ICommand NavigateToDetail { get; private set; }
        public string date { get; set; }
        public string area { get; set; }
        public string act { get; set; }
        public string code { get; set; }
        public string fen { get; set; }
        public string money { get; set; }
        public string handled { get; set; }
        public string longitude { get; set; }
        public string latitude { get; set; }

        public string PayNo { get; set; }
        public string CollectOrgan { get; set; }
    }
}

/*
 * Modal page for choosing a city. It pops when a CityViewModel sends "Dismiss". MessagingCenter
 * matches on the sender type, so a "Dismiss" sent by SelectCitiesViewModel does not reach this
 * page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorviTix
{
    public partial class SelectCities: ContentPage
    {
        static int i = 0;
        public SelectCities()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<ViewModels.CityViewModel>(this, "Dismiss", (sender) =>
            {
                Navigation.PopModalAsync();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this, the handler would keep running for "Dismiss" messages sent after the
            // page has gone.
            MessagingCenter.Unsubscribe<ViewModels.CityViewModel>(this, "Dismiss");
        }
    }
}

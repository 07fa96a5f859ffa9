/*
 * Modal page for picking a car number type. It closes itself when any CarnotypeViewModel sends
 * "Dismiss".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorviTix
{
    public partial class SelectCarnotype:ContentPage
    {
        public SelectCarnotype()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<CarnotypeViewModel>(this, "Dismiss", (nothing) =>
            {
                // The pop task is not awaited, so the handler returns before the page has closed.
                Navigation.PopModalAsync();
            });
        }
    }
}

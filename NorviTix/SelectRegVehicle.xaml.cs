/*
 * Page code-behind that only loads the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace NorviTix
{
    public partial class SelectRegVehicle : ContentPage
    {
        public SelectRegVehicle()
        {
            InitializeComponent();
        }
    }
}

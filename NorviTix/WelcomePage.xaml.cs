/*
 * Welcome screen whose bindings come from a new MainViewModel, created for each page.
 */
using Xamarin.Forms;

namespace NorviTix
{
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
            BindingContext = new ViewModels.MainViewModel();
        }
    }
}

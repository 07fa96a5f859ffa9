/*
 * Shows a fixed web page in the Webview control and pops this page off the navigation stack on a
 * back tap, but only when AcquireTapLock returns true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorviTix
{
    public partial class MiBaoSociety : ContentPage, ITapLock
    {
        public MiBaoSociety()
        {
            InitializeComponent();
            Webview.Source = "http://community.example/reflow/100000000";

        }


        public TapLockVars TapLockVars { get; set; }
        private async void TaptoBack(object sender, System.EventArgs e)
        {
            if(this.AcquireTapLock())
                await Navigation.PopAsync();

        }
    }
}

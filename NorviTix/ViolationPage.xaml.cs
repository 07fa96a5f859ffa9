/*
 * Code-behind for the violation page. Its tap handler waits 100 ms, then broadcasts "TaptoBack"
 * with a new SubscribeClass as the sender, so listeners must subscribe with that sender type.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using NorviTix.Models;
using System.Net.Http;

namespace NorviTix
{
    public partial class ViolationPage: ContentPage
    {
        public ViolationPage()
        {
            InitializeComponent();
        }

        async void TaptoBack(object sender,EventArgs e) {
            await Task.Delay(100);
            MessagingCenter.Send(new SubscribeClass(), "TaptoBack");
        }
    }
}

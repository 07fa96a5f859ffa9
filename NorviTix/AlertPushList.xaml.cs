/*
 * Code-behind for the push-message list page. The back tap pops the page only when AcquireTapLock
 * returns true. Tapping a row toggles its delete area. Tapping that area sends the row's id over
 * MessagingCenter as "DeletePushByid", where the view model subscribes and deletes it on the
 * server. Tapping one of the four tab headers resets all four headers' styles and then highlights
 * the one tapped.
 */
using System;
using Xamarin.Forms;
namespace NorviTix
{
    public partial class AlertPushList : ContentPage, ITapLock
    {
        public AlertPushList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Storage for the ITapLock contract, read by the AcquireTapLock call in TaptoBack.
        /// </summary>
        public TapLockVars TapLockVars { get; set; }

        async void TaptoBack(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                await this.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// The row's StackLayout must hold the content at child 0 and the delete area at child 1;
        /// any other shape makes the cast or index throw.
        /// </summary>
        private void TaptoShowDelete(object sender, EventArgs e)
        {
            var tmpView = (StackLayout)sender;
            if (tmpView.Children[1].IsVisible)
            {
                tmpView.Children[1].IsVisible = false;
                // Hiding the delete area gives its 50 units back to the content, so showing and
                // hiding are mirror steps around the row's current Width.
                tmpView.Children[0].WidthRequest = tmpView.Width + 50;
            }
            else
            {
                tmpView.Children[0].WidthRequest = tmpView.Width - 50;
                tmpView.Children[1].IsVisible = true;
            }
        }
        //删除数据
        private void TaptoDelete(object sender, EventArgs e)
        {
            // The delete layout's second child is a Label whose Text is the push id, and that text
            // is sent unchanged as the message argument.
            var tmpView = (StackLayout)sender;
            var clickeditem = (Label)tmpView.Children[1];
            MessagingCenter.Send<AlertPushList, string>(this, "DeletePushByid", clickeditem.Text);
        }

        private void TaptoChange(object sender, EventArgs e)
        {
            // All four labels and underline layouts are reset first, so that exactly one tab
            // remains highlighted after the tapped one is styled.
            lbl1.TextColor = Color.Gray; lbl2.TextColor = Color.Gray; lbl3.TextColor = Color.Gray; lbl4.TextColor = Color.Gray;
            lbl1.FontAttributes = FontAttributes.None;lbl2.FontAttributes = FontAttributes.None;lbl3.FontAttributes = FontAttributes.None;lbl4.FontAttributes = FontAttributes.None;

            slayout1.BackgroundColor = Color.Transparent; slayout2.BackgroundColor = Color.Transparent;slayout3.BackgroundColor = Color.Transparent; slayout4.BackgroundColor = Color.Transparent;

            // Each tab header is a StackLayout with its title Label at child 0 and its underline
            // StackLayout at child 2.
            var tmpView = (StackLayout)sender;
            var selectlable = (Label)tmpView.Children[0];
            selectlable.TextColor = Color.FromHex("#fe5513");
            selectlable.FontAttributes = FontAttributes.Bold;
            var bottomlayout = (StackLayout)tmpView.Children[2];
            bottomlayout.BackgroundColor = Color.FromHex("#fe5513");
        }
    }
}

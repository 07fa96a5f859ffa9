/*
 * Modal page whose Chepai entry is filled by a "Chepai" message from VehiclePage; saving sends the
 * entry text back as "ChepaiChange" and closes the page.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorviTix
{
	public partial class ChangeChepai : ContentPage,ITapLock
	{
		public ChangeChepai ()
		{
			InitializeComponent ();
            MessagingCenter.Subscribe<VehiclePage,string>(this, "Chepai",
                (sender, args) =>
                {
                    Chepai.Text = args;
                });
		}

		async void ClicktoSave(object sender, EventArgs e)
		{
			// The button stays disabled until the pop has finished, so a second tap cannot send
			// the message twice.
			this.btnSave.IsEnabled = false;
			try
			{

                MessagingCenter.Send<ChangeChepai, string>(this, "ChepaiChange", this.Chepai.Text);
                // Both exits remove the subscription before popping, so the handler stops updating
                // this page once it is closed.
                MessagingCenter.Unsubscribe<VehiclePage, string>(this, "Chepai");
                await Navigation.PopModalAsync();
            }
			catch (Exception er)
			{

			}
			this.btnSave.IsEnabled = true;
			
		}

		private async void TaptoBack(object sender, EventArgs e)
		{
			// The page closes only when AcquireTapLock returns true.
			if (this.AcquireTapLock())
			{
                MessagingCenter.Unsubscribe<VehiclePage, string>(this, "Chepai");
                await Navigation.PopModalAsync();
			}
		}

		public TapLockVars TapLockVars { get; set; }

		

	}
}

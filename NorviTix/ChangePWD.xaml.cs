/*
 * Changes the signed-in user's password. The save handler sends MD5 hashes of the old and new
 * passwords, plus the stored USER_ID, to a remote method and shows a success or failure alert
 * based on the integer reply. OnTextVerify runs as the entries change: it enables the save button
 * when the confirmation entry is non-empty and equals the new password, and disables it otherwise.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorviTix
{
	public partial class ChangePWD : ContentPage,ITapLock
	{
		public ChangePWD ()
		{
			InitializeComponent ();
		}

		async void ClicktoSave(object sender, EventArgs e)
		{
			this.btnSave.IsEnabled = false;
			try
			{
			// Without a stored USER_ID no request is made and the button is simply re-enabled.
			if (CommonClass.CheckProperties("USER_ID"))
			    {
				    using var client = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler());
				    client.BaseAddress = new Uri("http://open.fleet-service.example/");
				    var response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey +
				                                         "&method=Updatepassword&v=2&userid=" +
				                                         Application.Current.Properties["USER_ID"] + "&Password=" + CommonClass.GetMD5(this.Password.Text)+"&Oldpassword="+CommonClass.GetMD5(this.OldPassword.Text));
				    var backMsg = response.Content.ReadAsStringAsync().Result;

				    int result;

				    // Success needs a reply that parses as the integer 1; any other number or
				    // non-numeric text shows the failure alert.
				    if (int.TryParse(backMsg, out result))
				    {
					    if (result == 1)
					    {
						    await DisplayAlert("消息", "更改密码成功", "OK");
						    await Navigation.PopModalAsync();
					    }
					    else
					    {
						    await DisplayAlert("消息", "更改密码失败", "OK");
					    }
				    }
				    else
				    {
					    await DisplayAlert("消息", "更改密码失败", "OK");
				    }
			    }
			}
			catch (Exception er)
			{
				await DisplayAlert("消息", "无法连接服务器，请稍候再试", "OK");
			}
			// Reached on every path, including after a successful save has popped the page.
			this.btnSave.IsEnabled = true;
			
		}

		private async void TaptoBack(object sender, EventArgs e)
		{
			if (this.AcquireTapLock())
			{
				await Navigation.PopModalAsync();
			}
		}

		public TapLockVars TapLockVars { get; set; }

		private void OnTextVerify(object sender, EventArgs e)
		{
			// Example: Password "abc" and Password2 "abc" turn the button blue and enabled;
			// Password2 "ab" disables it and turns the confirmation red; an empty Password2
			// disables it and leaves the background transparent.
			if (!string.IsNullOrEmpty(Password2.Text) && Password.Text == Password2.Text)
			{
				this.btnSave.IsEnabled = true;
				this.btnSave.BackgroundColor = Color.FromHex("#0060ad");
				Password2.BackgroundColor = Color.Transparent;
			}
			else
			{
				this.btnSave.IsEnabled = false;
				this.btnSave.BackgroundColor = Color.FromHex("#EAEAEA");
				if (string.IsNullOrEmpty(Password2.Text))
				{
					Password2.BackgroundColor = Color.Transparent;
				}
				else
				{
					Password2.BackgroundColor = Color.Red;
				}
			}
		}
	}
}

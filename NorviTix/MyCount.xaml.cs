/*
 * An account page that shows view-model alerts only while it is visible, guards the back and
 * password-change taps with a tap lock, and enables the check button only when the sending entry
 * has text.
 */
using System;
using NorviTix.ViewModels;
using Xamarin.Forms;

namespace NorviTix
{
	public partial class MyCount : ContentPage,ITapLock
	{
		public MyCount()
		{
			InitializeComponent();
		}
		//只在显示时订阅，离开后不再提示
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Subscribing on each appearance pairs with the unsubscribe in OnDisappearing, so
			// repeated visits do not stack handlers.
			MessagingCenter.Subscribe<MyCountViewModel,string>(this, "Alert",(sender,arg)=>
			{
				 DisplayAlert("消息",arg,"OK");
			});
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<MyCountViewModel,string>(this, "Alert");
		}
		public TapLockVars TapLockVars { get; set; }
		async void TaptoBack(object sender, EventArgs e)
		{
			MessagingCenter.Unsubscribe<MyCountViewModel,string>(this, "Alert");
			if (this.AcquireTapLock())
				await Navigation.PopAsync();
		}
		async void TaptoChangePWD(object sender, EventArgs e)
		{
			//管理员不能修改密码
			if (CommonClass.CheckProperties("USER_ID"))
			{
				// The cast requires the stored property to hold an int and throws otherwise.
				var userid = (int)Application.Current.Properties["USER_ID"];
				//如果是管理员则直接返回
				if (userid == 3)
				{
					return;
				}
			}
			if (this.AcquireTapLock())
				await Navigation.PushModalAsync(new ChangePWD());
		}
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
		}
		void clicktoHide(object sender, EventArgs e)
		{
			popupLayout.IsVisible = false;
			// This assumes popupLayout sits two levels under a StackLayout; the cast throws
			// otherwise.
			var content = (StackLayout)popupLayout.Parent.Parent;
			content.BackgroundColor = Color.White;
		}

		void ClicktoLight(object sender, EventArgs e)
		{
			// The sender is cast to Entry, so this handler works only when attached to an Entry's
			// events.
			var entry = (Entry)sender;
			if (!String.IsNullOrEmpty(entry.Text))
			{
				BtnCheck.BackgroundColor = Color.FromHex("#0060ad");
				BtnCheck.IsEnabled = true;
			}
			else {
				BtnCheck.BackgroundColor = Color.FromHex("#EAEAEA");
				BtnCheck.IsEnabled = false;
			}
		}
	}
}

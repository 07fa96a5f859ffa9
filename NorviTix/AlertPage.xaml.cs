/*
 * A page where the back tap pops it behind a tap lock, and the add tap pushes a FamilyList page
 * bound to a new FamilyListViewModel with its navigation bar hidden.
 */
using System;
using NorviTix.ViewModels;
using Xamarin.Forms;

namespace NorviTix
{
	public partial class AlertPage : ContentPage,ITapLock
	{
		public AlertPage()
		{
			InitializeComponent();
		}


		public TapLockVars TapLockVars { get; set; }
		async void TaptoBack(object sender, EventArgs e)
		{
			if (this.AcquireTapLock())
				await Navigation.PopAsync();
		}
		async void TaptoAdd(object sender, EventArgs e)
		{
			var rootPage = new FamilyList();
			rootPage.BindingContext = new FamilyListViewModel();
			NavigationPage.SetHasNavigationBar(rootPage, false);
			 
			await Navigation.PushAsync(rootPage);
		 
		}
	}
}

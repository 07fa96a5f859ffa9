/*
 * A list page for family entries that opens FamilyPage as a modal. It opens an existing entry when
 * a FamilyViewModel sends "Detail" while this page is visible. It opens a new, empty Family when
 * the add tap fires.
 */
using System;
using Xamarin.Forms;
using NorviTix.Models;
using NorviTix.ViewModels;
using Newtonsoft.Json;

namespace NorviTix
{
    public partial class FamilyList : ContentPage, ITapLock
    {
        public FamilyList()
        {
            InitializeComponent();
        }
        //只在显示时订阅，离开后不再响应
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<FamilyViewModel>(this, "Detail", (sender) =>
            {
                // The sending view model is handed to FamilyPage itself, so the detail page works
                // on that same instance.
                Navigation.PushModalAsync(new FamilyPage(sender));
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pushing a modal also triggers OnDisappearing, so "Detail" messages are ignored while
            // FamilyPage is open.
            MessagingCenter.Unsubscribe<FamilyViewModel>(this, "Detail");
        }
        public TapLockVars TapLockVars { get; set; }
        async void TaptoBack(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                await Navigation.PopAsync();
            }
        }
        async void TaptoAdd(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new FamilyPage(new FamilyViewModel(new Family())));
        }
   
    }
}

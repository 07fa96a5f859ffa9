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
            MessagingCenter.Subscribe<FamilyViewModel>(this, "Detail", (sender) =>
            {
                Navigation.PushModalAsync(new FamilyPage(sender));
            });
        }
        public TapLockVars TapLockVars { get; set; }
        async void TaptoBack(object sener, EventArgs e)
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

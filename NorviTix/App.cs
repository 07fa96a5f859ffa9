/*
 * Registers each page type with its view model in the XLabs ViewFactory, then picks the start
 * page: the main page when a stored USER_ID converts to a number above zero, otherwise a login
 * page built through the factory. The start page sits in a NavigationPage with its bar hidden.
 * Static helpers let other code swap the main page, save a property at once, or show a two-second
 * toast.
 */
using System;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using NorviTix.ViewModels;

namespace NorviTix
{
    public class App : Application
    {
        public App()
        {
            ViewFactory.Register<LoginPage, LoginViewModel>();
            ViewFactory.Register<RegCarinfo, RegCarinfoViewModel>();
            ViewFactory.Register<MyCount, MyCountViewModel>();
            ViewFactory.Register<VehiclePage, VehicleViewModel>();
            ViewFactory.Register<AlertPushList, AlertPushListViewModel>();
            ViewFactory.Register<AlertPage, AlertPageViewModel>();
            ViewFactory.Register<SelectRegVehicle, SelectRegVehicleViewModel>();
            ViewFactory.Register<ViolationQueryPage, ViolationQueryViewModel>();

            object userid;
            Page page;
            // A missing key, a null value or 0 falls through to the login page; a stored value
            // that is not numeric makes Convert.ToInt32 throw.
            if (Properties.TryGetValue("USER_ID", out userid) && userid != null && Convert.ToInt32(userid) > 0)
                page = new MainSinglePage();
            else
                page = ViewFactory.CreatePage<LoginViewModel, Page>();
            NavigationPage.SetHasNavigationBar(page, false);
            MainPage = new NavigationPage(page);
        }

        public static void SetMainPage(Page page)
        {
            Current.MainPage = page;
        }

        public static void SetProperties(string key, object value)
        {
            Current.Properties[key] = value;
            // SavePropertiesAsync is not awaited, so this returns while the save may still be
            // running.
            Current.SavePropertiesAsync();
        }

        public static void ShowToast(ToastNotificationType type, string title, string text)
        {
            // DependencyService.Get gives null when no notificator is registered, and the ?. then
            // skips the toast.
            DependencyService.Get<IToastNotificator>()?.Notify(type, title, text, TimeSpan.FromSeconds(2));
        }
    }
}

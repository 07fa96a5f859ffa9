/*
 * Login screen code-behind: it shows alerts sent by its own view model and opens the register or
 * forgot-password page as a modal, wrapped in a navigation page whose bar is hidden.
 */
using System;
using NorviTix.ViewModels;
using Xamarin.Forms;

namespace NorviTix
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<LoginViewModel, string>(this, "Alert", (sender, arg) =>
            {
                // Only alerts from the view model bound to this page are shown, so messages from
                // any other LoginViewModel instance are ignored.
                if (sender == BindingContext)
                    DisplayAlert("消息", arg, "OK");
            });
        }

        async void ClicktoRegister(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(CreateRegisterPage(new RegisterPage()));
        }

        async void ClicktoForget(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(CreateRegisterPage(new RegisterPage("忘记密码")));
        }

        //注册页在模态的导航页里（注册成功后要PushAsync登记车辆）
        static Page CreateRegisterPage(RegisterPage page)
        {
            NavigationPage.SetHasNavigationBar(page, false);
            return new NavigationPage(page);
        }
    }
}

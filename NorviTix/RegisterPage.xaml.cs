/*
 * Runs a registration form, and through the second constructor a change-password form that reuses
 * the same controls. The field handlers enable the submit buttons only once the required fields
 * are filled, and the verify-code button runs a countdown. Replies arrive as string codes on the
 * "RegisterMessage" MessagingCenter channel from RegisterViewModel, which the constructors
 * subscribe to and OnDisappearing removes.
 */
using System;
using System.Threading.Tasks;
using NorviTix.ViewModels;
using XLabs.Forms.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorviTix
{
    public partial class RegisterPage : ContentPage, ITapLock
    {
        public RegisterPage()
        {
            InitializeComponent();
            // Submit stays disabled until the field handlers below find the form complete.
            EnableBtnRegister(false);
            MessagingCenter.Subscribe<RegisterViewModel, string>(this, "RegisterMessage", async (sender, arg) =>
            {
                
                    EnableBtnRegister(true);
                    int code;
                    // A non-numeric reply only re-enables the buttons, with no alert. A positive
                    // code means success, -1 means the number is already registered, and zero or
                    // any other negative code shows the failure alert.
                    if (int.TryParse(arg, out code))
                    {
                        if (code > 0)
                        {
                            await DisplayAlert("消息提醒", "注册成功", "OK");
                            // On success the form continues to the car-info page built from
                            // RegCarinfoViewModel.
                            Page regCarinfoPage = ViewFactory.CreatePage<RegCarinfoViewModel, Page>();
                            NavigationPage.SetHasNavigationBar(regCarinfoPage, false);
                            await Navigation.PushAsync(regCarinfoPage);
                        }
                        else if(code == -1)
                        {
                            await DisplayAlert("消息提醒", "这个号码已经注册了，请直接登录", "OK");
                        }
                        else
                        {
                            await DisplayAlert("消息提醒", "注册失败", "OK");
                        }
                        
                    }
                    
                    
            });
        }
        
        public RegisterPage(string Loginissue)
        {
            InitializeComponent();
            EnableBtnRegister(false);  
            Title ="修改密码";
            // Only btnChange is visible in this mode, though EnableBtnRegister still toggles both
            // buttons.
            btnRegister.IsVisible = false;
            btnChange.IsVisible = true;
            MessagingCenter.Subscribe<RegisterViewModel, string>(this, "RegisterMessage", async(sender, arg) =>
            {

                EnableBtnRegister(true);
                // Here -1 gets no alert; the buttons are simply re-enabled.
                if (arg == "-1")
                {

                }else if(arg == "0")
                {
                    await DisplayAlert("消息提醒", "服务器出问题了，请稍候再试", "OK");
                }else if(arg == "-4")
                {
                    await DisplayAlert("消息提醒", "验证码错误，请重新输入", "OK");
                }
                else
                {
                    int code;
                    // Any other integer counts as success, so "5" and "-2" both land here and
                    // replace the whole navigation stack with a fresh MainSinglePage.
                    if (int.TryParse(arg, out code)){
                        await DisplayAlert("消息提醒", "修改成功", "OK");
                        var mainPage = new MainSinglePage();
                        NavigationPage.SetHasNavigationBar(mainPage, false);
                        App.SetMainPage(new NavigationPage(mainPage));
                    }else{
                        await DisplayAlert("消息提醒", "修改密码失败，请稍候再试", "OK");
                    }              
                }

            });
        }

        public TapLockVars TapLockVars { get; set; }
        private async void TaptoDismiss(object sender, System.EventArgs e)
        {
            if (this.AcquireTapLock())
                await Navigation.PopModalAsync();
        }

        /// <summary>
        /// The sender is the confirm-password entry. A match with a non-empty Password turns it
        /// white and enables submit only if a verify code exists, otherwise leaving the button as
        /// it was. A mismatch turns it red when Password is non-empty and disables submit.
        /// </summary>
        private void OnTextVerify(object sender, System.EventArgs e)
        {
            Entry rpassword = (Entry)sender;
            if(rpassword.Text == Password.Text && !string.IsNullOrEmpty(Password.Text))
            {
                rpassword.BackgroundColor = Color.White;
                if (!string.IsNullOrEmpty(Verifycode.Text))
                {
                    EnableBtnRegister(true);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Password.Text))
                {
                    rpassword.BackgroundColor = Color.Red;   
                }
                EnableBtnRegister(false);
            }
        }

        private void OnVerifyChanged(object sender, System.EventArgs e)
        {
            // Requires username, password and verify code, but does not recheck that the
            // confirmation matches.
            if (!string.IsNullOrEmpty(Password.Text) && !string.IsNullOrEmpty(Username.Text))
            {
                EnableBtnRegister(false);
                if (!string.IsNullOrEmpty(Verifycode.Text))
                {
                    EnableBtnRegister(true);
                }
            }
            else
            {
                EnableBtnRegister(false);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Subscriptions are made only in the constructors, so after this runs, for example
            // when the car-info page is pushed, replies are no longer handled if the page
            // reappears.
            MessagingCenter.Unsubscribe<RegisterViewModel,string>(this, "RegisterMessage");
        }

        /// <summary>
        /// Disables whichever button raised the event. The submit buttons come back on only through
        /// EnableBtnRegister(true), from a reply or a field change.
        /// </summary>
        private void ClicktoDisable(object sender,System.EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;
        }

        private async void ClicktoWait(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(Username.Text))
            {
                Button button = (Button)sender;
                button.IsEnabled = false;
                button.BackgroundColor = Color.FromHex("#EAEAEA");
                // Counts from 60 down to 0 with a one-second delay before each step, so the button
                // stays disabled for about 61 seconds.
                for (int i = 60; i >= 0; i--)
                {
                    await Task.Delay(1000);
                    Verifycode.Placeholder = i + "s后可再获取验证码";
                }
                button.IsEnabled = true;
                Verifycode.Placeholder = "验证码";
                button.BackgroundColor = Color.FromHex("#FF7F50");
            }

        }

        private void EnableBtnRegister(bool isEnable)
        {
            if (isEnable)
            {
                btnRegister.BackgroundColor = Color.FromHex("#0060ad");
                btnChange.BackgroundColor = Color.FromHex("#0060ad");
            }
            else
            {
                btnRegister.BackgroundColor = Color.FromHex("#EAEAEA");
                btnChange.BackgroundColor = Color.FromHex("#EAEAEA");
            }
            btnRegister.IsEnabled = isEnable;
            btnChange.IsEnabled = isEnable;
        }

    }
}

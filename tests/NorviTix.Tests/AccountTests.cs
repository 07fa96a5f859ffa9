// Jobs 1-7: launch, log in, register, reset and change the password, my account, log out.
using Xamarin.Forms;
using Xunit;

namespace NorviTix.Tests
{
    public class AccountTests : AppTest
    {
        [Fact]
        public void Launch_ShowsLoginThenKeepsTheSavedLogin()
        {
            // Boot already launches the app on a fresh data folder, so the first page is the login
            // page.
            Boot();
            On<LoginPage>();
            Login();
            // Launch keeps the data folder, so the login saved by Login() skips the login page on
            // restart.
            Launch();
            On<MainSinglePage>();
            See("lblTodaylicheng: \"37.4\"");
        }

        [Fact]
        public void Login_OpensTheHomePageWithTheCarsDay()
        {
            Boot();
            // The same number and password fail offline and succeed once online, so the alert
            // comes from the connection and not from the credentials.
            Offline();
            Screen.Type("Username", "13800138001");
            Screen.Type("Password", "123456");
            Tap("btnLogin");
            Answer("登录失败，请稍候再试");
            Online();
            Login();
            See("lblTodaylicheng: \"37.4\"");
            See("lblTodayxstime: \"01:08\"");
        }
    
        [Fact]
        public void Register_WithTheSmsCodeCreatesTheAccountAndOpensCarRegistrationThatCanBeSkipped()
        {
            Boot();
            Tap("btnRegister");
            On<RegisterPage>();
            Screen.Type("Username", "13900139000");
            var code = GetCode("13900139000");
            // Once a code is requested, the button stays disabled while a countdown runs.
            See("s后可再获取验证码");
            Assert.Contains("Button btnVerify: \"获取验证码\" [disabled]", Screen.Dump());
            Screen.Type("Password", "abc123");
            Screen.Type("Password2", "abc123");
            Screen.Type("Verifycode", code);
            // The code is reused after the failed attempt, so a request that never reached the
            // server must not use it up.
            Offline();
            Tap("btnRegister");
            Answer("注册失败");
            Online();
            Tap("btnRegister");
            Answer("注册成功");
            On<RegCarinfo>();
            // The server's login takes the MD5 of the password, so this shows that the account was
            // stored with the typed password.
            Assert.Equal("13900139000", (string)Json(Key + "login&mobil=13900139000&password=" + CommonClass.GetMD5("abc123"))[0]["mobil"]);
            // Without a car the home page still shows the map, and so it does after a restart.
            Tap("跳过");
            On<MainSinglePage>();
            See("MobileCarPosition?qicheid=&");
            Launch();
            On<MainSinglePage>();
            See("MobileCarPosition?qicheid=&");
        }

        [Fact]
        public void ForgottenPassword_ResetBySmsCode()
        {
            Boot();
            Tap("btnForget");
            On<RegisterPage>();
            See("btnChange: \"修改密码\"");
            Screen.Type("Username", "13800138001");
            var code = GetCode("13800138001");
            Screen.Type("Password", "654321");
            Screen.Type("Password2", "654321");
            Screen.Type("Verifycode", code);
            Tap("btnChange");
            Answer("修改成功");
            On<MainSinglePage>();
            // A successful login answers with a JSON array, so a leading "[" shows that the new
            // password is in force.
            Assert.StartsWith("[", Get(Key + "login&mobil=13800138001&password=" + CommonClass.GetMD5("654321")));
        }

        [Fact]
        public void ChangePassword_NeedsTheRepeatToMatch()
        {
            Boot();
            Login();
            Menu("我的账户");
            On<MyCount>();
            Tap("修改密码");
            On<ChangePWD>();
            Screen.Type("OldPassword", "123456");
            Screen.Type("Password", "abcdef");
            // A repeat that differs by one character keeps Save disabled.
            Screen.Type("Password2", "abcde");
            See("btnSave: \"保存\" [disabled]");
            Screen.Type("Password2", "abcdef");
            Tap("btnSave");
            Answer("更改密码成功");
            On<MyCount>();
            Assert.StartsWith("[", Get(Key + "login&mobil=13800138001&password=" + CommonClass.GetMD5("abcdef")));
        }

        [Fact]
        public void MyAccount_ShowsTheUserAndSavesThePrivacyFlag()
        {
            Boot();
            Login();
            Menu("我的账户");
            On<MyCount>();
            See("lblUser: \"13800138001\"");
            See("lblRole: \"车主\"");
            See("lblImei: \"已绑定\"");
            // Settle first, so the toggle acts on the loaded settings and does not race the page's
            // own load.
            Settle();
            Screen.Toggle("swSecret");
            // Turning the privacy flag on asks for the login password before it is saved.
            See("Entrypwd");
            Screen.Type("Entrypwd", "123456");
            Tap("BtnCheck");
            Gone("Entrypwd");
            See("swSecret: on");
            Assert.Equal("1", (string)UserInfo(1)["secretflag"]);
        }

        [Fact]
        public void Logout_ShowsTheLoginPageWithTheLastUserAlsoAfterRestart()
        {
            Boot();
            Login();
            Menu("退出登录");
            On<LoginPage>();
            // After logout the login page keeps the last user's number filled in.
            See("Username: \"13800138001\"");
            Launch();
            On<LoginPage>();
        }
    }
}

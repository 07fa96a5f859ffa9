// The rules and error paths the jobs rest on: passwords, SMS codes, IMEI and mobile formats, an offline box,
// paging, scoring bands, the tap lock, the update offer, state after logout, subscriptions ended on back.
using System;
using System.Linq;
using NorviTix.Models;
using NorviTix.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace NorviTix.Tests
{
    public class RuleTests : AppTest
    {
        [Fact]
        public void WrongPassword_IsRefusedAtLoginPrivacyAndChangePassword()
        {
            Boot();
            // A wrong password is tried at login, in the change-password form and at the privacy
            // switch; each must be refused without changing stored data.
            Screen.Type("Username", "13800138001");
            Screen.Type("Password", "000000");
            Tap("btnLogin");
            Answer("输入的用户名或者密码错误");
            On<LoginPage>();
            Login();
            Menu("我的账户");
            Tap("修改密码");
            On<ChangePWD>();
            Screen.Type("OldPassword", "000000");
            Screen.Type("Password", "abcdef");
            Screen.Type("Password2", "abcdef");
            Tap("btnSave");
            Answer("更改密码失败");
            // The old password 123456 must still log in, so the failed change left it in place;
            // only the reply's first character is checked.
            Assert.StartsWith("[", Get(Key + "login&mobil=13800138001&password=" + CommonClass.GetMD5("123456")));
            Tap("返回");
            On<MyCount>();
            // Settle lets the account page finish loading before the switch is toggled.
            Settle();
            Screen.Toggle("swSecret");
            Screen.Type("Entrypwd", "000000");
            Tap("BtnCheck");
            Answer("输入的密码有误无法修改");
            // The privacy flag stays "0" after the refused check.
            Assert.Equal("0", (string)UserInfo(1)["secretflag"]);
        }

        [Fact]
        public void Register_RefusesAMobileAlreadyRegistered()
        {
            Boot();
            Tap("btnRegister");
            Screen.Type("Username", "13800138002");
            // A real SMS code is used so that only the already registered mobile can cause the
            // refusal.
            var code = GetCode("13800138002");
            Screen.Type("Password", "abc123");
            Screen.Type("Password2", "abc123");
            Screen.Type("Verifycode", code);
            Tap("btnRegister");
            Answer("这个号码已经注册了，请直接登录");
            On<RegisterPage>();
        }

        [Fact]
        public void WrongSmsCode_NeitherRegistersNorResets()
        {
            Boot();
            Tap("btnRegister");
            Screen.Type("Username", "13900139000");
            var code = GetCode("13900139000");
            Screen.Type("Password", "abc123");
            Screen.Type("Password2", "abc123");
            // Wrong gives a code that is certain to differ from the sent one.
            Screen.Type("Verifycode", Wrong(code));
            Tap("btnRegister");
            Answer("注册失败");
            // The login query checks that the refused registration created no account.
            Assert.Equal("0", Get(Key + "login&mobil=13900139000&password=" + CommonClass.GetMD5("abc123")));
            Tap("返回");
            Tap("btnForget");
            Screen.Type("Username", "13800138001");
            code = GetCode("13800138001");
            Screen.Type("Password", "654321");
            Screen.Type("Password2", "654321");
            Screen.Type("Verifycode", Wrong(code));
            Tap("btnChange");
            Answer("验证码错误");
            // Likewise the refused reset must leave the new password unable to log in.
            Assert.Equal("-1", Get(Key + "login&mobil=13800138001&password=" + CommonClass.GetMD5("654321")));
        }

        /// <summary>
        /// Adds one and wraps at a million, keeping six digits: "123456" gives "123457" and
        /// "999999" gives "000000".
        /// </summary>
        static string Wrong(string code) => ((int.Parse(code) + 1) % 1000000).ToString("000000");

        [Fact]
        public void ChangeImei_NeedsFifteenDigits()
        {
            Boot();
            Login();
            Menu("车辆信息");
            Tap("IMEI");
            On<ChangeIMEI>();
            // An empty IMEI gets its own message, separate from the format one.
            Screen.Type("IMEI", "");
            Tap("btnBind");
            Answer("IMEI不能为空");
            // 14 and 16 digits are both refused with the format message, one either side of the
            // required 15.
            foreach (var imei in new[] { "86100000000004", "8610000000000450" })
            {
                Screen.Type("IMEI", imei);
                Tap("btnBind");
                Answer("IMEI格式不正确，请重新检查是否是15位纯数字");
            }
            // The stored IMEI is still the seeded one after all refusals.
            Assert.Equal("861000000000011", (string)UserInfo(1)["imei"]);
        }

        [Fact]
        public void FamilyContact_NeedsElevenDigitMobiles()
        {
            Boot();
            Login();
            Menu("报警设置");
            Tap("家人联系人");
            Tap("添加");
            Screen.Type("nickname", "爸爸");
            // Ten digits fail the first mobile check.
            Screen.Type("mobil1", "1391234567");
            Tap("btnSave");
            Answer("第一个手机号码校验失败");
            Screen.Type("mobil1", "13912345678");
            // Eleven characters with a letter fail the second mobile check, so length alone is not
            // enough.
            Screen.Type("mobil2", "1391234567x");
            Tap("btnSave");
            Answer("第二个手机号码校验失败");
            On<FamilyPage>();
            // After both refusals no family contact was saved for user 1.
            Assert.Equal("0", Get(Key + "getpinganfamily&userid=1"));
        }

        [Fact]
        public void Scan_OfflineBoxCannotBeScanned()
        {
            Boot();
            // User 2's box is offline, so the scan is refused at once.
            Login("13800138002");
            Menu("汽车扫描");
            Tap("btnScan");
            Answer("OBD当前不在线，无法检测");
            See("btnScan: \"开始扫描\"");
            // The button must return to 开始扫描 and not stay disabled, so the user can try again.
            Assert.DoesNotContain("btnScan: \"开始扫描\" [disabled]", Screen.Dump());
        }

        [Fact]
        public void Paging_EndsOnAShortOrEmptyPage()
        {
            Boot();
            // Twelve scans give one full page of 10 and a short second page of 2.
            for (int i = 0; i < 12; i++) Get(Key + "sendcommand&tboxid=1&commandtype=50&subtype=0");
            Login();
            Menu("汽车扫描");
            Tap("历史扫描");
            See("listScan: 10 items");
            // A page that cannot be loaded is asked for again.
            Offline();
            Tap("btnMore");
            // The failed load must finish with btnMore still shown, so the same page can be asked
            // for again.
            Loaded<ScanListViewModel>(v => v.isLoading);
            See("btnMore");
            Online();
            Tap("btnMore");
            See("listScan: 12 items");
            // The short second page of 2 hides btnMore.
            Gone("btnMore");
            Tap("返回");
            Menu("报警消息");
            Tap("驾驶习惯");
            See("- 驾驶习惯");
            Tap("布防报警");
            Gone("- 驾驶习惯");
            See("listPush: 10 items");
            Offline();
            Tap("btnMore");
            Loaded<AlertPushListViewModel>(v => v.isLoading);
            See("btnMore");
            Online();
            // The next page of 布防报警 comes after the user has gone to 驾驶习惯: it stays with 布防报警.
            Network();
            Passing.Reset();
            // Both the tap on btnMore and the switch to 驾驶习惯 happen between Passing.Reset and
            // Passing.Set, so the page arrives only after the switch.
            Tap("btnMore");
            Tap("驾驶习惯");
            Passing.Set();
            Loaded<AlertPushListViewModel>(v => v.isLoading);
            // 驾驶习惯 keeps its own 10 items and none of the late page.
            See("listPush: 10 items");
            Gone("- 布防报警");
            Tap("布防报警");
            // Back on 布防报警 the late page has been added, giving 12 items, and more may still be
            // offered.
            See("listPush: 12 items");
            See("btnMore");
            // The third page is empty, which hides btnMore and leaves the 12 items as they were.
            Tap("btnMore");
            Gone("btnMore");
            See("listPush: 12 items");
        }

        [Fact]
        public void ScanHistory_ScoresByNumberOfFaultCodes()
        {
            // Each row is a fault code count with its score and text; the rows straddle the band
            // edges at 3 and 4 and at 6 and 7, and 9 and 12 both give the lowest score, 10.
            foreach (var (n, score, detail) in new[]
            {
                (0, "100分", "目前车况良好，建议每周检查一次"), (1, "85分", "有风险，检查到1个故障码"), (3, "65分", "有风险，检查到3个故障码"),
                (4, "60分", "存在较大风险，检查到4个故障码"), (6, "40分", "存在较大风险，检查到6个故障码"),
                (7, "30分", "存在重大风险，检查到7个故障码"), (9, "10分", "存在重大风险，检查到9个故障码"), (12, "10分", "存在重大风险，检查到12个故障码")
            })
            {
                // The fault codes are n copies of one code joined by commas; with n = 0 the string
                // is empty and scores 100.
                var vm = new ScanViewModel(new Scan { receivecontrol = "1", createtime = "2026-01-02T03:04:05", errorcodeindex = string.Join(",", Enumerable.Repeat("P0301", n)) });
                Assert.Equal(score, vm.score);
                Assert.StartsWith(detail, vm.detail);
                // The stored time is shown without seconds and with a space instead of the T.
                Assert.Equal("2026-01-02 03:04", vm.createtime);
            }
            // A receivecontrol of "0" marks a failed scan, which has no score.
            var failed = new ScanViewModel(new Scan { receivecontrol = "0" });
            Assert.Equal("--分", failed.score);
            Assert.Equal("扫描失败", failed.detail);
        }

        [Fact]
        public void ScanResult_ScoresByNumberOfFaultCodes()
        {
            Boot();
            foreach (var (n, score, detail) in new[]
            {
                (0, "100", "目前车况良好"), (1, "85", "有风险，检查到1个故障码"), (3, "65", "有风险，检查到3个故障码"), (4, "60", "存在较大风险，检查到4个故障码"),
                (6, "40", "存在较大风险，检查到6个故障码"), (7, "30", "存在重大风险，检查到7个故障码"), (10, "10", "存在重大风险，检查到10个故障码")
            })
            {
                // n distinct codes B1000, B1001 and so on are built, each with its own
                // description.
                var codes = Enumerable.Range(0, n).Select(i => new Scanresult { code = "B10" + i.ToString("00"), codedesc = "车身" + i }).ToList();
                // A fresh DetectResult becomes the root for each count, so no earlier result is
                // shown.
                Screen.Run(() => { Application.Current.MainPage = new DetectResult(codes); });
                See("lblScore: \"" + score + "\"");
                See("lblScoredetail: \"" + detail);
                Assert.Equal(score, Prop("Score"));
                // Scancount must equal the number of codes passed in.
                Assert.Equal(n, Convert.ToInt32(Prop("Scancount")));
            }
        }

        [Fact]
        public void TapLock_RefusesASecondTapWithinASecond()
        {
            Boot();
            Login();
            Screen.Tap("btnMap");
            // Two immediate taps toggle the switch only once: the button reads 关 and there is a
            // single toast.
            Screen.Tap("btnMap");
            See("btnMap: \"关\"");
            Assert.Single(Screen.Run(() => Screen.Toasts.ToList()));
            // Waiting 1100 ms passes the one-second lock, so the next tap toggles back to 开.
            System.Threading.Thread.Sleep(1100);
            Screen.Tap("btnMap");
            See("btnMap: \"开\"");
        }

        [Fact]
        public void UpdateCheck_SameVersionIsUpToDate()
        {
            // The server's version is set to the app's own, so no offer appears at login.
            Boot(s => s["autoupdate"]["anroidversion"] = "1.0.3");
            Login(offer: false);
            See("lblTodaylicheng: \"37.4\"");
            Menu("检查更新");
            Answer("当前App已经是最新版本，您无需升级");
            // After the up-to-date message no alert is left open.
            Assert.Null(Screen.Alert);
        }

        [Fact]
        public void UpdateCheck_DeclinedOfferWaitsUnlessForced()
        {
            Boot();
            Login();
            // Declining the offer at login records noupdatetime, and the relaunch below must then
            // show no offer.
            Assert.NotNull(Prop("noupdatetime"));
            Launch();
            See("lblTodaylicheng: \"37.4\"");
            Settle();
            Assert.Null(Screen.Alert);
            // With isforce set to "1" no decline time is kept, so every launch asks again.
            Boot(s => s["autoupdate"]["isforce"] = "1");
            Login();
            Assert.Null(Prop("noupdatetime"));
            Launch();
            Answer("当前有新的版本可以提供下载", "否");
        }

        [Fact]
        public void Logout_LeavesNothingOfThePreviousUser()
        {
            // AddUser4 is passed as the seed change so a second user exists.
            Boot(AddUser4);
            Login();
            Menu("退出登录");
            Login("13800138004", offer: false);
            Assert.True(Screen.WaitFor(() => (string)Prop("mobil") == "13800138004"), "user 4 not loaded");
            Menu("驾驶评估");
            // User 4 has no IMEI, so the driving evaluation asks to bind one instead of showing
            // user 1's data.
            Answer("您还没有绑定IMEI码", "否");
            Menu("我的账户");
            See("lblUser: \"13800138004\"");
            See("lblImei: \"未绑定\"");
        }

        [Fact]
        public void Back_EndsThePagesSubscriptions()
        {
            Boot();
            Login();
            // The query page is built from its view model through ViewFactory and pushed as a
            // modal page.
            Screen.Run(() => Application.Current.MainPage.Navigation.PushModalAsync(XLabs.Forms.Mvvm.ViewFactory.CreatePage<ViolationQueryViewModel, Page>()));
            foreach (var city in new[] { "广州", "深圳" })
            {
                Tap("查询城市");
                On<SelectCities>();
                Tap(city);
                See("lblCity: \"" + city + "\"");
            }
            // Two city choices in a row must leave the page open on ViolationQueryPage once things
            // settle, with the label showing the last city.
            Settle();
            On<ViolationQueryPage>();
        }
    }
}

// Jobs 20-24: the update offer, the super user, the community, push notifications, the trip map.
using System.IO;
using CN.Jpush.Android.Api;
using CN.Jpush.Android.Service;
using NorviTix.Views;
using Xamarin.Forms;
using Xunit;

namespace NorviTix.Tests
{
    public class OtherTests : AppTest
    {
        [Fact]
        public void UpdateOffer_AtLoginOpensTheDownload()
        {
            Boot();
            Login(offer: false);
            // Answering 是 to the update prompt must open the download address; WaitFor polls until
            // the opened address matches, and the failure message reports what was opened instead.
            Answer("当前有新的版本可以提供下载，是否现在下载", "是");
            Assert.True(Screen.WaitFor(() => Screen.OpenedUri == "http://download.norvitix.example/NorviTix-1.1.0.apk"), "opened " + Screen.OpenedUri);
        }

        [Fact]
        public void SuperUser_SearchesAndSwitchesToATestCar()
        {
            // User 4 has 粤B20004, which has no box.
            Boot(s => { AddUser4(s); s["users"][3]["qicheid"] = 4; s["cars"][3]["tboxid"] = 0; });
            // The seed changes give user 4 car 4 and set the box id of car 4 (list index 3) to 0,
            // which the car list shows as 未绑定; the super user then narrows the list with the
            // search bar and switches to car 2, whose box id becomes the current tboxid.
            Login("13800138003", "admin888");
            See("lblTodaylicheng: \"11.2\"");
            Tap("lblTitle");
            See("13800138001");
            See("车牌:粤B20004 未绑定");
            Screen.Type("searchBar", "粤B20002");
            Gone("13800138001");
            Tap("13800138002");
            See("MobileCarPosition?qicheid=2&");
            See("lblTodaylicheng: \"0\"");
            Assert.Equal("2", Prop("tboxid"));
        }

        [Fact]
        public void Community_ShowsTheWebPage()
        {
            Boot();
            Login();
            Menu("米宝社区");
            On<MiBaoSociety>();
            See("Webview: http://community.example/reflow/100000000");
        }

        [Fact]
        public void Push_RegistersShowsAndOpensTheApp()
        {
            Boot();
            Login();
            // The registration id is read from the push library inside Screen.Run; it must then
            // appear in the app's shared preferences file and, eventually, in user 1's server
            // record.
            var regid = Screen.Run(() => JPushInterface.GetRegistrationID(Android.App.Application.Context));
            Assert.NotEmpty(regid);
            Assert.Contains(regid, File.ReadAllText(Path.Combine(Data, "shared_prefs", "AppData.xml")));
            Eventually(() => (string)UserInfo(1)["registrationid"] == regid, "registration id not sent");
            int id = PushService.Deliver("车辆报警", "粤B20001 车门被打开");
            See("车辆报警: 粤B20001 车门被打开");
            // The running Application instance is kept so that opening the notification can be
            // shown to start a new one.
            var app = Screen.Run(() => Application.Current);
            PushService.Open(id);
            Assert.True(Screen.WaitFor(() => Application.Current != app), "app not started");
            On<MainSinglePage>();
            Gone("车门被打开");
            Screen.Run(() => DependencyService.Get<IXFNotifications>().SendXFNotification("消息", "测试通知", 0));
            See("消息: 测试通知");
        }

        [Fact]
        public void TripMap_DrawsTheTripOnTheBaiduMap()
        {
            Boot();
            Login("13800138002");
            // The date three days back serves both as the picker value and as the prefix of the
            // trip that starts at 10:00.
            var day = System.DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            Menu("行车轨迹");
            Screen.Pick("datePicker", day);
            Tap(day + "T10:00:00");
            Tap("详情");
            On<ActionsDetail>();
            Tap("地图");
            On<NativeTrace>();
            // The drawn trip has 9 points, and the marker and the plate text both sit on its last
            // point.
            See("polyline of 9 points 22.532,113.936 .. 22.54,113.947");
            See("marker at 22.54,113.947");
            See("text \"粤B20002\" at 22.54,113.947");
        }
    }
}

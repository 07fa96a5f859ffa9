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
            Answer("当前有新的版本可以提供下载，是否现在下载", "是");
            Assert.True(Screen.WaitFor(() => Screen.OpenedUri == "http://download.norvitix.example/NorviTix-1.1.0.apk"), "opened " + Screen.OpenedUri);
        }

        [Fact]
        public void SuperUser_SearchesAndSwitchesToATestCar()
        {
            Boot();
            Login("13800138003", "admin888");
            See("lblTodaylicheng: \"11.2\"");
            Tap("lblTitle");
            See("13800138001");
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
            var regid = Screen.Run(() => JPushInterface.GetRegistrationID(Android.App.Application.Context));
            Assert.NotEmpty(regid);
            Assert.Contains(regid, File.ReadAllText(Path.Combine(Data, "shared_prefs", "AppData.xml")));
            Eventually(() => (string)UserInfo(1)["registrationid"] == regid, "registration id not sent");
            int id = PushService.Deliver("车辆报警", "粤B20001 车门被打开");
            See("车辆报警: 粤B20001 车门被打开");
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
            Login();
            var start = (string)Json("vehicle/GetMobileCarTraceData?isspec=1&tboxid=1&lastupdate=1")["rows"][0]["starttime"];
            Menu("行车轨迹");
            Tap(start);
            Tap("详情");
            On<ActionsDetail>();
            Tap("地图");
            On<NativeTrace>();
            See("polyline of 11 points 22.54,113.947 .. 22.548,114.064");
            See("marker at 22.548,114.064");
            See("text \"粤B20001\" at 22.548,114.064");
        }
    }
}

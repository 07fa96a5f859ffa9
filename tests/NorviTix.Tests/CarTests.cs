// Jobs 8-16: register the car and bind the box, vehicle info, change IMEI, scan and its result, driver
// assessment, trips, the car's position and latest trip, the security toggle.
using System;
using System.Globalization;
using System.Linq;
using Syncfusion.SfGauge.XForms;
using NorviTix.Views;
using Xamarin.Forms;
using Xunit;

namespace NorviTix.Tests
{
    /// <summary>
    /// Each test boots a fresh server, logs in and walks one car feature through its pages; most
    /// finish by reading the stored result back from the server.
    /// </summary>
    public class CarTests : AppTest
    {
        [Fact]
        public void RegisterCar_BindsTheBoxAndOffersTheScan()
        {
            // AddUser4 adds user 4 with qicheid 0, so the login is by a user with no car or box
            // yet.
            Boot(AddUser4);
            Login("13800138004");
            Menu("驾驶评估");
            // With no IMEI bound, 驾驶评估 asks to bind one, and 是 leads to car registration.
            Answer("您还没有绑定IMEI码", "是");
            On<RegCarinfo>();
            Screen.Type("Imei", "861000000000060");
            Toast("IMEI码检验成功");
            Screen.Focus("Brand");
            On<SelectRegVehicle>();
            // Searching "D" filters the brands, so 丰田 must vanish from the list.
            Screen.Type("searchBar", "D");
            Gone("丰田");
            // Searching with nothing entered lists every brand; a search that cannot reach the server lists none.
            Screen.Type("searchBar", null);
            See("丰田");
            // Offline points the app at a port nobody listens on, so the search fails; the list is
            // then emptied, which is why 大众 must be gone.
            Offline();
            Screen.Type("searchBar", "D");
            Toast("无法连接服务器");
            Gone("大众");
            Online();
            Screen.Type("searchBar", "D");
            Tap("大众");
            Tap("帕萨特");
            Tap("2016款 330TSI DSG御尊版");
            On<RegCarinfo>();
            See("Series: \"帕萨特\"");
            Screen.Pick("PrePicker", "粤");
            // The plate is typed in lower case and checked below in upper case.
            Screen.Type("Chepai", "粤b12345");
            Tap("btnPost");
            Answer("注册成功", "是");
            On<ScanPage>();
            // Reads user 4's row from the server to check plate, IMEI and the style id of the
            // picked model.
            var u = UserInfo(4);
            Assert.Equal("粤B12345", (string)u["chepaino"]);
            Assert.Equal("861000000000060", (string)u["imei"]);
            Assert.Equal("111", (string)u["carstyleid"]);
        }

        [Fact]
        public void VehicleInfo_ChangesPlateAndSeriesAndSaves()
        {
            Boot();
            Login();
            Menu("车辆信息");
            On<VehiclePage>();
            See("Chepai: \"粤B20001\"");
            See("IMEI: \"861000000000011\"");
            See("lblBrand: \"大众\"");
            See("\"2016款 330TSI DSG御尊版\"");
            // 车牌 edits only the plate; saving returns to VehiclePage showing the new plate before
            // the whole form is saved with btnSave.
            Tap("车牌");
            On<ChangeChepai>();
            See("Chepai: \"粤B20001\"");
            Screen.Type("Chepai", "粤B88888");
            Tap("btnSave");
            On<VehiclePage>();
            See("Chepai: \"粤B88888\"");
            Tap("车系");
            On<SelectRegVehicle>();
            Tap("大众");
            Tap("速腾");
            Tap("2016款 1.6L 自动舒适型");
            On<VehiclePage>();
            See("\"速腾\"");
            Tap("btnSave");
            Answer("更新成功");
            // The server's getqiche answer looks up seriesname and stylename from the car's stored
            // series and style ids, so matching names prove the new ids were saved.
            var car = Json("vehicle/getqiche?isspec=1&id=1")["Data"];
            Assert.Equal("粤B88888", (string)car["chepaino"]);
            Assert.Equal("速腾", (string)car["seriesname"]);
            Assert.Equal("2016款 1.6L 自动舒适型", (string)car["stylename"]);
        }

        [Fact]
        public void ChangeImei_RebindsAndOffersTheScan()
        {
            Boot();
            Login();
            Menu("车辆信息");
            See("IMEI: \"861000000000011\"");
            Tap("IMEI");
            On<ChangeIMEI>();
            See("IMEI: \"861000000000011\"");
            Screen.Type("IMEI", "861000000000045");
            Tap("btnBind");
            // Rebinding first warns of its consequences; answering 是 proceeds to the bind.
            Answer("重新绑定可能导致", "是");
            Answer("绑定成功");
            On<VehiclePage>();
            See("IMEI: \"861000000000045\"");
            // After a successful bind the app offers the car check, and 是 opens ScanPage.
            Answer("是否执行汽车检测", "是");
            On<ScanPage>();
            Assert.Equal("861000000000045", (string)UserInfo(1)["imei"]);
        }

        [Fact]
        public void CarScan_ScansTheBoxAndListsItInHistory()
        {
            Boot();
            Login();
            Menu("汽车扫描");
            On<ScanPage>();
            // Network puts a proxy between app and server; with Reply set, every request gets that
            // HTML page instead of the server's answer.
            Network();
            Reply = "<html>503 Service Unavailable</html>";
            Tap("btnScan");
            // A non-JSON answer makes the scan fail with an alert and resets the button to 开始扫描.
            Answer("扫描失败，请稍候再试");
            See("btnScan: \"开始扫描\"");
            // Clearing Reply lets requests reach the server again, so the second scan succeeds.
            Reply = null;
            Tap("btnScan");
            See("btnScan: \"正在扫描\"");
            // The scan takes longer than most steps, so the result page gets 20 s instead of the
            // default 10 s.
            On<DetectResult>(20000);
            See("lblScore: \"65\"");
            Tap("返回");
            On<MainSinglePage>();
            Menu("汽车扫描");
            Tap("历史扫描");
            // The finished scan appears in history as its score and a summary of three fault
            // codes; tapping it reopens the result.
            See("65分");
            See("有风险，检查到3个故障码");
            Tap("65分");
            On<DetectResult>();
        }

        [Fact]
        public void ScanResult_ScoresAndGroupsTheFaultCodes()
        {
            Boot();
            // The scan command for box 1 goes straight to the server before login, and the history
            // then lists a 65-point result without a scan from the app.
            Get(Key + "sendcommand&tboxid=1&commandtype=50&subtype=0");
            Login();
            Menu("汽车扫描");
            Tap("历史扫描");
            Tap("65分");
            On<DetectResult>();
            See("lblScore: \"65\"");
            See("有风险，检查到3个故障码，建议咨询维修服务机构");
            // Fault codes stay hidden until their group is tapped; tapping the P group again at
            // the end hides them once more.
            Gone("P0301");
            Tap("P 动力系统");
            See("lblPDetail: \"P0301:1缸检测到失火  P0420:催化系统效率低于阈值(第1排)  \"");
            Tap("U 网络通讯");
            See("U0100:与ECM/PCM通信丢失");
            Tap("P 动力系统");
            Gone("P0301");
            // Prop reads Application.Current.Properties on the UI thread, where the result page
            // keeps the score and the code count.
            Assert.Equal("65", Prop("Score"));
            Assert.Equal(3, Convert.ToInt32(Prop("Scancount")));
        }

        [Fact]
        public void DriverAssessment_ShowsTheFourTabs()
        {
            Boot();
            Login();
            Menu("驾驶评估");
            On<DriverAssert>();
            // The figures agree with the box's trip list.
            var trips = Json("vehicle/GetMobileCarTraceData?tboxid=1")["rows"].AsArray();
            // Sums one string field over every trip of box 1, parsed with the invariant culture so
            // the decimal point does not depend on the machine's locale.
            double Total(string k) => trips.Sum(t => double.Parse((string)t[k], CultureInfo.InvariantCulture));
            double km = Total("licheng");
            See("lblScore: \"86\"");
            // Rates are per 100 km, rounded to two places: 3 harsh brakes over 150 km gives 3 *
            // 100 / 150 = 2.
            See("lbl1down: \"" + Math.Round(Total("jishache") * 100 / km, 2) + "\"");
            See("lbl5down: \"" + Math.Round(Total("chaosualarm") * 100 / km, 2) + "\"");
            See("lbl6up: \"百公里烂路高速次数\"");
            // Besides the label, the gauge's first pointer must reach the same score of 86.
            Assert.True(Screen.WaitFor(() => ((SfCircularGauge)Screen.Find("gauge")).Scales[0].Pointers[0].Value == 86), "gauge");
            Tap("环保驾驶");
            See("lblScore: \"82\"");
            // Average speed is km * 3600 / xingshitime: 30 km over 1800 gives 30 * 3600 / 1800 =
            // 60.
            See("lbl5down: \"" + Math.Round(km * 3600 / Total("xingshitime"), 2) + "\"");
            Tap("驾驶习惯");
            See("lblScore: \"84\"");
            // Idle time per 100 km is rounded to a whole number before FormatestandardsecTime
            // formats it.
            See("lbl6down: \"" + CommonClass.FormatestandardsecTime((int)Math.Round(Total("daisutime") * 100 / km)) + "\"");
            Tap("低碳生活");
            See("lblScore: \"79\"");
            See("lbl2down: \"" + Math.Round(km, 2) + "\"");
            See("lbl3down: \"" + Math.Round(Total("penyou"), 2) + "\"");
            See("您的低碳生活得分打败了全国");
        }

        [Fact]
        public void Trips_ListTheDayAndShowATrip()
        {
            Boot();
            Login();
            Menu("行车轨迹");
            On<TraceDetail>();
            var today = DateTime.Now;
            // The date label uses month and day without leading zeros, for example 3月5日.
            See("lblDate: \"" + today.Month + "月" + today.Day + "日\"");
            See("lblkm: \"37.4\"");
            See("listXingCheng: 3 items");
            Tap("前一天");
            See("lblkm: \"36.9\"");
            See("listXingCheng: 2 items");
            // A day of last year shows that day, and a day that cannot be loaded shows no figures.
            Screen.Pick("datePicker", today.AddYears(-1).ToString("yyyy-MM-dd"));
            See("listXingCheng: 0 items");
            See("lblkm: \"0\"");
            Offline();
            Tap("后一天");
            // When the day cannot be loaded, the distance shows "/" rather than 0.
            See("lblkm: \"/\"");
            Online();
            var day = today.AddDays(-2).ToString("yyyy-MM-dd");
            Screen.Pick("datePicker", day);
            See("lblkm: \"62.5\"");
            See("listXingCheng: 1 items");
            // Tapping a trip by its start time loads its trace with isaddmaker=0, which on the
            // server leaves the alarm lines out of the trace page.
            Tap(day + "T09:30:00");
            See("MobileCarTrace?xingchengid=6&isaddmaker=0");
            Tap("详情");
            On<ActionsDetail>();
            See("lblStart: \"" + day + "T09:30:00\"");
            // The trip lasted one hour, shown as 01:00.
            See("lbltime: \"01:00\"");
        }

        [Fact]
        public void Trips_PrivacyFlagAsksForThePassword()
        {
            // Setting user 1's secretflag to "1" makes the trips page ask for the login password
            // first.
            Boot(s => s["users"][0]["secretflag"] = "1");
            Login();
            Menu("行车轨迹");
            See("请输入登录密码查看轨迹");
            Screen.Type("Entrypwd", "000000");
            Tap("BtnCheck");
            // A wrong password is refused with an alert and sends the user back to the main page.
            Answer("密码有误，没有权限进入");
            Gone("请输入登录密码查看轨迹");
            On<MainSinglePage>();
            Menu("行车轨迹");
            Screen.Type("Entrypwd", "123456");
            Tap("BtnCheck");
            On<TraceDetail>();
        }

        [Fact]
        public void Home_ShowsTheCarPositionAndTheLatestTrip()
        {
            Boot();
            Login();
            // The home web view shows the car's position page, with the phone's latitude and
            // longitude in the query.
            See("webView: http://cloud.fleet-service.example/vehicle/MobileCarPosition?qicheid=1&Latitude=22.5431&Longitude=114.0579");
            // btnGet swaps between the position page and the latest trip's trace (trip 3), and its
            // label names the view the next tap will show.
            Tap("btnGet");
            See("MobileCarTrace?xingchengid=3");
            See("btnGet: \"位置\"");
            Toast("正在为您描绘最近一次的轨迹行程");
            Tap("btnGet");
            See("MobileCarPosition?qicheid=1");
            See("btnGet: \"轨迹\"");
        }

        [Fact]
        public void SecurityToggle_ToastsAndFlipsTheButton()
        {
            Boot();
            Login();
            // The first tap turns the car's security off, showing 关 and an error toast; the second
            // turns it back on with an info toast.
            Tap("btnMap");
            See("btnMap: \"关\"");
            Toast("Error: 安防消息: 汽车的安防已经关闭");
            Tap("btnMap");
            See("btnMap: \"开\"");
            Toast("Info: 安防消息: 汽车的安防已经开启");
        }
    }
}

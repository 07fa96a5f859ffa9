// The public classes nothing in the app opens, created as a caller would.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using NorviTix.Droid;
using NorviTix.Models;
using NorviTix.ViewModels;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace NorviTix.Tests
{
    public class PublicClassTests : AppTest
    {
        /// <summary>
        /// Builds the page inside Screen.Run and makes it the app's root, replacing whatever login
        /// or navigation left there.
        /// </summary>
        static void Show(Func<Page> page) => Screen.Run(() => { Application.Current.MainPage = page(); });

        // The user opens MainPage's drawer (a swipe from the edge) and picks an item.
        static void Drawer(string item)
        {
            // The cast throws if the root is not a MasterDetailPage, so callers first Show a
            // MainPage; setting IsPresented opens the drawer without a swipe.
            Screen.Run(() => ((MasterDetailPage)Application.Current.MainPage).IsPresented = true);
            Tap(item);
        }

        [Fact]
        public void MainPage_MenuAndDetailMessagesOpenTheirPages()
        {
            Boot();
            Login();
            // MainPage is opened directly over the logged-in session; each drawer item and each
            // home-page shortcut below must land on its own page, and 退出 ends on the login page.
            Show(() => new MainPage());
            On<MainDetailPage>();
            Tap("菜单");
            See("Page: ContentPage \"菜单\"");
            Tap("我的账户");
            On<MyCount>();
            Drawer("车辆信息");
            On<VehiclePage>();
            Drawer("轨迹回放");
            On<TraceDetail>();
            Drawer("安防报警");
            On<AlertPage>();
            Drawer("违章查询");
            On<ViolationQueryPage>();
            Drawer("米宝社区");
            On<MiBaoSociety>();
            Drawer("首页");
            On<MainDetailPage>();
            Tap("lblTimearea");
            On<TraceDetail>();
            Drawer("首页");
            Tap("汽车扫描");
            On<ScanPage>();
            Drawer("首页");
            Tap("驾驶评估");
            On<DriverAssert>();
            Tap("轨迹");
            On<TraceDetail>();
            Drawer("首页");
            Tap("消息");
            On<AlertPushList>();
            Drawer("退出");
            On<LoginPage>();
        }

        [Fact]
        public void MainDetailPage_ShowsPositionScanScoreAndTripTotals()
        {
            Boot();
            // One scan command for box 1 is sent before login so the scan history holds a result,
            // scored 65 here, which the home page then summarises.
            Get(Key + "sendcommand&tboxid=1&commandtype=50&subtype=0");
            Login();
            Menu("汽车扫描");
            Tap("历史扫描");
            Tap("65分");
            On<DetectResult>();
            Show(() => new MainDetailPage());
            See("webView: http://cloud.carservice.example/vehicle/MobileCarPosition?qicheid=1");
            See("lblScan: \"65分\"");
            See("lblScanDetail: \"3个故障码...\"");
            See("lbltotallicheng: \"36.9\"");
            See("lbltotalpenyou: \"3.18L\"");
            // Tapping btnMap turns the security off: the button reads 关 and a toast confirms it.
            Tap("btnMap");
            See("btnMap: \"关\"");
            Toast("安防消息: 汽车的安防已经关闭");
        }

        [Fact]
        public void ViolationQuery_ListsTheCarsViolations()
        {
            Boot();
            Login();
            Show(() => new MainPage());
            Drawer("违章查询");
            On<ViolationQueryPage>();
            // The chosen city fills the city label, the plate prefix and the hints for the last 6
            // digits of engine and frame numbers; the plate type is chosen twice to check that a
            // later choice replaces the earlier one.
            Tap("查询城市");
            On<SelectCities>();
            Tap("深圳");
            On<ViolationQueryPage>();
            See("lblCity: \"深圳\"");
            See("lblAbbr: \"粤B\"");
            See("(发动机号后6位)");
            See("(车架号后6位)");
            Tap("号牌种类");
            On<SelectCarnotype>();
            Tap("大型汽车");
            On<ViolationQueryPage>();
            See("lblCarnotype: \"大型汽车\"");
            Tap("号牌种类");
            Tap("小型汽车");
            See("lblCarnotype: \"小型汽车\"");
            Screen.Type("txtChepai", "20001");
            Screen.Type("txtEngine", "123456");
            Screen.Type("txtClass", "184501");
            Tap("btnQuery");
            On<ViolationPage>();
            See("深南大道车公庙路段 | 机动车违反禁止标线指示的 | 扣分 | 3 | 罚款 | 200");
            Tap("返回");
            On<MainDetailPage>();
        }

        [Fact]
        public void FirstPage_OpensTheCalendar()
        {
            Boot();
            Show(() => new NavigationPage(new FirstPage()));
            Tap("日历");
            var page = On<CalendarPage>();
            Tap("选择日期");
            // The calendar is taken as the only CalendarView in dateLayout; Single throws if there
            // is none or more than one.
            var calendar = Screen.Run(() => ((StackLayout)Screen.Find("dateLayout")).Children.OfType<CalendarView>().Single());
            Assert.True(Screen.Run(() => calendar.IsVisible));
            Screen.Run(() => calendar.SelectedDate = DateTime.Today);
            // Picking a date removes dateLayout from the page, so Find returns null.
            Assert.Null(Screen.Find("dateLayout"));
            Tap("返回");
            On<FirstPage>();
        }

        [Fact]
        public void CreatePage_ShowsTheQrCodeOfTheText()
        {
            Boot();
            var page = Screen.Run(() => new CreatePage());
            Show(() => page);
            Tap("Create");
            // With no text entered, Create leaves the image without a source.
            Assert.Null(Screen.Run(() => ((StackLayout)page.Content).Children.OfType<Image>().Single().Source));
            // The spaces around the text are typed on purpose: the decoded QR text has none, so
            // the page trims the text before encoding it.
            Screen.Type("Bar Code", " 861000000000011 ");
            Tap("Create");
            var source = Screen.Run(() => ((StackLayout)page.Content).Children.OfType<Image>().Single().Source as StreamImageSource);
            Assert.NotNull(source);
            // The PNG stream is decoded back to text to prove the image holds a readable QR code
            // of the trimmed text.
            Assert.Equal("861000000000011", DecodeQr(source.Stream(CancellationToken.None).Result));
        }

        // Reads a greyscale PNG (no filters) and decodes the QR code in it.
        static string DecodeQr(Stream png)
        {
            // The whole PNG is copied into memory because chunk lengths are read by absolute
            // offset.
            var b = new MemoryStream();
            png.CopyTo(b);
            var bytes = b.ToArray();
            // Reads a big-endian 32-bit value at offset i, the byte order PNG uses for chunk
            // lengths and image sizes.
            int BE(int i) => bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3];
            int w = 0, h = 0;
            var idat = new MemoryStream();
            // Starts past the 8-byte PNG signature; each chunk is a 4-byte length, a 4-byte type,
            // its data and a 4-byte CRC, so the next chunk begins 12 + length bytes on, e.g. an
            // IHDR of length 13 at offset 8 puts the next chunk at 33.
            for (int i = 8; i < bytes.Length; i += 12 + BE(i))
            {
                var type = System.Text.Encoding.ASCII.GetString(bytes, i + 4, 4);
                // IHDR data starts at i + 8 with width then height; the data of all IDAT chunks is
                // appended in order because together it forms one zlib stream.
                if (type == "IHDR") { w = BE(i + 8); h = BE(i + 12); }
                if (type == "IDAT") idat.Write(bytes, i + 8, BE(i));
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            new ZLibStream(idat, CompressionMode.Decompress).CopyTo(raw);
            // Each decompressed row is one filter byte followed by w grey bytes, so dropping every
            // index divisible by w + 1 strips the filter bytes: with w = 3, indices 0 and 4 go
            // while 1-3 and 5-7 stay.
            var lum = raw.ToArray().Where((_, i) => i % (w + 1) != 0).ToArray();
            var bitmap = new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(lum, w, h, RGBLuminanceSource.BitmapFormat.Gray8)));
            // The ?. turns a null decode result into a null string.
            return new QRCodeReader().decode(bitmap)?.Text;
        }

        [Fact]
        public void MainExtendPageXam_WelcomesWithTheDaysFigures()
        {
            Boot();
            Login();
            // The extended main page opens on its welcome page, which shows today's mileage and
            // driving time.
            Show(() => new MainExtendPageXam());
            On<WelcomePage>();
            See("lblLicheng: \"37.4\"");
            See("lblTime: \"01:08\"");
        }

        [Fact]
        public void ActionsToday_ShowsTheDaysTotalsAndMap()
        {
            Boot();
            Login();
            Menu("行车轨迹");
            See("listXingCheng: 3 items");
            // The list count alone is not enough, because the trips' GPS data may still be
            // missing, so the wait lasts until all three trips have it.
            Assert.True(Screen.WaitFor(() => CommonClass.ListXingCheng.Count == 3 && CommonClass.ListXingCheng.All(x => x.listGps != null)), "trips' GPS");
            // Times are in seconds: 4100 s is 68 minutes, shown as 01:08, and 620 s is 10 minutes
            // 20 seconds, shown as 00:10.
            var sum = new TboxXingchengsum { totallicheng = "37.4", totalxingshitime = "4100", totalpenyou = "3.38", totaldaisutime = "620" };
            Screen.Run(() => { Application.Current.MainPage.Navigation.PushModalAsync(new ActionsToday(sum)); });
            On<ActionsToday>();
            See("lblkm: \"37.4\"");
            See("lbltime: \"01:08\"");
            See("lbldaisu: \"00:10\"");
            // The static map address lists longitude before latitude, and the path writes
            // coordinates with five decimals.
            See("zoom=12&markers=114.064,22.548|114.064,22.548");
            See("paths=114.06400,22.54800;");
            See("lblcs: \"1次\"");
            See("lbljsc: \"2次\"");
            See("lbljjs: \"1次\"");
            See("lbljzw: \"1次\"");
        }

        [Fact]
        public void DangerDriveList_ListsAlarmsAndSearchesByPlate()
        {
            Boot();
            // The view model starts loading when it is created; the list is null until then, hence
            // the ?. in the wait.
            var vm = Screen.Run(() => new DangerDriveListViewModel());
            Assert.True(Screen.WaitFor(() => vm.DangerDriveList?.Count == 13), "alarms: " + vm.DangerDriveList?.Count);
            Screen.Run(() => { vm.keyValues = "粤B20002"; vm.SearchBarCommand.Execute(null); });
            Assert.True(Screen.WaitFor(() => vm.DangerDriveList.Count == 1), "alarms of 粤B20002: " + vm.DangerDriveList.Count);
            Assert.Equal("急加油", vm.DangerDriveList[0].alarmname);
            // A search made while offline leaves DangerDriveList null rather than keeping the last
            // result.
            Offline();
            Screen.Run(() => vm.SearchBarCommand.Execute(null));
            Assert.True(Screen.WaitFor(() => vm.DangerDriveList == null), "alarms of a failed search: " + vm.DangerDriveList?.Count);
        }

        [Fact]
        public void FormsActivity_LoadsTheApp()
        {
            Boot();
            Screen.Reset();
            // After Screen.Reset the app is started through FormsActivity itself, and a login must
            // still reach the home page with today's mileage.
            Screen.Run(() => Android.App.Application.Context.StartActivity(typeof(FormsActivity)));
            Login();
            See("lblTodaylicheng: \"37.4\"");
        }
    }
}

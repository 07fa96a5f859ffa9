// Jobs 17-19: alert messages, alert settings, family contacts.
using System.Linq;
using CN.Jpush.Android.Service;
using NorviTix.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace NorviTix.Tests
{
    /// <summary>
    /// Each test boots a fresh server and app, logs in as the seed's user 1, drives the pages by
    /// element name or shown text, and where the screen cannot prove a save, asks the server
    /// directly.
    /// </summary>
    public class AlertTests : AppTest
    {
        [Fact]
        public void AlertMessages_ListByTypeDeleteAndClearTheTray()
        {
            Boot();
            Login();
            // A push arrives while the app runs and shows in the tray as "title: text"; opening
            // the alert list afterwards must leave the tray empty.
            PushService.Deliver("车辆报警", "粤B20001 车门被打开");
            See("车辆报警: 粤B20001 车门被打开");
            Menu("报警消息");
            On<AlertPushList>();
            See("Notifications: none");
            // The first load shows ten messages plus a btnMore, so one page does not hold every
            // message.
            See("listPush: 10 items");
            See("btnMore");
            // The 布防报警 filter keeps only that type: its message stays and the 驾驶习惯 entries
            // disappear.
            Tap("布防报警");
            See("- 布防报警 | 您的爱车粤B20001在设防状态下检测到异常震动");
            Gone("- 驾驶习惯");
            Tap("您的爱车粤B20001在设防状态下检测到异常震动");
            Tap("删除");
            // Deleting the tapped message drops the list from 10 to 9.
            See("listPush: 9 items");
            // After switching to 全部 and back to 布防报警 the list still shows 9, so the deleted
            // message does not come back.
            Tap("全部");
            Tap("布防报警");
            See("listPush: 9 items");
            // Reads user 1's type-1 messages straight from the server and checks the total it
            // reports.
            Assert.Equal(11, (int)Json(Key + "userpushmessageget&userid=1&messagetype=1")["total"]);
        }

        [Fact]
        public void AlertSettings_SaveTheSwitchesAndPinganOpensFamily()
        {
            Boot();
            Login();
            Menu("报警设置");
            On<AlertPage>();
            See("swBufang: off");
            // Waits for the screen to stop changing, so the toggle is not made while the stored
            // settings are still loading.
            Settle();
            Screen.Toggle("swBufang");
            // Saving happens in the background, so the server is polled for up to 10 s instead of
            // checked once.
            Eventually(() => (string)Json(Key + "getpushsetting&userid=1")[0]["bufangflag"] == "1", "bufangflag not saved");
            // Turning 平安 on opens the family contact list as well as saving the flag.
            Screen.Toggle("swPingan");
            On<FamilyList>();
            Eventually(() => (string)Json(Key + "getpushsetting&userid=1")[0]["pinganflag"] == "1", "pinganflag not saved");
            Tap("返回");
            On<AlertPage>();
            Tap("返回");
            // 平安 loads on, however slow the answer: the page stays, as the user has not turned it on.
            Network();
            Lag = 1000;
            Menu("报警设置");
            // With every answer held back 1000 ms, the switches can only be checked once the view
            // model's pinganflag has arrived.
            Assert.True(Screen.WaitFor(() => Screen.Current.BindingContext is AlertPageViewModel a && a.pinganflag), "settings not loaded");
            // The reloaded page shows both saved switches on and the untouched habit switch still
            // off.
            See("swBufang: on");
            See("swPingan: on");
            See("swHabit: off");
        }

        [Fact]
        public void FamilyContacts_AddEditDelete()
        {
            Boot();
            Login();
            Menu("报警设置");
            Tap("家人联系人");
            On<FamilyList>();
            // The family list is left and opened again before adding, so adding works on a page
            // that has been reopened.
            Tap("返回");
            Tap("家人联系人");
            On<FamilyList>();
            Tap("添加");
            On<FamilyPage>();
            Screen.Type("nickname", "妈妈");
            Screen.Type("mobil1", "13912345678");
            Tap("btnSave");
            Answer("保存成功");
            On<FamilyList>();
            // A list row reads "- nickname | mobil1", and a second number is appended as another
            // "| " part.
            See("- 妈妈 | 13912345678");
            Tap("妈妈");
            On<FamilyPage>();
            See("mobil1: \"13912345678\"");
            Screen.Type("mobil2", "13912345679");
            Tap("btnSave");
            Answer("保存成功");
            See("- 妈妈 | 13912345678 | 13912345679");
            Tap("妈妈");
            Tap("删除");
            Answer("删除成功");
            On<FamilyList>();
            Gone("妈妈");
            // After the delete, the server's raw answer for user 1's family contacts is the string
            // 0.
            Assert.Equal("0", Get(Key + "getpinganfamily&userid=1"));
        }
    }
}

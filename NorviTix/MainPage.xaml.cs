/*
 * Acts as the app's master-detail shell, where the master holds a menu and the Detail area shows
 * the current page. Menu click handlers close the menu and swap Detail. The constructor subscribes
 * to MessagingCenter messages from other pages, and each handler also swaps Detail. The Trace and
 * Scan messages first call CheckRegInfo and then switch only when the "tboxid" property exists.
 * Logout replaces the application's whole main page instead.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using NorviTix.ViewModels;
using XLabs.Forms.Mvvm;
using XLabs.Ioc;
using NorviTix.Models;
namespace NorviTix
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
            this.BindingContext = new MainViewModel();
            //设备定位实时
            MessagingCenter.Subscribe<MainDetailPage>(this, "Trace", (nothing) =>
            {
                CheckRegInfo();
                if (CommonClass.CheckProperties("tboxid"))
                {
                    // The stored "tboxid" value is cast to string and passed to the trip-list view
                    // model that backs the trace page.
                    Detail = new TraceDetail() { BindingContext = new XingChengListViewModel((string)Application.Current.Properties["tboxid"]) };
                 }
            });
            //扫描结果出来后，跳转到统计页
            MessagingCenter.Subscribe<ScanPage, List<Scanresult>>(this, "ScanResult", (obj, args) =>
            {
                // args is the scan result list sent by ScanPage, handed straight to the result
                // page.
                Detail = new DetectResult(args);
            });
            MessagingCenter.Subscribe<MainDetailPage>(this, "TaptoMaster", (nothing) =>
            {
                // Setting IsPresented to true slides the master menu open.
                IsPresented = true;
            });
            MessagingCenter.Subscribe<SubscribeClass>(this, "TaptoBack", (nothing) =>
            {
                Detail = new MainDetailPage();
            });
            MessagingCenter.Subscribe<MainDetailPage>(this, "Scan", (nothing) =>
            {
                
                    // CheckRegInfo is async void and is not awaited, so the tboxid check below
                    // runs at once while any prompt is still showing.
                    CheckRegInfo();
                    if (CommonClass.CheckProperties("tboxid"))
                    {
                        Detail = new ScanPage();
                    }

               
            });
            MessagingCenter.Subscribe<MainDetailPage>(this, "Assert", (nothing) =>
            {
                Detail = new DriverAssert();
            });
            MessagingCenter.Subscribe<DriverAssert>(this, "Trace", (sender) =>
            {
                // The page switches only if the sending DriverAssert is the page currently shown
                // as Detail, so a DriverAssert that is no longer displayed cannot replace the
                // page.
                if (sender == Detail && CommonClass.CheckProperties("tboxid"))
                    Detail = new TraceDetail() { BindingContext = new XingChengListViewModel((string)Application.Current.Properties["tboxid"]) };
            });
            MessagingCenter.Subscribe<MainDetailPage>(this, "Notice", (nothing) =>
            {
                // The alert list page is wrapped in a NavigationPage with its bar hidden, so it
                // can push further pages without showing a header.
                var alertPage = ViewFactory.CreatePage<AlertPushListViewModel, Page>();
                NavigationPage.SetHasNavigationBar(alertPage, false);
                Detail = new NavigationPage(alertPage);
            });
        }
        /// <summary>
        /// Checks "qicheid" first and then "tboxid", prompting for whichever is missing first.
        /// Answering yes sets isSecondReg and replaces the whole main page with the registration
        /// page. isSecondReg is reset to false on every call.
        /// </summary>
        async void CheckRegInfo()
        {
            CommonClass.isSecondReg = false;
            if (!CommonClass.CheckProperties("qicheid"))
            {
                var action = await DisplayAlert("消息", "您还没有登记汽车信息，不能使用此功能，是否现在登记", "是", "否");
                if (action == true)
                {
                    CommonClass.isSecondReg = true;
                    App.SetMainPage(new NavigationPage(ViewFactory.CreatePage<RegCarinfoViewModel, Page>()));
                }
                
            }
            else if (!CommonClass.CheckProperties("tboxid"))
            {
                var action = await DisplayAlert("消息", "您还没有绑定IMEI码，不能使用此功能，是否现在绑定", "是", "否");
                if (action == true)
                {
                    CommonClass.isSecondReg = true;
                    App.SetMainPage(new NavigationPage(ViewFactory.CreatePage<RegCarinfoViewModel, Page>()));
                }
            }

        }
        //home
        private void ClicktoMain(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail = new MainDetailPage();
        }
        //我的统计
        private void ClicktoMyCount(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail = ViewFactory.CreatePage<MyCountViewModel, Page>();
        }
        //车辆信息
        private void ClicktoCarInfo(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail = ViewFactory.CreatePage<VehicleViewModel, Page>();
        }
        //车辆轨迹回放
        private void ClicktoHisTrace(object sender, EventArgs e)
        {
            IsPresented = false;
            // Passes null when "tboxid" is absent, so this menu entry always opens the trace page,
            // unlike the Trace message, which skips navigation.
            Detail = new TraceDetail { BindingContext = new XingChengListViewModel(CommonClass.CheckProperties("tboxid") ? (string)Application.Current.Properties["tboxid"] : null) };
        }
        //安神报警详情
        private void ClicktoSafety(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail = new AlertPage();
        }
        //违章查询
        private void ClicktoViolation(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail = ViewFactory.CreatePage<ViolationQueryViewModel, Page>();
        }
       //退出
        private void ClicktoLogout(object sender, EventArgs e)
        {
            IsPresented = false;
            
            // Replaces Application.Current.MainPage rather than Detail, which discards this whole
            // master-detail page and returns to login.
            Application.Current.MainPage = new NavigationPage(ViewFactory.CreatePage<LoginViewModel, Page>());

        }
        //米宝社区
        private void ClicktoMibao(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail = new MiBaoSociety();
        }

        
    }
}

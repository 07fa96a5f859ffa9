/*
 * Shows a vehicle's position in a web view and fills labels with trip totals and scan results read
 * from CommonClass and Application.Current.Properties. If no id is stored yet, the constructor
 * waits for a "CarPosition" message from MainViewModel before it loads the page, and each
 * "QicheDetail" message refreshes the trip labels. Tile taps only send messages from this page and
 * leave navigation to their subscribers. The security button flips its text between two states and
 * flashes a colour for three seconds.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using NorviTix.Models;
using NorviTix.ViewModels;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace NorviTix
{
	public partial class MainDetailPage : ContentPage
	{
		public MainDetailPage()
		{
			InitializeComponent();

			//设定起始URL
			if(CommonClass.CheckProperties("qicheid"))
				webView.Source="http://cloud.carservice.example/vehicle/MobileCarPosition?qicheid="+(string)Application.Current.Properties["qicheid"];
			else
			{
				// The lambda reads the property when the message arrives, so the sender must store
				// it before sending.
				MessagingCenter.Subscribe<MainViewModel>(this, "CarPosition", (nothing) => 
				{
					 webView.Source="http://cloud.carservice.example/vehicle/MobileCarPosition?qicheid="+(string)Application.Current.Properties["qicheid"];
				});
			}
			// The trip labels fill at once only if totals already exist; otherwise the QicheDetail
			// subscription below fills them, and it also keeps them current later.
			if (CommonClass.tboxXingchengsum != null)
			{
				SetXingCheng();
			}
			MessagingCenter.Subscribe<MainViewModel>(this, "QicheDetail",(nothing)=>
			{
				SetXingCheng();
			});
			SetCarScan();
		}
		void GetTrace(object sender, EventArgs e)
		{
			webView.Source="http://cloud.carservice.example/vehicle/MobileCarTrace?xingchengid=1";
		}

		void SetCarScan()
		{
			if (CommonClass.CheckProperties("Score"))
			{
				lblScan.Text = (string)Application.Current.Properties["Score"] + "分";
			}
			if (CommonClass.CheckProperties("Scancount"))
			{
				var count = (int)Application.Current.Properties["Scancount"];
				if (count > 0)
				{
					lblScanDetail.Text = count + "个故障码...";
				}
				else {
					lblScanDetail.Text = "车况良好";
				}


				// The background follows the fault count: 0 gives lime, 1 to 3 the orange-red hex,
				// 4 to 6 red, and above 6 grey with red score text.
				if (count == 0)
				{
					ScanLayout.BackgroundColor = Color.Lime;
				}
				else if (count > 0 && count <= 3)
				{
					ScanLayout.BackgroundColor = Color.FromHex("#FF8247");
				}
				else if (count > 3 && count <= 6)
				{
					ScanLayout.BackgroundColor = Color.Red;
				}
				else 
				{
					ScanLayout.BackgroundColor = Color.FromHex("#EAEAEA");
					lblScan.TextColor=Color.Red;
				}
			}
		}
		void SetXingCheng() {
			// The label starts one month before now; on 31 March, AddMonths clamps the day to 28
			// or 29 February.
			var dt = DateTime.Now.AddMonths(-1);
			var tboxModel = CommonClass.tboxXingchengsum;

			if (!string.IsNullOrEmpty(tboxModel.totallicheng))
			{
				lbltotallicheng.Text = tboxModel.totallicheng;
			}
			lblTimearea.Text = "行程 " + dt.Year + "-" + dt.Month + "-" + dt.Day+"  至今";
			if (!string.IsNullOrEmpty(tboxModel.totalpenyou))
			{
				lbltotalpenyou.Text = tboxModel.totalpenyou + "L";
			}
			Double valmile;
			Double valpenyou;
			// The average is mileage over fuel, rounded to one decimal: 500 and 40 give 12.5. It
			// is skipped unless both values parse.
			if (Double.TryParse(tboxModel.totallicheng, out valmile) && Double.TryParse(tboxModel.totalpenyou, out valpenyou))
			{
				lblyx.Text = Math.Round(valmile / valpenyou, 1).ToString();
			}
			var time=0;
			if (int.TryParse(tboxModel.totalxingshitime, out time))
			{
				lbltotalxingshitime.Text = CommonClass.FormatesecTime(time);
			}
			var time2 = 0;
			if (int.TryParse(tboxModel.totaldaisutime, out time2))
			{
				lbltotaldaisutime.Text = CommonClass.FormatesecTime(time2);
			}
		}
		private void TaptoTrace(object sender, EventArgs e)
		{
			 MessagingCenter.Send<MainDetailPage>(this, "Trace"); 
		}

		private void TaptoNotice(object sender, EventArgs e)
		{
			  MessagingCenter.Send<MainDetailPage>(this, "Notice"); 
		}

		private void TaptoScan(object sender, EventArgs e)
		{
			 MessagingCenter.Send<MainDetailPage>(this, "Scan"); 
		}

		private void TaptoAssert(object sender, EventArgs e)
		{
			 MessagingCenter.Send<MainDetailPage>(this, "Assert"); 
		}
		async void ClicktoTransform(object sender, EventArgs e)
		{
			// The button text holds the current state. After the toast, the flash colour stays for
			// three seconds and then settles to a resting colour.
			if (btnMap.Text == "开")
			{
				App.ShowToast(ToastNotificationType.Error, "安防消息", "汽车的安防已经关闭，请知悉");
				btnMap.Text = "关";
				btnMap.BackgroundColor = Color.Red;
				await Task.Delay(3000);
				btnMap.BackgroundColor = Color.Silver;
			}
			else {
				App.ShowToast(ToastNotificationType.Info, "安防消息", "汽车的安防已经开启，您的汽车已经处于安全保护");
				btnMap.Text = "开";
				btnMap.BackgroundColor = Color.Green;
				await Task.Delay(3000);
				btnMap.BackgroundColor = Color.Aqua;
			}
		
		}
		private void TaptoMaster(object sender, EventArgs e)
		{
			 MessagingCenter.Send<MainDetailPage>(this, "TaptoMaster"); 
		}
	}
}

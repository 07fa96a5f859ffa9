/*
 * Drives a registration and password-change screen. VerifyCommand fetches a code for the mobile
 * number in USER_NAME and stores it in _mask. RegisterCommand and ChangePWDCommand then call the
 * server only when the entered Verifycode equals that stored value. Both send the number, the MD5
 * of USER_PWD and the code as query parameters. Every outcome goes out through MessagingCenter
 * under "RegisterMessage", and isLoading is false while a submit request runs.
 */
using Acr.BarCodes;
using ModernHttpClient;
using Newtonsoft.Json;
using System.Windows.Input;
using Syncfusion.SfGauge.XForms;
using Toasts.Forms.Plugin.Abstractions;
using Newtonsoft.Json.Linq;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System;
using XLabs.Forms.Mvvm;
namespace NorviTix.ViewModels {
	public class RegisterViewModel : ViewModel
	{
		/// <summary>
		/// Holds the last code returned by VerifyCommand and is compared against Verifycode; until
		/// a fetch succeeds it stays "-1".
		/// </summary>
		private string _mask = "-1";   
		private bool _isLoading = true;
		public bool isLoading
		{
			get { return _isLoading; }
			set { SetProperty(ref _isLoading, value, "isLoading"); }
		}
		public RegisterViewModel()
		{
			ChangePWDCommand = new Command(async (nothing) =>
												{
													// Cleared here and set back after the try/catch, so
													// it returns to true on success, mismatch or failure
													// alike.
													this.isLoading = false;
													try
													{
														// The check is local, so a mismatch never reaches
														// the server.
														if (this.Verifycode == _mask)
														{

															using var httpClient = new HttpClient(new NativeMessageHandler());
															httpClient.BaseAddress = new Uri("http://api.example/");
															var httpResponse = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=updatepasswordbymobil&mobil=" + this.USER_NAME + "&password=" + CommonClass.GetMD5(this.USER_PWD) + "&Mask=" + Verifycode);

															var jsonString = httpResponse.Content.ReadAsStringAsync().Result;
															MessagingCenter.Send(this, "RegisterMessage", jsonString);
														}
														else
														{
															// "-4" tells the listener the entered code did not
															// match the stored one.
															MessagingCenter.Send(this, "RegisterMessage", "-4");
														}
													}
													catch (Exception)
													{
														// Any exception from the request or reading the
														// reply is reported as "0" instead of the server's
														// text.
														MessagingCenter.Send(this, "RegisterMessage", "0");
													}
													this.isLoading = true;
												});
			RegisterCommand = new Command(async (nothing) =>
		   {
			   this.isLoading = false;
			   try
			   {
				   // Fetched before the code check, so the registration id is requested even when
				   // the code does not match.
				   var registrationid = DependencyService.Get<IXFNotifications>().GetRegistrationID();
				   if (this.Verifycode == _mask)
				   {
					   using var httpClient = new HttpClient(new NativeMessageHandler());
					   httpClient.BaseAddress = new Uri("http://api.example/");
					   var httpResponse = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=Reg&Mobil=" + this.USER_NAME + "&Password=" + CommonClass.GetMD5(this.USER_PWD) + "&Mask=" + this.Verifycode + "&registrationid=" + registrationid+"&Source=G");

					   var jsonString = httpResponse.Content.ReadAsStringAsync().Result;
					   // The raw reply is sent before it is parsed, so the listener sees it
					   // whatever its form.
					   MessagingCenter.Send(this, "RegisterMessage", jsonString);
					   int userid = 0;
					   if (int.TryParse(jsonString, out userid))
					   {
						   // Only a positive integer reply is kept as the user id: "123" stores
						   // 123, while "-2" or non-numeric text stores nothing.
						   if (userid > 0)
						   {
							   Application.Current.Properties["USER_ID"] = userid;
						   }
					   }
				   }
				   else
				   {
					   MessagingCenter.Send(this, "RegisterMessage", "-4");
				   }
			   }
			   catch (Exception)
			   {
				   MessagingCenter.Send(this, "RegisterMessage", "0");
			   }
			   this.isLoading = true;
		   });
			VerifyCommand = new Command(async (nothing) =>
		   {
			   // With no number entered, the command does nothing and _mask keeps its previous
			   // value.
			   if (!string.IsNullOrEmpty(this.USER_NAME))
			   {
				   try
				   {
					   using var httpClient = new HttpClient(new NativeMessageHandler());
					   httpClient.BaseAddress = new Uri("http://api.example/");
					   var httpResponse = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=getmask&mobil=" + this.USER_NAME);
					   this._mask = httpResponse.Content.ReadAsStringAsync().Result;
				   }
				   catch (Exception)
				   {
					   // On failure _mask is left unchanged, so a code fetched earlier still
					   // applies.
					   App.ShowToast(ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
				   }

			   }
		   });
		}
		public string Verifycode { get; set; }
		public string Registrationid { get; set; }

		public int USER_ID { get; set; }

		public string USER_NAME { get; set; }

		public string USER_NAME_EN { get; set; }

		public string USER_PWD { get; set; }

		public int? DEPT_ID { get; set; }

		public string DEPT_NAME { get; set; }

		public int? ROLE_ID { get; set; }

		public string ROLE_NAME { get; set; }

		public DateTime CREATE_DATE { get; set; }
		public string USER_EMAIL { get; set; }
		public int? companyid
		{
			get; set;
		}
		public string companyname
		{
			get; set;
		}

		public ICommand RegisterCommand { get; private set; }
		public ICommand VerifyCommand { get; private set; }
		public ICommand ChangePWDCommand { get; private set; }
	}
}

/*
 * Loads one vehicle record when constructed and exposes its fields for binding. The constructor
 * starts Firstload without awaiting it. Firstload sets isLoading for the duration of the fetch,
 * broadcasts FinishLoading with the result, then copies the record's fields into the properties.
 * GetData reads the qicheid stored in application properties, calls the getqiche endpoint and
 * unwraps the Data member of a FormatRows envelope into a Qiche. When the key is missing or an
 * exception occurs, it returns an empty Qiche instead.
 */
using System;
using System.Threading.Tasks;
using XLabs.Forms.Mvvm;
using NorviTix.Models;
using Xamarin.Forms;
using Newtonsoft.Json;


namespace NorviTix.ViewModels
{
    public class VehicleViewModel : ViewModel
    {

        private string _chepaino;
        private string _IMEI;
        private string _brandid;
        private string _brandname;
        private bool _isLoading;
        private string _seriesid;
        private string _seriesname;

        private string _styleid;
        private string _stylename;

        public VehicleViewModel()
        {
           
            // Not awaited, so the constructor returns before the data arrives and the fields fill
            // in later.
            Firstload();
        }


        public async void Firstload()
        {
            isLoading = true;
            var obj = await GetData();
            isLoading = false;
            // Subscribers receive the result before the properties below are assigned, and the
            // message is sent even when obj is null.
            MessagingCenter.Send<VehicleViewModel,Qiche>(
                this, "FinishLoading",obj);
            if (obj != null)
            {
                // qicheid, tboxid, vin and the other auto-properties raise no change notification,
                // so bound views see their new values only when they read them after this point.
                qicheid = obj.qicheid;
                tboxid = obj.tboxid;
                vin = obj.vin;
                chepaino = obj.chepaino;

                brandid = obj.brandid;
                brandname = obj.brandname;
                seriesid = obj.seriesid;
                seriesname = obj.seriesname;
                styleid = obj.styleid;
                stylename = obj.stylename;
                sijiid = obj.sijiid;
                sijiname = obj.sijiname;
                initavgpenyou = obj.initavgpenyou;
                baoxianlimit = obj.baoxianlimit;
                xingshizhenglimit = obj.xingshizhenglimit;
                currentlocationx = obj.currentlocationx;
                currentlocationy = obj.currentlocationy;
                currentspeed = obj.currentspeed;
                currentdirect = obj.currentdirect;
                createtime = obj.createtime;
                ownercompanyid = obj.ownercompanyid;
                ownercompanyname = obj.ownercompanyname;
                lastactiontime = obj.lastactiontime;
            }
            // IMEI comes from application properties rather than the fetched record, so it is set
            // whatever GetData returned.
            if (CommonClass.CheckProperties("IMEI"))
            {
                IMEI = Application.Current.Properties["IMEI"].ToString();
            }
        }



        

        private async Task<Qiche> GetData()
        {
            try
            {
                if (CommonClass.CheckProperties("qicheid"))
                {
                    using var client = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler());
                    client.BaseAddress = new Uri("http://cloud.fleet-service.example/vehicle/");
                    // A stored value that is not a string makes the cast throw, which lands in the
                    // catch below.
                    var qicheid = (string)Application.Current.Properties["qicheid"];
                    // Example: qicheid "42" requests getqiche?isspec=1&id=42; an empty value drops
                    // the id parameter.
                    var response = await client.GetAsync(
                        string.IsNullOrEmpty(qicheid) ? "getqiche?isspec=1" : "getqiche?isspec=1&id=" + qicheid);
                    var content = response.Content.ReadAsStringAsync().Result;
                    // The response is an envelope whose Data member is turned back into text and
                    // deserialized a second time as a Qiche.
                    var rows = JsonConvert.DeserializeObject<FormatRows>(content);
                    return JsonConvert.DeserializeObject<Qiche>(rows.Data.ToString());
                }
                // With no stored qicheid an empty Qiche is returned, so Firstload copies its
                // default values.
                return new Qiche();
               

            }
            catch (Exception e)
            {
                // Any failure in the request or the parsing shows an error toast and still returns
                // an empty Qiche rather than null.
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
                return new Qiche();
            }
        }

        

        public string qicheid { get; set; }

        public string tboxid { get; set; }

        public string vin { get; set; }

        public string IMEI
        {
            get { return this._IMEI; }
            // SetProperty stores the value and raises a change notification for bound views.
            set { SetProperty(ref this._IMEI, value); }
        }

        public string chepaino
        {
            get { return _chepaino; }
            set { SetProperty(ref _chepaino, value); }
        }

        public string brandid
        {
            get { return _brandid; }
            set { SetProperty(ref _brandid, value); }
        }

        public string brandname
        {
            get { return _brandname; }
            set { SetProperty(ref _brandname, value); }
        }

        public bool isLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public string seriesid
        {
            get { return _seriesid; }
            set { SetProperty(ref _seriesid, value); }
        }

        public string seriesname
        {
            get { return _seriesname; }
            set { SetProperty(ref _seriesname, value); }
        }

        public string styleid
        {
            get { return _styleid; }
            set { SetProperty(ref _styleid, value); }
        }

        public string stylename
        {
            get { return _stylename; }
            set { SetProperty(ref _stylename, value); }
        }

        public string sijiid { get; set; }

        public string sijiname { get; set; }

        public string initavgpenyou { get; set; }

        public string baoxianlimit { get; set; }

        public string xingshizhenglimit { get; set; }

        public string currentlocationx { get; set; }

        public string currentlocationy { get; set; }

        public string currentspeed { get; set; }

        public string currentdirect { get; set; }

        public string createtime { get; set; }

        public string ownercompanyid { get; set; }

        public string ownercompanyname { get; set; }

        public string lastactiontime { get; set; }
    }
}

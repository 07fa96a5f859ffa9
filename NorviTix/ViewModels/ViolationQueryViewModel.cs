/*
 * Runs the traffic-violation query form. Picker view models send the chosen province, city and
 * vehicle type through MessagingCenter, and the city message also decides which number fields are
 * required and what their hints say. Query validates the form and calls the violation web service.
 * It reports back only by messages: "Alert" with text for errors or empty results, or "Violations"
 * once ViolationList is filled. isLoading is true while the request runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using NorviTix.Models;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    //违章查询
    public class ViolationQueryViewModel : ViewModel
    {
        /// <summary>
        /// Last City received. It is null until a city is chosen, and Query treats that as a
        /// missing city.
        /// </summary>
        private City city;
        private string _city_name = "请选择城市";
        private string _abbr;
        private string _car = "小型汽车";
        private bool _isEngine;
        private bool _isClassa;
        private string _engineHint;
        private string _classHint;
        private bool _isLoading;
        private List<ViolationViewModel> _violationList;

        public ViolationQueryViewModel()
        {
            MessagingCenter.Subscribe<SelectCitiesViewModel, string>(this, "Province", (sender, arg) =>
            {
                province = arg;
            });
            MessagingCenter.Subscribe<CityViewModel, City>(this, "City", (sender, arg) =>
            {
                city = arg;
                city_name = arg.city_name;
                abbr = arg.abbr;
                // A flag of "1" makes the field required; any other value, null included, makes it
                // optional.
                isEngine = arg.engine == "1";
                isClassa = arg.classa == "1";
                // engineno "0" asks for the whole number. Any other text, e.g. "6", gives the hint
                // for the last 6 characters, and CheckTail enforces that same count.
                engineHint = arg.engineno == "0" ? "完整发动机号" : "发动机号后" + arg.engineno + "位";
                classHint = arg.classno == "0" ? "完整车架号" : "车架号后" + arg.classno + "位";
            });
            MessagingCenter.Subscribe<CarnotypeViewModel, Carnotype>(this, "Carnotype", (sender, arg) =>
            {
                car = arg.car;
                // hpzl is the code sent to the service; until a type is picked it keeps its
                // initial "02".
                hpzl = arg.id;
            });
            QueryCommand = new Command((nothing) => Query());
        }

        async void Query()
        {
            string error = null;
            if (city == null)
                error = "请选择查询城市";
            else if (string.IsNullOrEmpty(chepaino))
                error = "请输入车牌号码";
            else if (isEngine)
                error = CheckTail(engineno, city.engineno, engineHint);
            // Checks stop at the first failure. The class-number check runs only when nothing
            // earlier failed, and the city != null test keeps city.classno from being read without
            // a city.
            if (error == null && city != null && isClassa)
                error = CheckTail(classno, city.classno, classHint);
            if (error != null)
            {
                MessagingCenter.Send(this, "Alert", error);
                return;
            }
            // The early validation return above never sets this flag.
            isLoading = true;
            try
            {
                // The city abbreviation goes in front of the plate and the whole is upper-cased,
                // e.g. abbr "粤" with "b12345" gives "粤B12345". A null abbr concatenates as empty.
                var hphm = (abbr + chepaino).ToUpper();
                using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                httpClient.BaseAddress = new Uri("http://apis.haoservice.com/weizhang/query");
                // Only the plate is escaped; engineno and classno go into the query exactly as
                // typed.
                var response = await httpClient.GetAsync("?key=YOUR_API_KEY&city=" + city.city_code + "&hphm=" + Uri.EscapeDataString(hphm)
                    + "&hpzl=" + hpzl + "&engineno=" + engineno + "&classno=" + classno);
                var result = await response.Content.ReadAsStringAsync();
                var rows = JsonConvert.DeserializeObject<FormatRows>(result);
                // Success is recognised only by the reason text equalling "成功"; any other reason
                // is shown to the user as it stands.
                if (rows.reason == "成功")
                {
                    // result and lists are turned back into JSON text and parsed again. A null
                    // lists gives an empty list and so the no-records alert.
                    var violations = JsonConvert.DeserializeObject<Violations>(rows.result.ToString());
                    var list = violations.lists == null ? new List<Violation>() : JsonConvert.DeserializeObject<List<Violation>>(violations.lists.ToString());
                    ViolationList = list.Select(n => new ViolationViewModel(n)).ToList();
                    if (ViolationList.Any())
                        MessagingCenter.Send(this, "Violations");
                    else
                        MessagingCenter.Send(this, "Alert", "没有查询到违章记录");
                }
                else
                {
                    MessagingCenter.Send(this, "Alert", rows.reason);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, "Alert", "查询失败，请稍候再试");
            }
            // Reached after success and after a caught failure alike, so the loading flag is
            // cleared either way.
            isLoading = false;
        }

        //发动机号、车架号后几位
        static string CheckTail(string value, string count, string hint)
        {
            int n;
            // Fails when value is empty, or when count parses to n > 0 and value is shorter than
            // n. E.g. count "6" with "1234" fails and "123456" passes; with count "0" or
            // unparsable, any non-empty value passes.
            if (string.IsNullOrEmpty(value) || (int.TryParse(count, out n) && n > 0 && value.Length < n))
                return "请输入" + hint;
            return null;
        }

        public System.Windows.Input.ICommand QueryCommand { get; private set; }

        public string province { get; set; }

        public string hpzl { get; set; } = "02";

        /// <summary>
        /// chepaino, engineno and classno raise no change notification, so values set in code won't
        /// refresh the view; Query reads them as they are when it runs.
        /// </summary>
        public string chepaino { get; set; }

        public string engineno { get; set; }

        public string classno { get; set; }

        /// <summary>
        /// These setters go through SetProperty, so bound labels update when a picker message
        /// arrives.
        /// </summary>
        public string city_name
        {
            get { return _city_name; }
            set { SetProperty(ref _city_name, value); }
        }

        public string abbr
        {
            get { return _abbr; }
            set { SetProperty(ref _abbr, value); }
        }

        public string car
        {
            get { return _car; }
            set { SetProperty(ref _car, value); }
        }

        public bool isEngine
        {
            get { return _isEngine; }
            set { SetProperty(ref _isEngine, value); }
        }

        public bool isClassa
        {
            get { return _isClassa; }
            set { SetProperty(ref _isClassa, value); }
        }

        public string engineHint
        {
            get { return _engineHint; }
            set { SetProperty(ref _engineHint, value); }
        }

        public string classHint
        {
            get { return _classHint; }
            set { SetProperty(ref _classHint, value); }
        }

        public bool isLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Replaced as a whole on each successful query. The result page is bound to this view
        /// model itself, so it reads the list from here.
        /// </summary>
        public List<ViolationViewModel> ViolationList
        {
            get { return _violationList; }
            set { SetProperty(ref _violationList, value); }
        }
    }
}

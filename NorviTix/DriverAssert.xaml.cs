/*
 * Shows one device's driving scores on a dial gauge with six labelled statistic rows, and switches
 * between four score categories. The constructor builds the gauge and then starts GetTboxscore
 * without waiting for it. GetTboxscore fetches the score record once into tScore and shows the
 * "安全驾驶" category. Each category button then calls SetScore, which reads only the cached tScore
 * and never refetches. setCircularValue moves the needle and the range pointer together, by
 * position, so it depends on the pointer order set in InitGauge.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Syncfusion.SfGauge.XForms;
using NorviTix.Models;
using Xamarin.Forms;

namespace NorviTix
{
    public partial class DriverAssert : ContentPage, ITapLock
    {
        public DriverAssert()
        {
            // InitGauge runs before GetTboxscore so that gauge.Scales[0] and its two pointers
            // exist by the time the fetched score is drawn.
            InitializeComponent();
            InitGauge();
            GetTboxscore();

        }
        /// <summary>
        /// Holds the first record returned by the server, or null if the server replied "0",
        /// returned an empty list, or the fetch failed. SetScore reads it on every category switch.
        /// </summary>
        TboxScore tScore;
        /// <summary>
        /// Property required by the ITapLock interface; AcquireTapLock in TaptoBack is called
        /// through that interface.
        /// </summary>
        public TapLockVars TapLockVars { set; get; }

        /// <summary>
        /// Async void, so callers cannot await it, and any failure is handled here. A missing
        /// "tboxid" key, a network error, a non-success status or bad JSON all end in the catch,
        /// which shows an alert and leaves tScore unchanged.
        /// </summary>
        async void GetTboxscore()
        {
            try
            {
                using HttpClient httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                // Only the relative path with the query string is passed to GetAsync, so it
                // resolves against this base address.
                httpClient.BaseAddress = new Uri(@"http://open.example");
                using HttpResponseMessage response = await httpClient.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=tboxscorebytboxid&tboxid=" + (string)Application.Current.Properties["tboxid"]);
                // Throws on any non-2xx status, which sends control to the catch block and its
                // alert.
                response.EnsureSuccessStatusCode();
                string result = response.Content.ReadAsStringAsync().Result;
                // A body of exactly "0" is treated as "no record". tScore stays null, yet SetScore
                // still runs below and leaves the labels as they are.
                if (result != "0")
                {
                    // The body is a JSON array, and only its first element is kept. An empty array
                    // gives null through FirstOrDefault.
                    tScore = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TboxScore>>(result).FirstOrDefault();
                }
                // Draws the "安全驾驶" category by default. Its text must match one of the literal
                // strings SetScore compares against.
                await SetScore("安全驾驶");
            }
            catch
            {
                await DisplayAlert("消息", "无法连接服务器，请稍候再试", "OK");
            }
        }
        /// <summary>
        /// Fills the six rows and the central score for one category from tScore, then writes the
        /// percentile line. The type must equal one of the four literal category strings. Any other
        /// value, or a null tScore, leaves the rows untouched. It always returns true.
        /// </summary>
        async Task<bool> SetScore(string type)
        {
            // Pause in milliseconds between rows, so the six rows appear one after another, about
            // 300 ms in total before the score is set.
            int waitTime = 50;
            if (tScore != null)
            {
                // Clears all twelve labels first, so a row whose value fails to parse keeps "--"
                // instead of showing data from the previous category.
                Resetlabel();
                if (type == "安全驾驶")
                {
                    lbl1up.Text = "百公里急刹车次数";
                    double lblvalue;
                    // Counts are parsed as double and rounded to two decimals; for example "1.236"
                    // is shown as 1.24. Text that does not parse leaves the value at "--".
                    if (double.TryParse(tScore.jishache100, out lblvalue))
                    {
                        lbl1down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl2up.Text = "百公里急加油次数";
                    if (double.TryParse(tScore.jijiayou100, out lblvalue))
                    {
                        lbl2down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl3up.Text = "百公里频繁变道次数";
                    if (double.TryParse(tScore.pinfanbiandao100, out lblvalue))
                    {
                        lbl3down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl4up.Text = "百公里弯道加速次数";
                    if (double.TryParse(tScore.wandaojiasu100, out lblvalue))
                    {
                        lbl4down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl5up.Text = "百公里超速次数";
                    if (double.TryParse(tScore.chaosu100, out lblvalue))
                    {
                        lbl5down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl6up.Text = "百公里烂路高速次数";
                    if (double.TryParse(tScore.lanluxs100, out lblvalue))
                    {
                        lbl6down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    if (double.TryParse(tScore.anquanscore, out lblvalue))
                    {
                        // Math.Round uses banker's rounding by default, so 85.6 becomes 86 but
                        // 82.5 becomes 82. The same integer drives both the label and the gauge.
                        double roundresult = Math.Round(lblvalue);
                        lblScore.Text = roundresult.ToString();
                        // setCircularValue is async void, so the needle animation continues after
                        // SetScore returns.
                        setCircularValue((int)roundresult);
                    }
                }
                else if (type == "环保驾驶")
                {
                    lbl1up.Text = "百公里急刹车次数";
                    double lblvalue;
                    if (double.TryParse(tScore.jishache100, out lblvalue))
                    {
                        lbl1down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl2up.Text = "百公里急加油次数";
                    if (double.TryParse(tScore.jijiayou100, out lblvalue))
                    {
                        lbl2down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl3up.Text = "总热车时长";
                    int resulttime;
                    // Duration fields are parsed as int and formatted by
                    // CommonClass.FormatestandardsecTime. A non-integer string such as "12.5"
                    // fails the parse and leaves "--".
                    if (int.TryParse(tScore.rechetime, out resulttime))
                    {
                        lbl3down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    lbl4up.Text = "总怠速时长";
                    if (int.TryParse(tScore.daisutime, out resulttime))
                    {
                        lbl4down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    lbl5up.Text = "平均速度";
                    if (double.TryParse(tScore.avgspeed, out lblvalue))
                    {
                        lbl5down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl6up.Text = "百公里平均油耗";
                    if (double.TryParse(tScore.youhao100, out lblvalue))
                    {
                        lbl6down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    if (double.TryParse(tScore.huanbaoscore, out lblvalue))
                    {
                        double roundresult = Math.Round(lblvalue);
                        lblScore.Text = roundresult.ToString();
                        setCircularValue((int)roundresult);
                    }
                }
                else if (type == "驾驶习惯")
                {
                    lbl1up.Text = "百公里急刹车次数";
                    double lblvalue;
                    if (double.TryParse(tScore.jishache100, out lblvalue))
                    {
                        lbl1down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl2up.Text = "百公里急加油次数";
                    if (double.TryParse(tScore.jijiayou100, out lblvalue))
                    {
                        lbl2down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl3up.Text = "百公里频繁变道次数";
                    if (double.TryParse(tScore.pinfanbiandao100, out lblvalue))
                    {
                        lbl3down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl4up.Text = "百公里弯道加速次数";
                    if (double.TryParse(tScore.wandaojiasu100, out lblvalue))
                    {
                        lbl4down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl5up.Text = "百公里热车时长";
                    int resulttime;
                    // This category reads the reche100 and daisu100 fields for its duration rows,
                    // not the rechetime and daisutime totals used by "环保驾驶".
                    if (int.TryParse(tScore.reche100, out resulttime))
                    {
                        lbl5down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    lbl6up.Text = "百公里怠速时长";
                    if (int.TryParse(tScore.daisu100, out resulttime))
                    {
                        lbl6down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    if (double.TryParse(tScore.xiguanscore, out lblvalue))
                    {
                        double roundresult = Math.Round(lblvalue);
                        lblScore.Text = roundresult.ToString();
                        setCircularValue((int)roundresult);
                    }
                }
                else if (type == "低碳生活")
                {
                    lbl1up.Text = "总行驶时长";
                    int resulttime;
                    // "低碳生活" is the only category whose first two rows are not the two shared
                    // count rows used by the other three.
                    if (int.TryParse(tScore.xingshitime, out resulttime))
                    {
                        lbl1down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    lbl2up.Text = "行驶总里程";
                    double lblvalue;
                    if (double.TryParse(tScore.licheng, out lblvalue))
                    {
                        lbl2down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl3up.Text = "总油耗";
                    if (double.TryParse(tScore.penyou, out lblvalue))
                    {
                        lbl3down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    lbl4up.Text = "总热车时长";
                    if (int.TryParse(tScore.rechetime, out resulttime))
                    {
                        lbl4down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    lbl5up.Text = "总怠速时长";
                    if (int.TryParse(tScore.daisutime, out resulttime))
                    {
                        lbl5down.Text = CommonClass.FormatestandardsecTime(resulttime);
                    }
                    await Task.Delay(waitTime);
                    lbl6up.Text = "百公里油耗";
                    if (double.TryParse(tScore.youhao100, out lblvalue))
                    {
                        lbl6down.Text = (Math.Round(lblvalue, 2)).ToString();
                    }
                    await Task.Delay(waitTime);
                    if (double.TryParse(tScore.ditanscore, out lblvalue))
                    {
                        double roundresult = Math.Round(lblvalue);
                        lblScore.Text = roundresult.ToString();
                        setCircularValue((int)roundresult);
                    }
                }
            }

            int tboxScoreNum;
            // Parses whatever lblScore currently shows, so with a null tScore or an unknown type,
            // the text comes from the previously drawn score.
            if (int.TryParse(lblScore.Text, out tboxScoreNum))
            {
                Random random = new Random();
                // Random.Next(0, 10) returns 0 to 9. A score of 86 therefore gives a percentage
                // between 77 and 86, and a new Random is created on each call.
                tboxScoreNum = tboxScoreNum - random.Next(0, 10);
                lblDetail.Text = "您的" + type + "得分打败了全国" + tboxScoreNum + "%的人";
            }
            return true;
        }
        /// <summary>
        /// Puts "--" into both the caption and the value of all six rows. SetScore and
        /// ClicktoSwitch both call it before filling the rows.
        /// </summary>
        private void Resetlabel()
        {
            lbl1up.Text = "--";
            lbl1down.Text = "--";
            lbl2up.Text = "--";
            lbl2down.Text = "--";
            lbl3up.Text = "--";
            lbl3down.Text = "--";
            lbl4up.Text = "--";
            lbl4down.Text = "--";
            lbl5up.Text = "--";
            lbl5down.Text = "--";
            lbl6up.Text = "--";
            lbl6down.Text = "--";
        }

        void InitGauge()
        {
            var scales = new ObservableCollection<Scale>();
            gauge.VerticalOptions = LayoutOptions.FillAndExpand;
            // The scale runs 0 to 100 over a 270-degree arc starting at 135 degrees, so 0 sits
            // lower-left and 100 lower-right. Interval 10 gives ten major ticks, labels are hidden
            // by the transparent color, and no minor ticks are drawn.
            var outerScale = new Scale()
            {
                StartValue = 0,
                EndValue = 100,
                Interval = 10,
                StartAngle = 135,
                SweepAngle = 270,
                RimThickness = 10,
                RimColor = Color.FromHex("#878787"),
                LabelColor = Color.Transparent,
                MinorTicksPerInterval = 0
            };

            var pointers = new List<Pointer>();
            // Both pointers start at 1, which is the value setCircularValue counts up from on
            // Android the first time.
            var needlePointer = new NeedlePointer()
            {
                Value = 1,
                Color = Color.Gray,
                KnobRadius = 20,
                KnobColor = Color.White
            };

            needlePointer.Color = Color.FromHex("#CD4F39");
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // Android gets the thicker needle here and the longer, thicker ticks below.
            needlePointer.Thickness = Device.OnPlatform(5, 20, 5);
            needlePointer.LengthFactor = 0.8;
            needlePointer.Type = PointerType.Triangle;

            var rangePointer = new RangePointer
            {
                Value = 1,
                Color = Color.FromHex("#4876FF"),
                Thickness = 10
            };
            // The needle must be added first and the range pointer second. setCircularValue
            // addresses them as Pointers[0] and Pointers[1].
            pointers.Add(needlePointer);
            pointers.Add(rangePointer);
            var minortick = new TickSettings()
            {
                Length = Device.OnPlatform(4, 9, 4),
                Color = Color.White,
                Thickness = Device.OnPlatform(3, 8, 3)
            };

            outerScale.MinorTickSettings = minortick;
            var majortick = new TickSettings()
            {
                Length = Device.OnPlatform(12, 25, 12),
                Color = Color.White,
                Thickness = Device.OnPlatform(3, 8, 3)
            };
            outerScale.MajorTickSettings = majortick;

            outerScale.Pointers = pointers;

            scales.Add(outerScale);

            gauge.Scales = scales;
        }

        private void DirecttoTrace(object sender, EventArgs e)
        {
            // Publishes a "Trace" message with this page as sender; only subscribers registered
            // for that message and sender type receive it.
            MessagingCenter.Send(this, "Trace");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        /// <summary>
        /// Moves both pointers to the given score. On Android it steps by 1 every 10 ms: from 1 to
        /// 78 it takes 77 steps, about 0.77 s, and from 78 down to 40 it takes 38 steps. Other
        /// platforms set the value directly.
        /// </summary>
        async void setCircularValue(int score)
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Pointers[0] is the needle, and its current value decides the direction. The
                // range pointer is moved in lockstep, so both stay equal.
                if (score >= gauge.Scales[0].Pointers[0].Value)
                {
                    var lastscore = score - gauge.Scales[0].Pointers[0].Value;
                    for (int i = 0; i < lastscore; i++)
                    {
                        gauge.Scales[0].Pointers[0].Value += 1;
                        gauge.Scales[0].Pointers[1].Value += 1;
                        await Task.Delay(10);
                    }
                }
                else
                {
                    var lastscore = gauge.Scales[0].Pointers[0].Value - score;
                    for (int i = 0; i < lastscore; i++)
                    {
                        gauge.Scales[0].Pointers[0].Value -= 1;
                        gauge.Scales[0].Pointers[1].Value -= 1;
                        await Task.Delay(10);
                    }
                }
            }
            else
            {
                // On non-Android platforms the pointers are first set to 50 and then to the score
                // in the same call, with no delay between.
                gauge.Scales[0].Pointers[0].Value = 50;
                gauge.Scales[0].Pointers[1].Value = 50;
                gauge.Scales[0].Pointers[0].Value = score;
                gauge.Scales[0].Pointers[1].Value = score;
            }
        }

        void RollData()
        {
        }

        private async void TaptoBack(object sender, EventArgs e)
        {
            // Pops the page only when AcquireTapLock returns true; otherwise the tap is ignored.
            if (this.AcquireTapLock())
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Shared handler for the four category buttons. It paints all four black with white text,
        /// then inverts only the tapped one, so exactly one button appears selected.
        /// </summary>
        private async void ClicktoSwitch(object sender, EventArgs e)
        {
            btnSafe.TextColor = Color.White;
            btnSafe.BackgroundColor = Color.Black;
            btnCust.TextColor = Color.White;
            btnCust.BackgroundColor = Color.Black;
            btnEvir.TextColor = Color.White;
            btnEvir.BackgroundColor = Color.Black;
            btnLowc.TextColor = Color.White;
            btnLowc.BackgroundColor = Color.Black;
            Button tappedButton = (Button)sender;
            tappedButton.BackgroundColor = Color.White;
            tappedButton.TextColor = Color.Black;
            Resetlabel();
            // The button's Text is passed as the category, so each button's text must equal one of
            // the four strings SetScore recognises, or no rows are filled.
            await SetScore(tappedButton.Text);
        }
    }
}

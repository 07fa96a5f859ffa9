/*
 * Shows the outcome of a scan. The number of result entries sets a score, a message and a color,
 * and each entry with a code is sorted by its first letter into one of four panels (P, U, C, B). A
 * matched panel's icon switches to an attention image, and its detail label collects
 * code:description pairs. The score and the count are also saved to application properties. A
 * print layout is hidden one second after the page is built, and tapping a panel header shows or
 * hides its detail section.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using NorviTix.Models;
using Xamarin.Forms;

namespace NorviTix
{
    public partial class DetectResult : ContentPage,ITapLock
    {
        public DetectResult(List<Scanresult> result)
        {
            InitializeComponent();
            // The score uses the full list count, so entries with an empty code or an unmatched
            // first letter still lower the score even though they appear in no panel.
            SetScoreandDetail(result.Count);
            
            foreach (var item in result)
            {
                if (!string.IsNullOrEmpty(item.code))
                {
                    // Only the first character, uppercased, picks the panel, so a lower-case
                    // prefix still matches; duplicate entries are appended again.
                    var group = item.code.Substring(0, 1).ToUpper();
                    if (group == "P")
                    {
                        PImage.Source = "attention.png";
                        // Appends to whatever text the label already holds, separating entries
                        // with two spaces.
                        lblPDetail.Text = lblPDetail.Text + item.code + ":" + item.codedesc + "  ";
                    }
                    if (group == "U")
                    {
                        UImage.Source = "attention.png";
                        lblUDetail.Text = lblUDetail.Text + item.code + ":" + item.codedesc + "  ";
                    }
                    if (group == "C")
                    {
                        CImage.Source = "attention.png";
                        lblCDetail.Text = lblCDetail.Text + item.code + ":" + item.codedesc + "  ";
                    }
                    if (group == "B")
                    {
                        BImage.Source = "attention.png";
                        lblBDetail.Text = lblBDetail.Text + item.code + ":" + item.codedesc + "  ";
                    }
                }
                
            }
            // Not awaited, so the constructor returns at once and the layout disappears only after
            // the delay.
            hidePrint();
        }

        public TapLockVars TapLockVars { get; set; }

        async void hidePrint()
        {
            await Task.Delay(1000);
            this.PrintLayout.IsVisible = false;
        }

        /// <summary>
        /// Sets the score label, message and colors in four bands of the count, then stores the
        /// score text and the count as properties and saves them.
        /// </summary>
        private async void SetScoreandDetail(int count)
        {
            if (count == 0)
            {
                lblScore.Text = "100";
                lblScoredetail.Text = "目前车况良好，建议每周检查一次";
                ScoreLayout.BackgroundColor = Color.FromHex("#0060ad");
            }
            else if (count > 0 && count <= 3)
            {
                // 1 code gives 85 and 3 give 65.
                lblScore.Text = (95 - 10 * count).ToString();
                lblScoredetail.Text = "有风险，检查到" + count + "个故障码，建议咨询维修服务机构";
                ScoreLayout.BackgroundColor = Color.FromHex("#FF8247");
            }
            else if (count > 3 && count <= 6)
            {
                // 4 codes give 60 and 6 give 40; the base changes from 95 to 100, so the step from
                // 3 to 4 codes drops only 5 points.
                lblScore.Text = (100 - 10 * count).ToString();
                lblScoredetail.Text = "存在较大风险，检查到" + count + "个故障码，请及时到维护后再使用";
                ScoreLayout.BackgroundColor = Color.Red;
            }
            else
            {
                // 7 codes give 30 and 9 give 10; from 10 codes on the formula reaches 0 or below,
                // so the score is held at 10.
                if (100 - 10 * count <= 0)
                {
                    lblScore.Text = "10";
                }
                else
                {
                    lblScore.Text = (100 - 10 * count).ToString();
                }
                ScoreLayout.BackgroundColor = Color.FromHex("#EAEAEA");
                lblScoredetail.Text = "存在重大风险，检查到" + count + "个故障码，请及时到维护后再使用";
                lblScoredetail.TextColor = Color.Red;
                lblScore.TextColor = Color.Red;
            }
            // Nothing above is awaited, so the labels are already set here and the stored score is
            // the label text.
            App.SetProperties("Score", lblScore.Text);
            App.SetProperties("Scancount", count);
            await Application.Current.SavePropertiesAsync();
        }

        private async void TaptoBack(object sender, EventArgs e)
        {
            // Pops the page only when AcquireTapLock returns true.
            if (this.AcquireTapLock())
                await this.Navigation.PopAsync();
        }

        /// <summary>
        /// Each of the four detail handlers flips its section's visibility on every tap.
        /// </summary>
        private void TaptoPDetail(object sender, EventArgs e)
        {
            if (PDetail.IsVisible)
            {
                this.PDetail.IsVisible = false;
                return;
            }
            this.PDetail.IsVisible = true;
        }

        private void TaptoUDetail(object sender, EventArgs e)
        {
            if (UDetail.IsVisible)
            {
                this.UDetail.IsVisible = false;
                return;
            }
            this.UDetail.IsVisible = true;
        }

        private void TaptoCDetail(object sender, EventArgs e)
        {
            if (CDetail.IsVisible)
            {
                this.CDetail.IsVisible = false;
                return;
            }
            this.CDetail.IsVisible = true;
        }

        private void TaptoBDetail(object sender, EventArgs e)
        {
            if (BDetail.IsVisible)
            {
                this.BDetail.IsVisible = false;
                return;
            }
            this.BDetail.IsVisible = true;
        }
    }
}

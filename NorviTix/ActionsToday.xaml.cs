/*
 * Shows a summary page for a set of trips: totals from a TboxXingchengsum, counts of GPS events,
 * and a Baidu static map image of the route. The constructor sorts the shared
 * CommonClass.ListXingCheng by starttime and writes the sorted list back to it. It then joins
 * every trip's listGps into one list, fills the labels from the summary's string fields and counts
 * points by eventtype. The map is requested only on the first OnSizeAllocated, because its width
 * comes from the page width. GetBaiduImage works out the center, zoom and a thinned path from the
 * joined points and totallicheng.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using NorviTix.Models;
using Newtonsoft.Json;
using XLabs.Forms.Controls;
using System.Net.Http;
using NorviTix.ViewModels;
using Syncfusion.SfGauge.XForms;


namespace NorviTix
{
    public partial class ActionsToday : ContentPage, ITapLock
    {
        /// <summary>
        /// All trips' GPS points in trip start order, filled in the constructor and read by
        /// GetBaiduImage.
        /// </summary>
        private List<TboxGps> listgps = new List<TboxGps>();
        /// <summary>
        /// Zero until the first size allocation, so later resizes don't rebuild the map URL.
        /// </summary>
        private int firstcount = 0;
        /// <summary>
        /// Kept so GetBaiduImage can pick the zoom level from the total.
        /// </summary>
        private string totallicheng = string.Empty;
        public ActionsToday(TboxXingchengsum tboxsum)
        {
            InitializeComponent();

         
            totallicheng = tboxsum.totallicheng;

            //排序
            CommonClass.ListXingCheng = CommonClass.ListXingCheng.OrderBy(x => { return x.starttime; }).ToList();
            //处理将集合多个行程里面的Gps点

            foreach (XingChengViewModel item in CommonClass.ListXingCheng)
            {

                // Trips with a null listGps are skipped; Concat then ToList builds a new list each
                // time, keeping point order.
                if (item.listGps != null)
                {
                    listgps = listgps.Concat(item.listGps).ToList();
                }
            }

            lblkm.Text = tboxsum.totallicheng;
            int xfNum;
            // A string that doesn't parse as an int leaves the label with its XAML text; the same
            // holds for the other TryParse guards below.
            if(int.TryParse(tboxsum.totalxingshitime,out xfNum))
            lbltime.Text = CommonClass.FormatesecTime(xfNum);

            int dsNum;
            if (int.TryParse(tboxsum.totaldaisutime, out dsNum))
            lbldaisu.Text = CommonClass.FormatesecTime(dsNum);

            lbltotal.Text = tboxsum.totalpenyou;
            double youNum;
            // lblaverage is totalpenyou times 7.0, e.g. 2.5 gives "17.5".
            if (double.TryParse(tboxsum.totalpenyou, out youNum))
                lblaverage.Text = (youNum * 7.0).ToString();

            double licheng;
            // lblyouhao is totalpenyou divided by totallicheng, rounded to four decimals, then
            // times 100: 2 and 8 give 0.25, shown as 25.
            if (double.TryParse(tboxsum.totalpenyou, out youNum) && double.TryParse(tboxsum.totallicheng, out licheng))
            {
                // A zero distance shows "0" instead of dividing by zero.
                if (licheng == 0)
                {
                    lblyouhao.Text = "0";
                }
                else
                {
                    lblyouhao.Text = (Math.Round((youNum / licheng), 4) * 100).ToString();
                }

            }


            // Counts points with eventtype 30, 10, 11 and 17. A label is set only once its count
            // passes zero, so types with no points keep their XAML text.
            int cs = 0, jsc = 0, jjs = 0, jzw = 0;
            foreach (var item in listgps)
            {
                if (item.eventtype == 30)
                {
                    lblcs.Text = (++cs) + "次";
                }
                if (item.eventtype == 10)
                {
                    lbljsc.Text = (++jsc) + "次";
                }
                if (item.eventtype == 11)
                {
                    lbljjs.Text = (++jjs) + "次";
                }
                if (item.eventtype == 17)
                {
                    lbljzw.Text = (++jzw) + "次";
                }
            }
        }
        /// <summary>
        /// State required by ITapLock for the tap lock checked in TaptoHide.
        /// </summary>
        public TapLockVars TapLockVars { get; set; }

        /// <summary>
        /// 实现单击隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaptoHide(object sender, EventArgs e)
        {
            // The modal page is popped only when AcquireTapLock returns true; the returned task is
            // not awaited.
            if (this.AcquireTapLock())
            {

                Navigation.PopModalAsync();

            }
        }

        /// <summary>
        /// 这个适配确定父容器的宽高
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (firstcount == 0)
            {
                firstcount++;
                // Ten is taken off the width before GetBaiduImage doubles it: width 370 gives 360,
                // then picwidth 720.
                GetBaiduImage(width - 10);
            }

        }

        private void GetBaiduImage(double width)
        {
            double picwidth = width * 2;
            int picheight = 540;
            //默认截图中心点（深圳）
            double baiduxCenter = 114.04390127896;
            // Fallback coordinates: start, end and center all keep these values unless a point
            // parses.
            double baiduyCenter = 22.565897185222;
            // 起点默认（深圳）
            double baidux = baiduxCenter;
            double baiduy = baiduyCenter;
            //终点(深圳)
            double baiduxEnd = baiduxCenter;
            double baiduyEnd = baiduyCenter;


            foreach (var item in listgps)
            {
                // The start is the first point whose locationx and locationy both parse.
                if (!string.IsNullOrEmpty(item.locationx) && !string.IsNullOrEmpty(item.locationy) && double.TryParse(item.locationx, out baidux) && double.TryParse(item.locationy, out baiduy))
                {
                    break;
                }
            }

            // Scanning backwards makes the end the last point whose coordinates both parse.
            for (int i = listgps.Count() - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(listgps[i].locationx) && !string.IsNullOrEmpty(listgps[i].locationy) && double.TryParse(listgps[i].locationx, out baiduxEnd) && double.TryParse(listgps[i].locationy, out baiduyEnd))
                {
                    break;
                }
            }

            //取中点
            baiduxCenter = (baidux + baiduxEnd) / 2;
            // This start–end midpoint is the center unless a far point found below replaces it.
            baiduyCenter = (baiduy + baiduyEnd) / 2;
            //放大率  
            double xlevel = 13;
            double totalmile;
            // Shorter totals get a higher zoom: 3 gives 15, 25 gives 13, 150 gives 9.5, over 400
            // gives 7.5. An unparseable total keeps 13.
            if (double.TryParse(totallicheng, out totalmile))
            {
                if (totalmile <= 2)
                {
                    xlevel = 16;
                }

                else if (totalmile > 2 && totalmile <= 4.5)
                {
                    xlevel = 15;
                }
                else if (totalmile > 4.5 && totalmile <= 20)
                {
                    xlevel = 14;
                }
                else if (totalmile > 20 && totalmile <= 30)
                {
                    xlevel = 13;
                }

                else if (totalmile > 30 && totalmile <= 60)
                {
                    xlevel = 12;
                }
                else if (totalmile > 60 && totalmile <= 100)
                {
                    xlevel = 11;
                }
                else if (totalmile > 100 && totalmile <= 200)
                {
                    xlevel = 9.5;
                }
                else if (totalmile > 200 && totalmile <= 400)
                {
                    xlevel = 8.5;
                }
                else
                {
                    xlevel = 7.5;
                }
            }
            //设置抽Gps点的点 给百度静态地图画轨迹提供数量少的几个Gps点
            int step = 1;
            // Above 100 points only every step-th point is used: 430 points give step 8, indices 0
            // to 424, which is 54 points. With 100 or fewer, every point is used.
            if (listgps.Count() > 100)
            {
                step = listgps.Count() / 50;
            }
            // farx and fary hold the sampled coordinate farthest from the start, tracked on each
            // axis on its own.
            double farx = 0, fary = 0, maxsubx = 0, maxsuby = 0;
            string locationall = string.Empty;
            //确定百度 截图中点的位置
            for (int i = 0; i < listgps.Count(); i++)
            {
                double testx, testy;
                if (i % step == 0)
                {
                    // Points with empty or "0" coordinates are left out of both the path and the
                    // far-point search.
                    if (!string.IsNullOrEmpty(listgps[i].locationx) && !string.IsNullOrEmpty(listgps[i].locationy) && listgps[i].locationx != "0" && listgps[i].locationy != "0")
                    {
                        if (double.TryParse(listgps[i].locationx, out testx) && Math.Abs(testx - baidux) - maxsubx > 0)
                        {
                            maxsubx = Math.Abs(testx - baidux);
                            farx = testx;
                        }
                        if (double.TryParse(listgps[i].locationy, out testy) && Math.Abs(testy - baiduy) - maxsuby > 0)
                        {
                            maxsuby = Math.Abs(testy - baiduy);
                            fary = testy;
                        }
                        if (!string.IsNullOrEmpty(listgps[i].locationx) && !string.IsNullOrEmpty(listgps[i].locationy))
                        {
                            locationall += listgps[i].locationx + "," + listgps[i].locationy + ";";
                        }

                    }
                }
                // The last point is appended if its coordinates are non-empty, even when sampling
                // already added it or they are "0".
                if (i == listgps.Count() - 1 && !string.IsNullOrEmpty(listgps[i].locationx) && !string.IsNullOrEmpty(listgps[i].locationy))
                {
                    locationall += listgps[i].locationx + "," + listgps[i].locationy + ";";
                }
            }
            // Each axis whose far value stays 0 keeps the start–end midpoint; otherwise the center
            // is the middle of the start and the far point.
            if (farx != 0)
            {
                baiduxCenter = (baidux + farx) / 2;
            }
            if (fary != 0)
            {
                baiduyCenter = (baiduy + fary) / 2;
            }

            // Marker A is placed at the start and marker B at the end; paths is the "x,y;" list
            // built above.
            string baidourl = "http://api.map.baidu.com/staticimage?center=" + baiduxCenter + "," + baiduyCenter + "&width=" + picwidth + "&height=" + picheight + "&zoom=" + xlevel + "&markers=" + baidux + "," + baiduy + "|" + baiduxEnd + "," + baiduyEnd + "&markerStyles=l,A,0x008000|l,B,0xff0000&paths=" + locationall;
            // A ';' can only come from the path list, which ends with one, so dropping the last
            // character removes that trailing separator.
            if (baidourl.LastIndexOf(';') > -1)
            {
                baidourl = baidourl.Substring(0, baidourl.Length - 1);
            }
            baidourl = baidourl + "&pathStyles=0xff0000,5,1";

            imgToday.Source = new UriImageSource
            {
                CachingEnabled = true,
                Uri = new Uri(baidourl)
            };
        }
    }
}

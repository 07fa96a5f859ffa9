/*
 * Android page renderer for the Forms NativeTrace page that draws a vehicle's trip on a Baidu map.
 * OnElementChanged inflates the BaiduTrace layout, centers the map on a fixed point, and starts an
 * asynchronous download of the trip's GPS points for the page's xingchengid. The completion
 * handler unwraps the JSON response and passes the points to InitOverlay. InitOverlay draws a line
 * through the points and places a car marker and plate label at the last one. OnLayout sizes the
 * inflated view to fill the renderer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Net;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Com.Baidu.Mapapi.Model;
using Com.Baidu.Mapapi.Map;
using Com.Baidu.Mapapi.Search.Route;
using Com.Baidu.Mapapi;
using Com.Baidu.Mapapi.Utils;

using NorviTix.Views;
using Com.Baidu.Mapapi.Search;
using Java.Lang;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Newtonsoft.Json;
using NorviTix.Models;

[assembly: ExportRenderer(typeof(NativeTrace), typeof(NorviTix.Droid.TraceActivity))]

namespace NorviTix.Droid
{
	/// <summary>
	/// Trace activity.
	/// </summary>
	[Activity(Label = "TraceActivity",Theme = "@style/NoTitle")]
	public class TraceActivity :PageRenderer
    {
		/// <summary>
		/// Root of the inflated layout; OnLayout relies on OnElementChanged having set it.
		/// </summary>
		private Android.Views.View view;
		//定义Marker坐标点
		private static readonly LatLng GEO_SHENZHEN = new LatLng (22.56,114.064);

		//使用内置图标
		private readonly BitmapDescriptor carIcon = BitmapDescriptorFactory.FromResource (Resource.Drawable.green_car);


		/// <summary>
		/// Map controller of the inflated MapView; InitOverlay and ClearOverlay draw on it.
		/// </summary>
		private BaiduMap mBaiduMap;
        private MapView mMapView;

        protected override void  OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);

            // The renderer is exported only for NativeTrace, and the page's xingchengid is read
            // from it below.
            var page = e.NewElement as NativeTrace;
            var activity = this.Context as Activity;
            // Inflated without attaching (false) and then added explicitly, so that OnLayout
            // controls its size.
            view = activity.LayoutInflater.Inflate(Resource.Layout.BaiduTrace, this, false);
            AddView(view);


            mMapView = FindViewById<MapView>(Resource.Id.bmapView);
            mBaiduMap = mMapView.Map;
            // Initial center before any GPS data arrives; InitOverlay recenters on the first trip
            // point.
            mBaiduMap.SetMapStatus(MapStatusUpdateFactory.NewLatLng (GEO_SHENZHEN));

            // A new WebClient is created on every element change; its completion event carries the
            // response bytes to mClient_DownloadDataCompleted.
            WebClient mClient = new WebClient();
            mClient.DownloadDataAsync(new Uri("https://api.example/Vehicle/GetMobileGpsXingcheng?isspec=1&xingchengid=" + page.xingchengid));
            mClient.DownloadDataCompleted += mClient_DownloadDataCompleted;

        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Exact specs make the child exactly as large as the renderer; for l=0, r=1080, t=0,
            // b=1920 the child is measured and laid out at 1080 by 1920.
            int msw = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            int msh = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);

            view.Measure(msw, msh);
            view.Layout(0, 0, r - l, b - t);
        }

        void mClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the download failed or was cancelled, so network
                // errors also land in the catch below.
                string result = Encoding.UTF8.GetString(e.Result);
                // The response is a wrapper whose Data member holds the point list; Data is turned
                // back into text and deserialized as TboxGps items.
                FormatRows fr = JsonConvert.DeserializeObject<FormatRows>(result);

                //解析json,添加marker  
                List<TboxGps> data = JsonConvert.DeserializeObject<List<TboxGps>>(fr.Data.ToString());
                InitOverlay(data);
            }
            catch (System.Exception)
            {
                // Any failure, whether from the network, JSON parsing or a missing Data member,
                // produces the same error toast.
                App.ShowToast(Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error, "消息提醒", "无法连接服务器，请稍候再试");
            }
        }


        /// <summary>
        /// Any exception while building or drawing is swallowed, which leaves the map showing
        /// whatever it already shows.
        /// </summary>
        public void InitOverlay(List<TboxGps> data)
        {
            try
            {
                // Keeps only records whose two coordinates both parse as invariant-culture
                // numbers; "22.56" passes, while "22,56" or an empty string drops the record.
                // locationy becomes the latitude and locationx the longitude, and point order
                // follows the response.
                var points = data.Where(item => double.TryParse(item.locationy, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                    && double.TryParse(item.locationx, NumberStyles.Float, CultureInfo.InvariantCulture, out _)).Select(item =>
                {
                    return new LatLng(double.Parse(item.locationy, CultureInfo.InvariantCulture), double.Parse(item.locationx, CultureInfo.InvariantCulture));
                }).ToList();


                // With no valid points nothing is drawn, and the map stays at the fixed initial
                // center.
                if (points.Count > 0)
                {
                    //调整地图视野范围
                    mBaiduMap.SetMapStatus(MapStatusUpdateFactory.NewLatLng(points[0]));

                    // The view is centered on the first point and then zoomed to level 14.5 in a
                    // separate update; the car and label below use the last point.
                    mBaiduMap.SetMapStatus(MapStatusUpdateFactory.ZoomTo(14.5f));


                    //添加折线图
                    OverlayOptions ooPolyline = new PolylineOptions().InvokeWidth(8).InvokeColor(Android.Graphics.Color.ParseColor("#AAFF0000")
						.ToArgb()).InvokePoints(points);
                    // Draws one 8-pixel, semi-transparent red polyline through every point in
                    // response order.
                    mBaiduMap.AddOverlay(ooPolyline);

					//增加一个图标
					mBaiduMap.AddOverlay (new MarkerOptions ()
						.InvokePosition(points[points.Count-1])
						.InvokeIcon (carIcon)
						.InvokeZIndex (9));


					// The plate label shows the app property "chepaino" when
					// CommonClass.CheckProperties reports it and is empty otherwise; z-index 10
					// keeps it above the car marker's 9.
					mBaiduMap.AddOverlay (new TextOptions()
						.InvokeBgColor (Android.Graphics.Color.ParseColor ("#AAFFFF00").ToArgb())
						.InvokeFontSize(30)
						.InvokeFontColor ( Android.Graphics.Color.ParseColor ("#FFFF00FF").ToArgb())
						.InvokeText (CommonClass.CheckProperties("chepaino") ? Xamarin.Forms.Application.Current.Properties["chepaino"].ToString() : string.Empty)
						.InvokeZIndex(10)
						.InvokePosition(points[points.Count-1]));
                }
            }
            catch (System.Exception)
            {

            }
		}

		/// <summary>
		/// Exported to Java under its own name so that Java-side callers can invoke it; it ignores
		/// its view argument and removes every overlay from the map.
		/// </summary>
		[Java.Interop.Export]
		public void ClearOverlay(Android.Views.View view)
		{
			mBaiduMap.Clear ();
		}

		[Java.Interop.Export]
		public void ResetOverlay(Android.Views.View view)
		{
			// Resetting only clears the map; null is passed because ClearOverlay never reads the
			// view.
			ClearOverlay(null);
		}

		/// <summary>
		/// Info-window click handler that shifts its marker 0.005 degrees north and east and then
		/// closes the window.
		/// </summary>
		private class IOnInfoWindowClickListenerImplA : Java.Lang.Object, InfoWindow.IOnInfoWindowClickListener
		{
			private readonly IOnMarkerClickListenerImpl iOnMarkerClickListenerImpl;
			private readonly LatLng ll;
			private readonly Marker marker;

			public IOnInfoWindowClickListenerImplA(IOnMarkerClickListenerImpl iOnMarkerClickListenerImpl, LatLng ll, Marker marker)
			{
				this.iOnMarkerClickListenerImpl = iOnMarkerClickListenerImpl;
				this.ll = ll;
				this.marker = marker;
			}
			public void OnInfoWindowClick()
			{
				// A marker at 22.56, 114.064 moves to 22.565, 114.069.
				LatLng llNew = new LatLng(ll.Latitude + 0.005, ll.Longitude + 0.005);
				marker.Position = llNew;
				iOnMarkerClickListenerImpl.activity.mBaiduMap.HideInfoWindow();
			}
		}
		/// <summary>
		/// Info-window click handler that only closes the window.
		/// </summary>
		private class IOnInfoWindowClickListenerImplB : Java.Lang.Object, InfoWindow.IOnInfoWindowClickListener
		{
			private readonly IOnMarkerClickListenerImpl iOnMarkerClickListenerImpl;
			private readonly Marker marker;

			public IOnInfoWindowClickListenerImplB(IOnMarkerClickListenerImpl iOnMarkerClickListenerImpl, Marker marker)
			{
				this.iOnMarkerClickListenerImpl = iOnMarkerClickListenerImpl;
				this.marker = marker;
			}
			public void OnInfoWindowClick()
			{
				iOnMarkerClickListenerImpl.activity.mBaiduMap.HideInfoWindow();
			}
		}
		private class IOnInfoWindowClickListenerImplC : Java.Lang.Object, InfoWindow.IOnInfoWindowClickListener
		{
			private readonly IOnMarkerClickListenerImpl iOnMarkerClickListenerImpl;
			private readonly Marker marker;

			public IOnInfoWindowClickListenerImplC(IOnMarkerClickListenerImpl iOnMarkerClickListenerImpl, Marker marker)
			{
				this.iOnMarkerClickListenerImpl = iOnMarkerClickListenerImpl;
				this.marker = marker;
			}
			public void OnInfoWindowClick()
			{
				// Removes the marker from the map before closing its info window.
				marker.Remove();

				iOnMarkerClickListenerImpl.activity.mBaiduMap.HideInfoWindow();
			}
		}

		//自定义的点击事件
		private class IOnMarkerClickListenerImpl : Java.Lang.Object, BaiduMap.IOnMarkerClickListener
		{
			/// <summary>
			/// Renderer reference through which the info-window handlers reach mBaiduMap.
			/// </summary>
			public readonly TraceActivity activity;

			public IOnMarkerClickListenerImpl(TraceActivity activity)
			{
				this.activity = activity;
			}
			public bool OnMarkerClick(Marker marker)
			{
				// Returning true marks every marker click as handled.
				return true;
			}
		}

	}
}

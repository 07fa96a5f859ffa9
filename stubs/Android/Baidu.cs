// Stand-in for the Baidu map SDK (Com.Baidu.Mapapi...): SDKInitializer, MapView and a BaiduMap that records its
// status (center, zoom) and overlays (polyline, marker, text), shown in the screen dump while its page is on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Com.Baidu.Mapapi.Model;

namespace Com.Baidu.Mapapi
{
    public static class SDKInitializer
    {
        internal static bool Initialized;

        public static void Initialize(Context context) => Initialized = true;
    }
}

namespace Com.Baidu.Mapapi.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"{Latitude:0.######},{Longitude:0.######}";
    }
}

namespace Com.Baidu.Mapapi.Map
{
    public class MapView : global::Android.Views.ViewGroup
    {
        public MapView(Context context) : base(context)
        {
            if (!SDKInitializer.Initialized) throw new InvalidOperationException("SDKInitializer.Initialize was not called");
        }

        public BaiduMap Map { get; } = new BaiduMap();

        internal override string Describe() => "Map: " + Map;
    }

    public class BaiduMap : Java.Lang.Object
    {
        public LatLng Center { get; private set; }
        public float Zoom { get; private set; } = 12;
        public List<Overlay> Overlays { get; } = new List<Overlay>();

        public void SetMapStatus(MapStatusUpdate update)
        {
            Center = update.Center ?? Center;
            Zoom = update.Zoom ?? Zoom;
        }

        public Overlay AddOverlay(OverlayOptions options)
        {
            // Only marker options give an Overlay subclass here; the SDK returns its own Polyline
            // or Text overlay for those options.
            var overlay = options is MarkerOptions m ? new Marker { Position = m.Position } : new Overlay();
            overlay.Map = this;
            overlay.Options = options;
            Overlays.Add(overlay);
            return overlay;
        }

        public void Clear() => Overlays.Clear();
        /// <summary>
        /// This does nothing here, whereas the SDK hides the info window shown on the map; this
        /// stub has no way to show one.
        /// </summary>
        public void HideInfoWindow() { }

        public override string ToString() => $"center {Center} zoom {Zoom}" + string.Concat(Overlays.Select(o => "; " + o));

        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }
    }

    public class MapStatusUpdate : Java.Lang.Object
    {
        internal LatLng Center;
        internal float? Zoom;
    }

    public static class MapStatusUpdateFactory
    {
        public static MapStatusUpdate NewLatLng(LatLng latLng) => new MapStatusUpdate { Center = latLng };
        public static MapStatusUpdate ZoomTo(float zoom) => new MapStatusUpdate { Zoom = zoom };
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal int ResourceId;
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };
    }

    public abstract class OverlayOptions : Java.Lang.Object
    {
        internal int ZIndex;
    }

    public class PolylineOptions : OverlayOptions
    {
        int width = 5, color;
        IList<LatLng> points = new List<LatLng>();

        public PolylineOptions InvokeWidth(int width) { this.width = width; return this; }
        public PolylineOptions InvokeColor(int color) { this.color = color; return this; }
        public PolylineOptions InvokePoints(IList<LatLng> points) { this.points = points; return this; }

        public override string ToString() =>
            $"polyline of {points.Count} points {points.FirstOrDefault()} .. {points.LastOrDefault()}, width {width}, color #{color:X8}";
    }

    public class MarkerOptions : OverlayOptions
    {
        internal LatLng Position;
        BitmapDescriptor icon;

        public MarkerOptions InvokePosition(LatLng position) { Position = position; return this; }
        public MarkerOptions InvokeIcon(BitmapDescriptor icon) { this.icon = icon; return this; }
        public MarkerOptions InvokeZIndex(int zIndex) { ZIndex = zIndex; return this; }

        public override string ToString() => $"icon {icon?.ResourceId}, z {ZIndex}";
    }

    public class TextOptions : OverlayOptions
    {
        string text;
        int bgColor, fontColor, fontSize;
        LatLng position;

        public TextOptions InvokeText(string text) { this.text = text; return this; }
        public TextOptions InvokeBgColor(int color) { bgColor = color; return this; }
        public TextOptions InvokeFontColor(int color) { fontColor = color; return this; }
        public TextOptions InvokeFontSize(int size) { fontSize = size; return this; }
        public TextOptions InvokePosition(LatLng position) { this.position = position; return this; }
        public TextOptions InvokeZIndex(int zIndex) { ZIndex = zIndex; return this; }

        public override string ToString() => $"text \"{text}\" at {position}, size {fontSize}, color #{fontColor:X8} on #{bgColor:X8}, z {ZIndex}";
    }

    public class Overlay : Java.Lang.Object
    {
        internal BaiduMap Map;
        internal OverlayOptions Options;

        public void Remove() => Map.Overlays.Remove(this);

        public override string ToString() => Options.ToString();
    }

    public class Marker : Overlay
    {
        public LatLng Position { get; set; }

        public override string ToString() => $"marker at {Position}, {Options}";
    }

    public class InfoWindow : Java.Lang.Object
    {
        public interface IOnInfoWindowClickListener
        {
            void OnInfoWindowClick();
        }
    }
}

// Namespaces the app imports without using a type of them.
namespace Com.Baidu.Mapapi.Base { public class BaiduMapOptions : Java.Lang.Object { } }
namespace Com.Baidu.Mapapi.Search { public class SearchResult : Java.Lang.Object { } }
namespace Com.Baidu.Mapapi.Search.Route { public class RoutePlanSearch : Java.Lang.Object { } }
namespace Com.Baidu.Mapapi.Utils { public class DistanceUtil : Java.Lang.Object { } }

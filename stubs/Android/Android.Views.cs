// Stand-in for Android.Views (View, ViewGroup, MeasureSpec, LayoutInflater reading Resources/layout/<name>.xml
// beside the program, the name found from the id through the app's Resource class), Android.Widget layouts,
// Android.Graphics.Color.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The mode is ignored, so an Unspecified spec still yields its size bits; Android's
            // default measuring uses the suggested minimum size in that case.
            MeasuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            MeasuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
        }

        public void Layout(int l, int t, int r, int b)
        {
            Left = l; Top = t; Right = r; Bottom = b;
            OnLayout(true, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        // What the view shows, for the screen dump (null: nothing worth showing).
        internal virtual string Describe() => null;

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) => children.Add(child);

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Each child is laid out over the whole area, so LinearLayout does not stack its
            // children here as Android's does.
            foreach (var c in children) c.Layout(0, 0, r - l, b - t);
        }

        internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        internal override string Describe()
        {
            var parts = children.Select(c => c.Describe()).Where(s => s != null).ToList();
            return parts.Count == 0 ? null : string.Join("\n", parts);
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Resources("Layout").GetFields().First(f => (int)f.GetValue(null) == resource).Name;
            var view = Create(XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")));
            if (!attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        Type Resources(string kind) => context.GetType().Assembly.GetTypes().First(t => t.DeclaringType?.Name == "Resource" && t.Name == kind);

        View Create(XElement e)
        {
            var tag = e.Name.LocalName;
            var type = tag.Contains('.')
                ? Host.FindType(string.Join(".", tag.Split('.').Select(s => char.ToUpper(s[0]) + s.Substring(1))))
                : Host.FindType("Android.Widget." + tag) ?? Host.FindType("Android.Views." + tag);
            // A tag with no matching type becomes a plain ViewGroup or View, where Android's
            // inflater throws an InflateException.
            var view = (View)Activator.CreateInstance(type ?? (e.HasElements ? typeof(ViewGroup) : typeof(View)), context);
            var id = (string)e.Attribute(Host.A + "id");
            if (id != null) view.Id = (int)Resources("Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        Color(int argb) { this.argb = argb; }

        // "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are read; color names such as red, which Android accepts, fail
            // here.
            var v = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color(unchecked((int)(colorString.Length == 7 ? v | 0xFF000000 : v)));
        }

        public int ToArgb() => argb;
    }
}

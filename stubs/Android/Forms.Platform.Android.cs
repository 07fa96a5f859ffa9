// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init/Context, FormsApplicationActivity.LoadApplication,
// PageRenderer, ElementChangedEventArgs, ExportRenderer (a page that appears and whose type has a renderer gets one,
// created with the current activity as its Context, then OnElementChanged and a layout to the screen's size).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Host.Start();
            if (!IsInitialized) Page.PageAppearing += Platform.Android.PageRenderer.Appeared;
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }

        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        public void LoadApplication(Application application)
        {
            // This only sets Application.Current; the Forms activity also builds and shows the
            // application's main page, which does not happen here.
            Application.Current = application;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class PageRenderer : global::Android.Views.ViewGroup
    {
        static readonly ConditionalWeakTable<Page, PageRenderer> renderers = new ConditionalWeakTable<Page, PageRenderer>();
        static ExportRendererAttribute[] exports;

        public PageRenderer() : base(Forms.Context) { }

        public Page Element { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e) { }

        internal static void Appeared(Page page)
        {
            if (renderers.TryGetValue(page, out _)) return;
            exports ??= Host.AppAssemblies().SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToArray();
            // This matches the page's exact type only; Forms also uses a renderer exported for a
            // base type of the page.
            var export = exports.FirstOrDefault(x => x.Handler == page.GetType());
            if (export == null) return;
            var renderer = (PageRenderer)Activator.CreateInstance(export.Target);
            renderers.Add(page, renderer);
            renderer.Element = page;
            renderer.OnElementChanged(new ElementChangedEventArgs<Page>(null, page));
            var display = XLabs.Platform.Device.AndroidDevice.CurrentDevice.Display;
            renderer.Layout(0, 0, display.Width, display.Height);
        }

        // The native view of the page on screen, for the screen dump.
        internal static string DescribeShown() =>
            Screen.Current is Page page && renderers.TryGetValue(page, out var r) ? r.Describe() : null;
    }
}

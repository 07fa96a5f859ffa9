// Stand-in for Syncfusion.SfGauge.XForms: the circular gauge as a plain view holding its scales and pointers;
// the gauges on screen show their pointer values in Screen.Dump.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public enum PointerType { Triangle }

    public class SfCircularGauge : View
    {
        static readonly List<WeakReference<SfCircularGauge>> gauges = new List<WeakReference<SfCircularGauge>>();

        static SfCircularGauge() { Screen.Overlays.Add(OnScreen); }

        public SfCircularGauge() { lock (gauges) gauges.Add(new WeakReference<SfCircularGauge>(this)); }

        public ObservableCollection<Scale> Scales { get; set; } = new ObservableCollection<Scale>();

        static string OnScreen()
        {
            var page = Screen.Current;
            var lines = new List<string>();
            lock (gauges)
            {
                gauges.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var w in gauges)
                    if (w.TryGetTarget(out var g) && Shows(g, page))
                        lines.Add("SfCircularGauge " + g.StyleId + ": " + string.Join(", ",
                            g.Scales.SelectMany(s => s.Pointers).Select(p => p.GetType().Name + " " + p.Value)));
            }
            return string.Join("\n", lines);
        }

        static bool Shows(Element e, Page page)
        {
            for (; e != null; e = e.Parent)
            {
                if (e is VisualElement v && !v.IsVisible) return false;
                if (e == page) return true;
            }
            return false;
        }
    }

    public class Scale : BindableObject
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public double Interval { get; set; } = 10;
        public double StartAngle { get; set; }
        public double SweepAngle { get; set; }
        public double RimThickness { get; set; }
        public Color RimColor { get; set; }
        public Color LabelColor { get; set; }
        public double MinorTicksPerInterval { get; set; }
        public TickSettings MinorTickSettings { get; set; }
        public TickSettings MajorTickSettings { get; set; }
        public IList<Pointer> Pointers { get; set; } = new List<Pointer>();
    }

    public class Pointer : BindableObject
    {
        /// <summary>
        /// Value is a plain property here, not a bindable one as in Syncfusion. Setting it raises
        /// no PropertyChanged, so a two-way binding never writes it back to its source.
        /// </summary>
        public double Value { get; set; }
        public Color Color { get; set; }
        public double Thickness { get; set; }
    }

    public class NeedlePointer : Pointer
    {
        public double KnobRadius { get; set; }
        public Color KnobColor { get; set; }
        public double LengthFactor { get; set; }
        public PointerType Type { get; set; }
    }

    public class RangePointer : Pointer { }

    public class TickSettings : BindableObject
    {
        public double Length { get; set; }
        public Color Color { get; set; }
        public double Thickness { get; set; }
    }
}

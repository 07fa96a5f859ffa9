// Stand-in for Xamarin.Forms (core): BindableObject/Element with BindingContext inheritance and {Binding},
// Command, MessagingCenter, DependencyService, Device, and the small value types (Color, Thickness, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        /// <summary>
        /// declaringType and defaultBindingMode are ignored. In Xamarin.Forms a property's default
        /// binding mode decides how a Binding with Mode Default flows; this stub instead picks it
        /// by property name in BindingExpression.TwoWay.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue, Changed = propertyChanged };
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, BindingExpression> bindings = new Dictionary<string, BindingExpression>();
        object context;
        internal bool ContextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return ContextSet ? context : InheritedContext; }
            set { context = value; ContextSet = true; ContextChanged(); }
        }

        internal virtual object InheritedContext => null;
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected T Get<T>(T def = default(T), [CallerMemberName] string name = null)
            => values.TryGetValue(name, out var v) ? (T)v : def;

        protected bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (values.TryGetValue(name, out var old) ? Equals(old, value) : value == null) return false;
            values[name] = value;
            OnPropertyChanged(name);
            return true;
        }

        public object GetValue(BindableProperty p) => values.TryGetValue(p.PropertyName, out var v) ? v : p.DefaultValue;
        /// <summary>
        /// The first SetValue compares against an empty slot, not DefaultValue. So setting a
        /// non-null value equal to the default still raises PropertyChanged and the changed
        /// callback, which Xamarin.Forms skips when the value stays the same.
        /// </summary>
        public void SetValue(BindableProperty p, object value)
        {
            var old = GetValue(p);
            if (Set(value, p.PropertyName)) p.Changed?.Invoke(this, old, value);
        }
        public void SetBinding(BindableProperty p, BindingBase binding) => SetBinding(p.PropertyName, binding);

        internal object GetAttached(string key) => values.TryGetValue(key, out var v) ? v : null;
        internal void SetAttached(string key, object value) => Set(value, key);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName != null && bindings.TryGetValue(propertyName, out var b)) b.WriteBack();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        internal void ContextChanged()
        {
            foreach (var b in bindings.Values.ToList()) b.Apply();
            OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                if (child != null && !child.ContextSet) child.ContextChanged();
        }

        public void SetBinding(string propertyName, BindingBase binding)
        {
            if (bindings.TryGetValue(propertyName, out var old)) old.Detach();
            var b = new BindingExpression(this, propertyName, (Binding)binding);
            bindings[propertyName] = b;
            b.Apply();
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public string StyleId { get; set; }
        public string ClassId { get; set; }
        public string AutomationId { get; set; }

        public Element Parent
        {
            get { return parent; }
            set
            {
                if (parent == value) return;
                parent = value;
                OnParentSet();
                if (!ContextSet) ContextChanged();
            }
        }

        internal override object InheritedContext => Parent?.BindingContext;
        internal virtual IEnumerable<Element> VisualChildren => LogicalChildren;
        protected virtual void OnParentSet() { }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out var v) ? v : null;
            return null;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    // A child list that parents its elements to the owner.
    class ElementList<T> : ObservableCollection<T>
    {
        readonly Element owner;
        public ElementList(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); if (item is Element e) e.Parent = owner; }
        protected override void RemoveItem(int index) { if (this[index] is Element e) e.Parent = null; base.RemoveItem(index); }
        protected override void SetItem(int index, T item) { if (this[index] is Element e) e.Parent = null; base.SetItem(index, item); if (item is Element n) n.Parent = owner; }
        protected override void ClearItems() { foreach (var i in this) if (i is Element e) e.Parent = null; base.ClearItems(); }
    }

    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default) { Path = path; Mode = mode; }
        public string Path { get; set; }

        // Reads the path from a source object (used for GroupDisplayBinding and by the list).
        internal object Evaluate(object source)
        {
            object o = source;
            foreach (var part in Parts(Path))
            {
                if (o == null) return null;
                o = BindingExpression.GetMember(o, part, out _);
            }
            return o;
        }

        internal static string[] Parts(string path)
            => string.IsNullOrEmpty(path) || path == "." ? new string[0] : path.Split('.');
    }

    // A live {Binding} on one property of one object.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly string property;
        readonly Binding binding;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object leaf;
        string leafMember;
        bool updating;

        public BindingExpression(BindableObject target, string property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
        }

        bool TwoWay
        {
            get
            {
                if (binding.Mode == BindingMode.TwoWay || binding.Mode == BindingMode.OneWayToSource) return true;
                if (binding.Mode != BindingMode.Default) return false;
                if (property == "Text") return target is Entry || target is SearchBar || target is Editor || target is EntryCell;
                // Only these names count as two-way by default, on any target type, and Text only
                // on the four types above. Xamarin.Forms reads this from each BindableProperty, so
                // a property created with a TwoWay default binds one-way here.
                return property == "IsToggled" || property == "On" || property == "Date" || property == "SelectedItem" || property == "SelectedIndex" || property == "IsRefreshing";
            }
        }

        public void Detach()
        {
            foreach (var (n, h) in subs) n.PropertyChanged -= h;
            subs.Clear();
        }

        public void Apply()
        {
            Detach();
            leaf = null;
            object o = (property == "BindingContext" ? (target as Element)?.Parent?.BindingContext : target.BindingContext);
            if (o == null) return;
            var parts = Binding.Parts(binding.Path);
            for (int i = 0; i < parts.Length; i++)
            {
                if (o is INotifyPropertyChanged n)
                {
                    var part = parts[i];
                    PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part) Apply(); };
                    n.PropertyChanged += h;
                    subs.Add((n, h));
                }
                if (i == parts.Length - 1) { leaf = o; leafMember = parts[i]; }
                o = GetMember(o, parts[i], out bool found);
                if (!found) return;
                if (o == null && i < parts.Length - 1) return;
            }
            if (binding.Mode == BindingMode.OneWayToSource) return;
            var prop = FindProperty(target.GetType(), property);
            if (prop == null) return;
            updating = true;
            try { prop.SetValue(target, Values.Convert(o, prop.PropertyType)); }
            finally { updating = false; }
        }

        public void WriteBack()
        {
            if (updating || !TwoWay || leaf == null) return;
            var tp = FindProperty(target.GetType(), property);
            var sp = FindProperty(leaf.GetType(), leafMember);
            if (tp == null || sp == null || !sp.CanWrite) return;
            sp.SetValue(leaf, Values.Convert(tp.GetValue(target), sp.PropertyType));
        }

        internal static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        internal static object GetMember(object o, string name, out bool found)
        {
            var p = FindProperty(o.GetType(), name);
            if (p != null && p.GetIndexParameters().Length == 0) { found = true; return p.GetValue(o); }
            var f = o.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            found = f != null;
            return f?.GetValue(o);
        }
    }

    public sealed class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute) { this.execute = execute; }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) { this.execute = execute; this.canExecute = canExecute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : ICommand
    {
        readonly Command inner;
        public Command(Action<T> execute) { inner = new Command(o => execute((T)o)); }
        public Command(Action<T> execute, Func<T, bool> canExecute) { inner = new Command(o => execute((T)o), o => canExecute((T)o)); }
        public event EventHandler CanExecuteChanged { add { inner.CanExecuteChanged += value; } remove { inner.CanExecuteChanged -= value; } }
        public bool CanExecute(object parameter) => inner.CanExecute(parameter);
        public void Execute(object parameter) => inner.Execute(parameter);
        public void ChangeCanExecute() => inner.ChangeCanExecute();
    }

    public static class MessagingCenter
    {
        sealed class Sub { public object Subscriber, Source; public string Message; public Type Sender, Args; public Action<object, object> Call; }
        /// <summary>
        /// Subscribers are held by strong references until Unsubscribe or Clear, unlike
        /// Xamarin.Forms, which holds them weakly. A subscriber that is never unsubscribed stays
        /// alive and keeps receiving messages.
        /// </summary>
        static readonly List<Sub> subs = new List<Sub>();

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(typeof(TSender), null, sender, message, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(typeof(TSender), typeof(TArgs), sender, message, args);

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), null);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        internal static void Clear() { lock (subs) subs.Clear(); }

        static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> call)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (subs) subs.Add(new Sub { Subscriber = subscriber, Message = message, Sender = sender, Args = args, Source = source, Call = call });
        }

        static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (subs) subs.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
        }

        static void Deliver(Type senderType, Type argType, object sender, string message, object args)
        {
            List<Sub> list;
            lock (subs) list = subs.Where(s => s.Message == message && s.Sender == senderType && s.Args == argType).ToList();
            foreach (var s in list)
            {
                if (s.Source != null && !ReferenceEquals(s.Source, sender)) continue;
                bool live;
                lock (subs) live = subs.Contains(s);
                if (live) s.Call(sender, args);
            }
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; private set; }
    }

    public static class DependencyService
    {
        static readonly List<Type> registered = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (registered)
            {
                var impl = registered.LastOrDefault(t => typeof(T).IsAssignableFrom(t))
                    ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                        .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                        .Select(d => d.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (impl == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl, true);
                if (!instances.TryGetValue(impl, out var o)) instances[impl] = o = Activator.CreateInstance(impl, true);
                return (T)o;
            }
        }

        public static void Register<T>() where T : class { lock (registered) registered.Add(typeof(T)); }
        public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (registered) registered.Add(typeof(TImpl)); }
        internal static void Reset() { lock (registered) { registered.Clear(); instances.Clear(); } }
    }

    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }
    public enum NamedSize { Default, Micro, Small, Medium, Large }

    public static class Device
    {
        /// <summary>
        /// Always Android, and OnPlatform below always returns its Android argument, whatever host
        /// runs the code.
        /// </summary>
        public static TargetPlatform OS => TargetPlatform.Android;

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => Android;

        public static void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        /// <summary>
        /// Nothing is opened; the URI text is only stored in Screen.OpenedUri.
        /// </summary>
        public static void OpenUri(Uri uri) => Screen.OpenedUri = uri.ToString();

        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        // Calls back on the UI thread every interval while the callback returns true.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiThread.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else { lock (timers) timers.Remove(timer); timer.Dispose(); }
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// These are fixed sizes that ignore the element type, while Xamarin.Forms asks the
        /// platform, so its sizes vary by device and control. Default falls back to 14, the same as
        /// Small.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
            => size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 14 : size == NamedSize.Medium ? 17 : size == NamedSize.Large ? 22 : 14;
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => A < 0;

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

        /// <summary>
        /// Any length after the '#' is parsed, and text that isn't hex throws a FormatException.
        /// Xamarin.Forms returns Color.Default for lengths other than 3, 4, 6 and 8.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6) v |= 0xFF000000;
            return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24) & 255);
        }

        /// <summary>
        /// Gives the name of a matching static field or a hex string (#RRGGBB, or #AARRGGBB when
        /// not opaque). Xamarin.Forms instead prints the A, R, G and B components with hue,
        /// saturation and luminosity.
        /// </summary>
        public override string ToString()
        {
            if (IsDefault) return "Default";
            foreach (var f in typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.GetValue(null) is Color c && c.Equals(this)) return f.Name;
            int b(double x) => (int)Math.Round(x * 255);
            return A >= 1 ? $"#{b(R):X2}{b(G):X2}{b(B):X2}" : $"#{b(A):X2}{b(R):X2}{b(G):X2}{b(B):X2}";
        }

        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override bool Equals(object obj) => obj is Color c && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => (R, G, B, A).GetHashCode();

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color Lime = FromHex("#00FF00");
        public static readonly Color Blue = FromHex("#0000FF");
        public static readonly Color Aqua = FromHex("#00FFFF");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color Silver = FromHex("#C0C0C0");
        public static readonly Color Yellow = FromHex("#FFFF00");
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public double Bottom => Y + Height;
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public struct Font
    {
        public string FontFamily { get; private set; }
        public double FontSize { get; private set; }
        public static Font OfSize(string name, NamedSize size) => new Font { FontFamily = name, FontSize = Device.GetNamedSize(size, typeof(Label)) };
    }

    /// <summary>
    /// Only three keyboards exist here; Xamarin.Forms also has Chat, Email, Text, Url and Plain.
    /// </summary>
    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public override string ToString() => name;
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
    }

    public enum StackOrientation { Vertical, Horizontal }
    public enum Aspect { AspectFit, AspectFill, Fill }
    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }
    public enum SeparatorVisibility { Default, None }
    public enum TableIntent { Menu, Settings, Form, Data }

    public class TextChangedEventArgs(string oldTextValue, string newTextValue) : EventArgs
    { public string OldTextValue { get; } = oldTextValue; public string NewTextValue { get; } = newTextValue; }

    public class ToggledEventArgs(bool value) : EventArgs { public bool Value { get; } = value; }

    public class DateChangedEventArgs(DateTime oldDate, DateTime newDate) : EventArgs
    { public DateTime OldDate { get; } = oldDate; public DateTime NewDate { get; } = newDate; }

    public class FocusEventArgs(VisualElement visualElement, bool isFocused) : EventArgs
    { public VisualElement VisualElement { get; } = visualElement; public bool IsFocused { get; } = isFocused; }

    public class ItemTappedEventArgs(object group, object item) : EventArgs
    { public object Group { get; } = group; public object Item { get; } = item; }

    public class SelectedItemChangedEventArgs(object selectedItem) : EventArgs { public object SelectedItem { get; } = selectedItem; }

    public class TappedEventArgs(object parameter) : EventArgs { public object Parameter { get; } = parameter; }
}

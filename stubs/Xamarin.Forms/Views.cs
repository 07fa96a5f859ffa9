// Stand-in for Xamarin.Forms (core): VisualElement, layouts and views as plain properties raising
// PropertyChanged (no layout engine, no rendering), image and web sources, gesture recognizers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class VisualElement : Element
    {
        static VisualElement focused;
        INavigation navigation;

        public INavigation Navigation { get => navigation ?? (navigation = new Navigator(this)); internal set => navigation = value; }
        public bool IsVisible { get => Get(true); set => Set(value); }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
        public double WidthRequest { get => Get(-1.0); set => Set(value); }
        public double HeightRequest { get => Get(-1.0); set => Set(value); }
        public Rectangle Bounds { get => Get(new Rectangle(0, 0, -1, -1)); private set => Set(value); }
        public double Width => Bounds.Width;
        public double Height => Bounds.Height;
        public bool IsFocused => focused == this;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        public void Layout(Rectangle bounds)
        {
            bool sized = bounds.Width != Width || bounds.Height != Height;
            Bounds = bounds;
            if (!sized) return;
            OnSizeAllocated(bounds.Width, bounds.Height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSizeAllocated(double width, double height) { }

        /// <summary>
        /// Focus always succeeds here: it moves one static focus field and returns true. In
        /// Xamarin.Forms the request goes to the platform renderer and can return false when
        /// nothing handles it.
        /// </summary>
        public bool Focus()
        {
            if (focused == this) return true;
            focused?.Unfocus();
            focused = this;
            OnPropertyChanged(nameof(IsFocused));
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (focused != this) return;
            focused = null;
            OnPropertyChanged(nameof(IsFocused));
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        internal static void ResetFocus() => focused = null;

        // A page leaving the screen takes the keyboard focus with it.
        internal static void UnfocusIn(Page page)
        {
            for (Element e = focused; e != null; e = e.Parent)
                if (e == page) { focused.Unfocus(); return; }
        }
    }

    public class View : VisualElement
    {
        public View() { GestureRecognizers = new ElementList<IGestureRecognizer>(this); }
        public LayoutOptions HorizontalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public LayoutOptions VerticalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        internal override IEnumerable<Element> LogicalChildren => GestureRecognizers.OfType<Element>();
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementList<T>(this); }
        public IList<T> Children { get; }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children.ToList());
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get => Get<StackOrientation>(); set => Set(value); }
        public double Spacing { get => Get(6.0); set => Set(value); }
    }

    public sealed class RowDefinition
    {
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public sealed class ColumnDefinition
    {
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => Get(6.0); set => Set(value); }
        public double ColumnSpacing { get => Get(6.0); set => Set(value); }

        public static int GetRow(BindableObject b) => b.GetAttached("Grid.Row") as int? ?? 0;
        public static void SetRow(BindableObject b, int value) => b.SetAttached("Grid.Row", value);
        public static int GetColumn(BindableObject b) => b.GetAttached("Grid.Column") as int? ?? 0;
        public static void SetColumn(BindableObject b, int value) => b.SetAttached("Grid.Column", value);
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static double AutoSize => -1;
        public static Rectangle GetLayoutBounds(BindableObject b) => b.GetAttached("AbsoluteLayout.LayoutBounds") as Rectangle? ?? new Rectangle(0, 0, -1, -1);
        public static void SetLayoutBounds(BindableObject b, Rectangle bounds) => b.SetAttached("AbsoluteLayout.LayoutBounds", bounds);
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject b) => b.GetAttached("AbsoluteLayout.LayoutFlags") as AbsoluteLayoutFlags? ?? AbsoluteLayoutFlags.None;
        public static void SetLayoutFlags(BindableObject b, AbsoluteLayoutFlags flags) => b.SetAttached("AbsoluteLayout.LayoutFlags", flags);
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get => Get<View>();
            set { var old = Content; if (Set(value)) { if (old != null) old.Parent = null; if (value != null) value.Parent = this; } }
        }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class Frame : ContentView
    {
    }

    public class ScrollView : ContentView
    {
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
    }

    public class Button : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public event EventHandler Clicked;

        /// <summary>
        /// SendClicked here ignores IsEnabled, and IsEnabled is not tied to the command's
        /// CanExecute. In Xamarin.Forms, a Button whose command cannot execute is disabled, and a
        /// disabled button does not click.
        /// </summary>
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class InputView : View
    {
        public Keyboard Keyboard { get => Get(Keyboard.Default); set => Set(value); }
    }

    public class Entry : InputView
    {
        public string Text { get => Get<string>(); set { var old = Text; if (Set(value)) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value)); } }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public bool IsPassword { get => Get<bool>(); set => Set(value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Editor : InputView
    {
        public string Text { get => Get<string>(); set { var old = Text; if (Set(value)) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value)); } }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class SearchBar : View
    {
        public string Text { get => Get<string>(); set { var old = Text; if (Set(value)) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value)); } }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public ICommand SearchCommand { get => Get<ICommand>(); set => Set(value); }
        public object SearchCommandParameter { get => Get<object>(); set => Set(value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler SearchButtonPressed;

        public void OnSearchButtonPressed()
        {
            if (SearchCommand != null && !SearchCommand.CanExecute(SearchCommandParameter)) return;
            SearchCommand?.Execute(SearchCommandParameter);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public Aspect Aspect { get => Get<Aspect>(); set => Set(value); }
    }

    public class Switch : View
    {
        public bool IsToggled { get => Get<bool>(); set { if (Set(value)) Toggled?.Invoke(this, new ToggledEventArgs(value)); } }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class Picker : View
    {
        public Picker()
        {
            var items = new System.Collections.ObjectModel.ObservableCollection<string>();
            items.CollectionChanged += (s, e) => { if (SelectedIndex >= Items.Count) SelectedIndex = Items.Count - 1; };
            Items = items;
        }
        public string Title { get => Get<string>(); set => Set(value); }
        public IList<string> Items { get; }
        public int SelectedIndex { get => Get(-1); set { if (Set(value)) SelectedIndexChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler SelectedIndexChanged;
    }

    public class DatePicker : View
    {
        public DateTime Date { get => Get(DateTime.Today); set { var old = Date; if (Set(value.Date)) DateSelected?.Invoke(this, new DateChangedEventArgs(old, value.Date)); } }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get => Get<bool>(); set => Set(value); }
    }

    public class BoxView : View
    {
        public Color Color { get => Get(Color.Default); set => Set(value); }
    }

    public class WebView : View
    {
        public WebViewSource Source { get => Get<WebViewSource>(); set => Set(value); }
    }

    public abstract class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        public override string ToString() => Url;
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
        public string BaseUrl { get; set; }
        public override string ToString() => "html(" + (Html ?? "").Length + " chars)";
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        /// <summary>
        /// The stream factory runs synchronously when Stream is called, and the cancellation token
        /// is ignored. Xamarin.Forms wraps the factory in Task.Run with that token.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = t => Task.FromResult(stream()) };
        /// <summary>
        /// Only absolute URIs whose scheme starts with http become a UriImageSource. Xamarin.Forms
        /// turns any absolute non-file URI into one, so an ftp address, for example, becomes a file
        /// source here.
        /// </summary>
        public static implicit operator ImageSource(string source)
            => Uri.TryCreate(source, UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? FromUri(u) : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; } = true;
        public override string ToString() => Uri?.ToString();
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "stream";
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public event EventHandler Tapped;

        internal void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }
}

// Stand-in for Xamarin.Forms (core): Application (MainPage, modal stack, persisted Properties), the pages,
// INavigation, DisplayAlert, and Appearing/Disappearing of what is on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Application owns the main page and a modal stack. Setting MainPage, pushing or popping a
    /// modal or a NavigationPage page, changing a MasterDetailPage's Master, Detail or IsPresented,
    /// and changing a TabbedPage's CurrentPage all call Shown.Update. Shown.Update walks the tree
    /// from the top modal or the main page, sends Disappearing to pages that left it, then
    /// Appearing to pages that entered it. Navigator sends an element's pushes to its nearest
    /// NavigationPage ancestor and its modals to Application.Current. DisplayAlert queues a
    /// PendingAlert in Screen.Alerts only when the page's topmost ancestor is the current
    /// Application.
    /// </summary>
    public class Application : Element
    {
        Page mainPage;
        IDictionary<string, object> properties;
        internal readonly List<Page> Modals = new List<Page>();

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                if (mainPage == value) return;
                if (mainPage != null) mainPage.Parent = null;
                foreach (var m in Modals) m.Parent = null;
                Modals.Clear();
                mainPage = value;
                if (value != null) value.Parent = this;
                Shown.Update();
            }
        }

        public IDictionary<string, object> Properties => properties ?? (properties = Load());

        /// <summary>
        /// This stub writes Properties as JSON to Properties.json, in the folder named by
        /// NORVITIX_DATA or else a temp folder, and silently drops values that fail to serialize.
        /// Xamarin.Forms keeps them in the app's private storage.
        /// </summary>
        public Task SavePropertiesAsync()
        {
            var all = new Dictionary<string, object>();
            foreach (var kv in Properties)
            {
                if (kv.Value == null) { all[kv.Key] = new Dictionary<string, object> { ["type"] = null }; continue; }
                var t = kv.Value.GetType();
                try { all[kv.Key] = new Dictionary<string, object> { ["type"] = t.FullName + ", " + t.Assembly.GetName().Name, ["value"] = JsonSerializer.SerializeToElement(kv.Value, t) }; }
                catch (Exception) { }
            }
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(PropertiesFile, JsonSerializer.Serialize(all));
            return Task.CompletedTask;
        }

        static string DataFolder => Environment.GetEnvironmentVariable("NORVITIX_DATA") is string d && d != "" ? d : Path.Combine(Path.GetTempPath(), "norvitix-data");
        static string PropertiesFile => Path.Combine(DataFolder, "Properties.json");

        static Dictionary<string, object> Load()
        {
            var props = new Dictionary<string, object>();
            if (!File.Exists(PropertiesFile)) return props;
            using (var doc = JsonDocument.Parse(File.ReadAllText(PropertiesFile)))
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var typeName = p.Value.GetProperty("type").GetString();
                    var type = typeName == null ? null : Type.GetType(typeName);
                    if (typeName != null && type == null) continue;
                    props[p.Name] = type == null ? null : p.Value.GetProperty("value").Deserialize(type);
                }
            return props;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal override IEnumerable<Element> LogicalChildren => new Element[] { mainPage }.Concat(Modals).Where(p => p != null);

        internal void PushModal(Page page)
        {
            page.Parent = this;
            Modals.Add(page);
            Shown.Update();
        }

        internal Page PopModal()
        {
            if (Modals.Count == 0) return null;
            var page = Modals[Modals.Count - 1];
            Modals.RemoveAt(Modals.Count - 1);
            page.Parent = null;
            Shown.Update();
            return page;
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
        void RemovePage(Page page);
    }

    // The Navigation of an element: pushes go to the nearest NavigationPage above it, modals to the application.
    sealed class Navigator : INavigation
    {
        readonly Element owner;
        public Navigator(Element owner) { this.owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return null;
            }
        }

        NavigationPage NavOrThrow => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application");

        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? new List<Page>();
        public IReadOnlyList<Page> ModalStack => Application.Current?.Modals.ToList() ?? new List<Page>();
        public Task PushAsync(Page page) => NavOrThrow.PushAsync(page);
        public Task<Page> PopAsync() => NavOrThrow.PopAsync();
        public Task PushModalAsync(Page page) { App.PushModal(page); return Task.CompletedTask; }
        public Task<Page> PopModalAsync() => Task.FromResult(App.PopModal());
        public void RemovePage(Page page) => NavOrThrow.RemovePage(page);
    }

    // Which pages are on screen; sends Disappearing/Appearing when that changes.
    static class Shown
    {
        static List<Page> shown = new List<Page>();

        internal static void Reset() => shown = new List<Page>();

        internal static Page Root
        {
            get
            {
                var app = Application.Current;
                return app == null ? null : app.Modals.LastOrDefault() ?? app.MainPage;
            }
        }

        internal static Page Current
        {
            get
            {
                var p = Root;
                while (true)
                {
                    var next = p is NavigationPage n ? n.CurrentPage
                        : p is MasterDetailPage m ? (m.IsPresented ? m.Master : m.Detail)
                        : p is TabbedPage t ? t.CurrentPage : null;
                    if (next == null) return p;
                    p = next;
                }
            }
        }

        static void Walk(Page p, List<Page> list)
        {
            if (p == null) return;
            list.Add(p);
            if (p is NavigationPage n) Walk(n.CurrentPage, list);
            if (p is MasterDetailPage m) { Walk(m.Master, list); Walk(m.Detail, list); }
            if (p is TabbedPage t) Walk(t.CurrentPage, list);
        }

        internal static void Update()
        {
            var now = new List<Page>();
            Walk(Root, now);
            var old = shown;
            shown = now;
            for (int i = old.Count - 1; i >= 0; i--)
                if (!now.Contains(old[i])) old[i].SendDisappearing();
            foreach (var p in now)
                if (!old.Contains(p) && shown == now) p.SendAppearing();
        }
    }

    public class Page : VisualElement
    {
        public static event Action<Page> PageAppearing;

        public string Title { get => Get<string>(); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal void SendAppearing()
        {
            // A page whose Width is still negative gets a 360 by 640 layout before OnAppearing.
            // Xamarin.Forms leaves layout to the platform renderer and does not do this in
            // SendAppearing.
            if (Width < 0) Layout(new Rectangle(0, 0, 360, 640));
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            PageAppearing?.Invoke(this);
        }

        internal void SendDisappearing()
        {
            UnfocusIn(this);
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        bool OnScreen
        {
            get
            {
                Element e = this;
                while (e.Parent != null) e = e.Parent;
                return e == Application.Current && e != null;
            }
        }

        // Pending until the host answers it (Screen.Answer); like Android, a page that is not shown gets no dialog.
        public Task DisplayAlert(string title, string message, string cancel) => Alert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Alert(title, message, accept, cancel);

        Task<bool> Alert(string title, string message, string accept, string cancel)
        {
            var a = new PendingAlert { Title = title, Message = message, Accept = accept, Cancel = cancel };
            if (OnScreen) lock (Screen.Alerts) Screen.Alerts.Add(a);
            return a.Done.Task;
        }
    }

    sealed class PendingAlert
    {
        public string Title, Message, Accept, Cancel;
        public readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();
        public override string ToString() => Title + " | " + Message + " | [" + string.Join(", ", new[] { Accept, Cancel }.Where(b => b != null)) + "]";
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get => Get<View>();
            set { var old = Content; if (Set(value)) { if (old != null) old.Parent = null; if (value != null) value.Parent = this; } }
        }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : new Element[] { Content };
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Add(root); }

        public Page CurrentPage => Stack.LastOrDefault();

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetAttached("NavigationPage.HasNavigationBar", value);
        public static bool GetHasNavigationBar(BindableObject page) => page.GetAttached("NavigationPage.HasNavigationBar") as bool? ?? true;

        internal override IEnumerable<Element> LogicalChildren => Stack.ToList();

        void Add(Page page)
        {
            page.Parent = this;
            Stack.Add(page);
        }

        /// <summary>
        /// No check is made that the page is already in a stack or has a parent. Xamarin.Forms
        /// throws InvalidOperationException when a page that already has a parent is pushed.
        /// </summary>
        public Task PushAsync(Page page, bool animated = true)
        {
            Add(page);
            Shown.Update();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync(bool animated = true)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            Stack.Remove(page);
            page.Parent = null;
            Shown.Update();
            return Task.FromResult(page);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage) { PopAsync(); return; }
            if (Stack.Remove(page)) page.Parent = null;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Count > 1) { PopAsync(); return true; }
            return false;
        }
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;

        public Page Master { get => master; set => Swap(ref master, value); }
        public Page Detail { get => detail; set => Swap(ref detail, value); }

        public bool IsPresented
        {
            get => Get<bool>();
            set { if (Set(value)) Shown.Update(); }
        }

        void Swap(ref Page field, Page value)
        {
            if (field == value) return;
            if (field != null) field.Parent = null;
            field = value;
            if (value != null) value.Parent = this;
            OnPropertyChanged(field == master ? "Master" : "Detail");
            Shown.Update();
        }

        internal override IEnumerable<Element> LogicalChildren => new Element[] { master, detail }.Where(p => p != null);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented) { IsPresented = false; return true; }
            return detail != null && detail.SendBackButtonPressed();
        }
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        public TabbedPage()
        {
            var children = new ElementList<Page>(this);
            children.CollectionChanged += (s, e) =>
            {
                if (CurrentPage == null || !Children.Contains(CurrentPage)) CurrentPage = Children.FirstOrDefault();
            };
            Children = children;
        }

        public IList<Page> Children { get; }

        public Page CurrentPage
        {
            get => Get<Page>();
            set { if (Set(value)) Shown.Update(); }
        }

        internal override IEnumerable<Element> LogicalChildren => Children.ToList();

        protected override bool OnBackButtonPressed() => CurrentPage != null && CurrentPage.SendBackButtonPressed();
    }
}

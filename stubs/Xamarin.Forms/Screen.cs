// Stand-in for the phone's main looper, touch screen and renderer (stand-in only, no Xamarin.Forms
// counterpart): the UI thread, and Screen, which finds, taps, types into and prints what is on screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms
{
    /// <summary>
    /// UiThread runs queued actions one at a time on a single background thread, and that thread is
    /// its own SynchronizationContext, so awaits started there resume there. Run executes the
    /// action inline when already on that thread; otherwise it blocks until the action finishes and
    /// rethrows its exception. Screen does every lookup and gesture through that thread. Find
    /// searches the visible tree under Shown.Current by StyleId, then by exact text, then by
    /// partial text. Tap walks up from the match to the first tappable element. Dump and Print
    /// render the visible tree, the alert, new toasts, the opened URI and overlays as indented
    /// text.
    /// </summary>
    sealed class UiThread : SynchronizationContext
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread thread;

        static UiThread()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(new UiThread());
                foreach (var a in queue.GetConsumingEnumerable())
                {
                    // An exception from a posted action is written to standard error and the loop
                    // keeps running. On Android, an unhandled exception on the main thread would
                    // crash the app.
                    try { a(); }
                    catch (Exception ex) { Console.Error.WriteLine("Unhandled exception on the UI thread: " + ex); }
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        public override SynchronizationContext CreateCopy() => this;

        public static void Post(Action a) => queue.Add(a);

        public static void Run(Action a)
        {
            if (Thread.CurrentThread == thread) { a(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { a(); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }
    }

    public static class Screen
    {
        public static readonly List<Func<string>> Overlays = new List<Func<string>>();
        public static readonly List<string> Toasts = new List<string>();
        public static string OpenedUri { get; set; }
        static int toastsPrinted;
        internal static readonly List<PendingAlert> Alerts = new List<PendingAlert>();

        public static void Run(Action action) => UiThread.Run(action);

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            UiThread.Run(() => result = func());
            return result;
        }

        public static Page Current => Run(() => Shown.Current);

        static IEnumerable<Element> Visible(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            foreach (var c in e.VisualChildren.ToList())
                if (!(c is GestureRecognizer))
                    foreach (var d in Visible(c)) yield return d;
        }

        static IEnumerable<string> Texts(Element e)
        {
            switch (e)
            {
                case Label l: return new[] { l.Text };
                case Button b: return new[] { b.Text };
                case Entry en: return new[] { en.Text, en.Placeholder };
                case Editor ed: return new[] { ed.Text };
                case SearchBar s: return new[] { s.Text, s.Placeholder };
                case TextCell t: return new[] { t.Text, t.Detail };
                case SwitchCell sc: return new[] { sc.Text };
                case EntryCell ec: return new[] { ec.Label, ec.Text, ec.Placeholder };
                case Picker p: return new[] { p.Title, p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : null };
                default: return new string[0];
            }
        }

        public static Element Find(string nameOrText) => Run(() =>
        {
            var page = Shown.Current;
            if (page == null) return null;
            var all = Visible(page).Skip(1).ToList();
            return all.FirstOrDefault(e => e.StyleId == nameOrText)
                ?? all.FirstOrDefault(e => Texts(e).Contains(nameOrText))
                ?? all.FirstOrDefault(e => Texts(e).Any(t => t != null && t.Contains(nameOrText)));
        });

        static Element Need(string nameOrText) => Find(nameOrText) ?? throw new InvalidOperationException($"Nothing named or showing \"{nameOrText}\" on {Shown.Current?.GetType().Name}");

        static void Enabled(Element e, string what)
        {
            // A gesture on a disabled element throws here. On a phone, a touch on a disabled
            // control is ignored.
            if (e is VisualElement v && !v.IsEnabled || e is Cell c && !c.IsEnabled) throw new InvalidOperationException($"\"{what}\" is disabled");
        }

        public static void Tap(string nameOrText) => Run(() =>
        {
            for (var e = Need(nameOrText); e != null && !(e is Page); e = e.Parent)
            {
                var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps != null && taps.Count > 0)
                {
                    Enabled(e, nameOrText);
                    foreach (var t in taps) t.SendTapped((View)e);
                    return;
                }
                switch (e)
                {
                    case Button b: Enabled(b, nameOrText); b.SendClicked(); return;
                    case Cell c when c.Parent is ListView lv: Enabled(c, nameOrText); lv.NotifyRowTapped(c); return;
                    case Cell c: Enabled(c, nameOrText); c.SendTapped(); return;
                    case Switch s: Enabled(s, nameOrText); s.IsToggled = !s.IsToggled; return;
                    case Entry _: case Editor _: case SearchBar _: case Picker _: case DatePicker _:
                        Enabled(e, nameOrText); ((VisualElement)e).Focus(); return;
                }
            }
            throw new InvalidOperationException($"Nothing tappable at \"{nameOrText}\"");
        });

        public static void Type(string name, string text) => Run(() =>
        {
            var e = Need(name);
            Enabled(e, name);
            switch (e)
            {
                case Entry en: en.Focus(); en.Text = text; en.SendCompleted(); break;
                case Editor ed: ed.Focus(); ed.Text = text; ed.SendCompleted(); break;
                case SearchBar sb: sb.Focus(); sb.Text = text; sb.OnSearchButtonPressed(); break;
                case EntryCell ec: ec.Text = text; ec.SendCompleted(); break;
                default: throw new InvalidOperationException($"\"{name}\" is a {e.GetType().Name}, not a text field");
            }
        });

        public static void Toggle(string name) => Run(() =>
        {
            var e = Need(name);
            Enabled(e, name);
            if (e is Switch s) s.IsToggled = !s.IsToggled;
            else if (e is SwitchCell sc) sc.On = !sc.On;
            else throw new InvalidOperationException($"\"{name}\" is not a switch");
        });

        public static void Pick(string name, string item) => Run(() =>
        {
            var e = Need(name);
            Enabled(e, name);
            if (e is Picker p)
            {
                var i = p.Items.IndexOf(item);
                if (i < 0) throw new InvalidOperationException($"\"{name}\" has no item \"{item}\"");
                p.Focus(); p.SelectedIndex = i; p.Unfocus();
            }
            else if (e is DatePicker d)
            {
                d.Focus(); d.Date = DateTime.ParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture); d.Unfocus();
            }
            else throw new InvalidOperationException($"\"{name}\" is not a picker");
        });

        public static void Focus(string name) => Run(() => ((VisualElement)Need(name)).Focus());

        public static string Alert => Run(() => { lock (Alerts) return Alerts.LastOrDefault()?.ToString(); });

        public static void Answer(string button) => Run(() =>
        {
            PendingAlert a;
            lock (Alerts) a = Alerts.LastOrDefault() ?? throw new InvalidOperationException("No alert is shown");
            if (button != a.Accept && button != a.Cancel) throw new InvalidOperationException($"The alert has no button \"{button}\": {a}");
            lock (Alerts) Alerts.Remove(a);
            a.Done.SetResult(button == a.Accept && a.Accept != null);
        });

        // The hardware back button.
        public static void Back() => Run(() =>
        {
            var app = Application.Current;
            var top = Shown.Root;
            // If the root page does not handle back and there is no modal, nothing happens here.
            // Android would leave the app at that point.
            if (app == null || top == null || top.SendBackButtonPressed()) return;
            if (app.Modals.Count > 0) app.PopModal();
        });

        public static string Dump() => Run(() =>
        {
            var lines = new List<string>();
            var page = Shown.Current;
            lines.Add(page == null ? "Page: (none)" : "Page: " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
            if (page != null)
                foreach (var c in page.VisualChildren.ToList()) Print(c, "  ", lines);
            var alert = Alert;
            if (alert != null) lines.Add("Alert: " + alert);
            foreach (var t in Toasts.Skip(toastsPrinted)) lines.Add("Toast: " + t);
            if (OpenedUri != null) lines.Add("Opened: " + OpenedUri);
            foreach (var o in Overlays.ToList())
            {
                var s = o();
                if (!string.IsNullOrEmpty(s)) lines.Add(s.TrimEnd('\n'));
            }
            return string.Join("\n", lines);
        });

        // The screen as the phone shows it now: a toast shows for a moment and the browser opens once, so later prints leave them out.
        public static string Print() => Run(() =>
        {
            var s = Dump();
            toastsPrinted = Toasts.Count;
            OpenedUri = null;
            return s;
        });

        static string Q(string s) => "\"" + s + "\"";

        static string Describe(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text == null ? null : Q(l.Text);
                case Button b: return Q(b.Text);
                case Entry en: return Q(en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text) + (string.IsNullOrEmpty(en.Text) && en.Placeholder != null ? " (" + en.Placeholder + ")" : "");
                case Editor ed: return Q(ed.Text);
                case SearchBar sb: return Q(sb.Text) + (string.IsNullOrEmpty(sb.Text) && sb.Placeholder != null ? " (" + sb.Placeholder + ")" : "");
                case Switch s: return s.IsToggled ? "on" : "off";
                case SwitchCell sc: return Q(sc.Text) + (sc.On ? " on" : " off");
                case TextCell t: return Q(t.Text) + (t.Detail != null ? " | " + Q(t.Detail) : "");
                case EntryCell ec: return Q(ec.Label) + ": " + Q(ec.Text);
                case Picker p: return Q(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "") + (p.Title != null ? " (" + p.Title + ")" : "") + " items: " + string.Join(", ", p.Items);
                case DatePicker d: return d.Date.ToString("yyyy-MM-dd");
                case Image i: return i.Source?.ToString();
                case WebView w: return w.Source?.ToString();
                case ActivityIndicator a: return a.IsRunning ? "running" : null;
                case ListView lv: return lv.Rows.Count(r => r.Item != null) + " items";
                default: return null;
            }
        }

        static void Print(Element e, string indent, List<string> lines)
        {
            if (e is VisualElement v && !v.IsVisible || e is GestureRecognizer) return;
            var text = Describe(e);
            bool show = e.StyleId != null || text != null && !(e is Image || e is ActivityIndicator && e.StyleId == null);
            if (show)
            {
                var states = (e is VisualElement ve && !ve.IsEnabled || e is Cell c && !c.IsEnabled ? " [disabled]" : "") + (e is VisualElement f && f.IsFocused ? " [focused]" : "");
                lines.Add(indent + e.GetType().Name + (e.StyleId != null ? " " + e.StyleId : "") + (text != null ? ": " + text : "") + states);
            }
            var inner = show ? indent + "  " : indent;
            if (e is ListView lv)
            {
                foreach (var r in lv.Rows)
                {
                    var texts = r.Cell == null ? new List<string>() : Visible(r.Cell).SelectMany(x => Texts(x).Take(x is Entry || x is SearchBar ? 1 : 2)).Where(t => !string.IsNullOrEmpty(t)).ToList();
                    if (r.Item == null) lines.Add(inner + "== " + (r.Header ?? string.Join(" | ", texts)));
                    else lines.Add(inner + "- " + string.Join(" | ", texts));
                }
                return;
            }
            foreach (var c in e.VisualChildren.ToList()) Print(c, inner, lines);
        }

        public static bool WaitFor(Func<bool> condition, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                try { if (Run(condition)) return true; } catch (Exception) { }
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(20);
            }
        }

        public static void Reset() => Run(() =>
        {
            Application.Current = null;
            Shown.Reset();
            MessagingCenter.Clear();
            DependencyService.Reset();
            VisualElement.ResetFocus();
            lock (Alerts) Alerts.Clear();
            Toasts.Clear();
            toastsPrinted = 0;
            OpenedUri = null;
        });
    }
}

// Stand-in for Xamarin.Forms (core): ListView (ItemsSource, ItemTemplate, grouping, selection, taps),
// the cells, TableView with its root and sections, DataTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// DataTemplate makes content from a factory. ListView turns ItemsSource into one flat list of
    /// Row entries: items alone, or each group's header row followed by its items. It rebuilds that
    /// list on the next read after ItemsSource, ItemTemplate, IsGroupingEnabled or
    /// GroupDisplayBinding changes, or after the source raises CollectionChanged. MakeCell parents
    /// each cell to the ListView, and NotifyRowTapped turns a tap into selection, the cell's Tapped
    /// and ItemTapped. TableView holds a TableRoot of sections of cells.
    /// </summary>
    public class DataTemplate
    {
        readonly Func<object> factory;
        public DataTemplate(Func<object> loadTemplate) { factory = loadTemplate; }
        public DataTemplate(Type type) { factory = () => Activator.CreateInstance(type); }
        public object CreateContent() => factory();
    }

    public abstract class Cell : Element
    {
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public event EventHandler Tapped;
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        internal void SendTapped() => OnTapped();
    }

    public class TextCell : Cell
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public string Detail { get => Get<string>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }

        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class ImageCell : TextCell
    {
        public ImageSource ImageSource { get => Get<ImageSource>(); set => Set(value); }
    }

    public class SwitchCell : Cell
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public bool On { get => Get<bool>(); set { if (Set(value)) OnChanged?.Invoke(this, new ToggledEventArgs(value)); } }
        public event EventHandler<ToggledEventArgs> OnChanged;
    }

    public class EntryCell : Cell
    {
        public string Label { get => Get<string>(); set => Set(value); }
        public string Text { get => Get<string>(); set => Set(value); }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public Keyboard Keyboard { get => Get(Keyboard.Default); set => Set(value); }
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get => Get<View>();
            set { var old = View; if (Set(value)) { if (old != null) old.Parent = null; if (value != null) value.Parent = this; } }
        }
        internal override IEnumerable<Element> LogicalChildren => View == null ? Enumerable.Empty<Element>() : new Element[] { View };
    }

    public class ListView : View
    {
        internal sealed class Row { public object Group, Item; public string Header; public Cell Cell; }

        List<Row> rows = new List<Row>();
        bool dirty;
        INotifyCollectionChanged watched;

        public System.Collections.IEnumerable ItemsSource { get => Get<IEnumerable>(); set => Set(value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set => Set(value); }
        public bool IsGroupingEnabled { get => Get<bool>(); set => Set(value); }
        public BindingBase GroupDisplayBinding { get => Get<BindingBase>(); set => Set(value); }
        public bool HasUnevenRows { get => Get<bool>(); set => Set(value); }
        public int RowHeight { get => Get(-1); set => Set(value); }
        public SeparatorVisibility SeparatorVisibility { get => Get<SeparatorVisibility>(); set => Set(value); }

        public object SelectedItem
        {
            get => Get<object>();
            set { if (Set(value)) ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value)); }
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(ItemsSource))
            {
                if (watched != null) watched.CollectionChanged -= SourceChanged;
                watched = ItemsSource as INotifyCollectionChanged;
                // Only the outer collection is watched. A group that raises CollectionChanged does
                // not rebuild the rows in this stub, while Xamarin.Forms also follows changes
                // inside group collections.
                if (watched != null) watched.CollectionChanged += SourceChanged;
            }
            if (propertyName == nameof(ItemsSource) || propertyName == nameof(ItemTemplate) || propertyName == nameof(IsGroupingEnabled)
                || propertyName == nameof(GroupDisplayBinding))
                dirty = true;
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => dirty = true;

        // The rows (group headers and items) as a phone would show them; cells are made from ItemTemplate.
        internal List<Row> Rows
        {
            get
            {
                if (!dirty) return rows;
                dirty = false;
                foreach (var r in rows) if (r.Cell != null) r.Cell.Parent = null;
                rows = new List<Row>();
                if (ItemsSource == null) return rows;
                foreach (var x in ItemsSource.Cast<object>().ToList())
                {
                    if (!IsGroupingEnabled) { rows.Add(new Row { Item = x, Cell = MakeCell(ItemTemplate, x) }); continue; }
                    rows.Add(new Row { Group = x, Header = (GroupDisplayBinding as Binding)?.Evaluate(x)?.ToString() ?? x?.ToString() });
                    if (x is IEnumerable items && !(x is string))
                        foreach (var i in items.Cast<object>().ToList()) rows.Add(new Row { Group = x, Item = i, Cell = MakeCell(ItemTemplate, i) });
                }
                return rows;
            }
        }

        Cell MakeCell(DataTemplate template, object item)
        {
            var content = template?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : (Cell)new TextCell { Text = item?.ToString() });
            cell.BindingContext = item;
            cell.Parent = this;
            return cell;
        }

        internal override IEnumerable<Element> VisualChildren => base.LogicalChildren.Concat(Rows.Where(r => r.Cell != null).Select(r => r.Cell));
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(rows.Where(r => r.Cell != null).Select(r => r.Cell));

        internal void NotifyRowTapped(Cell cell)
        {
            var row = Rows.FirstOrDefault(r => r.Cell == cell);
            if (row == null) return;
            if (row.Item == null && row.Group != null) return;
            SelectedItem = row.Item;
            cell.SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(row.Group, row.Item));
        }
    }

    [ContentProperty("Root")]
    public class TableView : View
    {
        public TableView() { Root = new TableRoot(); }
        public TableView(TableRoot root) { Root = root; }
        public TableRoot Root
        {
            get => Get<TableRoot>();
            set { var old = Root; if (Set(value)) { if (old != null) old.Parent = null; if (value != null) value.Parent = this; } }
        }
        public TableIntent Intent { get => Get(TableIntent.Data); set => Set(value); }
        internal override IEnumerable<Element> LogicalChildren => Root == null ? base.LogicalChildren : base.LogicalChildren.Concat(new Element[] { Root });
    }

    public abstract class TableSectionBase : Element
    {
        public string Title { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Here a section offers only Add, the indexer, Count and enumeration. Xamarin.Forms sections
    /// are full IList&lt;T&gt; collections with Insert, Remove and Clear, and they raise
    /// CollectionChanged.
    /// </summary>
    public abstract class TableSectionBase<T> : TableSectionBase, IEnumerable<T> where T : Element
    {
        readonly ElementList<T> items;
        protected TableSectionBase() { items = new ElementList<T>(this); }
        public int Count => items.Count;
        public T this[int index] => items[index];
        public void Add(T item) => items.Add(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        internal override IEnumerable<Element> LogicalChildren => items.ToList();
    }

    public sealed class TableRoot : TableSectionBase<TableSection>
    {
        public TableRoot() { }
        public TableRoot(string title) { Title = title; }
    }

    public sealed class TableSection : TableSectionBase<Cell>
    {
        public TableSection() { }
        public TableSection(string title) { Title = title; }
    }
}

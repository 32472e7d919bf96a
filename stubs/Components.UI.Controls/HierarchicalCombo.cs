// Stand-in for Components.UI.Controls' HierarchicalCombo: the product's shared WPF controls are not here.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A combo whose choices are menu items, grouped under category items.
    /// </summary>
    public class HierarchicalCombo : ComboBox
    {
        /// <summary>
        /// Raised when the chosen item changes.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// A text shown over the combo in place of the chosen item; null shows the item.
        /// </summary>
        public string SuperimposedLable { get; set; }

        public static readonly DependencyProperty OverlayLabelTextProperty = DependencyProperty.Register("OverlayLabelText", typeof(string), typeof(HierarchicalCombo));

        /// <summary>A label shown over the combo (a colour group's source), with its colour.</summary>
        public string OverlayLabelText
        {
            get { return (string)GetValue(OverlayLabelTextProperty); }
            set { SetValue(OverlayLabelTextProperty, value); }
        }

        public System.Windows.Media.Brush OverlayLabelColor { get; set; }

        /// <summary>The number of top-level entries.</summary>
        public int ItemsCount => base.Items.Count;

        /// <summary>The chosen menu item.</summary>
        public new MenuItem SelectedItem
        {
            get { return base.SelectedItem as MenuItem; }
            set { base.SelectedItem = value; }
        }

        /// <summary>
        /// Removes every category and item.
        /// </summary>
        public void Clear()
        {
            base.Items.Clear();
        }

        /// <summary>
        /// The combo's entries, as its callers read and tick them (040 counts them, 010 indexes
        /// them as menu items).
        /// </summary>
        public new HierarchicalComboItems Items => new HierarchicalComboItems(base.Items);

        /// <summary>An item whose title is also its value (010's protocol list: "NDI", "None").</summary>
        public MenuItem AddMenuItem(string title)
        {
            return AddMenuItem(title, null, null, title);
        }

        public MenuItem AddMenuItem(string title, object value)
        {
            return AddMenuItem(title, null, null, value);
        }

        public MenuItem AddMenuItem(string title, MenuItem category, object value)
        {
            return AddMenuItem(title, category, null, value);
        }

        /// <summary>
        /// As AddMenuItem; a selectable item becomes the combo's choice when clicked, while an
        /// item that is not selectable (a toggle or a command such as Browse...) leaves the
        /// choice as it was.
        /// </summary>
        public MenuItem AddMenuItem(string title, MenuItem category, bool isSelectable, ColorPack colorPack = null, object tag = null)
        {
            MenuItem item = AddMenuItem(title, category, colorPack, tag);
            if (!isSelectable)
            {
                _notSelectable.Add(item);
            }
            return item;
        }

        private readonly System.Collections.Generic.HashSet<MenuItem> _notSelectable = new System.Collections.Generic.HashSet<MenuItem>();

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register(nameof(FormatString), typeof(string), typeof(HierarchicalCombo), new PropertyMetadata(null));

        /// <summary>
        /// The text the closed combo shows in place of its chosen item; null shows the item.
        /// </summary>
        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        /// <summary>
        /// The index of the first top-level item whose value equals the given one, or -1.
        /// </summary>
        public int FindValue(object value)
        {
            for (int i = 0; i < base.Items.Count; i++)
            {
                if (Equals((base.Items[i] as FrameworkElement)?.Tag, value))
                {
                    return i;
                }
            }
            return -1;
        }

        public MenuItem AddCategory(string title)
        {
            var category = new MenuItem { Header = title };
            base.Items.Add(category);
            return category;
        }

        public void AddSeperator()
        {
            base.Items.Add(new Separator());
        }

        /// <summary>
        /// Adds the item under the category, or at the top level when the category is null; the
        /// value is kept in the item's Tag.
        /// </summary>
        public MenuItem AddMenuItem(string title, MenuItem category, ColorPack colorPack, object value)
        {
            var item = new MenuItem { Header = title, Tag = value };
            if (colorPack != null)
            {
                item.Header = new ColorGroupItem { DataContext = colorPack };
            }
            if (category != null)
            {
                category.Items.Add(item);
            }
            else
            {
                base.Items.Add(item);
            }
            return item;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is MenuItem added && _notSelectable.Contains(added))
            {
                // Not a choice: put the previous choice back.
                base.SelectedItem = e.RemovedItems.Count == 1 ? e.RemovedItems[0] : null;
                return;
            }
            base.OnSelectionChanged(e);
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A HierarchicalCombo's entries: Count (or Length) entries, each read as a menu item (null
    /// for a separator); enumerating gives the menu items.
    /// </summary>
    public class HierarchicalComboItems : System.Collections.Generic.IEnumerable<MenuItem>
    {
        private readonly ItemCollection _items;

        public HierarchicalComboItems(ItemCollection items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public int Length => _items.Count;

        public MenuItem this[int index] => _items[index] as MenuItem;

        public void Add(object item) => _items.Add(item);

        public void Clear() => _items.Clear();

        public System.Collections.Generic.IEnumerator<MenuItem> GetEnumerator()
        {
            return System.Linq.Enumerable.OfType<MenuItem>(_items).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

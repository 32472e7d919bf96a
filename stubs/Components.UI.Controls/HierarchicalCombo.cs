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

        public HierarchicalCombo()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnItemClick));
        }

        // A chosen item inside a category, which the combo's own selection (its top level) can't hold.
        private MenuItem m_NestedSelection;
        private bool m_SettingSelection;

        /// <summary>The chosen menu item, at the top level or inside a category.</summary>
        public new MenuItem SelectedItem
        {
            get { return m_NestedSelection ?? base.SelectedItem as MenuItem; }
            set
            {
                if (value == SelectedItem)
                    return;
                bool nested = value != null && !base.Items.Contains(value);
                m_NestedSelection = nested ? value : null;
                m_SettingSelection = true;
                base.SelectedItem = nested ? null : value;
                m_SettingSelection = false;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whether a click on an item makes it the choice (a gear combo's items are toggles).
        /// </summary>
        protected virtual bool ChoosesOnClick => true;

        /// <summary>
        /// A click on a selectable item with no items of its own makes it the choice and closes the
        /// drop-down.
        /// </summary>
        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            if (!ChoosesOnClick || !(e.OriginalSource is MenuItem item) || item.HasItems || _notSelectable.Contains(item))
                return;
            SelectedItem = item;
            IsDropDownOpen = false;
        }

        /// <summary>
        /// Removes every category and item.
        /// </summary>
        public void Clear()
        {
            m_NestedSelection = null;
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
        /// A separator in the category, or at the top level when the category is null.
        /// </summary>
        public void AddSeperator(MenuItem category)
        {
            if (category != null)
                category.Items.Add(new Separator());
            else
                AddSeperator();
        }

        /// <summary>
        /// An item in the category (at the top level when it is null) with no value.
        /// </summary>
        public MenuItem AddMenuItem(string title, MenuItem category)
        {
            return AddMenuItem(title, category, null, null);
        }

        /// <summary>
        /// An item that is no choice (a toggle or a command), in the category or at the top level.
        /// </summary>
        public MenuItem AddNonSelectableMenuItem(string title, MenuItem category)
        {
            return AddMenuItem(title, category, false);
        }

        /// <summary>
        /// Removes every item of the category.
        /// </summary>
        public void ClearCategory(MenuItem category)
        {
            category?.Items.Clear();
        }

        /// <summary>
        /// The product's combo can put an item's category in its tag; the stand-in keeps the flag,
        /// and its tags are the values as given.
        /// </summary>
        public bool AddCategoryToItemTag { get; set; }

        /// <summary>
        /// Whether the drop-down is open.
        /// </summary>
        public bool IsPopupOpen => IsDropDownOpen;

        /// <summary>
        /// Raised when the drop-down opens or closes.
        /// </summary>
        public event EventHandler IsPopupOpenedChanged;

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            IsPopupOpenedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            IsPopupOpenedChanged?.Invoke(this, EventArgs.Empty);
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

        /// <summary>
        /// As AddMenuItem, with the item's text shown through a format ("PVW {0}" shows the title
        /// "Cam 1" as "PVW Cam 1"; a header bound later keeps the format).
        /// </summary>
        public MenuItem AddMenuItemWithFormatting(string title, MenuItem category, string format)
        {
            MenuItem item = AddMenuItem(title, category, null, null);
            item.HeaderStringFormat = format;
            return item;
        }

        private readonly System.Windows.Controls.Primitives.Popup _detachedPopup = new System.Windows.Controls.Primitives.Popup();

        /// <summary>
        /// The combo's drop-down (its template's PART_Popup); before the template is applied, a
        /// popup of its own that is never shown, so closing it does nothing.
        /// </summary>
        public System.Windows.Controls.Primitives.Popup ThePopup
        {
            get { return GetTemplateChild("PART_Popup") as System.Windows.Controls.Primitives.Popup ?? _detachedPopup; }
        }

        /// <summary>
        /// The entry chosen from a collection that the combo lists under one of its items (a
        /// network source among the NDI sources, say). The stand-in lists no collections, so none
        /// is ever chosen: null.
        /// </summary>
        public object SelectedCollectionItem
        {
            get { return null; }
        }

        /// <summary>
        /// The index of SelectedCollectionItem in its collection; -1, as none is chosen.
        /// </summary>
        public int SelectedCollectionItemIndex
        {
            get { return -1; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is MenuItem added && _notSelectable.Contains(added))
            {
                // Not a choice: put the previous choice back.
                m_SettingSelection = true;
                base.SelectedItem = e.RemovedItems.Count == 1 ? e.RemovedItems[0] : null;
                m_SettingSelection = false;
                return;
            }
            base.OnSelectionChanged(e);
            if (m_SettingSelection)
                return;
            m_NestedSelection = null;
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

        /// <summary>
        /// Every menu item of the combo as it is shown, each category followed by its items (022
        /// indexes its source choices so); separators are left out.
        /// </summary>
        public static implicit operator MenuItem[](HierarchicalComboItems items)
        {
            var all = new System.Collections.Generic.List<MenuItem>();
            Flatten(items._items, all);
            return all.ToArray();
        }

        private static void Flatten(ItemCollection items, System.Collections.Generic.List<MenuItem> all)
        {
            foreach (object item in items)
            {
                if (item is MenuItem menuItem)
                {
                    all.Add(menuItem);
                    Flatten(menuItem.Items, all);
                }
            }
        }
    }
}

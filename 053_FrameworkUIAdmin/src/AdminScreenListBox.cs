/*
 * A ListBox for admin screens that keeps at most one enabled item selected and reports activation
 * through ItemClicked. Every programmatic move (SelectNext, SelectPrevious, SelectFirst,
 * SelectLast, Deselect, SetIndex and the Populate overloads) goes through ProcessNewIndex. That
 * method skips disabled items and keeps IsSelected in step with SelectedIndex. Mouse hover instead
 * selects the item under the pointer directly. A mouse click and ExecuteCurrentItem both raise
 * ItemClicked with the item's string content and its index, so subscribers cannot tell them apart.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Framework.UI.Admin
{
    public class AdminScreenListBox : ListBox, IKeyboardSelectable
    {
        /// <summary>
        /// Loaded once for all instances by the static constructor; it stays null in the designer
        /// or when no Application exists.
        /// </summary>
        protected static ProductConfig m_ProductConfig;
        /// <summary>
        /// Populate() replaces this token inside string item content with the product name.
        /// </summary>
        public const string ProductWildcard = "%PRODUCT%";
        public bool IgnoreInput { get; set; }
        /// <summary>
        /// True only when the last move landed on an in-range index that still has a selected item.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Pointer position from the previous move event, used to tell a real move from a repeated
        /// event at the same spot.
        /// </summary>
        Point Last_MousePos = new Point(0, 0);

        public virtual event System.EventHandler<ItemEventArgs> ItemClicked;

        public AdminScreenListBox()
        {
            this.IgnoreInput = false;
            this.MaxHeight = 800;
        }

        /// <summary>
        /// Runs once per process before first use; the early return keeps the designer from reading
        /// product configuration.
        /// </summary>
        static AdminScreenListBox()
        {
            if (Application.Current == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }

            m_ProductConfig = ProductConfigRetriever.GetProductConfig();
        }

        public virtual int GetDefaultIndex()
        {
            return 0;
        }

        public bool HandlesHorizontalKeyboard
        {
            get { return false; }
        }


        /// <summary>
        /// Every entry must be a ListBoxItem, because the loop casts each one. Only string content
        /// is rewritten; other content is left as it is.
        /// </summary>
        public virtual void Populate()
        {
            foreach (ListBoxItem item in this.Items)
            {
                if (item.Content is string)
                {
                    item.Content = ((string)item.Content).Replace(ProductWildcard, ProductConfigRetriever.ProductName);
                }
            }

            SelectFirst();
            this.UpdateLayout();
        }

        /// <summary>
        /// Here the argument is not used; the method only resets selection to the first enabled
        /// item and refreshes layout.
        /// </summary>
        public virtual void Populate(string path)
        {
            SelectFirst();
            this.UpdateLayout();
        }

        public virtual void Populate(IEnumerable<string> paths)
        {
            SelectFirst();
            this.UpdateLayout();
        }

        public virtual void Populate(char driveA, char driveB)
        {
            SelectFirst();
            this.UpdateLayout();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point Current_MousePos = e.MouseDevice.GetPosition(this);
            Point MouseDelta = new Point(Last_MousePos.X - Current_MousePos.X, Last_MousePos.Y - Current_MousePos.Y);
            Last_MousePos = Current_MousePos;

            if (!IgnoreInput)
            {
                // A zero delta means the pointer did not move, so selection is left alone. Without
                // this check, an event with no movement could reselect whatever item sits under
                // the pointer.
                if (MouseDelta.X != 0 || MouseDelta.Y != 0)
                {
                    // If the pointer is over more than one item, the last one in the list wins.
                    foreach (ListBoxItem item in this.Items)
                    {
                        if (item.IsMouseOver)
                        {
                            this.SelectedItem = item;
                            IsSelected = (this.SelectedIndex >= 0) && (this.SelectedIndex < this.Items.Count);
                        }
                    }
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Handler for an item's mouse-down, with the item as sender. Content that is not a string
        /// gives a null selection.
        /// </summary>
        public virtual void ListBoxItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ItemClicked != null)
            {
                var item = sender as ListBoxItem;
                string selection = item?.Content as string;
                // IndexOf returns -1 when the sender is not one of this list's items.
                var index = this.Items.IndexOf(sender as ListBoxItem);

                ItemClicked(this, new ItemEventArgs(selection, index));
            }

            // The event is marked handled even with no subscribers, so the ListBox's own click
            // handling never runs for these items.
            e.Handled = true;
        }

        public virtual void ExecuteCurrentItem()
        {
            if (this.SelectedItem != null && ItemClicked != null)
            {
                var item = this.SelectedItem as ListBoxItem;
                string selection = item?.Content as string;
                var index = this.SelectedIndex;

                ItemClicked(this, new ItemEventArgs(selection, index));
            }
        }

        /// <summary>
        /// Compares with ==, so the match is ordinal and case-sensitive; an empty list returns
        /// false.
        /// </summary>
        public bool ContainsItem(string itemName)
        {
            for (var i = 0; i < this.Items.Count; i++)
            {
                // The exact type check skips items whose type derives from ListBoxItem.
                if (this.Items[i].GetType() == typeof(ListBoxItem))
                {
                    var item = this.Items[i] as ListBoxItem;
                    var selection = item?.Content as string;
                    if (selection == itemName)
                        return true;
                }
            }
            return false;
        }

        public virtual bool SelectNext()
        {
            var newIndex = this.SelectedIndex + 1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SelectPrevious()
        {
            var newIndex = this.SelectedIndex - 1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SelectFirst()
        {
            var newIndex = 0;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SelectLast()
        {
            var newIndex = this.Items.Count - 1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool Deselect()
        {
            var newIndex = -1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SetIndex(int newIndex)
        {
            return ProcessNewIndex(newIndex);
        }

        /// <summary>
        /// Sets SelectedIndex to newIndex, moves past disabled items, and returns whether an item
        /// ended up selected. Out-of-range input clears the selection.
        /// </summary>
        protected bool ProcessNewIndex(int newIndex)
        {
            IsSelected = (newIndex >= 0) && (newIndex < this.Items.Count);
            if (IsSelected)
            {
                int iterateDirection = 1;

                // The skip direction comes from comparing the target with the current index before
                // it changes. Example: current 3, target 2, item 2 disabled, so the list tries 1,
                // then 0.
                if (newIndex < this.SelectedIndex)
                    iterateDirection = -1;

                this.SelectedIndex = newIndex;

                while(this.SelectedItem != null && this.SelectedItem is FrameworkElement && !((FrameworkElement)this.SelectedItem).IsEnabled)
                {
                    // Moving forward from the last item (index Count-1: Count-1+1+1 > Count)
                    // clears the selection instead of wrapping. Moving backward past 0 makes
                    // SelectedItem null, which ends the loop.
                    if (this.SelectedIndex + iterateDirection + 1 > this.Items.Count)
                    {
                        this.SelectedIndex = -1;
                        break;
                    }
                    this.SelectedIndex += iterateDirection;
                }
            }
            else
            {
                this.SelectedIndex = -1;
            }
            // Recomputed so that a skip which ran off either end reports false even though the
            // requested index was in range.
            IsSelected = (newIndex >= 0) && (newIndex < this.Items.Count) && (this.SelectedItem != null);
            return IsSelected;
        }
    }
}

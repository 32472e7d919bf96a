/*
 * Lays out a wrap grid of clip tiles in which ordinary clips fill grid slots by their 1-based
 * DisplayIndex. Bound-transition items sit in the same item list but take no slot of their own.
 * Each one is drawn as a 62 by 40 icon, offset from a slot by half an item width and by -20, which
 * is half the icon height. Because list positions and grid slots differ once transitions are
 * present, measuring, arranging, scrolling and keyboard navigation translate between them:
 * DisplayIndex - 1 goes one way and GetListIndex the other. While keyboard handling edits a
 * multi-selection it sets HoldOn, and layout passes return early until it is cleared. A template
 * selector picks the clip or transition template by item type.
 */
using Components.UI.Config;
using Components.UI.DDR.Models;
using Components.UI.DDR.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using Framework.UI;
using System.Windows.Threading;
using System.Windows.Interop;

namespace Components.UI.DDR
{
    public class DDRItemsPanel : VirtualizingWrapPanel
    {
        #region members
        /// <summary>
        /// Fixed size of a bound-transition icon container. Because 40 / 2 is integer division, the
        /// vertical offset used throughout is exactly -20.
        /// </summary>
        private const int TransitionIconWidth = 62;
        private const int TransitionIconHeight = 40;

        /// <summary>
        /// While true, the Arrange overloads, ArrangeChildren and ScrollToItemIndex return without
        /// doing layout or scrolling. OnKeyDown sets it around bulk selection edits and clears it
        /// before scrolling. ForceArrange ignores it.
        /// </summary>
        public bool HoldOn { get; set; }

        #endregion


        #region methods
        protected override Size MeasureOverride(Size availableSize)
        {
            // With an infinite width or height there is nothing to wrap against, so the panel
            // reports Size.Empty and skips layout. Otherwise measuring is a full arrange pass with
            // measure set to true.
            if (double.IsPositiveInfinity(availableSize.Width) || double.IsPositiveInfinity(availableSize.Height))
            {
                return Size.Empty;
            }

            return Arrange(availableSize, true);
        }

        /// <summary>
        /// Sizes and places a newly realized container. Ordinary clips get the base preparation on
        /// z-index 0. A bound transition is pinned to the icon size, measured at that size and
        /// placed with the same offsets GetItemBoundRect uses, at z-index 10000 so it draws over
        /// the tiles beneath. Out-of-range indexes, children that are not FrameworkElement and
        /// items that are not ClipModel are left untouched.
        /// </summary>
        protected override void PrepareNewChild(UIElement child, int itemIndex, int cols)
        {
            if (itemIndex < 0 || itemIndex >= (this._itemsControl.Items).Count || !(child is FrameworkElement) ) {
                return;
            }

            ClipModel clip = this._itemsControl.Items[itemIndex] as ClipModel;
            if (clip == null){
                return;
            }

            if (!clip.IsBoundTransition)
            {
                base.PrepareNewChild(child, itemIndex, cols);
                Panel.SetZIndex(child, 0);
                return;
            }

            (child as FrameworkElement).Width = DDRItemsPanel.TransitionIconWidth;
            (child as FrameworkElement).Height = DDRItemsPanel.TransitionIconHeight;
            // Measuring at the same size as the explicit Width and Height keeps the icon's desired
            // size at 62 by 40 before ArrangeChild places it.
            child.Measure(new Size(DDRItemsPanel.TransitionIconWidth, DDRItemsPanel.TransitionIconHeight));
            // move the bound transition icon toward the middle of the covered tiles
            ArrangeChild(child, TilesPadding, this.Margin, ItemWidth, ItemHeight, cols, itemIndex, ItemWidth / 2.0, -1 * (DDRItemsPanel.TransitionIconHeight / 2));
            // above other tiles 
            Panel.SetZIndex(child, 10000);
        }


        /// <summary>
        /// Maps a list index to a grid rectangle using the item's DisplayIndex - 1 instead of its
        /// list position, so a transition in the list does not push later clips one slot along.
        /// Example: a clip at list position 4 with DisplayIndex 3 gets the rectangle of slot 2.
        /// Bound transitions always get xoffset ItemWidth / 2 and yoffset -20, whatever offsets the
        /// caller passed.
        /// </summary>
        protected override Rect GetItemBoundRect(double tilesPadding, Thickness margin, double itemWidth, double itemHeight, int cols, int itemIndex, double xoffset = 0, double yoffset = 0)
        {
            // Past the end of the list, the raw list index goes to the base. An item that is not a
            // ClipModel gets a one-item rectangle at the origin.
            if (this._itemsControl.Items.Count <= itemIndex)
            {
                return base.GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, itemIndex, xoffset, yoffset);
            }

            ClipModel item = this._itemsControl.Items[itemIndex] as ClipModel;
            if (item == null)
            {
                return new Rect(0, 0, itemWidth, itemHeight);
            }

            if (!item.IsBoundTransition)
            {
                return base.GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, item.DisplayIndex - 1, xoffset, yoffset);
            }

            return base.GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, item.DisplayIndex - 1, ItemWidth / 2.0, -1 * (DDRItemsPanel.TransitionIconHeight / 2));
        }
                

        /// <summary>
        /// Every layout pass through this overload is skipped while HoldOn is set, and the given
        /// size is returned unchanged.
        /// </summary>
        protected override Size Arrange(Size givenSize, bool measure)
        {
            if (HoldOn)
            {
                return givenSize;
            }
            return base.Arrange(givenSize, measure);
        }

        /// <summary>
        /// Runs the base layout even while HoldOn is set.
        /// </summary>
        protected override Size ForceArrange(Size givenSize, bool measure)
        {
            return base.Arrange(givenSize, measure);
        }

        /// <summary>
        /// Lays out again against the stored _viewport size with measuring on, unless HoldOn is
        /// set.
        /// </summary>
        public void Arrange()
        {
            if (HoldOn)
            {
                return;
            }
            base.Arrange(_viewport, true);
        }

        /// <summary>
        /// Repositions only realized containers whose Content is still the item at the same list
        /// index, so containers holding some other item are skipped. Size and z-index are written
        /// only when the current Width or Height differs from the target, which avoids measuring
        /// each container again on every pass. A container that already has the right size keeps
        /// whatever z-index it had.
        /// </summary>
        public override void ArrangeChildren() {
            if (this._itemsControl == null || HoldOn)
            {
                return;
            }

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;
            double tilesPadding = this.TilesPadding;

            var itemsControl = this._itemsControl;
            var cols = GetColumnsCount();
            int totCount = itemsControl == null ? base.InternalChildren.Count : itemsControl.Items.Count;

            // ContainerFromIndex gives null for items that are not realized, and the loop skips
            // them.
            ItemContainerGenerator generator = _generator.GetItemContainerGeneratorForPanel(this);

            for (int i = 0; i < totCount; i++) {
                ContentControl contentControl = generator.ContainerFromIndex(i) as ContentControl;

                if (contentControl != null && this._itemsControl.Items[i] == contentControl.Content)
                {
                    ClipModel clip = this._itemsControl.Items[i] as ClipModel;
                    if (clip != null) {
                        if (clip.IsBoundTransition)
                        {
                            if (contentControl.Width != TransitionIconWidth || contentControl.Height != TransitionIconHeight)
                            {
                                contentControl.Width = TransitionIconWidth;
                                contentControl.Height = TransitionIconHeight;
                                contentControl.Measure(new Size(DDRItemsPanel.TransitionIconWidth, DDRItemsPanel.TransitionIconHeight));
                                // above other tiles
                                Panel.SetZIndex(contentControl, 10000);
                            }
                            // move the bound transition icon toward the middle of the covered tiles
                            ArrangeChild(contentControl, tilesPadding, this.Margin, itemWidth, itemHeight, cols, i, ItemWidth / 2.0, -1 * (DDRItemsPanel.TransitionIconHeight / 2));
                        }
                        else
                        {
                            // Ordinary tiles are reset to the full item size and z-index 0, which
                            // also undoes the icon size if this container was last sized as a
                            // transition.
                            if (contentControl.Width != itemWidth || contentControl.Height != itemHeight)
                            {
                                contentControl.Width = itemWidth;
                                contentControl.Height = itemHeight;
                                contentControl.Measure(new Size(itemWidth, itemHeight));
                                Panel.SetZIndex(contentControl, 0);
                            }
                            ArrangeChild(contentControl, tilesPadding, this.Margin, itemWidth, itemHeight, cols, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// returns the list (place on list) index of the clip with display index "displayIndex"
        /// note: the display index is the user's vision of the order within the Rundown
        /// </summary>
        private int GetListIndex(int displayIndex, int startListIndex = 0) {
            // Returns 0 on an empty list and -1 when no clip matches.
            int totCount = this._itemsControl.Items.Count;
            if (totCount < 1)
            {
                return 0;
            }

            // Looks for the first ordinary clip at or after startListIndex whose 1-based
            // DisplayIndex equals displayIndex + 1. Bound transitions never match. Example:
            // displayIndex 2 finds the clip whose DisplayIndex is 3.
            for (int j = startListIndex; j < totCount; j++) {
                ClipModel clip = this._itemsControl.Items[j] as ClipModel;
                if (clip != null && !clip.IsBoundTransition && clip.DisplayIndex == displayIndex + 1) {
                    return j;
                }
            }

            return -1;
        }

        // returns the DisplayIndex of the last item in the list, not the count of items
        // assumption - in most cases the last item in the list is a 'normal' clip, not a bound transition
        protected override int CountOfVisibleItems() {
            // Example: seven list items whose last is a clip with DisplayIndex 5 give 5, the
            // number of grid slots. If the last item is not a ClipModel, the result is 0.
            int totCount = this._itemsControl.Items.Count;
            if (totCount < 1)
            {
                return 0;
            }

            ClipModel clip = this._itemsControl.Items[totCount - 1] as ClipModel;
            if (clip != null)
            {
                return clip.DisplayIndex;
            }

            return 0;
        }

        protected override int CalculateFirstVisibleIndex(double offset, int cols) {

            // The base turns the scroll offset into a grid slot number, which is then mapped back
            // to a list position. The result is -1 when no ordinary clip owns that slot.
            int clipModelOffset = base.CalculateFirstVisibleIndex(offset, cols);

            return GetListIndex(clipModelOffset);
        }

        /// <summary>
        /// The index, visibleLines and cols arguments are ignored.
        /// </summary>
        protected override int CountOfVisibleItems(int index, int visibleLines, int cols) {
            // since our implementation of CountOfVisibleItems() returns all the items in the list, then
            // we must return the count of the list in this function

            return this._itemsControl.Items.Count;
        }

        /// <summary>
        /// Scrolls vertically just enough to bring the row of the item's grid slot into view. It
        /// does nothing while HoldOn is set or for an out-of-range list index.
        /// </summary>
        internal void ScrollToItemIndex(int index) {
            if (HoldOn)
            {
                return;
            }

            if (index < 0 || index >= this._itemsControl.Items.Count)
            {
                return;
            }

            ClipModel clip = this._itemsControl.Items[index] as ClipModel;
            // From here on, index is a 0-based grid slot, not a list position. An item that is not
            // a ClipModel is treated as slot 0.
            index = (clip == null) ? 0 : clip.DisplayIndex - 1;

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;
            double tilesPadding = this.TilesPadding;
            var margin = this.Margin;
            var offset = this.VerticalOffset;

            var cols = this.GetColumnsCount();
            // Example: TilesPadding 10, Margin.Top 0, ItemHeight 100, 4 columns, slot 9 gives row
            // 2 and top = 10 + 110 * 2 = 230. The row height is 110.
            double top = tilesPadding + margin.Top + (itemHeight + tilesPadding) * (index / cols);
            double height = itemHeight + tilesPadding;

            // If the row starts above the viewport, it is scrolled so that its top padding meets
            // the top edge. If it ends below, it is scrolled so that its bottom meets the bottom
            // edge. Example: top 230, height 110, offset 0, RenderSize.Height 300 gives offset 230
            // - 300 + 110 = 40.
            if (top - offset < 0) {
                SetVerticalOffset(top - tilesPadding);
            } else if (top + height - offset > this.RenderSize.Height) {
                SetVerticalOffset(top - this.RenderSize.Height + height);
            }
        }

        /// <summary>
        /// Finds the list index one row up by walking back and counting only ordinary clips until
        /// cols of them have been passed, so transitions in between do not shift the column.
        /// Example with cols 3 and list [A, B, C, T, D, E], where T is a transition: from E at
        /// index 5 it counts D, skips T, counts C and B, and returns 1. The result is always an
        /// ordinary clip or -1.
        /// </summary>
        protected override int GetAboveIndex(int index) {

            // get the number of columns
            int cols = GetColumnsCount();

            // if the index is from the first line, say so
            if (index < cols) {
                return -1;
            }

            // count the number of normal tiles encountered
            int normalTiles = 0;
            // begin by moving to the tile just above the given index
            int result = index;
            // The loop can only end right after counting an ordinary clip, so it never stops on a
            // transition.
            do {
                result--;
                if (result < 0) {
                    return -1;
                }
                ClipModel clip = this._itemsControl.Items[result] as ClipModel;
                if (clip != null && !clip.IsBoundTransition)
                {
                    normalTiles++;
                }
            } while (normalTiles < cols);

            return result;
        }

        /// <summary>
        /// Mirror of GetAboveIndex going forward. With the same list and cols 3, from B at index 1
        /// it counts C, skips T, counts D and E, and returns 5. It returns -1 when index is
        /// negative, when no more than cols items follow, or when the walk runs off the end.
        /// </summary>
        protected override int GetBelowIndex(int index) {

            int itemsCount = this._itemsControl.Items.Count;

            // get the number of columns
            int cols = GetColumnsCount();

            if (itemsCount - index <= cols || index < 0) {
                return -1;
            }

            // count the number of normal tiles encountered
            int normalTiles = 0;
            // begin by moving to the tile just below the given index
            int result = index;
            do {
                result++;
                if (result >= itemsCount) {
                    return -1;
                }
                ClipModel clip = this._itemsControl.Items[result] as ClipModel;
                if (clip != null && !clip.IsBoundTransition)
                {
                    normalTiles++;
                }
            } while (normalTiles < cols);

            return result;
        }

        protected override int GetNextPageIndex(int index) {

            // A page is the number of rows that fit in the viewport, rounded up and at least 1,
            // times cols, counted in list positions. Example: height 450, ItemHeight 100,
            // TilesPadding 10 gives ceil(4.09) = 5 rows. With 4 columns the step is 20, clamped to
            // the last index.
            int visibleLines = Math.Max(1, (int) Math.Ceiling((int) _viewport.Height / (ItemHeight + TilesPadding)));
            int cols = GetColumnsCount();

            return Math.Min(this._itemsControl.Items.Count - 1, index + visibleLines * cols);
        }

        protected override int GetPrevPageIndex(int index) {

            // Uses the same page size as GetNextPageIndex, moving backwards and clamping to 0.
            int visibleLines = Math.Max(1, (int) Math.Ceiling((int) _viewport.Height / (ItemHeight + TilesPadding)));
            int cols = GetColumnsCount();

            return Math.Max(0, index - visibleLines * cols);
        }

        /// <summary>
        /// Acts only when the owning items control is a ListView. Without Shift, each key moves the
        /// collection's current item. With Shift, it edits SelectedItems, treating the item at
        /// SelectedIndex as the anchor and the last entry as the moving end. Comparing the second
        /// entry's position with SelectedIndex tells which side of the anchor the selection grew
        /// on. Each listed key marks the event handled even when nothing changes.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {

            ListView ddrListView = this._itemsControl as ListView;
            if (ddrListView == null) { return; }

            switch (e.Key) {
                case Key.Right:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count > 0) {
                            // The selection grew leftward from the anchor, so Shift+Right shrinks
                            // it by dropping the newest entry instead of extending it.
                            if (ddrListView.SelectedItems.Count > 1 && ddrListView.Items.IndexOf(ddrListView.SelectedItems[1]) < ddrListView.SelectedIndex) {
                                ddrListView.SelectedItems.RemoveAt(ddrListView.SelectedItems.Count - 1);
                                return;
                            }
                            // Extends by the item after the newest selected one. IndexOf gives -1
                            // for an item not in the list, which makes lastOne 0 and fails the
                            // test.
                            int lastOne = ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]) + 1;
                            if (lastOne > 0 && lastOne < ddrListView.Items.Count) {
                                ddrListView.SelectedItems.Add(ddrListView.Items[lastOne]);
                                this.ScrollToItemIndex(lastOne);
                                return;
                            }
                        }
                    }
                    else {
                        // On the last item, MoveCurrentToNext moves past the end and returns
                        // false, so current is put back on the last item.
                        if (ddrListView.Items.MoveCurrentToNext() == false)
                            ddrListView.Items.MoveCurrentToLast();
                        return;
                    }
                    break;
                case Key.Left:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count > 0) {
                            // The selection grew rightward, so Shift+Left drops the newest entry.
                            if (ddrListView.SelectedItems.Count > 1 && ddrListView.Items.IndexOf(ddrListView.SelectedItems[1]) > ddrListView.SelectedIndex) {
                                ddrListView.SelectedItems.RemoveAt(ddrListView.SelectedItems.Count - 1);
                                return;
                            }
                            int previousOne = ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]) - 1;
                            if (previousOne >= 0 && previousOne < ddrListView.Items.Count) {
                                ddrListView.SelectedItems.Add(ddrListView.Items[previousOne]);
                                this.ScrollToItemIndex(previousOne);
                                return;
                            }
                        }
                    }
                    else {
                        // On the first item, MoveCurrentToPrevious moves before the start and
                        // returns false, so current goes back to the first item.
                        if (ddrListView.Items.MoveCurrentToPrevious() == false)
                            ddrListView.Items.MoveCurrentToFirst();
                        return;
                    }
                    break;
                case Key.Up:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count == 0) {
                            break;
                        }
                        // The target row comes from the newest selected item and is clamped to the
                        // first item at the top edge.
                        int above = GetAboveIndex(ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]));
                        if (above < 0) {
                            above = 0;
                        }
                        // HoldOn suppresses layout while the selection changes once per item. It
                        // is cleared before ScrollToItemIndex, which would otherwise return at
                        // once.
                        this.HoldOn = true;
                        bool deselectAll = true;
                        // If the selection grew downward, up to cols of the newest entries are
                        // removed first, keeping the anchor. Example: with 6 selected and cols 3,
                        // RemoveAt hits position 3 three times and drops the last three. Extending
                        // upward follows only when this leaves the anchor alone.
                        if (ddrListView.SelectedItems.Count > 1 && ddrListView.Items.IndexOf(ddrListView.SelectedItems[1]) > ddrListView.SelectedIndex) {
                            for (int j = Math.Min(GetColumnsCount(), ddrListView.SelectedItems.Count - 1); j > 0 && ddrListView.SelectedItems.Count > 1; j--) {
                                ddrListView.SelectedItems.RemoveAt(ddrListView.SelectedItems.Count - j);
                            }
                            deselectAll = ddrListView.SelectedItems.Count == 1;
                        }
                        if (deselectAll) {
                            // Adds items from just above the newest selected one up to above, in
                            // that order, so the moving end stays last in SelectedItems.
                            for (int j = ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]) - 1; j >= above; j--) {
                                ddrListView.SelectedItems.Add(ddrListView.Items[j]);
                            }
                        }
                        this.HoldOn = false;
                        this.ScrollToItemIndex(above);
                        return;
                    }
                    else {
                        // Uses GetAboveIndex so the move respects transitions. At the top edge it
                        // goes to the first item.
                        int result = GetAboveIndex(this._itemsControl.Items.CurrentPosition);
                        if (result < 0) {
                            result = 0;
                        }
                        if (result < this._itemsControl.Items.Count)
                        {
                            this._itemsControl.Items.MoveCurrentToPosition(result);
                        }
                    }
                    break;
                case Key.Down:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count == 0) {
                            break;
                        }
                        // Mirror of Shift+Up: the target is clamped to the last item, and a
                        // selection that grew upward is shrunk first by up to cols entries.
                        int below = GetBelowIndex(ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]));
                        if (below < 0) {
                            below = ddrListView.Items.Count - 1;
                        }
                        this.HoldOn = true;
                        bool deselectAll = true;
                        if (ddrListView.SelectedItems.Count > 1 && ddrListView.Items.IndexOf(ddrListView.SelectedItems[1]) < ddrListView.SelectedIndex) {
                            for (int j = Math.Min(GetColumnsCount(), ddrListView.SelectedItems.Count - 1); j > 0 && ddrListView.SelectedItems.Count > 1; j--) {
                                ddrListView.SelectedItems.RemoveAt(ddrListView.SelectedItems.Count - j);
                            }
                            deselectAll = ddrListView.SelectedItems.Count == 1;
                        }
                        if (deselectAll) {
                            for (int j = ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]) + 1; j <= below; j++) {
                                ddrListView.SelectedItems.Add(ddrListView.Items[j]);
                            }
                        }
                        this.HoldOn = false;
                        this.ScrollToItemIndex(below);
                        return;
                    }
                    else {
                        // At the bottom edge, current moves to the last item.
                        int result = GetBelowIndex(ddrListView.Items.CurrentPosition);
                        if (result < 0) {
                            result = ddrListView.Items.Count - 1;
                        }
                        if (result < ddrListView.Items.Count)
                        {
                            ddrListView.Items.MoveCurrentToPosition(result);
                        }
                    }
                    break;
                case Key.Home:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count == 0) {
                            break;
                        }
                        this.HoldOn = true;
                        // Every item before SelectedItem is added to the selection. Items already
                        // selected after it stay selected.
                        for (int j = ddrListView.Items.IndexOf(ddrListView.SelectedItem) - 1; j >= 0; j--) {
                            ddrListView.SelectedItems.Add(ddrListView.Items[j]);
                        }
                        this.HoldOn = false;
                        this.ScrollToItemIndex(0);
                        return;
                    }
                    else {
                        ddrListView.Items.MoveCurrentToFirst();
                    }
                    break;
                case Key.End:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count == 0) {
                            break;
                        }
                        this.HoldOn = true;
                        // Every item after SelectedItem is added to the selection, up to the end.
                        for (int j = ddrListView.Items.IndexOf(ddrListView.SelectedItem) + 1; j < ddrListView.Items.Count; j++) {
                            ddrListView.SelectedItems.Add(ddrListView.Items[j]);
                        }
                        this.HoldOn = false;
                        this.ScrollToItemIndex(this._itemsControl.Items.Count - 1);
                        return;
                    }
                    else {
                        ddrListView.Items.MoveCurrentToLast();
                    }
                    break;
                case Key.PageDown:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count == 0) {
                            break;
                        }
                        int below = GetNextPageIndex(ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]));
                        if (below < 0) {
                            below = ddrListView.Items.Count - 1;
                        }
                        this.HoldOn = true;

                        bool deselectAll = true;
                        if (ddrListView.SelectedItems.Count > 1 && ddrListView.Items.IndexOf(ddrListView.SelectedItems[1]) < ddrListView.SelectedIndex) {
                            // Shrinking removes up to one page of entries, rows times cols, using
                            // the same row count as GetNextPageIndex.
                            int visibleLines = Math.Max(1, (int) Math.Ceiling((int) _viewport.Height / (ItemHeight + TilesPadding)));
                            for (int j = Math.Min(GetColumnsCount() * visibleLines, ddrListView.SelectedItems.Count - 1); j > 0 && ddrListView.SelectedItems.Count > 1; j--) {
                                ddrListView.SelectedItems.RemoveAt(ddrListView.SelectedItems.Count - j);
                            }
                            deselectAll = ddrListView.SelectedItems.Count == 1;
                        }
                        if (deselectAll) {
                            for (int j = ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]) + 1; j <= below; j++) {
                                ddrListView.SelectedItems.Add(ddrListView.Items[j]);
                            }
                        }

                        this.HoldOn = false;
                        this.ScrollToItemIndex(below);
                        return;
                    }
                    else {
                        // GetNextPageIndex already clamps to the last index, so the page step
                        // never overshoots the list.
                        int result = GetNextPageIndex(ddrListView.Items.CurrentPosition);
                        if (result < 0) {
                            result = ddrListView.Items.Count - 1;
                        }
                        if (result < ddrListView.Items.Count)
                        {
                            ddrListView.Items.MoveCurrentToPosition(result);
                        }
                    }
                    break;
                case Key.PageUp:
                    e.Handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        if (ddrListView.SelectedItems.Count == 0) {
                            break;
                        }
                        int above = GetPrevPageIndex(ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]));
                        if (above < 0) {
                            above = 0;
                        }
                        this.HoldOn = true;

                        bool deselectAll = true;
                        if (ddrListView.SelectedItems.Count > 1 && ddrListView.Items.IndexOf(ddrListView.SelectedItems[1]) > ddrListView.SelectedIndex) {
                            // Same page-sized shrink as Shift+PageDown, for a selection that grew
                            // downward.
                            int visibleLines = Math.Max(1, (int) Math.Ceiling((int) _viewport.Height / (ItemHeight + TilesPadding)));
                            for (int j = Math.Min(GetColumnsCount() * visibleLines, ddrListView.SelectedItems.Count - 1); j > 0 && ddrListView.SelectedItems.Count > 1; j--) {
                                ddrListView.SelectedItems.RemoveAt(ddrListView.SelectedItems.Count - j);
                            }
                            deselectAll = ddrListView.SelectedItems.Count == 1;
                        }
                        if (deselectAll)
                        {
                            for (int j = ddrListView.Items.IndexOf(ddrListView.SelectedItems[ddrListView.SelectedItems.Count - 1]) - 1; j >= above; j--) {
                                ddrListView.SelectedItems.Add(ddrListView.Items[j]);
                            }
                        }

                        this.HoldOn = false;
                        this.ScrollToItemIndex(above);
                        return;
                    }
                    else {
                        // GetPrevPageIndex already clamps to 0.
                        int result = GetPrevPageIndex(this._itemsControl.Items.CurrentPosition);
                        if (result < 0) {
                            result = 0;
                        }
                        if (result < this._itemsControl.Items.Count)
                        {
                            this._itemsControl.Items.MoveCurrentToPosition(result);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion
    }

    public class ClipTransitionTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// selects between the clip and the bound transition types
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var uiElement = container as FrameworkElement;
            ClipModel clip = item as ClipModel;
            // Returning null leaves WPF to its default template choice.
            if (clip == null || uiElement == null)
            {
                return null;
            }

            // Only Type decides the template, not IsBoundTransition. Both keys are resolved by
            // FindResource from the container upward, which throws when a key is not found.
            if (clip.Type != DirectoryProperties.ShortcutType.Transition)
            {
                return uiElement.FindResource("ClipTemplate") as DataTemplate;
            }

            return uiElement.FindResource("TransitionTemplate") as DataTemplate;
        }
    }
}

/*
 * Lays items out as equal-sized tiles in rows that wrap at the available width, and creates
 * containers only for rows near the viewport. Vertical scrolling works through IScrollInfo: the
 * offset is stored and applied as a TranslateTransform on the whole panel, so children keep their
 * absolute positions. When a scroll reaches a different first row, a generating pass runs. Measure
 * and arrange both go through Arrange. Its measuring pass realizes containers and records each
 * one's rectangle in its Tag, and ArrangeChildren re-places children by walking items and children
 * in step. With ClearUp on, containers outside the kept range are removed. Optional key handling
 * moves the items' current position in grid steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.Controls;

namespace Components.UI.DDR
{
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        #region Properties
        
        /// <summary>
        /// ItemWidth and ItemHeight give every tile the same size. TilesPadding is the gap before
        /// the first tile and after each tile, in both directions.
        /// </summary>
        public static DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(VirtualizingWrapPanel), new PropertyMetadata(100d));
        public static DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(VirtualizingWrapPanel), new PropertyMetadata(100d));
        public static DependencyProperty TilesPaddingProperty = DependencyProperty.Register("TilesPadding", typeof(double), typeof(VirtualizingWrapPanel), new PropertyMetadata(2d));
        /// <summary>
        /// When true, the measuring pass removes containers outside the kept range, and
        /// ViewPortCacheScale widens that range. When false, no extra rows are kept and nothing is
        /// removed.
        /// </summary>
        public static DependencyProperty ClearUpProperty = DependencyProperty.Register("ClearUp", typeof(bool), typeof(VirtualizingWrapPanel));
        public static DependencyProperty ViewPortCacheScaleProperty = DependencyProperty.Register("ViewPortCacheScale", typeof(double), typeof(VirtualizingWrapPanel), new PropertyMetadata(2d));
        /// <summary>
        /// Turns on the grid-aware key handling in OnKeyDown; it is off by default, so keys go
        /// straight to the base class.
        /// </summary>
        public static DependencyProperty CustomKeyboardNavigationProperty = DependencyProperty.Register("CustomKeyboardNavigation", typeof(bool), typeof(VirtualizingWrapPanel), new PropertyMetadata(false));
        

        private ScrollViewer _owner;
        private bool _canHScroll;
        private bool _canVScroll;

        /// <summary>
        /// Extent and viewport back the IScrollInfo getters. Arrange refreshes both and tells the
        /// owning ScrollViewer whenever either changes.
        /// </summary>
        protected Size _extent = new Size(0, 0);
        protected Size _viewport = new Size(0, 0);
        protected Point _offset;
        protected ItemsControl _itemsControl;
        protected UIElementCollection _children;
        protected IItemContainerGenerator _generator;
        /// <summary>
        /// Index of the first item in the top visible row, set by the last measuring pass;
        /// SetVerticalOffset compares against it to decide whether new containers are needed.
        /// </summary>
        protected int _firstVisibleItemIndex;
        

        /// <summary>
        /// Scrolling moves the whole panel through this transform instead of moving children one by
        /// one.
        /// </summary>
        private TranslateTransform _trans = new TranslateTransform();
        #endregion

        public VirtualizingWrapPanel()
        {
            this.RenderTransform = _trans;
        }

        #region IScrollInfo implementation

        public bool CanHorizontallyScroll { get => _canHScroll; set => _canHScroll = value; }

        public bool CanVerticallyScroll { get => _canVScroll; set => _canVScroll = value; }

        public void LineLeft()
        {
            throw new NotImplementedException();
        }

        public void LineRight()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Line steps move one unit, wheel steps move 30 and page steps move one viewport height,
        /// all passing through the clamping in SetVerticalOffset.
        /// </summary>
        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - 1);
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + 1);
        }

        /// <summary>
        /// Returns the requested rectangle unchanged and does not scroll.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        public void MouseWheelLeft()
        {
            throw new NotImplementedException();
        }

        public void MouseWheelRight()
        {
            throw new NotImplementedException();
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - 30);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + 30);
        }

        public void PageLeft()
        {
            throw new NotImplementedException();
        }

        public void PageRight()
        {
            throw new NotImplementedException();
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - _viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + _viewport.Height);
        }

        public ScrollViewer ScrollOwner { get => _owner; set => _owner = value; }

        public void SetHorizontalOffset(double offset)
        {
            throw new NotImplementedException();
        }

        public void SetVerticalOffset(double offset)
        {
            // Clamps the offset into the range 0 to extent minus viewport, or to 0 when everything
            // fits. For example, with a viewport of 300 and an extent of 1000, a request of 800
            // becomes 700.
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewport.Height >= _extent.Height)
                {
                    offset = _extent.Height - _viewport.Height;
                }
            }

            // Returning on an unchanged offset ends the round trip with Arrange, which finishes by
            // calling this method with the current offset.
            if (_offset.Y == offset) return;
            
            _offset.Y = offset;

            _owner?.InvalidateScrollInfo();

            // Shifts the content up by the offset; a scroll that stays within the same first row
            // needs nothing else.
            _trans.Y = -offset;

            var tileWidth = this.ItemWidth;
            var tileHeight = this.ItemHeight;
            var tileWhiteSpace = this.TilesPadding;

            var cols = GetColumnsCount();
            var newFirstVisibleItemIndex = CalculateFirstVisibleIndex(offset, cols);

            // Reaching another row means different items are near the viewport, so a generating
            // pass realizes them.
            if (_firstVisibleItemIndex != newFirstVisibleItemIndex)
            {
                ForceArrange(RenderSize, true);
            }
        }

        /// <summary>
        /// Hook through which a scroll requests that pass; derived panels can override it.
        /// </summary>
        protected virtual Size ForceArrange(Size givenSize, bool measure) => Arrange(givenSize, measure);

        public double HorizontalOffset => _offset.X;

        public double VerticalOffset => _offset.Y;

        public double ExtentHeight => _extent.Height;

        public double ExtentWidth => _extent.Width;

        public double ViewportHeight => _viewport.Height;

        public double ViewportWidth => _viewport.Width;
        #endregion


        public double ItemWidth { get => (double)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
        public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
        public double TilesPadding { get => (double)GetValue(TilesPaddingProperty); set => SetValue(TilesPaddingProperty, value); }
        public bool ClearUp { get => (bool)GetValue(ClearUpProperty); set => SetValue(ClearUpProperty, value); }
        public double ViewPortCacheScale { get => (double)GetValue(ViewPortCacheScaleProperty); set => SetValue(ViewPortCacheScaleProperty, value); }


        public bool CustomKeyboardNavigation { get => (bool)GetValue(CustomKeyboardNavigationProperty); set => SetValue(CustomKeyboardNavigationProperty, value); }

        /// <summary>
        /// Caches the owning ItemsControl, the child collection and the container generator that
        /// the layout and key code use later.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            _itemsControl = ItemsControl.GetItemsOwner(this);
            _children = InternalChildren;
            _generator = ItemContainerGenerator;
        }

        /// <summary>
        /// Both layout passes share Arrange. Only the measuring pass (flag true) generates
        /// containers, and both report the full given size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var result = Arrange(availableSize, true);
            return result;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = Arrange(finalSize, false);
            return result;
        }

        protected virtual Size Arrange(Size givenSize, bool measure)
        {
            var tileWidth = this.ItemWidth;
            var tileHeight = this.ItemHeight;
            var tileWhiteSpace = this.TilesPadding;
            var itemsControl = _itemsControl;

            if (givenSize != _viewport)
            {
                _viewport = givenSize;
                _owner?.InvalidateScrollInfo();
            }

            var cols = GetColumnsCount();
            // Extent height is padding plus vertical margins plus one tile-and-padding per row,
            // rounded up. For example, 10 items in 3 columns with tiles 100 high and padding 2
            // give 2 + 102 * 4 = 410.
            var newExtent = new Size(
                givenSize.Width,
                Math.Ceiling(
                    tileWhiteSpace + Margin.Top + Margin.Bottom
                    + (tileHeight + tileWhiteSpace) * Math.Ceiling((double)this.CountOfVisibleItems() / cols)
                    )
                );

            if (newExtent != _extent)
            {
                _extent = newExtent;
                _owner?.InvalidateScrollInfo();
            }

            if (measure)
            {
                // Fraction of the visible rows to keep realized on each side. A scale of 2 gives
                // 0.5, that is, half the visible rows above and half below; without ClearUp it is
                // 0.
                var vcs = ClearUp ? (Math.Max(1, ViewPortCacheScale) - 1) / 2d : 0;

                var offset = this.VerticalOffset;

                // Rows that can touch the viewport: 1.2 viewport heights plus the offset's
                // remainder within one viewport, divided by the row height. For example, viewport
                // 300, offset 450 and rows 102 high give (360 + 150) / 102, rounded up to 5.
                var visibleLines = (int)Math.Ceiling((_viewport.Height * 1.2 + offset % _viewport.Height) / (tileHeight + tileWhiteSpace));
                this._firstVisibleItemIndex = CalculateFirstVisibleIndex(offset, cols);
                // Continuing the example with 3 columns and a fraction of 0.5, the first visible
                // item is 12. The range starts 7 items earlier at 5 and ends at 12 + 15 - 1 + 7 =
                // 33, which may lie past the last item.
                var firstVisibleIndex = Math.Max(0, _firstVisibleItemIndex - (int)(vcs * visibleLines * cols));
                var lastVisibleIndex = _firstVisibleItemIndex + CountOfVisibleItems(_firstVisibleItemIndex, visibleLines, cols) - 1 + (int)(vcs * visibleLines * cols);

                var startPos = _generator.GeneratorPositionFromIndex(firstVisibleIndex);
                // A position with offset 0 names an existing child at Index; otherwise the item is
                // unrealized and its child slot is just after Index.
                var childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

                if(childIndex < 0) return givenSize;

                var shiftRows = false;
                var requiredReorder = false;
                // The generator is started at firstVisibleIndex, the same item the loop counts
                // from, so each child receives the bound rectangle of its own item.
                using (_generator.StartAt(startPos, GeneratorDirection.Forward, true))
                {
                    // childIndex advances together with itemIndex, so each container is expected
                    // at the next child slot.
                    for (var itemIndex = firstVisibleIndex; itemIndex <= lastVisibleIndex; ++itemIndex, ++childIndex)
                    {
                        var boundRect = GetItemBoundRect(tileWhiteSpace, Margin, tileWidth, tileHeight, cols, itemIndex);
                        var isNewlyRealized = false;
                        var child = _generator.GenerateNext(out isNewlyRealized) as UIElement;

                        // The first container created in this pass extends the range by one more
                        // screen of rows (for example, 5 rows of 3 adds 15 items). This happens
                        // once per pass, so scrolling further finds those containers ready.
                        if (!shiftRows && isNewlyRealized)
                        {
                            shiftRows = true;
                            lastVisibleIndex += visibleLines * cols;
                        }

                        if (isNewlyRealized)
                        {
                            // Appending keeps the order. Inserting in the middle shifts later
                            // children, so all children are re-placed afterwards.
                            if (childIndex >= _children.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                                requiredReorder = true;
                            }
                            _generator.PrepareItemContainer(child);
                            PrepareNewChild(child, itemIndex, cols);
                            // The Tag holds the rectangle the child was placed at; later passes
                            // compare against it to find moved items.
                            if (child is FrameworkElement) (child as FrameworkElement).Tag = boundRect;
                        }
                        else if (child is FrameworkElement && (Rect)((child as FrameworkElement).Tag) != boundRect)
                        {
                            // An existing child whose rectangle changed, for example after the
                            // column count changed, forces a full re-placement.
                            requiredReorder = true;
                            (child as FrameworkElement).Tag = boundRect;
                        }
                    }
                }

                // Removal runs after generation, so it uses the range as extended by the first
                // newly realized container.
                if (ClearUp)
                    CleanUpItems(firstVisibleIndex, lastVisibleIndex);

                if(requiredReorder)
                    ArrangeChildren();
            }
            // Re-applies the offset so it is clamped against the newly computed extent and
            // viewport.
            this.SetVerticalOffset(this.VerticalOffset);
            return givenSize;
        }

        protected virtual void PrepareNewChild(UIElement child, int itemIndex, int cols)
        {
            child.Measure(new Size(ItemWidth, ItemHeight));
            ArrangeChild(child, TilesPadding, Margin, ItemWidth, ItemHeight, cols, itemIndex);
        }

        /// <summary>
        /// Column is the index modulo cols and row is the index divided by cols. For example, index
        /// 7 in 3 columns with 100x100 tiles, padding 2 and no margin lands at (2 + 102, 2 + 204) =
        /// (104, 206).
        /// </summary>
        protected virtual Rect GetItemBoundRect(double tilesPadding, Thickness margin, double itemWidth, double itemHeight, int cols, int itemIndex, double xoffset = 0, double yoffset = 0) =>
            new Rect(
                        xoffset + tilesPadding + margin.Left + (itemWidth + tilesPadding) * (itemIndex % cols),
                           yoffset + tilesPadding + margin.Top + (itemHeight + tilesPadding) * (itemIndex / cols),
                           itemWidth,
                           itemHeight
                   );

        protected virtual void ArrangeChild(UIElement child, double tilesPadding, Thickness margin, double itemWidth, double itemHeight, int cols, int itemIndex, double xoffset = 0, double yoffset = 0) =>
            child.Arrange(GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, itemIndex, xoffset, yoffset));

        /// <summary>
        /// Re-places realized children in item order. Children are matched to items by Content, so
        /// runs of unrealized items are passed over without using up a child.
        /// </summary>
        public virtual void ArrangeChildren()
        {
            var tileWidth = this.ItemWidth;
            var tileHeight = this.ItemHeight;
            var tileWhiteSpace = this.TilesPadding;
            var itemsControl = _itemsControl;
            var cols = GetColumnsCount();

            var itemsCount = itemsControl is null ? this.InternalChildren.Count : itemsControl.Items.Count;

            var itemIndex = 0;
            var childIndex = 0;
            for (; itemIndex < _itemsControl.Items.Count; itemIndex++)
            {
                if (childIndex >= _children.Count) break;

                var child = _children[childIndex];
                // A child that is not a ContentControl cannot be matched, so it is taken as the
                // next item's container.
                if (child is not ContentControl || _itemsControl.Items[itemIndex] == (child as ContentControl).Content)
                {
                    ArrangeChild(child, tileWhiteSpace, Margin, tileWidth, tileHeight, cols, itemIndex);
                    childIndex++;
                }
            }
        }

        /// <summary>
        /// Walks children from the end so that removing one does not shift indexes still to be
        /// visited; each removal is made in both the generator and the child list.
        /// </summary>
        private void CleanUpItems(int firstVisibleItemIndex, int lastVisibleItemIndex)
        {
            var children = InternalChildren;
            var generator = ItemContainerGenerator;

            for (var i = children.Count - 1; i >= 0; i--)
            {
                var childGeneratorPos = new GeneratorPosition(i, 0);
                var itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex)
                {
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            base.OnItemsChanged(sender, args);

            // Only changes that had realized containers need child removal. The generator position
            // gives the first affected child slot, using the same offset rule as the measuring
            // pass.
            if ((args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove
                || args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace
                || args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move) && args.ItemUICount > 0)
            {
                var pos = args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move ? args.OldPosition : args.Position;
                var childIndex = (pos.Offset == 0) ? pos.Index : pos.Index + 1;
                RemoveInternalChildRange(childIndex, args.ItemUICount);
                ArrangeChildren();
            }

            // A reset invalidates every index, so a full generating pass runs at once.
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
               Arrange(RenderSize, true);
            }
        }

        public int FirstVisibleItemIndex => _firstVisibleItemIndex;

        /// <summary>
        /// A new size can change the column count, so realized children are re-placed.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ArrangeChildren();
        }

        /// <summary>
        /// Counts whole rows scrolled past and multiplies by the column count. For example, offset
        /// 450, no top margin and rows 102 high give 4 rows, which is index 12 in 3 columns.
        /// </summary>
        protected virtual int CalculateFirstVisibleIndex(double offset, int cols) => Math.Max(0, ((int)(offset - Margin.Top) / (int)(this.ItemHeight + this.TilesPadding)) * cols);
        
        protected virtual int CountOfVisibleItems(int index, int visibleLines, int cols) => visibleLines * cols;

        /// <summary>
        /// Total item count used for the extent; without an owning ItemsControl it falls back to
        /// the realized children.
        /// </summary>
        protected virtual int CountOfVisibleItems() => _itemsControl is not null ? _itemsControl.Items.Count : this.InternalChildren.Count;

        /// <summary>
        /// Columns that fit after the margins and one leading padding, with a minimum of 1. For
        /// example, width 320, padding 2 and tiles 100 wide give 318 / 102 = 3.
        /// </summary>
        protected virtual int GetColumnsCount() => Math.Max(1, (int)((_viewport.Width - Margin.Left - Margin.Right - TilesPadding) / (ItemWidth + TilesPadding)));

        /// <summary>
        /// Both step one row from the collection's current position rather than from the argument;
        /// OnKeyDown range-checks the result.
        /// </summary>
        protected virtual int GetAboveIndex(int index) => _itemsControl.Items.CurrentPosition - GetColumnsCount();

        protected virtual int GetBelowIndex(int index) => _itemsControl.Items.CurrentPosition + GetColumnsCount();

        /// <summary>
        /// A page is the viewport height in rows, rounded up (300 / 102 gives 3), times the column
        /// count, clamped to the item range.
        /// </summary>
        protected virtual int GetNextPageIndex(int index)
        {
            var pageSize = Math.Max(1, (int)Math.Ceiling((int)_viewport.Height / (ItemHeight + TilesPadding)));
            var cols = GetColumnsCount();
            return Math.Min(_itemsControl.Items.Count - 1, index + (pageSize * cols));
        }

        protected virtual int GetPrevPageIndex(int index)
        {
            var pageSize = Math.Max(1, (int)Math.Ceiling((int)_viewport.Height / (ItemHeight + TilesPadding)));
            var cols = GetColumnsCount();
            return Math.Max(0, index - (pageSize * cols));
        }

        /// <summary>
        /// Keys move the items' current position, not focus, and are marked handled; the base
        /// handler still runs afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if(e.Handled || !CustomKeyboardNavigation)
            {
                base.OnKeyDown(e);
                return;
            }

            if(e.Key  is Key.Right)
            {
                e.Handled = true;
                // MoveCurrentToNext returns false after stepping past the end, so the position is
                // pinned to the last item; Left does the same at the start.
                if(!_itemsControl.Items.MoveCurrentToNext())
                    _itemsControl.Items.MoveCurrentToLast();
            }

            if (e.Key is Key.Left)
            {
                e.Handled = true;
                if (!_itemsControl.Items.MoveCurrentToPrevious())
                    _itemsControl.Items.MoveCurrentToFirst();
            }

            if (e.Key is Key.Up)
            {
                e.Handled = true;
                var newPos = GetAboveIndex(_itemsControl.Items.CurrentPosition);
                // Up and Down leave the position unchanged when the target row falls outside the
                // items.
                if (newPos >= 0 && newPos < _itemsControl.Items.Count)
                    _itemsControl.Items.MoveCurrentToPosition(newPos);
            }

            if (e.Key is Key.Down)
            {
                e.Handled = true;
                var newPos = GetBelowIndex(_itemsControl.Items.CurrentPosition);
                if (newPos >= 0 && newPos < _itemsControl.Items.Count)
                    _itemsControl.Items.MoveCurrentToPosition(newPos);
            }

            if (e.Key is Key.End)
            {
                e.Handled = true;
                _itemsControl.Items.MoveCurrentToLast();
            }

            if (e.Key is Key.Home)
            {
                e.Handled = true;
                _itemsControl.Items.MoveCurrentToFirst();
            }

            if (e.Key is Key.PageDown)
            {
                e.Handled = true;
                _itemsControl.Items.MoveCurrentToPosition(GetNextPageIndex(_itemsControl.Items.CurrentPosition));
            }

            if (e.Key is Key.PageUp)
            {
                e.Handled = true;
                _itemsControl.Items.MoveCurrentToPosition(GetPrevPageIndex(_itemsControl.Items.CurrentPosition));
            }

            base.OnKeyDown(e);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
        }
    }
}

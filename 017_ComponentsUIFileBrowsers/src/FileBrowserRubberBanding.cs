/*
 * Adds rubber-band (drag rectangle) multi-selection to a ListBox, or to every ListBox under
 * another element, through the MultiSelect attached property. Setting MultiSelect to true hooks
 * preview mouse-down, mouse-move, mouse-up and scroll-changed handlers. Mouse-down on empty space
 * starts a drag and records the start point, mouse-move grows the rectangle and hit tests it to
 * collect ListBoxItems, and mouse-up applies the selection and ends the drag. With PreviewDrag
 * true, a RubberBandAdorner draws the rectangle and selection waits for mouse-up; otherwise items
 * are selected live on each move. All drag state is held in static fields, so only one drag can be
 * tracked at a time across every element using this class.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.Controls;

namespace Components.UI.FileBrowsers
{
    public class FileBrowserRubberBanding : FrameworkElement
    {
        /// <summary>
        /// Items inside the current rectangle. The two hit-test filters in UpdateSelection rebuild
        /// it on each update, and it is cleared when a drag starts.
        /// </summary>
        static List<ListBoxItem> _selectedItem = new List<ListBoxItem>();
        /// <summary>
        /// Sentinel meaning no drag point. SetIsDragging(false) resets both positions to it, and
        /// UpdateSelection checks for it to hide the adorner rectangle.
        /// </summary>
        private static readonly Point _initialPoint = new Point(-1, -1);
        /// <summary>
        /// Drag anchor and most recent pointer position, in the coordinates of the element the
        /// handlers are attached to. Scroll changes shift both so they stay over the same content.
        /// </summary>
        private static Point _startPos = _initialPoint;
        private static Point _lastPos = _initialPoint;
        /// <summary>
        /// Item hit at mouse-down and whether it was already selected; mouse-up uses both to
        /// collapse the selection onto that item.
        /// </summary>
        static ListBoxItem _itemUnderMouse = null;
        static bool _itemAlreadySelected = false;
        /// <summary>
        /// Serialises UpdateSelection, which is reached from both mouse-move and scroll-changed.
        /// </summary>
        private static object _lockObj = new object();

        // Using a DependencyProperty as the backing store for MultiSelect.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MultiSelectProperty =
            DependencyProperty.RegisterAttached("MultiSelect", typeof(bool), typeof(FileBrowserRubberBanding), new PropertyMetadata(OnMultiSelectInvalidated));

        public static bool GetMultiSelect(DependencyObject sender)
        {
            return (bool)sender.GetValue(MultiSelectProperty);
        }
        public static void SetMultiSelect(DependencyObject sender, bool value)
        {
            sender.SetValue(MultiSelectProperty, value);
        }

        // Using a DependencyProperty as the backing store for PreviewDrag.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PreviewDragProperty =
            DependencyProperty.RegisterAttached("PreviewDrag", typeof(bool), typeof(FileBrowserRubberBanding));

        public static bool GetPreviewDrag(DependencyObject sender)
        {
            return (bool)sender.GetValue(PreviewDragProperty);
        }
        public static void SetPreviewDrag(DependencyObject sender, bool value)
        {
            sender.SetValue(PreviewDragProperty, value);
        }

        /// <summary>
        /// Lets callers ask whether a rubber-band drag is in progress on the element, by reading
        /// the same IsDragging attached value.
        /// </summary>
        public static bool IsRubberBanding(FrameworkElement frmEle)
        {
            return GetIsDragging(frmEle);
        }

        /// <summary>
        /// Per-element drag flag. Its setter also resets the drag points and creates or removes the
        /// adorner, so writing it with SetValue directly would skip those side effects.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.RegisterAttached("isDragging", typeof(bool), typeof(FileBrowserRubberBanding));

        public static bool GetIsDragging(DependencyObject sender)
        {
            return (bool)sender.GetValue(IsDraggingProperty);
        }
        /// <summary>
        /// Clearing the flag puts both drag points back to the sentinel and, in PreviewDrag mode,
        /// removes the adorner from the element's adorner layer. Setting it adds an adorner only if
        /// none exists. Positions are not set here, so mouse-down writes them after calling this.
        /// </summary>
        public static void SetIsDragging(DependencyObject sender, bool value)
        {
            FrameworkElement frmEle = (FrameworkElement)sender;

            sender.SetValue(IsDraggingProperty, value);
            if (value == false)
            {
                _lastPos = _initialPoint;
                _startPos = _initialPoint;

                if (GetPreviewDrag(frmEle) == true)
                {
                    if (_adorner != null)
                    {
                        AdornerLayer layer = AdornerLayer.GetAdornerLayer(frmEle);
                        layer.Remove(_adorner);
                        _adorner = null;
                    }
                }
            }
            else
            {
                if (GetPreviewDrag(frmEle) == true
                    && _adorner == null)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(frmEle);
                    _adorner = new RubberBandAdorner(frmEle);
                    layer.Add(_adorner);
                }
            }
        }

        /// <summary>
        /// Single rectangle adorner shared by all elements; it is non-null only between starting
        /// and ending a PreviewDrag drag.
        /// </summary>
        static RubberBandAdorner _adorner = null;

        /// <summary>
        /// Runs when MultiSelect changes value, passing the new value on to hook or unhook the
        /// handlers.
        /// </summary>
        private static void OnMultiSelectInvalidated(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SetupListBox((FrameworkElement)dependencyObject, (bool)e.NewValue);
        }

        /// <summary>
        /// Adds or removes the four handlers as a set. Writing MultiSelect back to the value it
        /// already holds raises no further change callback, so this does not recurse. ScrollChanged
        /// is attached with AddHandler because it is a routed event bubbling up from an inner
        /// ScrollViewer.
        /// </summary>
        private static void SetupListBox(FrameworkElement frmEle, bool bValue)
        {
            if (bValue == true)
            {
                SetMultiSelect(frmEle, true);
                frmEle.PreviewMouseDown += LvElement_PreviewMouseDown;
                frmEle.PreviewMouseMove += LvElement_PreviewMouseMove;
                frmEle.PreviewMouseUp += LvElement_PreviewMouseUp;
                frmEle.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(LvElement_ScrollChanged));
            }
            else
            {
                SetMultiSelect(frmEle, false);
                frmEle.PreviewMouseDown -= LvElement_PreviewMouseDown;
                frmEle.PreviewMouseMove -= LvElement_PreviewMouseMove;
                frmEle.PreviewMouseUp -= LvElement_PreviewMouseUp;
                frmEle.RemoveHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(LvElement_ScrollChanged));
            }
        }

        /// <summary>
        /// Returns the ListBoxItem under a point, or null. It climbs from the hit visual through
        /// ancestors that are not FrameworkElements and returns a ListBoxItem if it meets one. The
        /// climb stops at the first FrameworkElement ancestor, and a hit that is itself a
        /// FrameworkElement gives null.
        /// </summary>
        private static ListBoxItem GetSelectedItem(FrameworkElement frmEle, Point position)
        {
            HitTestResult r = VisualTreeHelper.HitTest(frmEle, position);

            if (r == null)
                return null;

            DependencyObject obj = r.VisualHit;

            while (!(obj is FrameworkElement) && obj != null)
            {
                obj = VisualTreeHelper.GetParent(obj);

                if (obj is ListBoxItem)
                    return obj as ListBoxItem;
            }
            return null;
        }
        /// <summary>
        /// Moves the rectangle's far corner to current and refreshes the collected items. The first
        /// hit test, over the previous rectangle, removes the items it reaches; the second, over
        /// the new rectangle, adds the items it reaches, so the list ends up holding the new
        /// rectangle's items. A Rect built from two points is normalised, so dragging up or left
        /// works: start (100,80) and current (40,20) give X=40, Y=20, width 60, height 60.
        /// </summary>
        private static void UpdateSelection(FrameworkElement frmEle, Point current)
        {
            lock (_lockObj)
            {
                Rect r = new Rect(_startPos, current);
                Rect prevRect = new Rect(_startPos, _lastPos);

                // Stored before hit testing so that the next call's previous rectangle is this
                // one.
                _lastPos = current;

                VisualTreeHelper.HitTest(frmEle,
                        UnselectHitTestFilterFunc,
                        new HitTestResultCallback(SelectResultCallback),
                        new GeometryHitTestParameters(new RectangleGeometry(prevRect)));
                VisualTreeHelper.HitTest(frmEle,
                                        SelectHitTestFilterFunc,
                                        new HitTestResultCallback(SelectResultCallback),
                                        new GeometryHitTestParameters(new RectangleGeometry(r)));

                // Without PreviewDrag the selection is applied on every update. In Extended or
                // Multiple mode the old selection is cleared first, then every collected item is
                // selected and the list box takes focus.
                if (GetPreviewDrag(frmEle) == false)
                {
                    if (frmEle is ListBox)
                    {
                        ListBox lb = (ListBox)frmEle;

                        if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                        {
                            lb.SelectedItems.Clear();
                        }

                        foreach (ListBoxItem item in _selectedItem)
                        {
                            item.IsSelected = true;
                        }

                        lb.Focus();
                    }
                    else
                    {
                        // For a container, the same steps run for each ListBox found under it.
                        // Every collected item is selected in each pass, whichever list box it
                        // belongs to.
                        ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<ListBox>(frmEle, (lb) =>
                        {
                            if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                            {
                                lb.SelectedItems.Clear();
                            }

                            foreach (ListBoxItem item in _selectedItem)
                            {
                                item.IsSelected = true;
                            }

                            lb.Focus();
                        });
                    }
                }
                else
                {
                    // In PreviewDrag mode only the adorner's rectangle changes. A sentinel start
                    // means there is no anchor, so the rectangle is shrunk to zero size instead.
                    if (_startPos != _initialPoint)
                    {
                        _adorner.select_rect = r;

                        _adorner.InvalidateVisual();
                        _adorner.UpdateLayout();
                    }
                    else
                    {
                        _adorner.select_rect.Width = _adorner.select_rect.Height = 0;

                        _adorner.InvalidateVisual();
                        _adorner.UpdateLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the drag anchored to content while the list scrolls. Scrolling down by 30 gives
        /// VerticalChange 30, so a start Y of 100 becomes 70, following the content that moved up.
        /// The selection is then recomputed from the shifted last position.
        /// </summary>
        private static void LvElement_ScrollChanged(object sender, RoutedEventArgs e)
        {
            FrameworkElement frmEle = sender as FrameworkElement;

            if (GetIsDragging(frmEle))
            {
                ScrollChangedEventArgs eSrl = e as ScrollChangedEventArgs;

                if (eSrl != null)
                {
                    _startPos.Y -= eSrl.VerticalChange;
                    _lastPos.Y -= eSrl.VerticalChange;

                    _startPos.X -= eSrl.HorizontalChange;
                    _lastPos.X -= eSrl.HorizontalChange;
                }

                UpdateSelection(frmEle, _lastPos);
            }
        }

        /// <summary>
        /// Starts a rubber-band drag only for a single left click on empty space with no Ctrl or
        /// Shift held. A click directly over a Border, Image, TextBlock or focusable element
        /// returns without starting a drag, leaving it to normal handling.
        /// </summary>
        private static void LvElement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Left unhandled by default so ordinary clicks still reach the list box.
            e.Handled = false;

            FrameworkElement frmEle = sender as FrameworkElement;

            // Clearing the flag also removes any leftover adorner from a previous drag.
            SetIsDragging(frmEle, false);     // in case an up button was missed

            if (e.ChangedButton == MouseButton.Left &&
                            e.ClickCount == 1 &&
                            GetSelectedItem(frmEle, e.GetPosition(frmEle)) == null)
            {
                if (e.MouseDevice.DirectlyOver != null)
                {
                    IInputElement dirOver = e.MouseDevice.DirectlyOver;
                    if (dirOver is Border || dirOver is Image || dirOver is TextBlock)
                    {
                        return;
                    }
                }

                // Modifier clicks return here so the list box keeps its own Ctrl and Shift
                // selection behaviour.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ||
                    Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) )
                {
                    return;
                }

                bool treatEventAsDragStart = true;

                _itemUnderMouse = GetSelectedItem(frmEle, e.GetPosition(frmEle));

                //we are going to need to know how many items were previously selected, so we know if they get deselected or not
                _itemAlreadySelected = _itemUnderMouse != null && _itemUnderMouse.IsSelected;

                if (e.MouseDevice.DirectlyOver.Focusable == true)
                {
                    return;     //this mouse stuff was failing on the click of the check boxes in file browser
                }

                // An already selected item under the pointer keeps the current selection and skips
                // the drag. Otherwise, Extended or Multiple list boxes are cleared before the drag
                // begins.
                if (_itemAlreadySelected == true)
                {
                    treatEventAsDragStart = false;     //don't start a rubber band in this instance, but still set _itemUnderMouse... so that they can deselect
                }
                else
                {
                    if (frmEle is ListBox)
                    {
                        ListBox lb = (ListBox)frmEle;

                        if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                        {
                            lb.SelectedItems.Clear();
                        }
                    }
                    else
                    {
                        ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<ListBox>(frmEle, (lb) =>
                        {
                            if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                            {
                                lb.SelectedItems.Clear();
                            }
                        });
                    }
                }

                if (_itemUnderMouse != null)
                {
                    e.Handled = true;     //because they clicked on a list box item we want to stop it from propogating.  If they click the border we won't set this
                }

                // Set before the start point is written, because clearing resets the points and
                // setting true adds the adorner in PreviewDrag mode.
                SetIsDragging(frmEle, treatEventAsDragStart);

                if (treatEventAsDragStart)
                {
                    // Capture goes to the first ScrollViewer found under the element. Moves and
                    // the release then keep arriving while the pointer is outside it, which the
                    // auto-scroll in mouse-move relies on.
                    GetScrollviewer(frmEle).CaptureMouse();

                    if (frmEle is ListBox)
                    {
                        ListBox lb = (ListBox)frmEle;

                        if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                        {
                            lb.SelectedItems.Clear();
                        }
                    }
                    else
                    {
                        ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<ListBox>(frmEle, (lb) =>
                        {
                            if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                            {
                                lb.SelectedItems.Clear();
                            }
                        });
                    }

                    // Anchor and last point start equal, so the first update's previous rectangle
                    // has zero size at the anchor.
                    _startPos = e.MouseDevice.GetPosition(frmEle);
                    _lastPos = _startPos;

                    // Each drag starts with an empty set of collected items.
                    _selectedItem.Clear();
                }
            }
        }

        /// <summary>
        /// Depth-first search for a ScrollViewer. It returns the element itself if its exact type
        /// is ScrollViewer (subclasses do not match), otherwise the first one found among its
        /// children in order, or null if there is none. Children that are not FrameworkElements
        /// count as null.
        /// </summary>
        private static ScrollViewer GetScrollviewer(FrameworkElement fe)
        {
            if (fe == null)
                return null;

            if (fe.GetType() == typeof(ScrollViewer))
                return fe as ScrollViewer;

            ScrollViewer sv = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(fe) && sv == null; i++)
            {
                sv = GetScrollviewer(VisualTreeHelper.GetChild(fe, i) as FrameworkElement);
            }

            return sv;
        }

        /// <summary>
        /// While a drag is active, updates the rectangle, then auto-scrolls when the pointer leaves
        /// the scroll viewer.
        /// </summary>
        private static void LvElement_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement frmEle = sender as FrameworkElement;

            // A move with the left button up means the release was not seen, so the drag ends
            // here.
            if (e.LeftButton == MouseButtonState.Released)
            {
                SetIsDragging(frmEle, false);     // in case an up button was missed
            }

            if (GetIsDragging(frmEle) == true)
            {
                UpdateSelection(frmEle, e.MouseDevice.GetPosition(frmEle));
            }

            if (GetIsDragging(frmEle) == true)
            {
                ScrollViewer scroll = GetScrollviewer(frmEle);

                if (scroll != null)
                {
                    System.Drawing.Point screenMousePosition = System.Windows.Forms.Cursor.Position;
                    Point clientMousePosition = new Point(screenMousePosition.X, screenMousePosition.Y);

                    scroll.PanningMode = PanningMode.VerticalOnly;

                    // Pointer position relative to the viewer. A negative value, or one past
                    // ActualWidth or ActualHeight, means the pointer is outside.
                    clientMousePosition = e.GetPosition(scroll);

                    double dBump = 0;

                    // Above the viewer and not at the top: scroll up by the overshoot plus 2. At Y
                    // = -10 the bump is 12, so the offset drops by 12 and the screen cursor moves
                    // 12 pixels down toward the viewer.
                    if (clientMousePosition.Y < 0 && scroll.VerticalOffset != 0)
                    {
                        dBump = -clientMousePosition.Y + 2;
                        screenMousePosition.Y += (int)dBump;
                        scroll.ScrollToVerticalOffset(scroll.VerticalOffset - dBump);
                        scroll.UpdateLayout();
                    }

                    // Below the viewer and not at the bottom: the bump is the overshoot plus 4.
                    // With ActualHeight 300 and Y 310 it is 14, so the offset rises by 14 and the
                    // cursor moves 14 up.
                    if (clientMousePosition.Y > scroll.ActualHeight && scroll.VerticalOffset - scroll.ScrollableHeight != 0)
                    {
                        dBump = clientMousePosition.Y + 2 - scroll.ActualHeight + 2;
                        screenMousePosition.Y -= (int)dBump;
                        scroll.ScrollToVerticalOffset(scroll.VerticalOffset + dBump);
                        scroll.UpdateLayout();
                    }

                    // The horizontal edges work like the vertical ones, using HorizontalOffset and
                    // ScrollableWidth.
                    if (clientMousePosition.X < 0 && scroll.HorizontalOffset != 0)
                    {
                        dBump = -clientMousePosition.X + 2;
                        screenMousePosition.X += (int)dBump;
                        scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - dBump);
                        scroll.UpdateLayout();
                    }

                    if (clientMousePosition.X > scroll.ActualWidth && scroll.HorizontalOffset - scroll.ScrollableWidth != 0)
                    {
                        dBump = clientMousePosition.X + 2 - scroll.ActualWidth + 2;
                        screenMousePosition.X -= (int)dBump;
                        scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + dBump);
                        scroll.UpdateLayout();
                    }

                    // Each bump that fires is greater than zero, so dBump is non-zero whenever any
                    // edge fired. The cursor point carries every axis adjustment and is written
                    // back in screen pixels through Windows Forms.
                    if (dBump != 0)
                    {
                        System.Windows.Forms.Cursor.Position = new System.Drawing.Point(screenMousePosition.X, screenMousePosition.Y);
                    }

                    // Stops further routing of this move while dragging over a scroll viewer.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Finishes a click or a drag. For a click on an item that was already selected, the others
        /// are cleared in Extended or Multiple mode and then that item is selected. If a drag was
        /// active and PreviewDrag collected items, the selection is replaced with the collected
        /// items. The drag then ends, which removes the adorner, and mouse capture is released in
        /// both branches.
        /// </summary>
        private static void LvElement_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement framEle = sender as FrameworkElement;

            if (_itemUnderMouse != null)
            {
                if (_itemAlreadySelected == true)   //if it was previously selected, we need to clear selected items, if not, we don't want to remove other seleciton, because this might just be a rubber banding start
                {
                    if (framEle is ListBox)
                    {
                        ListBox lb = (ListBox)framEle;
                        if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                        {
                            lb.SelectedItems.Clear();
                        }
                    }
                    else
                    {
                        ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<ListBox>(framEle, (lb) =>
                        {
                            if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                            {
                                lb.SelectedItems.Clear();
                            }
                        });
                    }
                }

                _itemUnderMouse.IsSelected = (true);
            }

            if (GetIsDragging(framEle))
            {
                if (GetPreviewDrag(framEle) == true && _selectedItem.Count > 0)
                {
                    if (framEle is ListBox)
                    {
                        ListBox lb = (ListBox)framEle;

                        if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                        {
                            lb.SelectedItems.Clear();
                        }
                    }
                    else
                    {
                        ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<ListBox>(framEle, (lb) =>
                        {
                            if (lb.SelectionMode == SelectionMode.Extended || lb.SelectionMode == SelectionMode.Multiple)
                            {
                                lb.SelectedItems.Clear();
                            }
                        });
                    }

                    foreach (ListBoxItem item in _selectedItem)
                    {
                        item.IsSelected = true;
                    }
                }

                SetIsDragging(framEle, false);
            }
            else
            {
                Mouse.Capture(null);
                return;
            }

            Mouse.Capture(null);
        }

        /// <summary>
        /// Returns Continue so the hit test keeps walking; the collecting is done by the filter
        /// functions, not here.
        /// </summary>
        public static HitTestResultBehavior SelectResultCallback(HitTestResult result)
        {
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Adds each ListBoxItem the hit test reaches and skips its children, so the walk does not
        /// descend into the item.
        /// </summary>
        public static HitTestFilterBehavior SelectHitTestFilterFunc(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is ListBoxItem)
            {
                ListBoxItem item = potentialHitTestTarget as ListBoxItem;

                _selectedItem.Add(item);

                return HitTestFilterBehavior.ContinueSkipChildren;
            }

            return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// Mirror of the select filter: removes one occurrence of each reached item from the
        /// collected list.
        /// </summary>
        public static HitTestFilterBehavior UnselectHitTestFilterFunc(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is ListBoxItem)
            {
                ListBoxItem item = potentialHitTestTarget as ListBoxItem;

                _selectedItem.Remove(item);

                return HitTestFilterBehavior.ContinueSkipChildren;
            }

            return HitTestFilterBehavior.Continue;
        }
    }
}

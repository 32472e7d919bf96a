/*
 * Moves the combo's dropdown into a separate borderless top-level window while it is open, instead
 * of leaving it in the template's Popup. On opening, the Grid inside the Popup is detached from
 * the Popup and from any wrapping Decorator, hosted in a modal Window placed beside the combo, and
 * reattached once that window closes. Selecting an item or calling CloseWindow closes the window,
 * which ends the modal loop. The nested Window captures the mouse for its subtree when activated
 * and takes the main window, or a switcher handle when one exists, as its native owner.
 */
namespace Components.UI.VideoControls
{
    using static Components.UI.Controls.ControlsHelper;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;

    public class BinComboWindow : BinCombo
    {
        /// <summary>
        /// Found by template name on the first successful open and cached; while the lookup fails,
        /// _grid stays null and every open tries again.
        /// </summary>
        private Popup _popup;
        private Grid _grid;

        /// <summary>
        /// HWND Window that exists only in the presence
        /// of the dropdown combo being displayed, and allows
        /// a window-scoped mouse-over state for non-Device Managers
        /// </summary>
        private Window _window;

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);

            if (_grid == null)
            {
                _popup = Template.FindName("Popup", this) as Popup;
                if (_popup != null)
                    _grid = _popup.Child as Grid;
            }
            if (_grid == null)
                return;

            // Opening the Popup once lays out its grid, so its ActualWidth and ActualHeight hold
            // measured sizes when Show uses them to place the window; the grid is then detached
            // because a WPF element can have only one parent.
            _popup.IsOpen = true;
            _popup.IsOpen = false;
            _popup.Child = null;

            // The grid's visual parent may be a Decorator inside the popup; its Child must be
            // cleared too, or assigning the grid as window content would fail.
            Decorator decorator = VisualTreeHelper.GetParent(_grid) as Decorator;
            if (decorator != null)
            {
                decorator.Child = null;
            }

            // Show blocks in ShowDialog until the window closes; the callback stores the window
            // first so OnSelectionChanged and CloseWindow can close it during that modal loop.
            Window.Show(this, _grid, wnd => _window = wnd);

            // Reached only after the window has closed; clearing _window keeps later calls from
            // acting on a closed window.
            if (_window != null)
                _window.Content = null;

            _window = null;

            // The grid goes back to the Decorator first and then to the Popup, in the reverse
            // order of its removal, so the template is whole for the next open.
            if (decorator != null)
                decorator.Child = _grid;

            _popup.Child = _grid;                        
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Closing here ends ShowDialog, which lets OnDropDownOpened restore the grid to the
            // popup.
            if (_window != null)
                _window.Close();
        }

        /// <summary>
        /// This will be necessary for closing the popup is a container scrolls.
        /// </summary>
        public void CloseWindow()
        {
            if (_window != null)
                _window.Close();
        }

        /// <summary>
        /// when our popup window is activated, give ourselves the mouse
        /// </summary>
        public void ActivateWindow()
        {
            // Inside this class Window means the nested BinComboWindow.Window, so capture is taken
            // only if no such window already holds it.
            if (_window != null && Mouse.Captured is Window == false)
                Mouse.Capture(_window, CaptureMode.SubTree);
        }

        /// <summary>
        /// On HWND (which is ClickAway - i.e. close on click outside),
        /// host a different device combobox.  
        /// </summary>
        public class Window : WindowedControls.ClickAwayWindow
        {
            public Window()
            {
                // In the designer no window settings or owner handle are applied.
                if (DesignerProperties.GetIsInDesignMode(this)) return;

                // make it have no visible aspects
                WindowStyle = WindowStyle.None;
                Background = null;
                Foreground = null;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                WindowStartupLocation = WindowStartupLocation.Manual;

                // set the Owner for proper maximize and modality handling
                Owner = Application.Current.MainWindow;

                // set the _ownerHandle for it

                IntPtr hwndOwner = IntPtr.Zero;
                // If we really find Switcher, we are going to use that handle.
                if (Application.Current.MainWindow is IHasSwitcherHwnd)
                {
                    // A main window that exposes a switcher handle has that handle used as the
                    // native owner in place of its own.
                    var owner = (Application.Current.MainWindow as IHasSwitcherHwnd);
                    hwndOwner = owner.GetSwitcherHandle();
                }
                else
                {
                    hwndOwner = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                }

                if (hwndOwner != IntPtr.Zero)
                {
                    // Sets the private _ownerHandle field of System.Windows.Window through
                    // reflection, so the native owner becomes hwndOwner; it is skipped when no
                    // handle was found.
                    typeof(System.Windows.Window).InvokeMember("_ownerHandle",
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
                            | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetField,
                        null, this, new object[] { hwndOwner });
                }
            }

            protected override void OnActivated(EventArgs e)
            {
                base.OnActivated(e);

                if (Mouse.Captured is Window == false)
                    Mouse.Capture(this, CaptureMode.SubTree);
            }

            /// <summary>
            /// Lays out and shows the window modally, so it returns only after the window closes;
            /// created receives the window before that happens.
            /// </summary>
            static public void Show(BinComboWindow combo, Grid grid, Action<Window> created)
            {
                Window wnd = new Window();                
                // With a null grid the window is never shown and created is not called, so the
                // caller's _window stays null.
                if (grid == null) return;
                wnd.Content = grid;
                wnd.SizeToContent = SizeToContent.WidthAndHeight;

                // PointToScreen gives device pixels, while Top and Left use device-independent
                // units; TransformFromDevice converts, so at 1.5 scale (144 DPI) a point of (750,
                // 600) becomes (500, 400).
                Point point = combo.PointToScreen(new Point(0, 0));
                PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
                if (source != null)
                {                    
                    Point comboPosition = source.CompositionTarget.TransformFromDevice.Transform(point);
                    Point dropdown = new Point
                    {
                        X = comboPosition.X,
                        Y = comboPosition.Y + combo.ActualHeight
                    };

                    // Puts the window's bottom-right corner at the combo's bottom-left. Example:
                    // combo at (500, 400) with height 24 and a 270×153 grid gives Top 424 − 153 =
                    // 271 and Left 500 − 270 = 230.
                    wnd.Top = dropdown.Y - grid.ActualHeight;
                    wnd.Left = dropdown.X - grid.ActualWidth;
                    
                    if (created != null)
                        created(wnd);
                    
                    wnd.ShowDialog();
                }

                // Releases the grid so the caller can put it back into the popup; with no
                // presentation source for the main window, the window was never shown.
                wnd.Content = null;

            }
        }
    }
}

/*
 * Turns a movable, resizable window into a frame over a target application, so that the window's
 * position minus the application's top-left offset is a capture region in application coordinates.
 * One constructor opens it to add new regions and the other places it on an existing rectangle to
 * edit it. Keys, mouse and buttons move or resize the frame, and TriggerAddOrUpdateRegion turns
 * the frame into an Int32Rect for AddRegionCommand or UpdateRegionCommand, which the caller
 * assigns. While the window is loaded it follows the application's move and window-state events,
 * so the frame keeps its place relative to the application.
 */
using Components.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{
    /// <summary>
    /// Interaction logic for RegionTool.xaml
    /// </summary>
    public partial class RegionTool : Window
    {
        #region Internal Classes
        /// <summary>
        /// Tells TriggerAddOrUpdateRegion whether to close the window after the command runs; Enter
        /// alone uses Close, Shift+Enter and the Add button use StayOpen.
        /// </summary>
        private enum AddRegionFollowup
        {
            StayOpen,
            Close,
        }
        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty IsEditingRegionProperty = DependencyProperty.Register(
            "IsEditingRegion",
            typeof(bool),
            typeof(RegionTool),
            new PropertyMetadata(false));
        public bool IsEditingRegion
        {
            get { return (bool)GetValue(IsEditingRegionProperty); }
            // Leaving edit mode resets the name to "New Region". This only runs when code calls
            // the CLR setter, because WPF bindings call SetValue directly and skip this wrapper.
            set
            {
                SetValue(IsEditingRegionProperty, value);
                if (!IsEditingRegion) { RegionName = "New Region" ; }
            }
        }

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.Register(
            "RegionName",
            typeof(string),
            typeof(RegionTool), new PropertyMetadata(string.Empty));
        public string RegionName
        {
            get { return (string)GetValue(RegionNameProperty); }
            set { SetValue(RegionNameProperty, value); }
        }

        public static readonly DependencyProperty NewRegionNameProperty = DependencyProperty.Register(
            "NewRegionName", typeof(string),
            typeof(RegionTool),
            new PropertyMetadata(string.Empty));
        public string NewRegionName
        {
            get { return (string)GetValue(NewRegionNameProperty); }
            set { SetValue(NewRegionNameProperty, value); }
        }

        /// <summary>
        /// Frame position relative to the application's offset, e.g. offset 200 and Left 250 give
        /// RelativeX 50; recomputed whenever Left/Top or the offsets change.
        /// </summary>
        public static readonly DependencyProperty RelativeXProperty = DependencyProperty.Register(
            "RelativeX",
            typeof(int),
            typeof(RegionTool),
            new PropertyMetadata(0));
        public int RelativeX
        {
            get { return (int)GetValue(RelativeXProperty); }
            set { SetValue(RelativeXProperty, value); }
        }

        public static readonly DependencyProperty RelativeYProperty = DependencyProperty.Register(
            "RelativeY",
            typeof(int),
            typeof(RegionTool),
            new PropertyMetadata(0));
        public int RelativeY
        {
            get { return (int)GetValue(RelativeYProperty); }
            set { SetValue(RelativeYProperty, value); }
        }


        #endregion

        #region Properties
        public ICommand AddRegionCommand { get; set; }
        public ICommand UpdateRegionCommand { get; set; }
        public ICommand GoToPreviousRegionCommand { get; set; }
        public ICommand GoToNextRegionCommand { get; set; }
        /// <summary>
        /// Last rectangle sent to a command or loaded for editing, in application coordinates; add
        /// mode compares against it so that the same rectangle is not added twice in a row.
        /// </summary>
        private Int32Rect _lastAddedRect;
        private AppModel _targetAppModel;
        /// <summary>
        /// Screen position of the application's top-left corner in window units; subtracted from
        /// Left/Top to get application-relative coordinates and refreshed by AppMovedHandler.
        /// </summary>
        private int _ApplicationOffsetX { get; set; }
        private int _ApplicationOffsetY { get; set; }
        /// <summary>
        /// Application size, used by Ctrl+click to stretch the frame over the whole application.
        /// </summary>
        private int _ApplicationWidth { get; set; }
        private int _ApplicationHeight { get; set; }
        #endregion

        /// <summary>
        /// Add mode. With both offsets zero the window starts centred on screen; otherwise it opens
        /// at the application's corner. A designed size larger than the application is cut down to
        /// appWidth × appHeight.
        /// </summary>
        public RegionTool(AppModel app, int offsetX = 0, int offsetY = 0, int appWidth = 320, int appHeight = 240)
        {
            InitializeComponent();
            _targetAppModel = app;
            IsEditingRegion = false;
            RegionName = "New Region";
            if (offsetX == 0 && offsetY == 0){WindowStartupLocation = WindowStartupLocation.CenterScreen;}

            Left = _ApplicationOffsetX = offsetX;
            Top = _ApplicationOffsetY = offsetY;
            Width = Math.Min(Width, appWidth);
            Height = Math.Min(Height, appHeight);
            _ApplicationWidth = appWidth;
            _ApplicationHeight = appHeight;
            RelativeX = (int)Left - offsetX;
            RelativeY = (int)Top - offsetY;
            Loaded += Window_Loaded;
        }


        /// <summary>
        /// Edit mode. The offsets must be stored before UpdateRegion, which adds them to the
        /// rectangle: rect.Left 50 with offsetX 200 puts the window at Left 250.
        /// </summary>
        public RegionTool(AppModel app, Rect rectToEdit, int offsetX = 0, int offsetY = 0, int appWidth = 320, int appHeight = 240, string name = "")
        {
            InitializeComponent();
            _targetAppModel = app;
            IsEditingRegion = true;
            WindowStartupLocation = WindowStartupLocation.Manual;
            _ApplicationOffsetX = offsetX;
            _ApplicationOffsetY = offsetY;
            _ApplicationWidth = appWidth;
            _ApplicationHeight = appHeight;
            UpdateRegion(name, rectToEdit);
            RelativeX = (int)Left - offsetX;
            RelativeY = (int)Top - offsetY;
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// Moves the frame onto another region and enters edit mode. With commitChanges, the frame
        /// being edited is saved first. That save leaves edit mode and resets RegionName, which is
        /// why the name is assigned afterwards and IsEditingRegion is set back to true.
        /// </summary>
        public void UpdateRegion(string name, Rect rect, bool commitChanges = false)
        {
            if (commitChanges && IsEditingRegion) { TriggerAddOrUpdateRegion(AddRegionFollowup.StayOpen); }

            RegionName = name;
            Left = rect.Left + _ApplicationOffsetX;
            Top = rect.Top + _ApplicationOffsetY;
            Width = rect.Width;
            Height = rect.Height;
            RelativeX = (int)Left - _ApplicationOffsetX;
            RelativeY = (int)Top - _ApplicationOffsetY;
            IsEditingRegion = true;
            _lastAddedRect = new Int32Rect((int)Left - _ApplicationOffsetX, (int)Top - _ApplicationOffsetY, (int)Width, (int)Height);
        }

        private void AppMovedHandler(object sender, EventArgs e)
        {
            // AppLocationChanged is static and may fire for any application and off the UI thread,
            // so the work is marshalled to the dispatcher and other senders are ignored.
            Dispatcher.Invoke(() =>
            {
                if (sender != _targetAppModel) { return; }
                // gets the dpi value of the app when it is active and updates the offset values accordingly.
                Dictionary<string, int> coords = _targetAppModel.GetWindowCoords(0, true, true);
                if (coords != null)
                {
                    // Raw coordinates are scaled by the dpi percentage; dpi 150 gives ratio 1.5,
                    // so a raw left of 300 becomes offset 200. With no dpi key the ratio is 1.
                    double ratio = coords.GetValueOrDefault("dpi", 100)/100d;
                    double left = Left - _ApplicationOffsetX; //Keeps RegionTool where the user wants it in the app...will not default back to top left.
                    double top = Top - _ApplicationOffsetY;
                    // A missing key falls back to the old offset, multiplied and then divided by
                    // the ratio, so it stays about the same apart from truncation.
                    _ApplicationOffsetX = (int)(coords.GetValueOrDefault("left", (int)(_ApplicationOffsetX * ratio))/ratio);
                    _ApplicationOffsetY = (int)(coords.GetValueOrDefault("top", (int)(_ApplicationOffsetY * ratio))/ratio);
                    // Width is at least 128 raw units before scaling. The old value is kept when a
                    // key is missing.
                    _ApplicationWidth = coords.ContainsKey("right") ? (int)(Math.Max(Math.Abs(coords["right"] - _ApplicationOffsetX * ratio), 128)/ratio) : _ApplicationWidth;
                    _ApplicationHeight = coords.ContainsKey("bottom") ? (int)(Math.Max(Math.Abs(coords["bottom"] - _ApplicationOffsetY * ratio), 128)/ratio) : _ApplicationHeight;
                    // Reapplies the saved relative position to the new offsets.
                    Left = _ApplicationOffsetX + left;
                    Top = _ApplicationOffsetY + top;
                }
            });
        }

        /// <summary>
        /// Refreshes the geometry on any state change except to Minimized.
        /// </summary>
        private void AppStateChangeHandler(object sender, WindowState e)
        {
            if (sender != _targetAppModel) { return; }
            if(!e.HasFlag(WindowState.Minimized)) { AppMovedHandler(sender, new EventArgs()); }
        }

        /// <summary>
        /// In edit mode a successful update records the rectangle, optionally closes and leaves
        /// edit mode, then returns without the flash. In add mode the rectangle is added unless it
        /// equals the last one. Every add attempt, and any edit the update command does not accept,
        /// then flashes the border and starts the text fade.
        /// </summary>
        private void TriggerAddOrUpdateRegion(AddRegionFollowup ending)
        {
            // Casts truncate, e.g. Left 250.7 with offset 200 gives X 50.
            Int32Rect newRegion = new ((int)Left - _ApplicationOffsetX, (int)Top - _ApplicationOffsetY, (int)Width, (int)(Height));
            if (IsEditingRegion)
            {
                if ( UpdateRegionCommand?.CanExecute(newRegion) ?? false )
                {
                    UpdateRegionCommand.Execute(newRegion);
                    _lastAddedRect = newRegion;
                    if (ending == AddRegionFollowup.Close) { Close(); }
                    IsEditingRegion = false;
                    return;
                }
            }
            else
            {
                if ( AddRegionCommand?.CanExecute(newRegion) ?? false )
                {
                    // Pressing Add twice without moving the frame adds one region, but the window
                    // still flashes and can still close.
                    if(newRegion != _lastAddedRect)
                    {
                        AddRegionCommand.Execute(newRegion);
                        _lastAddedRect = newRegion;
                    }
                    if (ending == AddRegionFollowup.Close) { Close(); }
                }
            }

            SolidColorBrush disBrush = (SolidColorBrush)Resources["RegionAnimatedBrush"];
            Color endColor = (Color)Resources["RegionBorderColor"];
            Color beginColor = (Color)Resources["RegionBorderColorFlash"];
            // The border colour jumps to the flash colour at 50 ms, then blends back to the normal
            // border colour by 500 ms.
            ColorAnimationUsingKeyFrames animation = new ColorAnimationUsingKeyFrames { Duration = TimeSpan.FromSeconds(0.5) };
            animation.KeyFrames.Add(new DiscreteColorKeyFrame(beginColor, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(50))));
            animation.KeyFrames.Add(new LinearColorKeyFrame(endColor, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500))));
            disBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);

            ((Storyboard)Resources["FadeAddedRegionTextStoryboard"]).Begin();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Activates the window so it receives keystrokes. Window_Closed removes both handlers;
            // otherwise the static AppLocationChanged event would keep a reference to this window.
            Activate();
            AppModel.AppLocationChanged += AppMovedHandler;
            _targetAppModel.WindowStateChanged += AppStateChangeHandler;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppModel.AppLocationChanged -= AppMovedHandler;
            _targetAppModel.WindowStateChanged -= AppStateChangeHandler;
        }

        /// <summary>
        /// Escape closes the window, Enter commits, and PageUp/PageDown work only in edit mode:
        /// they save the current frame, then ask the navigation command (given this window) to move
        /// on. Arrow keys move the frame, or resize it with Ctrl, by 1 unit or by 10 with Shift.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                TriggerAddOrUpdateRegion(Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ? AddRegionFollowup.StayOpen : AddRegionFollowup.Close);
                e.Handled = true;
                return;
            }
            if (IsEditingRegion && e.Key == Key.PageUp)
            {
                if (GoToPreviousRegionCommand?.CanExecute(this) ?? false)
                {
                    TriggerAddOrUpdateRegion(AddRegionFollowup.StayOpen);
                    GoToPreviousRegionCommand.Execute(this);
                }
                e.Handled = true;
                return;
            }
            if (IsEditingRegion && e.Key == Key.PageDown)
            {
                if (GoToNextRegionCommand?.CanExecute(this) ?? false)
                {
                    TriggerAddOrUpdateRegion(AddRegionFollowup.StayOpen);
                    GoToNextRegionCommand.Execute(this);
                }
                e.Handled = true;
                return;
            }

            int movementFactor = 1;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) { movementFactor = 10; }

            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                switch (e.Key)
                {
                    case Key.Left:
                        Width -= movementFactor;
                        break;
                    case Key.Up:
                        Height -= movementFactor;
                        break;
                    case Key.Right:
                        Width += movementFactor;
                        break;
                    case Key.Down:
                        Height += movementFactor;
                        break;
                }

            }
            else
            {
                switch (e.Key)
                {
                    case Key.Left:
                        Left -= movementFactor;
                        break;
                    case Key.Up:
                        Top -= movementFactor;
                        break;
                    case Key.Right:
                        Left += movementFactor;
                        break;
                    case Key.Down:
                        Top += movementFactor;
                        break;

                }
            }

            // Every other key is also marked handled, so no key press goes past this window.
            e.Handled = true;
        }

        /// <summary>
        /// Only moves update RelativeX/RelativeY; resizing leaves them as they are.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            RelativeX = (int)Left - _ApplicationOffsetX;
            RelativeY = (int)Top - _ApplicationOffsetY;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ctrl+click snaps the frame to cover the whole application; a plain click starts a
            // drag. DragMove needs the left button to be down, which this handler provides.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                Left = _ApplicationOffsetX;
                Top = _ApplicationOffsetY;
                Width = _ApplicationWidth;
                Height = _ApplicationHeight;
                return;
            }
            DragMove();
        }

        /// <summary>
        /// Adds or updates and keeps the window open for further regions.
        /// </summary>
        private void AddRegionButton_Click(object sender, RoutedEventArgs e)
        {
            TriggerAddOrUpdateRegion(AddRegionFollowup.StayOpen);
        }

        /// <summary>
        /// Adds or updates, then closes once the command has run.
        /// </summary>
        private void ConfirmRegionButton_Click(object sender, RoutedEventArgs e)
        {
            TriggerAddOrUpdateRegion(AddRegionFollowup.Close);
        }

        private void CloseRegionToolButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

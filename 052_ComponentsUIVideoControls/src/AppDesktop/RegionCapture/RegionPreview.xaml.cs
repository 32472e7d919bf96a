/*
 * Window laid over a target application's window to show its capture regions. The constructor
 * sizes and places it from the application's reported window coordinates, restoring the window
 * first if it is minimized. While the window is loaded it listens to the static AppLocationChanged
 * event and to the target's WindowStateChanged event to follow the application, and it detaches
 * both handlers on closing. A click on a region's Border sends that region's data context to
 * SelectRegionCommand.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Framework.UI;


namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{
    /// <summary>
    /// Interaction logic for RegionPreview.xaml
    /// </summary>
    public partial class RegionPreview : Window
    {
        private AppModel m_TargetAppModel;

        public ObservableCollection<CaptureRegion> Regions { get; private set; }
        public ICommand SelectRegionCommand { get; set; }

        public RegionPreview(AppModel app, ObservableCollection<CaptureRegion> regions)
        {
            m_TargetAppModel = app;
            this.Regions = regions;
                        
            InitializeComponent();
            // Only a running application is tracked; otherwise the window keeps the size set in
            // XAML.
            if(app != null && app.IsRunning)
            {
                var coords = app.GetWindowCoords(moveToScreen:true,returnDpiAdjusted:true);
                // A nonzero "minimized" entry means the target window is minimized, so it is shown
                // again before its position is read.
                if(coords != null && coords.ContainsKey("minimized") && coords["minimized"] != 0)
                {
                    //Reshow window and back to state for consistency
                    var process = app.GetRunningProcess();
                    if (process != null)
                    {
                        if (process.TargetWindow > 0)
                        {
                            NATIVE_UTIL.ShowWindow(process.TargetWindow, 1);
                            // The coordinates are read again, this time without DPI adjustment.
                            coords = app.GetWindowCoords(moveToScreen: true, returnDpiAdjusted: false);
                        }
                        else
                        {
                            NATIVE_UTIL.SetForegroundWindow(process.TargetWindow);
                        }
                    }
                }

                if (coords != null)
                {
                    // The "dpi" entry is a percentage, 100 meaning no scaling. At dpi 150, left
                    // 300 and right 1260 give Left 200 and Width 640; width and height never go
                    // below 64.
                    double movedToScreenDpi = coords.GetValueOrDefault("dpi", 100) / 100d;
                    Left = coords.GetValueOrDefault("left", 0) / movedToScreenDpi;
                    Top = coords.GetValueOrDefault("top", 0) / movedToScreenDpi;
                    Width = Math.Max(Math.Abs(coords.GetValueOrDefault("right", 320) / movedToScreenDpi - Left), 64);
                    Height = Math.Max(Math.Abs(coords.GetValueOrDefault("bottom", 240) / movedToScreenDpi - Top), 64);
                }
            }
            Loaded += Window_Loaded;
            Closing += Window_Closing;
        }

        private void AppMovedHandler(object sender, EventArgs e)
        {
            // The event can come from a non-UI thread, so the update is run through the
            // dispatcher.
            NetUtilities.InvokeIfNecessary(new Action(() =>
            {
                // The event is static and raised for every application, so only the target's moves
                // are followed.
                if (sender != m_TargetAppModel) return;

                var coords = m_TargetAppModel.GetWindowCoords(moveToScreen: true, returnDpiAdjusted: true);
                if (coords != null)
                {
                    double movedToScreenDpi = coords.GetValueOrDefault("dpi", 100) / 100d;
                    Left = coords.GetValueOrDefault("left", 0) / movedToScreenDpi;
                    Top = coords.GetValueOrDefault("top", 0) / movedToScreenDpi;
                    Width = Math.Max(Math.Abs(coords.GetValueOrDefault("right", 320) / movedToScreenDpi - Left), 64);
                    Height = Math.Max(Math.Abs(coords.GetValueOrDefault("bottom", 240) / movedToScreenDpi - Top), 64);
                }
            }));
        }

        private void AppStateChangeHandler(object sender, WindowState e)
        {
            if (sender != m_TargetAppModel) return;
            // Minimized states are ignored; any other state repositions the window like a move.
            if (!e.HasFlag(WindowState.Minimized))
            {
                AppMovedHandler(sender, new EventArgs());
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A handler left on the static event would keep this window reachable after closing,
            // hence the removal in Window_Closing.
            AppModel.AppLocationChanged += AppMovedHandler;
            if (m_TargetAppModel != null) m_TargetAppModel.WindowStateChanged += AppStateChangeHandler;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            AppModel.AppLocationChanged -= AppMovedHandler;
            if (m_TargetAppModel != null) m_TargetAppModel.WindowStateChanged -= AppStateChangeHandler;
        }

        private void Region_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Border regionControl)) return;
            // The Border's DataContext is the region it shows; a null command or a refused
            // CanExecute ignores the click.
            if (this.SelectRegionCommand?.CanExecute(regionControl.DataContext) == true)
            {
                this.SelectRegionCommand.Execute(regionControl.DataContext);
            }
        }

    }
}

/*
 * Main window that shows the surface list of a SurfaceConfigurationManager and writes it back on
 * refresh and close. The constructor picks the registry key from the product name given at
 * startup, then loads the list on a worker thread while the window is disabled under a wait
 * cursor, and sets DataContext only once the list is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Components.UI.SurfaceCommManager;
using System.Threading.Tasks;

namespace PrisaDex.SurfaceConfiguration
{
    public partial class MainWindow : Window
    {
        public App theApp { get { return App.Current as App; } }
        public SurfaceConfigurationManager surfaceManager = new SurfaceConfigurationManager();
        public MainWindow()
        {
            Title = Framework.UI.Localization.LocalizedString.GetStringResource("SurfaceConfiguration");
            InitializeComponent();

            // Compared in lower case, so "VECTAR" selects the Selroto key; any other name,
            // including "unknown" when no -product argument was given, selects the ZennoNia key.
            if (theApp.ProductName.ToLower() == "vectar" || theApp.ProductName.ToLower() == "verdi" || theApp.ProductName.ToLower() == "vpcr_sw")
            {
                surfaceManager.RegistryPath = @"SOFTWARE\Selroto\Surfaces";
            }
            else
            {
                surfaceManager.RegistryPath = @"SOFTWARE\ZennoNia\Surfaces";
            }

            Mouse.OverrideCursor = Cursors.Wait;
            IsEnabled = false;
            Task.Run(() =>
            {
                surfaceManager.RefreshSurfaceList();

                this.Dispatcher.Invoke(() =>
                {
                    this.DataContext = surfaceManager;
                    IsEnabled = true;
                    Mouse.OverrideCursor = null;
                });
            });       
        }

        /// <summary>
        /// Saves before refreshing; unlike the constructor's load, this refresh runs on the UI
        /// thread.
        /// </summary>
        public void OnRefreshClicked(object sender, RoutedEventArgs args)
        {
            surfaceManager.SaveSurfacesToRegistry();
            surfaceManager.RefreshSurfaceList();
        }    
        
        public void OnCloseClicked(object sender, RoutedEventArgs args)
        {
            surfaceManager.SaveSurfacesToRegistry();
            this.Close();
        }

        public void OnMinimizeClicked(object sender, RoutedEventArgs args)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Header_grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Enter in the remote port box saves the remote settings straight away.
        /// </summary>
        private void RemotePortTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                surfaceManager.SaveRemoteData();
            }
        }
    }
}

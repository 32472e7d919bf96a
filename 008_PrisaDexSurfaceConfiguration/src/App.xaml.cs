using FrameWork.Win32Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using Components.UI.Styles;
using Components.UI.SurfaceCommManager;

namespace PrisaDex.SurfaceConfiguration
{
    public partial class App
    {
        private static string m_ProductName = "";
        public string ProductName => m_ProductName;

        /// <summary>
        /// Startup reads "-silent" and "-product &lt;name&gt;" in any order and case; with no
        /// product argument the name stays "unknown".
        /// </summary>
        void OnStartup(object sender, StartupEventArgs e)
        {
            string incProduct = "unknown";
            int productArgIndex = -1;
            bool silent = false;

            for (int i = 0; i < (e.Args.Count()); ++i)
            {
                if (string.Equals(e.Args[i], "-silent", StringComparison.OrdinalIgnoreCase))
                {
                    silent = true;
                }

                if (string.Equals(e.Args[i], "-product", StringComparison.OrdinalIgnoreCase))
                {
                    // The value is taken as the next argument; if "-product" is last, the index
                    // equals the argument count and the check below drops it.
                    productArgIndex = i + 1;
                }
            }
            // The index is never 0 when set, because it is always one past a matched flag.
            if (productArgIndex > 0 && productArgIndex < (e.Args.Count()))
            {
                incProduct = e.Args[productArgIndex];
            }

            System.Diagnostics.Trace.WriteLine(incProduct, "inc product");

            Utilities.FrameworkDebugOutput($"{"Incoming Product"}:{incProduct}", "Surface.Config.Path.APP");

            // Both branches load the same brush dictionary, so the product name does not change
            // the styles.
            if (string.Equals(incProduct, "Vectar", StringComparison.OrdinalIgnoreCase) || string.Equals(incProduct, "Verdi", StringComparison.OrdinalIgnoreCase) || string.Equals(incProduct, "vPCR_SW", StringComparison.OrdinalIgnoreCase))
            {
                Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Add(
                    Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            }

            // This is stored before any window exists; the main window reads it to pick its
            // registry path.
            m_ProductName = incProduct;

            // Dictionaries merged later win on duplicate keys, so each IxteZo file must stay
            // after its Shared file.
            Application.Current.Resources.MergedDictionaries.Add(
            Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml",
                                          UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
            Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-IxteZo.xaml",
                                          UriKind.Relative)) as ResourceDictionary);

            Application.Current.Resources.MergedDictionaries.Add(
            Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml",
                                          UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-IxteZo.xaml",
                    UriKind.Relative)) as ResourceDictionary);

            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);

            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/ScrollBars-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Sliders-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Menus-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Misc-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Misc-IxteZo.xaml",
                    UriKind.Relative)) as ResourceDictionary);

            // Silent mode sets no StartupUri on the paths that shut down, so no window is shown
            // there.
            if (silent)
            {
                SurfaceConfigurationManager manager;
                manager = new SurfaceConfigurationManager();

				// If we are here to probe for surfaces that are already enabled, we should return now. We don't need to block the user interface for this
				if (manager.NumSurfacesEnabled() > 0)
				{
					// We should shutdown here and NOT proceed with blocking the user interface to probe for surfaces.
					Shutdown();
					return;
				}

				// This will block until the number of connected surfaces are found. It is only a single non-blocking network call so it should be quick
				var probedSurfaces = manager.ProbeSurfaces();

                // Zero or several probed surfaces end silently without enabling anything; only a
                // single surface goes on to the waiting panel.
                if (probedSurfaces.Count == 1)
                {
					this.StartupUri = new System.Uri("/Components.UI.SurfaceCommManager;component/WaitingPanel.xaml", System.UriKind.Relative);

					// We are running silently before any UI has ever been shown. To make this instance of SurfaceConfiguration relatively innocuous
					// we show a small waiting panel while the surfaces are refreshed to minimize the flicker of the UI being shown and destroyed
					System.Threading.Tasks.Task.Run(() => {
						manager.RefreshSurfaceList();

                        // The refreshed list is checked again, because a count of one from the
                        // probe does not guarantee one surface after the refresh.
                        if ((manager.SurfaceList.Count == 1) && (manager.AutoConnectToSingletonSurface))
                        {
							manager.SurfaceList[0].Enabled = true;
                        }
                        // This save runs even when nothing was enabled, so the refreshed list is
                        // still written.
                        manager.SaveSurfacesToRegistry();

						// Now shutdown the app as we are completed
						this.Dispatcher.Invoke(() =>
                        {
                            // Shutdown has to run on the UI thread, so it is marshalled back
                            // through the dispatcher.
                            Application.Current.Shutdown();
                        });
                    });
                }
                else
				{
					Application.Current.Shutdown();
                }
            }

            else
            {
                StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
            }
        }
    }
}

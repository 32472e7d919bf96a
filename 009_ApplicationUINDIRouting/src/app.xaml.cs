/*
 * Runs the WPF application on its own STA thread from an external entry point and blocks the
 * caller until that thread ends. The UI locale is applied from a registry value before the XAML is
 * loaded.
 */
using System.Data;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Framework.UI;
using System;

namespace Application.UI.NDIRouting
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private App()
        {
        }

		static string _StartupParams = string.Empty;

		/// <summary>
		/// Polls every 500 ms until the UI thread exits. If creating or starting the thread throws,
		/// the exception is swallowed and the loop ends at once, because the thread is null or not
		/// alive.
		/// </summary>
		[STAThread]
		public static void zennonia_launch(string param)
		{
			_StartupParams = param;

            System.Threading.Thread apt_thread = null;

			try
			{
				apt_thread = new System.Threading.Thread(AppLaunch);
				apt_thread.SetApartmentState(System.Threading.ApartmentState.STA);
                apt_thread.Name = "UI.MainThread";
                apt_thread.Start();
			}
            catch
            {
            }
			
			while ((apt_thread != null) && apt_thread.IsAlive)
			{
				System.Threading.Thread.Sleep(500);
			}

		}

		public static void AppLaunch()
		{
			var application = new App();
			// Explicit shutdown keeps the application from closing during startup. OnStartup, as
			// the Startup handler, switches it to close with the main window.
			application.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            SetLocale();

			application.InitializeComponent();
			application.Run();
		}


        private void OnStartup(object sender, StartupEventArgs e)
        {
            ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        /// <summary>
        /// Reads the string value "locale" from a key under HKEY_LOCAL_MACHINE. A missing key or a
        /// non-string value leaves the default locale unchanged.
        /// </summary>
        private static void SetLocale()
        {
            string subkey = "Software\\ZennoNia\\Version\\";
            RegistryKey sk1 = Registry.LocalMachine.OpenSubKey(subkey);
            if (sk1 != null)
            {
                var locale = sk1.GetValue("locale") as string;
                if (locale != null)
                {
                    NetUtilities.SetApplicationLocale(locale);
                }
            }
        }


    }

}

using Application.TORRALIX.Common;
using Framework.UI;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventLog;

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Application.TORRALIX.DiscoveryService.UI
{
    public partial class App
    {
        /// <summary>Gets the main window.</summary>
        /// <value>The m main window.</value>
        public static MainWindow _MainWindow
        {
            get;
            private set;
        }

        /// <summary>The m use verbose log</summary>
        private bool m_useVerboseLog;

        /// <summary>Processes the check.</summary>
        private static async void ProcessCheck()
        {
            string name = "ApplicationNDIDiscovery";
            // Opening by name joins the handle that an earlier launch already created. Signalling
            // this name from elsewhere brings this process's window forward.
            EventWaitHandle eventWaitHandle = new(false, EventResetMode.AutoReset, name);

            await Task.Run(() =>
            {
                // Blocks a pool thread until another launch signals the same named handle.
                // AutoReset means each signal wakes exactly one wait, and the loop waits again
                // after each one.
                while (eventWaitHandle.WaitOne())
                {
                    // The wait runs off the UI thread, so touching the window has to be marshalled
                    // to the dispatcher.
                    _ = Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (_MainWindow == null)
                        {
                            return;
                        }

                        // A minimized window is restored first, because Show and Activate alone
                        // leave it minimized.
                        _MainWindow.WindowState = WindowState.Normal;
                        _MainWindow.Show();
                        _MainWindow.Activate();
                        _MainWindow.Focus();
                    });
                }
            });
        }

        /// <summary>The static initializer.</summary>
        static App()
        {
            // This is not awaited. The listener starts before any instance exists and keeps
            // running for the life of the process.
            ProcessCheck();
            
            // Forces run mode so Splat does not treat the process as a designer or unit-test host.
            Splat.ModeDetector.OverrideModeDetector(Splat.ModeDetection.Mode.Run);
        }

        /// <summary>ApplicationStartup</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="StartupEventArgs"/> instance containing the event data</param>
        protected async void Application_Startup(object sender, StartupEventArgs e)
        {
            // Services and logging must be registered on the host builder before Build, or they
            // will not be part of the built host.
            PreFlight();

            NDIApplication.Build();
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // The window is resolved only after the host starts, so its dependencies see started
            // services. A null result shows no window.
            await NDIApplication._Host.StartAsync();
            _MainWindow = NDIApplication._Host.Services.GetService<MainWindow>();
            _MainWindow?.Show();
        }

        /// <summary>Preflights this instance.</summary>
        private void PreFlight()
        {
            NDIApplication._HostBuilder.ConfigureServices((context, services) =>
            {
            });

            _ = NDIApplication._HostBuilder.ConfigureLogging(context =>
              {
                  _ = context.AddEventLog(config =>
                  {
                        config.SourceName = "NDI Discovery";
                        // The filter reads the field on every log call, so changing the flag takes
                        // effect without rebuilding the host. When it is off, only Warning, Error
                        // and Critical reach the event log.
                        config.Filter = (key, level) => m_useVerboseLog
                              ? true
                              : level == LogLevel.Error || level == LogLevel.Critical || level == LogLevel.Warning;
                  });
              });

            _ = NDIApplication.AddHelpLauncherService("/NDIDiscoveryLearnButton");
        }

        /// <summary>Occurs when a .DispatcherUnhandledException.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="DispatcherUnhandledExceptionEventArgs"/> instance containing the event data</param>
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // This only logs. It does not set Handled, so the exception still follows the default
            // dispatcher behaviour.
            NDIApplication._Host.Services.GetRequiredService<ILogger<App>>()
                .LogCritical(e.Exception, "An unhandled exception occurred: " + e.Exception.Message);
        }

        /// <summary>
        /// Applications the exit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExitEventArgs"/> instance containing the event data.</param>
        private async void Application_Exit(object sender, ExitEventArgs e)
        {
            // The host is stopped before it is disposed. The using block disposes it even if
            // StopAsync throws.
            using (NDIApplication._Host)
            {
                await NDIApplication._Host.StopAsync();
            }
        }
    }
}

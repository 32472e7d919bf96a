/*
 * Code-behind for the bridge window, which is hosted by the main window's app and offers up to
 * three bridge modes: host, join and local. The constructor picks the window title from the
 * enabled modes and wires reactive commands. These cover hiding the window, shutting the
 * application down when the main window closes, showing errors, and opening encoder settings
 * dialogs for each mode. On load, the window selects a tab from the launch flags and enabled
 * modes, and may start that mode's command, hide the window or minimize it. The port boxes fall
 * back to a default value when left empty.
 */
#region

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.UI.ViewModels;
using Application.TORRALIX.Bridge.UI.Views;
using Application.TORRALIX.Common;
using Components.UI.Controls;
using Components.UI.RemoteCapture;
using Components.UI.WindowedControls;
using Framework.UI;
using Microsoft.Extensions.Logging;
using ReactiveUI;

#endregion

namespace Application.TORRALIX.Bridge.UI
{
    using DiscoveryService = Application.TORRALIX.Bridge.Common.Services.DiscoveryService;

    /// <summary>
    ///     Interaction logic for BridgeWindow.xaml
    /// </summary>
    public partial class BridgeWindow
    {
        private readonly EventId m_eventId;
        private readonly ILogger<BridgeWindow> m_logger;

        private readonly LaunchArgumentsService m_launchArguments;
        private readonly RemoteCaptureApp m_app;

        public RemoteCaptureApp theApp => m_app;
        /// <summary>
        /// Counts the enabled modes, and tabs are shown only when two or more are on. For example,
        /// host and join give 1 + 1 = 2 &gt; 1, so tabs show; local alone gives 1, so they do not.
        /// </summary>
        public bool ShowBridgeTabs => (m_app.EnableIntegratedBridgeHost ? 1 : 0) + (m_app.EnableIntegratedBridgeJoin ? 1 : 0) + (m_app.EnableIntegratedBridgeLocal ? 1 : 0) > 1;
        public string BridgeTitle { get; private set; }

        public BridgeWindow(TeldeFenWindow mainWindow, ILogger<BridgeWindow> logger, LaunchArgumentsService launchArguments, BridgeSettings bridgeSettings, DiscoveryService discoveryService)
        {
            // Any app's main window (043's and 049's) hosts the bridge window.
            m_app = mainWindow.theApp;

            // ShowBridgeTabs reads m_app, so this check must come after m_app is assigned above.
            if (ShowBridgeTabs)
            {
                BridgeTitle = "Bridge";
            }
            else
            {
                // With tabs hidden at most one mode is enabled, so the first match names it. With
                // none enabled, the title reports an invalid configuration.
                if (m_app.EnableIntegratedBridgeHost)
                {
                    BridgeTitle = "Let Others Join Your TORRALIX Bridge";
                }
                else if (m_app.EnableIntegratedBridgeJoin)
                {
                    BridgeTitle = "Join a Remote TORRALIX Bridge";
                }
                else if (m_app.EnableIntegratedBridgeLocal)
                {
                    BridgeTitle = "Transcode Local TORRALIX Streams";
                }
                else
                {
                    BridgeTitle = "Bridge | Invalid Configuration";
                }
            }

            // The title is assigned before InitializeComponent, so it already holds its final
            // value when the XAML loads.
            InitializeComponent();

            ShouldShutdownOnClose = true;

            m_logger = logger;
            m_eventId = new EventId(1, "Bridge UI");

            m_launchArguments = launchArguments;

            // Runs when the main window closes. If bridge processes are running, the user
            // confirms; a null DialogResult counts as proceeding.
            var closeCommand = ReactiveCommand.Create(() =>
            {
                bool proceed = true;
                if (ViewModel.IsRunningAggregate == true)
                {
                    proceed = DialogModel.OpenDialog
                    (
                        new OkCancelDialog
                        (
                            "Quitting will terminate all Bridge processes and drop all connections.\n\nAre you sure you want to quit?"
                        ),
                        this
                    ).DialogResult ?? true;
                }

                if (proceed && ViewModel.IsRunningAggregate == true)
                {
                    // Each host maps to true once it reaches an exited or faulted state;
                    // the subscription below shuts down only when every entry is true, so the app
                    // waits for all processes rather than exiting mid-stop.
                    var observableTuple = ProcessHost._ProcessHosts.Select(x => x.WhenAnyValue(y => y.ProcessState).Select(y => y is ProcessState.Exited or ProcessState.Faulted));
                    // The discovery service is killed before the process hosts are stopped, on
                    // both shutdown paths.
                    discoveryService.Kill();
                    // CombineLatest emits only after every host has produced a value, and shutdown
                    // is marshalled to the UI thread. The subscription is made before the stops
                    // start, so no state change is missed.
                    Observable.CombineLatest(observableTuple).Where(x => x.All(y => y)).Subscribe(x => Dispatcher.Invoke(() => System.Windows.Application.Current.Shutdown())).AddToDisposables(this);
                    // ToArray forces the lazy Select so StopAsync is actually called on each host;
                    // the tasks are not awaited. Launcher service hosts are left out of the stop.
                    ProcessHost._ProcessHosts.Where(x => x is not TORRALIXLauncherService).Select(x => x.StopAsync()).ToArray(); // will cause above to fire
                }
                else if (proceed)
                {
                    discoveryService.Kill();
                    // Nothing was running, so stops are only requested and the application shuts
                    // down at once, without waiting for them.
                    ProcessHost._ProcessHosts.Where(x => x is not TORRALIXLauncherService).Select(x => x.StopAsync()).ToArray(); // will NOT call above .Subscribe
                    System.Windows.Application.Current.Shutdown();
                }
            });

            var hideCommand = ReactiveCommand.Create(() => Hide());
            closeCommand.AddToDisposables(this);
            // The window's own close action only hides it. The full shutdown path runs when the
            // main window raises Closed.
            ViewModel.CloseWindow = hideCommand;
            mainWindow.Closed += (_, _) => closeCommand.Execute();

            // Each error message is logged and also shown in a warning dialog with no cancel
            // option.
            ViewModel.ErrorCommand.Subscribe(x =>
            {
                DisplayWarningDialogNoCancel dialog = new("Error", x);
                m_logger.LogError(m_eventId, x);
                DialogModel.OpenDialog(dialog, this);
            }).AddToDisposables(this);

            ViewModel.HostViewModel.HXEncoderSettingsCommand.Subscribe(_ =>
            {
                // Each mode's settings command opens the same dialog type, bound to that mode's
                // own model in bridgeSettings.
                HXEncoderSettingsDialog hXEncoderSettingsDialog = OpenDialogAndBind<HXEncoderSettingsDialog, HXEncoderSettingsViewModel>(bridgeSettings.HostModel);
                // The GPU list is shown when the mode's selected GPU differs from the preferred one.
                hXEncoderSettingsDialog.ShowGpuList = m_app.IntegratedBridgePreferredGpu != bridgeSettings.HostModel.SelectedGPU;
            }).AddToDisposables(this);

            ViewModel.JoinViewModel.HXEncoderSettingsCommand.Subscribe(_ =>
            {
                HXEncoderSettingsDialog hXEncoderSettingsDialog = OpenDialogAndBind<HXEncoderSettingsDialog, HXEncoderSettingsViewModel>(bridgeSettings.JoinModel);
                hXEncoderSettingsDialog.ShowGpuList = m_app.IntegratedBridgePreferredGpu != bridgeSettings.JoinModel.SelectedGPU;
            }).AddToDisposables(this);

            ViewModel.LocalViewModel.HXEncoderSettingsCommand.Subscribe(_ =>
            {
                HXEncoderSettingsDialog hXEncoderSettingsDialog = OpenDialogAndBind<HXEncoderSettingsDialog, HXEncoderSettingsViewModel>(bridgeSettings.LocalModel);
                hXEncoderSettingsDialog.ShowGpuList = m_app.IntegratedBridgePreferredGpu != bridgeSettings.LocalModel.SelectedGPU;
            }).AddToDisposables(this);

            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// Tab indexes are 0 for host, 1 for join and 2 for local. A launch flag picks its tab only
        /// if that mode is enabled; otherwise the first enabled mode wins. If no mode is enabled,
        /// SelectedTab keeps its prior value.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Better late than never.
            if (m_launchArguments.HostFlag == true && theApp.EnableIntegratedBridgeHost)
            {
                ViewModel.SelectedTab = 0;
            }
            else if (m_launchArguments.JoinFlag == true && theApp.EnableIntegratedBridgeJoin)
            {
                ViewModel.SelectedTab = 1;
            }
            else if (m_launchArguments.LocalFlag == true && theApp.EnableIntegratedBridgeLocal)
            {
                ViewModel.SelectedTab = 2;
            }
            else if (theApp.EnableIntegratedBridgeHost)
            {
                ViewModel.SelectedTab = 0;
            }
            else if (theApp.EnableIntegratedBridgeJoin)
            {
                ViewModel.SelectedTab = 1;
            }
            else if (theApp.EnableIntegratedBridgeLocal)
            {
                ViewModel.SelectedTab = 2;
            }

            bool enable;
            ICommand? command;
            switch (ViewModel.SelectedTab)
            {
                case 0:
                    enable = ViewModel.HostViewModel.CanExecuteStartCommand;
                    command = ViewModel.HostViewModel.StartCommand;
                    break;
                case 1:
                    command = ViewModel.JoinViewModel.StartCommand;
                    enable = ViewModel.JoinViewModel.CanExecuteStartCommand;
                    break;
                // Covers tab 2 and any other index.
                default:
                    enable = true; // local does not have a command condition
                    command = ViewModel.LocalViewModel.StartCommand;
                    break;
            }

            // Startup actions run only when some launch flag is set. For example, with JoinFlag
            // and NoGuiFlag set but CanExecuteStartCommand false, nothing starts and the window
            // stays visible.
            if (m_launchArguments.AutorunFlag == true || m_launchArguments.HostFlag == true || m_launchArguments.JoinFlag == true || m_launchArguments.LocalFlag == true)
            {
                if (enable == true && command != null)
                {
                    command.Execute(null);
                }

                // The window is hidden only when the start was allowed, so a start that could not
                // run leaves the window on screen.
                if ((enable == true) && (m_launchArguments.NoGuiFlag == true))
                {
                    Visibility = Visibility.Hidden;
                }

                // Minimizing depends only on AutorunFlag, even when the start did not run.
                if (m_launchArguments.AutorunFlag == true)
                {
                    WindowState = WindowState.Minimized;
                }
            }
        }
        
        /// <summary>
        /// While the host encryption key is shown, CanExecute is left as the binding reports it.
        /// Otherwise the command is disabled and marked handled, which stops further routing.
        /// </summary>
        private void CommandBinding_CanExecuteHost(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel.HostViewModel.ShowEncryptionKey == true)
            {
                return;
            }

            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Same rule as the host handler, using the join model's ShowEncryptionKey.
        /// </summary>
        private void CommandBinding_CanExecuteJoin(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel.JoinViewModel.ShowEncryptionKey == true)
            {
                return;
            }

            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// An empty or null host port is reset to "5990" when the box loses focus; a
        /// whitespace-only string is kept as is.
        /// </summary>
        private void HostPortTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ViewModel.HostViewModel.PortString))
            {
                ViewModel.HostViewModel.PortString = "5990"; 
            }   
        }

        /// <summary>
        /// Same default for the join port, applied to the join model.
        /// </summary>
        private void JoinPortTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ViewModel.JoinViewModel.PortString))
            {
                ViewModel.JoinViewModel.PortString = "5990"; 
            }   
        }
    }
}

/*
 * Main window of the Bridge application, which connects the view model's commands to dialogs,
 * helper windows and application shutdown. The constructor builds the close command and subscribes
 * to the Host, Join and Local tab view models' commands, registering each with AddToDisposables.
 * The close command warns the user while any process is running, kills the discovery service, asks
 * the process hosts to stop and shuts the application down. When the window loads, the launch
 * arguments choose the selected tab and whether the window starts minimised or hidden. Dispose
 * closes the logging and statistics windows that OpenWindow may have created.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.UI.Views;
using Application.TORRALIX.Bridge.UI.ViewModels;
using Application.TORRALIX.Common;

using Components.UI.WindowedControls;
using Framework.UI;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using ReactiveUI;

using ProcessState = Application.TORRALIX.Common.ProcessState;

namespace Application.TORRALIX.Bridge.UI;

// 033's Application.TORRALIX.DiscoveryService namespace would hide the bridge's service of that name.
using DiscoveryService = Application.TORRALIX.Bridge.Common.Services.DiscoveryService;

/// <summary>
///     This is the main window for the Bridge application.
/// </summary>
public partial class MainWindow : BaseWindow<MainWindowViewModel>, IDisposable
{
#region																											     Fields

    /// <summary>
    /// Event id 1, named "Bridge UI", tags the error entries written by the ErrorCommand handler.
    /// </summary>
    private readonly EventId m_eventId;
    private readonly ILogger<MainWindow> m_logger;
    private readonly LaunchArgumentsService m_launchArguments;

    /// <summary>
    /// Shared by the Statistics command of all three tabs; null until first opened and reset to
    /// null on dispose.
    /// </summary>
    private SystemStatsWindow m_systemStatsWindow;
    /// <summary>
    /// Shared by the Logging command of all three tabs, in the same way as the statistics window.
    /// </summary>
    private LoggingWindow m_loggingWindow;

#endregion																										     Fields

#region																											 Constructors

    /// <summary>
    ///     Creates an instance of <see cref="MainWindow"/>.
    /// </summary>
    /// <param name = "logger">   Provides a <see cref="ILogger{TCategoryName}" /> object.</param>
    /// <param name = "serviceProvider">Provides a <see cref="IServiceProvider"/> object.</param>
    /// <param name = "launchArguments">Provides an instance of <see cref="LaunchArgumentsService"/>.</param>
    public MainWindow(
        ILogger<MainWindow> logger,
        IServiceProvider serviceProvider,
        LaunchArgumentsService launchArguments,
        BridgeSettings bridgeSettings,
        DiscoveryService discoveryService)
    {
        InitializeComponent();
        ShouldShutdownOnClose = true;
        m_logger = logger;
        m_eventId = new EventId(1, "Bridge UI");
        m_launchArguments = launchArguments;

        // Assigned to ViewModel.CloseWindow; the view model decides when it runs.
        var closeCommand = ReactiveCommand.Create(() =>
        {
            // While processes run, the user must confirm; quitting with nothing running needs no
            // prompt.
            if (ViewModel.IsRunningAggregate)
            {
                var result = DialogModel.OpenDialogWithClear( new OkCancelDialog(
                                "Quitting will terminate all Bridge processes and drop all connections.\n\nAre you sure you want to quit?",
                                "Warning"),
                            this );

                //cancel if dialog result was not detected or was set to cancel
                if (result.DialogResult != true)
                    return;

                //otherwise close down windows for good
                if (ViewModel.IsRunningAggregate)
                {
                    // Each process host maps to a flag that is true once it reaches Exited or
                    // Faulted. Faulted counts as finished, so a host that fails while stopping
                    // cannot hold the shutdown back.
                    var completionWatchers = ProcessHost._ProcessHosts.Select(x => x.WhenAnyValue(y => y.ProcessState)
                        .Select(y => y is ProcessState.Exited or ProcessState.Faulted));

                    //close down the Discovery process first and attempt to avoid any error in doing so
                    discoveryService.Kill();

                    // Subscribing here starts the watchers before any host is told to stop, so no
                    // state change is missed. CombineLatest emits only after every host has
                    // reported a state, and the filter passes once all flags are true. For
                    // example, with three hosts at Exited, Faulted and Stopping, nothing happens
                    // until the third reaches Exited or Faulted.
                    completionWatchers.CombineLatest()
                        .Where(x => x.All(y => y))
                        .Subscribe(x => {
                            // Dispatcher.Invoke runs Shutdown on this window's thread, whichever
                            // thread the state change arrives on.
                            Dispatcher.Invoke(() => {
                                System.Windows.Application.Current.Shutdown();
                            });
                        })
                        .AddToDisposables(this);

                    // Select is lazy, so ToArray is what actually calls StopAsync on each host
                    // except the launcher service. The tasks are not awaited; completion is seen
                    // through the watchers above.
                    ProcessHost._ProcessHosts
                        .Where(x => x is not TORRALIXLauncherService)
                        .Select(x => x.StopAsync())
                        .ToArray();
                }
            }
            else //still shutdown if do not have any processes running - e.g. launched without --autorun option
            {
                discoveryService.Kill();

                // Same stop request as in the running case, but shutdown follows at once without
                // waiting for the hosts.
                ProcessHost._ProcessHosts
                    .Where(x => x is not TORRALIXLauncherService)
                    .Select(x => x.StopAsync())
                    .ToArray();

                //close down windows for good
                System.Windows.Application.Current.Shutdown();
            }
        });
        closeCommand.AddToDisposables(this);
        ViewModel.CloseWindow = closeCommand;

        // Shows the port forwarding warning with a help link each time the Host tab raises its
        // command.
        ViewModel.HostViewModel.PortForwardBangCommand.Subscribe(x => DialogModel.OpenDialog(
                                                                                new DisplayWarningDialogWithURLNoCancelButton("Warning",
                                                                                                                              "TORRALIX Bridge requires Port " +
                                                                                                                              "Forwarding to allow Clients t" +
                                                                                                                              "o communicate with it. For " +
                                                                                                                              "more information, please see " +
                                                                                                                              "our Quick Guide to Port Forw" +
                                                                                                                              "arding.\n",
                                                                                                                              "https://docs.vendor.example/tools" +
                                                                                                                              "/tools-for-windows/bridge" +
                                                                                                                              "/configuring-port-forwarding/", 
                                                                                                                              "Click here"),
                                                                                this)).AddToDisposables(this);

        // The value is the error message: it is logged, then shown in a dialog without a cancel
        // button.
        ViewModel.ErrorCommand.Subscribe(x => {
            var dialog = new DisplayWarningDialogNoCancel("Error",
                                                        x);
            m_logger.LogError(m_eventId,
                              x);
            DialogModel.OpenDialog(dialog,
                                   this);
        }).AddToDisposables(this);

        // All three tabs open the same encoder dialog type; only the model from bridgeSettings
        // differs, so each tab edits its own settings.
        ViewModel.HostViewModel.HXEncoderSettingsCommand.Subscribe(x =>
        {
            OpenDialogAndBind<HXEncoderSettingsDialog, HXEncoderSettingsViewModel>(
                bridgeSettings.HostModel
            );
        }).AddToDisposables(this);

        ViewModel.JoinViewModel.HXEncoderSettingsCommand.Subscribe(x =>
        {
            OpenDialogAndBind<HXEncoderSettingsDialog, HXEncoderSettingsViewModel>(
                bridgeSettings.JoinModel
            );
        }).AddToDisposables(this);

        ViewModel.LocalViewModel.HXEncoderSettingsCommand.Subscribe(x =>
        {
            OpenDialogAndBind<HXEncoderSettingsDialog, HXEncoderSettingsViewModel>(
                bridgeSettings.LocalModel
            );
        }).AddToDisposables(this);

        // Any tab's Statistics command opens or brings forward the single shared statistics
        // window.
        var mergedStatsCommands = ViewModel.HostViewModel.StatisticsCommand
            .Merge(ViewModel.JoinViewModel.StatisticsCommand)
            .Merge(ViewModel.LocalViewModel.StatisticsCommand);

        mergedStatsCommands.Subscribe(_ => {
            OpenWindow(ref m_systemStatsWindow,
                       serviceProvider);
        }).AddToDisposables(this);

        // Any tab's Logging command opens or brings forward the single shared logging window.
        var mergedLoggingCommands = ViewModel.HostViewModel.LoggingCommand
            .Merge(ViewModel.JoinViewModel.LoggingCommand)
            .Merge(ViewModel.LocalViewModel.LoggingCommand);

        mergedLoggingCommands.Subscribe(_ => {
            OpenWindow(ref m_loggingWindow,
                       serviceProvider);
        }).AddToDisposables(this);

        // Launch arguments are applied on Loaded, after the view model and its tabs exist.
        Loaded += MainWindow_Loaded;
    }

    /// <summary>
    /// Tab priority is Host, then Join, then Local: with both --host and --join, Host (0) is
    /// selected. With no flag the tab is left unchanged. The no-GUI flag hides the window whether
    /// or not autorun is set; autorun alone only minimises it.
    /// </summary>
    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        //first set the selected tab based on the command line provided config
        if (m_launchArguments.HostFlag)
            ViewModel.SelectedTab = 0u;
        else if (m_launchArguments.JoinFlag)
            ViewModel.SelectedTab = 1u;
        else if (m_launchArguments.LocalFlag)
            ViewModel.SelectedTab = 2u;

        //next select remaining options as instructed
        if (m_launchArguments.AutorunFlag && !m_launchArguments.NoGuiFlag)
            WindowState = WindowState.Minimized;
        else if (m_launchArguments.NoGuiFlag)
        {
            ShowInTaskbar = false;
            Visibility = Visibility.Hidden;
        }
    }
#endregion																										 Constructors

#region																											    Methods

    /// <summary>
    /// When the host encryption key is shown, the event is left unhandled and keeps routing.
    /// Otherwise the command is marked unavailable and handled, which stops the routing here.
    /// </summary>
    private void CommandBinding_CanExecuteHost(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel.HostViewModel.ShowEncryptionKey)
            return;

        e.CanExecute = false;
        e.Handled = true;
    }

    /// <summary>
    /// Same rule as the host handler, based on the Join tab's encryption key visibility.
    /// </summary>
    private void CommandBinding_CanExecuteJoin(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel.JoinViewModel.ShowEncryptionKey)
            return;

        e.CanExecute = false;
        e.Handled = true;
    }

    /// <summary>
    /// Reuses an open window and brings it forward. A window that was never created, or that was
    /// closed and so is no longer loaded, is replaced by a new instance from the service provider,
    /// which the ref parameter writes back into the field.
    /// </summary>
    private void OpenWindow<T>(ref T window,
                               IServiceProvider serviceProvider)
        where T : Window
    {
        if (window is null || !window.IsLoaded)
        {
            window = serviceProvider.GetRequiredService<T>();
            // As the owner, this window keeps the child above it and minimises it along with it.
            window.Owner = this;
            window.Show();
        }
        else if (window is { })
            window.Activate();
    }

    ~MainWindow()
    {
        Dispose();
    }

    protected override void Dispose(bool disposing)
    {
		// The child windows are closed and disposed only on the disposing path.
		if (disposing)
		{
			//close the windows and throw away the references, as appropriate
            m_loggingWindow?.Close();
            m_loggingWindow?.Dispose();
            // Clearing the field makes a later OpenWindow call create a fresh window instead of
            // using a disposed one.
            m_loggingWindow = null;

            m_systemStatsWindow?.Close();
            m_systemStatsWindow?.Dispose();
            m_systemStatsWindow = null;
		}

        // Base cleanup runs last, after the child windows are gone.
        base.Dispose(disposing);
    }

    #endregion                                                                                                          Methods
    
}

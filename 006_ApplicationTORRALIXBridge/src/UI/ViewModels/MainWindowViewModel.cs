using System;
using System.Reactive;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.UI.ViewModels;

/// <summary>
/// The main window's three tabs (0 host, 1 join, 2 local). The modes' errors come out of this
/// model's error command. With --autorun, the mode picked on the command line starts at once if
/// its settings allow it.
/// </summary>
public sealed class MainWindowViewModel : BaseViewModel
{
    public MainWindowViewModel(HostViewModel hostViewModel, ConnectionViewModel joinViewModel, LocalViewModel localViewModel,
        LaunchArgumentsService launchArguments)
    {
        HostViewModel = hostViewModel;
        JoinViewModel = joinViewModel;
        LocalViewModel = localViewModel;

        foreach (BridgeViewModel mode in new BridgeViewModel[] { hostViewModel, joinViewModel, localViewModel })
        {
            mode.ErrorCommand.Subscribe(x => ErrorCommand.Execute(x).Subscribe()).AddToDisposables(this);
        }

        BridgeViewModel autorun = launchArguments.HostFlag ? hostViewModel
            : launchArguments.JoinFlag ? joinViewModel
            : launchArguments.LocalFlag ? localViewModel
            : null;
        if (launchArguments.AutorunFlag && autorun is { CanExecuteStartCommand: true })
        {
            autorun.StartCommand.Execute().Subscribe();
        }
    }

    public HostViewModel HostViewModel { get; }
    public ConnectionViewModel JoinViewModel { get; }
    public LocalViewModel LocalViewModel { get; }

    [Reactive] public uint SelectedTab { get; set; }

    /// <summary>
    /// Quits the application; the main window sets it.
    /// </summary>
    [Reactive] public ReactiveCommand<Unit, Unit> CloseWindow { get; set; }

    /// <summary>
    /// True while any mode's bridge runs.
    /// </summary>
    public bool IsRunningAggregate => HostViewModel.IsRunning || JoinViewModel.IsRunning || LocalViewModel.IsRunning;
}

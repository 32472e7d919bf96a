/*
 * Prepares the main window's state by binding the settings view model two-way to the persisted
 * DiscoveryServiceSettings model. It also forwards settings errors to this window's ErrorCommand,
 * launches help on request, and keeps the selected tab saved. Every subscription is registered for
 * disposal with this view model. The finder and listener services are handed to the settings view
 * model only after all bindings exist.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Data;
using Application.TORRALIX.DiscoveryService.UI.Services;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public sealed class MainWindowViewModel : BaseWindowViewModel
{
    public MainWindowViewModel(DiscoverySettingsViewModel settingsViewModel, DiscoveryServiceSettings settings, FinderService finderService, ListenerService listenerService, NDILauncherService launcher)
    {
        DeviceSearchText = "Search";
        ListenerSearchText = "Search";
        SourceSearchText = string.Empty;
        ShowMaximizeButton = true;

        SettingsViewModel = settingsViewModel;
        ListenerService = listenerService;
        FinderService = finderService;
        settings.DiscoverySettingsModel.CopyTo(SettingsViewModel);
        SettingsViewModel.CopyTo(settings.DiscoverySettingsModel);
        SettingsViewModel.ReactiveBindTwoWay(settings.DiscoverySettingsModel).AddToDisposables(this);

        SettingsViewModel.ErrorCommand.Subscribe(x => ErrorCommand.Execute(x).Subscribe()).AddToDisposables(this);
        // The async lambda runs without being awaited by Subscribe, so an exception would not
        // reach the observable. The catch keeps a failed help launch from escaping.
        OpenHelp.Subscribe(async x =>
        {
            try
            {
                await launcher.LaunchAsync([]);
            }
            catch
            {
                // ignore
            }
        }).AddToDisposables(this);

        // The saved tab is restored before the WhenAnyValue binding is created. The binding then
        // writes the current value and each later change back to settings.
        SelectedTab = settings.SelectedTab;
        this.WhenAnyValue(x => x.SelectedTab)
            .BindTo(settings, x => x.SelectedTab)
            .AddToDisposables(this);
        settingsViewModel.CheckIfDiscoveryAvailability();
        settingsViewModel.Connect(ListenerService, FinderService);
    }

    [Reactive]
    public uint SelectedTab { get; set; }

    [Reactive]
    public string? DeviceSearchText { get; set; }

    [Reactive]
    public string? ListenerSearchText { get; set; }

    [Reactive]
    public string? SourceSearchText { get; set; }

    public FinderService FinderService
    {
        get;
        set;
    }

    public ListenerService ListenerService
    {
        get;
        set;
    }

    public DiscoverySettingsViewModel SettingsViewModel
    {
        get;
        set;
    }
}

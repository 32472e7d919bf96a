/*
 * Holds the discovery service's persisted UI settings: the selected tab, a first-run flag and a
 * nested DiscoverySettingsModel, stored under a fixed JSON file name that is handed to the
 * ApplicationSettings base.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Models;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.DiscoveryService.UI.Data;

public sealed class DiscoveryServiceSettings : ApplicationSettings
{
    private const string _settingsFileName = "discovery_service_settings.json";

    [Reactive]
    public uint SelectedTab { get; set; }

    [Reactive]
    public bool IsNotFirstRun { get; set; }

    [Reactive]
    public DiscoverySettingsModel DiscoverySettingsModel { get; set; }

    public DiscoveryServiceSettings()
    {
        SelectedTab = 2;
        DiscoverySettingsModel = new DiscoverySettingsModel();
        // Raises a change for the DiscoverySettingsModel property whenever any of its inner
        // properties changes, so observers of this object see nested edits. The subscription is
        // tied to this object's disposal.
        DiscoverySettingsModel.WhenAnyPropertyChanged().Subscribe(x => { this.RaisePropertyChanged(nameof(DiscoverySettingsModel)); }).AddToDisposables(this);
     }

    public override void Dispose()
    {
        // Set before base.Dispose runs, so anything the base does on disposal sees the flag as
        // true.
        IsNotFirstRun = true;
        base.Dispose();
    }

    public override string GetSettingsFileName()
    {
        return _settingsFileName;
    }
}

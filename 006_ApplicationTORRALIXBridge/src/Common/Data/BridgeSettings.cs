using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Service.Data;
using Application.TORRALIX.Common;
using System;
using System.Reactive.Linq;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.Data;

/// <summary>
/// The saved settings of the three bridge modes and the service's start mode. A change inside a
/// mode's model is raised as a change of that model, so one watcher of this object sees them all.
/// </summary>
public sealed class BridgeSettings : ApplicationSettings
{
    private const string _settingsFileName = "bridge_settings.json";

    [Reactive]
    public AutoStartMode AutoStartMode { get; set; }

    [Reactive]
    public HostModel HostModel { get; set; } = new();

    [Reactive]
    public ConnectionModel JoinModel { get; set; } = new();

    [Reactive]
    public BridgeModel LocalModel { get; set; } = new();

    public BridgeSettings()
    {
        this.WhenAnyValue(x => x.HostModel).Select(x => x.WhenAnyPropertyChanged()).Switch()
            .Subscribe(_ => this.RaisePropertyChanged(nameof(HostModel))).AddToDisposables(this);
        this.WhenAnyValue(x => x.JoinModel).Select(x => x.WhenAnyPropertyChanged()).Switch()
            .Subscribe(_ => this.RaisePropertyChanged(nameof(JoinModel))).AddToDisposables(this);
        this.WhenAnyValue(x => x.LocalModel).Select(x => x.WhenAnyPropertyChanged()).Switch()
            .Subscribe(_ => this.RaisePropertyChanged(nameof(LocalModel))).AddToDisposables(this);
    }

    public override string GetSettingsFileName()
    {
        return _settingsFileName;
    }
}

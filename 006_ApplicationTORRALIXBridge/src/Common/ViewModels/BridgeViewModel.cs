using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.ViewModels;

/// <summary>
/// What the three bridge modes share: the name and groups (kept in the mode's model), the status
/// read-outs and the start command, which starts the mode's bridge process or, while it runs,
/// stops it.
/// </summary>
public abstract class BridgeViewModel : BaseViewModel, IBridgeData
{
    // The bridge engine program that a mode starts (named as the ProxyHX helper is).
    public const string BridgeExecutable = "Application.Network.Bridge.x64.exe";

    private readonly ILogger m_logger;
    private ProcessHost m_bridge;

    protected BridgeViewModel(BridgeModel model, ILogger logger)
    {
        Model = model;
        m_logger = logger;

        BridgeName = model.BridgeName;
        GroupNames = model.GroupNames;
        SendGroupNames = model.SendGroupNames;
        UseAccessManagerGroups = model.UseAccessManagerGroups;
        this.WhenAnyValue(x => x.BridgeName).BindTo(model, x => x.BridgeName).AddToDisposables(this);
        this.WhenAnyValue(x => x.GroupNames).BindTo(model, x => x.GroupNames).AddToDisposables(this);
        this.WhenAnyValue(x => x.SendGroupNames).BindTo(model, x => x.SendGroupNames).AddToDisposables(this);
        this.WhenAnyValue(x => x.UseAccessManagerGroups).BindTo(model, x => x.UseAccessManagerGroups).AddToDisposables(this);

        StartCommand = ReactiveCommand.Create(ToggleBridge).AddToDisposables(this);
        HXEncoderSettingsCommand = ReactiveCommand.Create(() => { }).AddToDisposables(this);
        StatisticsCommand = ReactiveCommand.Create(() => { }).AddToDisposables(this);
        LoggingCommand = ReactiveCommand.Create(() => { }).AddToDisposables(this);
    }

    protected BridgeModel Model { get; }

    [Reactive] public string BridgeName { get; set; }
    [Reactive] public string GroupNames { get; set; }
    [Reactive] public string SendGroupNames { get; set; }
    [Reactive] public bool UseAccessManagerGroups { get; set; }
    [Reactive] public string StatusMessage { get; private set; } = string.Empty;
    [Reactive] public string BandwidthMessage { get; private set; } = string.Empty;
    [Reactive] public bool GPULimitsReached { get; private set; }
    [Reactive] public bool IsRunning { get; private set; }
    [Reactive] public bool IsShuttingDown { get; private set; }

    /// <summary>
    /// True while the mode's settings are complete enough to start it.
    /// </summary>
    [Reactive] public bool CanExecuteStartCommand { get; protected set; } = true;

    public ReactiveCommand<Unit, Unit> StartCommand { get; }
    public ReactiveCommand<Unit, Unit> HXEncoderSettingsCommand { get; }
    public ReactiveCommand<Unit, Unit> StatisticsCommand { get; }
    public ReactiveCommand<Unit, Unit> LoggingCommand { get; }

    /// <summary>
    /// Called once a mode's saved settings have been copied in (the integrated bridge window of the
    /// hosted apps): the start condition follows the copied values, so an error shown for the values
    /// that were there before is cleared.
    /// </summary>
    public void AfterCopy()
    {
        if (!IsRunning)
        {
            StatusMessage = string.Empty;
        }
    }

    /// <summary>
    /// The mode's part of the bridge engine's command line.
    /// </summary>
    protected abstract IEnumerable<string> ModeArguments();

    private void ToggleBridge()
    {
        if (IsRunning)
        {
            IsShuttingDown = true;
            m_bridge.StopAsync().ContinueWith(_ => IsShuttingDown = false);
            return;
        }

        string[] arguments =
        [
            .. ModeArguments(),
            "-name", BridgeName ?? string.Empty,
            "-groups", GroupNames ?? string.Empty,
            "-hx_quality", Model.Quality.ToString(),
            "-hx_gpu", Model.SelectedGPU ?? "Auto",
            "-hx_output", ((int)Model.Output).ToString(),
            "-hx_encoder", ((int)Model.Encoder).ToString(),
            .. Model.NDI4CompatibilityMode ? new[] { "-hx_ndi4_compatibility" } : []
        ];
        var bridge = new ProcessHost(BridgeExecutable, m_logger, arguments);
        m_bridge = bridge;
        bridge.AddToDisposables(this);
        bridge.WhenAnyValue(x => x.ProcessState)
            .Select(x => x == Application.TORRALIX.Common.ProcessState.Running)
            .Subscribe(x => IsRunning = x)
            .AddToDisposables(this);
        bridge.Output.Subscribe(x => StatusMessage = x).AddToDisposables(this);
        bridge.Errors.Subscribe(x =>
        {
            StatusMessage = x;
            ErrorCommand.Execute(x).Subscribe();
        }).AddToDisposables(this);
        bridge.LaunchAsync();
    }
}

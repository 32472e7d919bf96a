using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.ViewModels;

/// <summary>
/// The host mode: others join this bridge on its port. It can start once its port is a number
/// from 1 to 65535.
/// </summary>
public sealed class HostViewModel : BridgeViewModel, IHostData
{
    public HostViewModel(BridgeSettings settings, ILogger<HostViewModel> logger)
        : base(settings.HostModel, logger)
    {
        var model = settings.HostModel;
        PortString = model.PortString;
        BufferLength = model.BufferLength;
        EncryptionKey = model.EncryptionKey;
        VerifyIPSettings = model.VerifyIPSettings;
        this.WhenAnyValue(x => x.PortString).BindTo(model, x => x.PortString).AddToDisposables(this);
        this.WhenAnyValue(x => x.BufferLength).BindTo(model, x => x.BufferLength).AddToDisposables(this);
        this.WhenAnyValue(x => x.EncryptionKey).BindTo(model, x => x.EncryptionKey).AddToDisposables(this);
        this.WhenAnyValue(x => x.VerifyIPSettings).BindTo(model, x => x.VerifyIPSettings).AddToDisposables(this);
        this.WhenAnyValue(x => x.PortString)
            .Select(x => ushort.TryParse(x, out var port) && port >= 1)
            .Subscribe(x => CanExecuteStartCommand = x)
            .AddToDisposables(this);

        PortForwardBangCommand = ReactiveCommand.Create(() => { }).AddToDisposables(this);
    }

    [Reactive] public string PortString { get; set; }
    [Reactive] public uint BufferLength { get; set; }
    [Reactive] public string EncryptionKey { get; set; }
    [Reactive] public bool ShowEncryptionKey { get; set; }
    [Reactive] public bool VerifyIPSettings { get; set; }

    /// <summary>
    /// Shows the port forwarding help (the port alert's button).
    /// </summary>
    public ReactiveCommand<Unit, Unit> PortForwardBangCommand { get; }

    protected override IEnumerable<string> ModeArguments()
    {
        return ["-host", "-port", PortString, "-buffer", BufferLength.ToString(), "-key", EncryptionKey ?? string.Empty];
    }
}

using System.Collections.Generic;
using System.Net;
using System.Reactive.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.ViewModels;

/// <summary>
/// The join mode: connects to a remote host at its address and port. It can start once the
/// address is an IPv4 address and the port a number from 1 to 65535.
/// </summary>
public sealed class ConnectionViewModel : BridgeViewModel, IConnectionData
{
    public ConnectionViewModel(BridgeSettings settings, ILogger<ConnectionViewModel> logger)
        : base(settings.JoinModel, logger)
    {
        var model = settings.JoinModel;
        IPAddressString = model.IPAddressString;
        PortString = model.PortString;
        BufferLength = model.BufferLength;
        EncryptionKey = model.EncryptionKey;
        this.WhenAnyValue(x => x.IPAddressString).BindTo(model, x => x.IPAddressString).AddToDisposables(this);
        this.WhenAnyValue(x => x.PortString).BindTo(model, x => x.PortString).AddToDisposables(this);
        this.WhenAnyValue(x => x.BufferLength).BindTo(model, x => x.BufferLength).AddToDisposables(this);
        this.WhenAnyValue(x => x.EncryptionKey).BindTo(model, x => x.EncryptionKey).AddToDisposables(this);
        this.WhenAnyValue(x => x.IPAddressString, x => x.PortString,
                (ip, port) => IPAddress.TryParse(ip, out var address)
                              && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                              && ushort.TryParse(port, out var number) && number >= 1)
            .Subscribe(x => CanExecuteStartCommand = x)
            .AddToDisposables(this);
    }

    [Reactive] public string IPAddressString { get; set; }
    [Reactive] public string PortString { get; set; }
    [Reactive] public uint BufferLength { get; set; }
    [Reactive] public string EncryptionKey { get; set; }
    [Reactive] public bool ShowEncryptionKey { get; set; }

    ushort IConnectionData.Port
    {
        get => ushort.TryParse(PortString, out var port) ? port : (ushort)0;
        set => PortString = value.ToString();
    }

    protected override IEnumerable<string> ModeArguments()
    {
        return ["-join", "-ip", IPAddressString, "-port", PortString, "-buffer", BufferLength.ToString(), "-key", EncryptionKey ?? string.Empty];
    }
}

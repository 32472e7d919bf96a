using Application.TORRALIX.Bridge.Common.Data;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.Models;

/// <summary>
/// The saved settings of a mode that connects over the network: the remote address (join), the
/// port, the buffer and the encryption key.
/// </summary>
public class ConnectionModel : BridgeModel, IConnectionData
{
    [Reactive] public string IPAddressString { get; set; } = string.Empty;
    [Reactive] public string PortString { get; set; } = "5990";
    [Reactive] public uint BufferLength { get; set; } = 100;
    [Reactive] public string EncryptionKey { get; set; } = string.Empty;

    /// <summary>
    /// The port as a number (0 while the text is none).
    /// </summary>
    ushort IConnectionData.Port
    {
        get => ushort.TryParse(PortString, out var port) ? port : (ushort)0;
        set => PortString = value.ToString();
    }
}

using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.Models;

/// <summary>
/// The saved settings of a mode that connects over the network: the remote address (join), the
/// port, the buffer and the encryption key.
/// </summary>
public class ConnectionModel : BridgeModel
{
    [Reactive] public string IPAddressString { get; set; } = string.Empty;
    [Reactive] public string PortString { get; set; } = "5990";
    [Reactive] public uint BufferLength { get; set; } = 100;
    [Reactive] public string EncryptionKey { get; set; } = string.Empty;
}

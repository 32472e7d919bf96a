/*
 * Three connection states: disconnected, connecting and connected.
 */
namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public enum EConnectionState
{
    Disconnected,
    Connecting,
    Connected
}

/*
 * Discovery settings contract built on IDataDefinition: an IP address string plus three on/off
 * flags.
 */
using Application.TORRALIX.Common;

namespace Application.TORRALIX.DiscoveryService.UI.Data;

public interface IDiscoverySettingsData : IDataDefinition
{
    string IPAddressString { get; set; }
    bool UseAccessManagerSettings { get; set; }
    bool UseLocalHost { get; set; }
    bool ShowSenderAdvertiserOnly { get; set; }
}

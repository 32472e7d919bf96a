/*
 * Holds the discovery connection settings as reactive properties that raise change notifications,
 * serialized to JSON under the lowercase keys given by JsonPropertyName.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Data;
using ReactiveUI.Fody.Helpers;
using System.Text.Json.Serialization;

namespace Application.TORRALIX.DiscoveryService.UI.Models
{
    public class DiscoverySettingsModel : ReactiveObjectBase, IDiscoverySettingsData
    {
        [Reactive][JsonPropertyName("ipaddressstring")] public string IPAddressString { get; set; }

        [Reactive][JsonPropertyName("useaccessmanagersettings")] public bool UseAccessManagerSettings { get; set; } = false;

        [Reactive][JsonPropertyName("uselocalhost")] public bool UseLocalHost { get; set; } = false;
        [Reactive][JsonPropertyName("showsenderadvertiseronly")] public bool ShowSenderAdvertiserOnly { get; set; } = false;
        public DiscoverySettingsModel()
        {
            // Defaults to the loopback address; System.Text.Json keeps this value when a saved
            // document lacks the key.
            IPAddressString = "127.0.0.1";
        }
    }
}

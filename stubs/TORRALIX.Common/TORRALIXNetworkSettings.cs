// Replacement for the TORRALIX common library's Access Manager settings file, written from its callers.
using System.Text.Json.Serialization;

namespace TORRALIX.Common
{
    /// <summary>The "networks" object of the settings file: the discovery servers.</summary>
    public class TORRALIXNetworkSettings
    {
        [JsonPropertyName("discovery")]
        public string DiscoveryServer { get; set; }
    }
}

// Replacement for the TORRALIX common library's Access Manager settings file, written from its callers.
using System.Text.Json.Serialization;

namespace TORRALIX.Common
{
    /// <summary>The "ndi" object of the settings file.</summary>
    public class TORRALIXRootSettings
    {
        [JsonPropertyName("networks")]
        public TORRALIXNetworkSettings Networks { get; set; }
    }
}

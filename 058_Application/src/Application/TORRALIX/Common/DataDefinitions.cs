using Application.TORRALIX.Common;

namespace Application.TORRALIX.Bridge.Common.Data
{
    /// <summary>
    /// Marker interface for bridge data definitions
    /// </summary>
    public interface IBridgeData : IDataDefinition
    {
        /// <summary>
        /// Group names are held as one string rather than a list.
        /// </summary>
        public string BridgeName { get; set; }
        public string GroupNames { get; set; }
        public string SendGroupNames { get; set; }
        public bool UseAccessManagerGroups { get; set; }
    }

    /// <summary>
    /// Interface to bridge join settings
    /// </summary>
    public interface IConnectionData : IDataDefinition, IBridgeData
    {
        /// <summary>
        /// Port is a ushort, which limits it to 0 to 65535. IPAddressString is a string and must be
        /// parsed before use.
        /// </summary>
        ushort Port { get; set; }
        uint BufferLength { get; set; }
        string IPAddressString { get; set; }
        /// <summary>
        /// Join settings have their own key, separate from IHostData.EncryptionKey.
        /// </summary>
        string EncryptionKey { get; set; }
    }

    /// <summary>
    /// Interface to bridge host settings
    /// </summary>
    public interface IHostData : IDataDefinition
    {
        /// <summary>
        /// Host-side key. It is not shared with IConnectionData through a common interface.
        /// </summary>
        string EncryptionKey { get; set; }
        bool VerifyIPSettings { get; set; }
    }

    /// <summary>
    /// Interface to hx encoder setting data
    /// </summary>
    public interface IHXEncoderSettingsData : IDataDefinition
    {
        /// <summary>
        /// Quality is unsigned, so it cannot be negative.
        /// </summary>
        uint Quality { get; set; }
        string SelectedGPU { get; set; }
        TORRALIXOutputType Output { get; set; }
        EncoderType Encoder { get; set; }
        /// <summary>
        /// Compatibility switch that is configured independently of the output and encoder choices.
        /// </summary>
        bool TORRALIX4CompatibilityMode { get; set; }
    }
}

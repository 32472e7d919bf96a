using System;
using System.ComponentModel;
#nullable enable
namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Bindings watch Online and capability state through PropertyChanged.
    /// </summary>
    public interface IRemoteSource : INotifyPropertyChanged
    {
        /// <summary>
        /// <para>The time it takes from when remote sources capabilities are updated until subscribers are notified of the change.</para>
        /// <para>If the capabilities change multiple times before subscribers are notified they will only be notified once.</para>
        /// </summary>
        event EventHandler? NdiCapabilitiesIncNdiVideo4CCChanged;

        bool Online { get; }
        /// <summary>
        /// Returns null when the remote source does not report the named capability.
        /// </summary>
        string? GetCaps(string cap);

        bool PTZ { get; }

        bool AllowsSettingRecordPath { get; }

        /// <summary>
        /// Address and Port are unsigned, so a negative value can never be represented.
        /// </summary>
        uint Address { get; }
        uint Port { get; }
        string NDIModelName { get; }
        /// <summary>
        /// Settable so callers can mark a capability request as in flight and avoid repeating it.
        /// </summary>
        bool IsRequestingCapabilities { get; set; }
    }
}
#nullable disable

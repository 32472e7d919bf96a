using System.ComponentModel;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Raises PropertyChanged so bound volume controls can follow changes made elsewhere.
    /// </summary>
    public interface IVolumeController : INotifyPropertyChanged
    {
        double MinimumVolume { get; }
        double MaximumVolume { get; }
        double DefaultVolume { get; }

        double CurrentVolume { get; set; }
        bool Mute { get; set; }
        // is the volume controller currently able to be changed
        // in the current hardware configuration
        bool CanChangeVolume { get; }

       bool IsVolumeChanging { get; set; }
    }
}

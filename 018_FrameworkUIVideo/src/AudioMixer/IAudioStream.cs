/*
 * Describes one mixer audio stream: identity and index, fader level in dB, mute, solo, noise gate,
 * input type, delay, per-channel gain collections, routing masks, macro data, and its own
 * equalizer and compressor.
 */
using System.Collections.ObjectModel;
using Ui = FrameWork.Data.AudioMixer.ui_configuration;
using Components.UI.AudioMixer;

namespace Framework.UI.Video.AudioMixer
{
    public interface IAudioStream
    {
        string Id { get; set; }

        int Index { get; set; }

        double FaderLevelDb { get; set; }

        bool Mute { get; set; }

        bool Solo { get; set; }

        double NoiseGateThreshold { get; set; }
        bool IsNoiseGateEnabled { get; set; }

        Ui.Types.input_type InputType { get; set; }

        float AudioDelay { get; set; }

        ObservableCollection<float> Gain { get; }

        ObservableCollection<float> GainVus { get; }

        ObservableCollection<long> RoutingMasks { get; }

        AudioMacroData MacroData { get; }

        /// <summary>
        /// Each stream owns its Eq and Compressor view models.
        /// </summary>
        Eq Eq { get; }

        Compressor Compressor { get; }

    }
}

using System;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Interface for inputs and outputs.
    /// </summary>
    public interface IAudioStream
    {
        string Id { get; set; }
        int Index { get; set; }
        float FaderLevelDb { get; set; }
        bool Mute { get; set; }
        bool Solo { get; set; }
        float NoiseGateThreshold { get; set; }
        string DisplayName { get; set; }
        void TriggerConfigRequest(AudioConfigRequestEventArgs args);
        /// <summary>
        /// forPhones asks for the headphone view, where a soloed channel is never silent; applyMute
        /// set to false ignores the mute flag.
        /// </summary>
        bool GetIsSilent(bool forPhones, bool applyMute = true);
        /// <summary>
        /// Get current silent status. Checks mute and level.
        /// </summary>
        bool IsSilent { get; }
        bool IsOutput { get; }
        bool IsIpSource { get; }
        bool IsTalkbackSource { get; }
    }
}

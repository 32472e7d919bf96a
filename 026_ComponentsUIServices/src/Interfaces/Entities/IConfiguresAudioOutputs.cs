/*
 * Contract for setting audio configuration on outputs, addressed by index, by string or in
 * batches, with read access to the IP input count, stream AGC, mix-minus state and VU levels.
 */
using System.Collections.Generic;
#nullable enable
namespace Components.UI.Services.Interfaces.Entities
{
    public interface IConfiguresAudioOutputs
    {
        void SetAudioOutput(int outputIndex, OutputAudioConfig config, bool sendLevels = true);
        void SetAudioOutputList(List<OutputAudioConfig> configs);
        void SetAudioOutput(string outputString, OutputAudioConfig config, bool sendLevels = true);
        void SetAudioOutputs(params OutputAudioConfig2[] configs);

        int NumIpInputs { get; }
        bool IsStreamAgcEnabled();

        bool IsMixMinusEnabled(string physicalOutput);
        /// <summary>
        /// Maps a name to a (Peak, Rms) pair; the whole dictionary may be null.
        /// </summary>
        Dictionary<string, (double Peak, double Rms)>? VuLookup { get; }

        System.ComponentModel.INotifyPropertyChanged? GetOutputSource(string audioName);
    }
}
#nullable disable

/*
 * Declares the shared encoder kinds, item filters and the callback delegates that carry a
 * streaming profile, connection preset or timecode, or signal that configuration or broadcast
 * format changed.
 */
using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming
{
    public enum EncoderType
    {
        eSwitcher,
        ePipe,
        eSimulation
    }

    public enum eItemType
    {
        AllItems,
        StreamItems,
        RecordItems
    }

    public delegate void StreamProfileConfigurationEvent(StreamingProfile profile);

    public delegate void ConfigInitializedEvent();

    public delegate void ConnectionConfigurationEvent(StreamConnectionPreset preset);

    public delegate void TimecodeUpdateEvent(StreamingTimecode timecode);

    public delegate void BroadcastFormatChangedEvent();
}

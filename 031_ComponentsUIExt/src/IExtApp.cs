using System.Collections.Generic;
using Components.UI.VideoControls;
using Framework.UI.Video.Switcher.InputPriority;

namespace Components.UI.Ext
{
    /// <summary>
    /// What the hosting application (051's RemoteCaptureApp, 025's MainController, 022's main
    /// window) hands the external I/O controllers: its input counts, engine settings and controller
    /// lists.
    /// </summary>
    public interface IExtApp
    {
        int NumInputs { get; }
        int NumSwitcherInputs { get; }
        Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration { get; }
        Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration { get; }
        Framework.UI.Video.Playback.Configuration PlaybackSettings { get; }
        InputPriority SwitcherInputPriority { get; }
        TeeConfig TeeConfig { get; }
        TeeSoundConfig TeeSoundConfig { get; }
        List<ExternalInputSourceController> ExtInputVideoSourceControllerList { get; }
        List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList { get; }
    }
}

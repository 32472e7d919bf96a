namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// The gain of the overlay's audio that the secondary screen shows (VGAScreen.OverlayAudioGainVM).
    /// </summary>
    public class OverlayAudioGainViewModel
    {
    }

    /// <summary>
    /// Where the overlay (DSK) sits over the input (VGAScreen.PositioningVM).
    /// </summary>
    public class DSKPositioningViewModel
    {
    }

    /// <summary>
    /// The audio mixer output that an input preview shows (InputVideoPreview.MixerOutputAudioVM).
    /// </summary>
    public class MixerOutputAudioViewModel
    {
    }

    /// <summary>
    /// The overlay position controls of the overlay configuration panel.
    /// </summary>
    public class DSKPositioningControl : System.Windows.Controls.UserControl
    {
    }

    /// <summary>
    /// The talkback headphone volume of the main window (TeldeFenWindow.HeadPhoneVolumeController).
    /// </summary>
    public class HeadPhoneVolumeController
    {
    }

    /// <summary>
    /// The audio control of the main window (TeldeFenWindow.AudioController).
    /// </summary>
    public class AudioController
    {
    }
}

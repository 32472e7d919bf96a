// The audio slider that the engine draws over a preview (022 hit-tests and drags it).
using System.Windows;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// An iso monitor's preview: the window that shows a source, as 022's mouse handling picks it.
    /// </summary>
    public interface IIso
    {
        Framework.UI.Video.Switcher.DisplaySettings.VideoSource VideoSource { get; }
    }

    /// <summary>
    /// The sliders drawn over a preview: its volume slider.
    /// </summary>
    public class PreviewAudioSliders
    {
        public PreviewVolumeSlider VolumeSLDR { get; } = new PreviewVolumeSlider();
    }

    /// <summary>
    /// The volume slider drawn over a preview: whether it shows, where it lies (in the preview
    /// window's pixels), its value and range, and the fade level it goes to. It shows only once
    /// its preview places it.
    /// </summary>
    public class PreviewVolumeSlider
    {
        public Visibility Visibility { get; set; } = Visibility.Collapsed;
        public Rect Rectangle { get; set; } = Rect.Empty;
        public double Value { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; } = 1.0;
        public double Fade { get; set; }
    }
}

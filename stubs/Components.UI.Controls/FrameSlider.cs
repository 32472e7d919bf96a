// Stand-in for Components.UI.Controls' FrameSlider: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A slider over a clip's frames that can also show a cut point.
    /// </summary>
    public class FrameSlider : Slider
    {
        /// <summary>
        /// Whether the cut point is shown and used.
        /// </summary>
        public bool UseCutFrame { get; set; }

        /// <summary>
        /// The frame of the cut.
        /// </summary>
        public int CutPoint { get; set; }
    }
}
